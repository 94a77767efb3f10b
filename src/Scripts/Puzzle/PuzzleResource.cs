/*
 * Serializable asset references: items, the item button prefab, the clear block prefab and a flash
 * shader.
 */
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UnityEngine.UI;

[System.Serializable]
public sealed class PuzzleResource {
	public List<Item> items;
	public GameObject buttonItemPrefab;
	public GameObject gameClearBlockPrefab;
	public Shader flashShader;
}
