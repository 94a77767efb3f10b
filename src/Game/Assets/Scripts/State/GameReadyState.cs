/*
 * Shows a ready panel that pops in, starts the current background music, then grows and fades out
 * before sending the GAME_PLAY event. Awake must run before OnEnter, because it caches the panel
 * from the container UI and hides it at zero scale.
 */
using System.Collections;

using UnityEngine;

using DG.Tweening;

public class GameReadyState : GameBaseState
{
	GameObject panelGameReady;
	public GameReadyState(PuzzleContainer container) : base(container)
	{

	}

	public override void Awake()
	{
		base.Awake();
		this.panelGameReady = container.ui.panelGameReady;
		this.panelGameReady.transform.localScale = Vector2.zero;
	}

	public override void OnEnter (System.Collections.IDictionary paramDic)
	{
		base.OnEnter (paramDic);

		panelGameReady.transform.DOScale(Vector2.one, 0.2f).SetEase(Ease.Linear).SetDelay(0.2f).OnComplete(() => {

			SoundManager.Instance.PlayCurrentBGM();

			// This scale and the fade below start together after the same 1s delay, but only the
			// fade's completion moves the game on.
			panelGameReady.transform.DOScale(Vector2.one * (5f), 0.2f).SetEase(Ease.Linear).SetDelay(1f);

			panelGameReady.GetComponent<UnityEngine.UI.Image>().DOFade(0f, 0.2f).SetEase(Ease.Linear).SetDelay(1f).OnComplete(() => {

				panelGameReady.transform.localScale = Vector2.zero;
				SendEvent (GameState.GAME_PLAY.ToString());

			});
		});

	}

	public override void OnExit ()
	{
		base.OnExit ();
		// The panel is null if OnExit runs before Awake has cached it.
		if(panelGameReady != null)
		{
			panelGameReady.SetActive (false);
		}
	}
}
