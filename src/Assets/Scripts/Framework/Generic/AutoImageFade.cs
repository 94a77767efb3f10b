/*
 * Fades the Image on this GameObject back and forth with a DOTween tween, started from Awake when
 * playOnAwake is set or through StartAnimation, and stopped by StopAnimation.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;

/*
   イメージ薄くなったり濃くなったり
   ・Instructions.
   　フェードさせたいGameObjectにアタッチする
   　該当GameObjectに設定されているImageコンポーネントがフェードされる
*/
public class AutoImageFade : MonoBehaviour
{
	public bool playOnAwake = true; // シーン開始時に自動的にフェードを開始するかどうか
	public float endValue = 0.5f; // フェード終了時の透明度
	public float duration = 0.5f;  // フェードを終了するまで時間
	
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
	 * スプライトのフェードを開始する
	 */
	public void StartAnimation()
	{
		Image attachedImage = GetComponent<Image>();
		if (attachedImage != null)
		{
			// Linear, endless Yoyo loops take alpha from its current value to endValue over
			// duration seconds and back again.
			tween = attachedImage.DOFade(endValue, duration).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo); // フェードループ
		}
	}

	/*
	 * スプライトのフェードを停止する
	 */
	public void StopAnimation()
	{
		if (tween != null)
		{
			tween.Kill(false);
		}
	}
}
