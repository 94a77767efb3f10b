/*
 * Serializable holder giving access to the block factory.
 */
using UnityEngine;

[System.Serializable]
public class PuzzleManager {
	public BlockFactory blockFactory;
}
