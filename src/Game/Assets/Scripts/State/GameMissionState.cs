/*
 * Runs the intro of a stage before play starts. On entry it counts a play and saves user data,
 * except in how-to-play mode 1_2. It then lifts the camera above the board and tweens it back to
 * where it was. When the tween finishes, it either goes straight to the end-of-intro step or shows
 * the start panel with that step as its callback. That step hides the panel and either shows the
 * board's explanation or moves the board to its ready state.
 */
using DG.Tweening;
using UnityEngine;

public class GameMissionState : GameBaseState
{
	StageHandle stageHandler;

	GameStartPanelController panelGameStart;
	ExplainPanelController panelExplain;

	public GameMissionState(PuzzleContainer container
		, StageHandle stageHandler) : base(container)
	{
		this.stageHandler = stageHandler;
	}

	public override void Awake()
	{
		base.Awake();
		this.panelGameStart = container.ui.panelGameStart;
		panelGameStart.gameObject.SetActive(false);
		this.panelExplain = container.ui.panelExplain;
		// A zero scale makes the explanation panel invisible even though its object stays active.
		panelExplain.transform.localScale = Vector2.zero;
	}

	public override void OnEnter (System.Collections.IDictionary paramDic)
	{
		base.OnEnter (paramDic);

		if (container.board.IsHowToPlayMode1_2() == false)
		{
			UserDataManager.Instance.GetUserInfo ().totalPlayTime++;
			UserDataManager.Instance.SaveUserData ();
		}

		var currentPos = Camera.main.transform.position;
		var startPos = currentPos;
		// The start height uses the taller of the two row counts; with GridSize 1.5, MaxRowCount
		// 10 and NeedRowCount 12 the camera starts at y = 18.
		startPos.y = container.board.GridSize
			* (container.board.MaxRowCount >= container.board.NeedRowCount ? container.board.MaxRowCount : container.board.NeedRowCount);
		Camera.main.transform.position = startPos;
		// The camera holds its raised position for 2 seconds, then takes 2 more to return to its
		// original y.
		Camera.main.transform.DOMoveY(currentPos.y, 2f)
			.SetDelay(2f)
			.OnComplete(() => {
				if (container.board.IsHowToPlayMode1_1())
				{
					this.OnEndGameStartAnimation();
				}
				else
				{
					this.panelGameStart.gameObject.SetActive(true);
					this.panelGameStart.ShowGameStartPanel(this.stageHandler.gameStartMessageKey, this.stageHandler.gurumeFeature, this.stageHandler.isDailyMissionStage, this.stageHandler.clearIcons, OnEndGameStartAnimation);
				}
			});
	}

	public override void OnUpdate()
	{
		base.OnUpdate ();
		// Called every frame while this state is current, so the cloche stays in place during the
		// whole intro.
		this.stageHandler.FixClochePosition ();
	}

	void OnEndGameStartAnimation()
	{
		panelGameStart.gameObject.SetActive (false);

		if (container.board.ShouldShowExplain ())
		{
			container.board.ShowExplain ();
		}
		else
		{
            container.board.GoReadyState();
        }
	}
}
