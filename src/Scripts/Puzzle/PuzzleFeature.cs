/*
 * Holds the two timed board features for access through the container.
 */
using UniFramework;
using UnityEngine;

[System.Serializable]
public class PuzzleFeature {
	public AssignSpecialBlockOnTimeFeature virusFeatrue;
	public GurumeHunterFeature gurumeFeature;
}
