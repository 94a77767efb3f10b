/*
 * Groups the puzzle's UI, board, manager, resources, play data and features in one holder that
 * actions receive in OnEnter.
 */
using System;
using UnityEngine;
using UniRx;

[System.Serializable]
public class PuzzleContainer {
    [SerializeField]
    public PuzzleUI ui;

    public PuzzleBoard board;

    [SerializeField]
    public PuzzleManager manager;

    [SerializeField]
    public PuzzleResource resource;

    public PuzzlePlayData playerData;

    [SerializeField]
    public PuzzleFeature feature;
}
