/*
 * Scales this object's transform uniformly with DOTween, either as an endless linear yoyo between
 * the current scale and endValue, or in flash mode as a repeating grow, snap back, pause cycle.
 * The active tween is kept in one field so StopAnimation can kill whichever phase is running.
 */
using UnityEngine;
using DG.Tweening;

/*
   拡大・縮小
   ・Instructions.
   　拡大・縮小させたいGameObjectにアタッチする
*/
public class AutoScale : MonoBehaviour
{
	public bool playOnAwake = true; // シーン開始時に自動的に拡大・縮小するかどうか
	public bool flashMode = false; // 拡大後に瞬間的に戻り、再拡大を繰り返すかどうか
	public float endValue = 2.0f; // 拡大・縮小する際の倍率
	public float duration = 1.0f; // 拡大・縮小する際に拡大倍率まで到達するのにかかる時間(秒)
	public float delayToFlash = 1.0f; // フラッシュモードの際に戻ってから再拡大まで間隔
	
	private Tweener tween;
	
	/////////////////////////////////////////////////
	// private functions
	/////////////////////////////////////////////////
	private void Awake()
	{
		if (playOnAwake == true)
		{
			StartAnimation();
		}
	}
	
	/*
	 * 拡大・縮小を開始する
	 */
	public void StartAnimation()
	{
		if (flashMode == true)
		{
			Vector3 originalScale = transform.localScale;
			// In flash mode each cycle tweens all three axes to endValue, resets to the captured
			// scale, then waits delayToFlash through a zero-length tween before calling
			// StartAnimation again. The reset means each new cycle captures the same starting
			// scale.
			tween = transform.DOScale(endValue, duration).SetEase(Ease.Linear)
			.OnComplete(() => {
				transform.localScale = originalScale;
				tween = transform.DOScale(originalScale, 0.0f).SetEase(Ease.Linear).SetDelay(delayToFlash)
					.OnComplete(() => { StartAnimation(); });
			});
		}
		else
		{
			// Endless yoyo: for example, from 1 to endValue 2 over 1 s and back over the next 1 s.
			tween = transform.DOScale(endValue, duration).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo); // サイズ拡大ループ
		}
	}

	/*
	 * 拡大・縮小を停止する
	 */
	public void StopAnimation()
	{
		// Passing false stops the tween where it is, so the scale is left at its current value.
		tween.Kill(false);
	}
}
