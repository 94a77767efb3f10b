/*
 * Spins an AutoRotate while waiting for network traffic, optionally disabling the Android back key
 * for that time. Enabling the object starts it and disabling it stops it.
 */
using UnityEngine;
using UnityEngine.UI;

/*
   通信の待ち状態表示
*/
public class LoadingIndicator : MonoBehaviour
{
	public AutoRotate rotateAnimation = null; // 回転アニメーション
	public bool playOnEnable = true; // OnEnabledのタイミングで回転を開始するかどうか
	public bool androidBackKeyDisableOnPlay = true; // 回転している間、AndroidのBackキーを無効にする(回転するのは通信時が多いため)
	
	private void OnEnable()
	{
		if (playOnEnable)
		{
			StartLoadingIndicator();
		}
	}
	
	private void OnDisable()
	{
		// Disabling always stops the animation and restores the back key, even if
		// StartLoadingIndicator was never called.
		StopLoadingIndicator();
	}
	
	/*
	 * 通信待ち処理開始
	 */ 
	public void StartLoadingIndicator()
	{
		if (androidBackKeyDisableOnPlay)
		{
			SingletonMonoBehaviour<AndroidBackKeyCheckManager>.Instance.SetAndroidBackKeyEnable(false); // Androidの端末では通信中にBackKeyを無効にする
		}
		rotateAnimation.StartAnimation();
	}

	/*
	 * 通信待ち処理停止
	 */ 
	public void StopLoadingIndicator()
	{
		rotateAnimation.StopAnimation();	
		// The rotation is reset to identity so the next start begins upright.
		transform.rotation = Quaternion.Euler(Vector3.zero);
		if (androidBackKeyDisableOnPlay)
		{
			SingletonMonoBehaviour<AndroidBackKeyCheckManager>.Instance.SetAndroidBackKeyEnable(true);
		}
	}
}
