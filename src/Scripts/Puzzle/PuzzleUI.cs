/*
 * Serializable bundle of scene references for the puzzle screen: header, stage labels, game-state
 * panels, pause button, move counter, item list, mini-map and the lock and stopwatch animation
 * controllers.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public sealed class PuzzleUI {
	public GameObject headerPanel;
    public GameObject iPhoneXBar;
	public Image recipeIcon;
	public GameObject stageNoLabelGroup;
	public Text stageNo;
	public Text labelLeftMass;
	public Text labelRightMass;
	public GameObject panelGameOver;
	public GameObject panelGameReady;
	public GameStartPanelController panelGameStart;
	public ExplainPanelController panelExplain;
	public GameObject panelGameMissonClear;
	public Button btnPause;
	public GameObject panelConditionList;
	public GameObject moveCountObject;
	public Text leftText;
	public Text moveCountText;
    public GameObject panelItemList;
	public MiniMap miniMap;
	public LockAnimationController lockAnimationController;
	public StopWatchAnimationController stopWatchAnimationController;
}
