/*
 * Cycles sprites on one Image like a flipbook, using a copied list of frame infos. Init resets the
 * state and shows the first frame, Play and Stop toggle a flag, and Update advances frames while
 * that flag is set.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/*
   イメージ切り替え
   ・Instructions.
   　切り替えたいGameObjectにアタッチする
*/
public class ImageSwitchPlayer : MonoBehaviour
{
	public Image image; // 表示するImage
	public float timeToSwitchImage = 0.1f; // 次の画像に切り替える間隔

	private List<ExplainImageDetailInfo> explainImageDetailInfos = new List<ExplainImageDetailInfo>();

	private bool playing = false;
	private float time = 0f;
	private int imageIndex = 0;
	private float waitTime = 0f;

	/////////////////////////////////////////////////
	// private functions
	/////////////////////////////////////////////////
	private void Update()
	{
		if (playing == true)
		{
			PlayAnimation();
		}
	}
	
	private void OnDisable()
	{
		playing = false;
	}

	/*
	 * 初期化
	 * 
	 * @param explainImageDetailInfos 表示するImageの情報の配列
	 */	
	public void Init(List<ExplainImageDetailInfo> explainImageDetailInfos)
	{
		playing = false;
		time = 0;
		imageIndex = 0;
		this.explainImageDetailInfos.Clear();
		// The entries are copied into this instance's own list, so later changes to the caller's
		// list do not affect playback.
		this.explainImageDetailInfos.AddRange(explainImageDetailInfos);
		waitTime = 0f;
		if (this.explainImageDetailInfos.Count > 0)
		{
			SwitchImage();
		}
	}

	/*
	 * 開始する
	 */
	public void Play()
	{
		playing = true;
	}

	/*
	 * 停止する
	 */
	public void Stop()
	{
		playing = false;
	}

	/*
	 * アニメーションを再生する
	 */
	private void PlayAnimation()
	{
		if (explainImageDetailInfos.Count < 1)
		{
			playing = false;
			return;
		}
		// Unscaled time keeps the frames advancing even when Time.timeScale is 0.
		time += Time.unscaledDeltaTime;
		if (waitTime <= time)
		{
			// The elapsed time resets to 0 instead of subtracting waitTime, so any overshoot is
			// dropped.
			time = 0;
			++imageIndex;
			if (imageIndex == explainImageDetailInfos.Count)
			{
				imageIndex = 0;
			}
			SwitchImage();
		}
	}
	
	private void SwitchImage()
	{
		image.sprite = explainImageDetailInfos[imageIndex].sprite;
		waitTime = timeToSwitchImage;
		if (explainImageDetailInfos[imageIndex].spriteCountToWait > 1)
		{
			// A frame is held for spriteCountToWait steps: with timeToSwitchImage 0.1 and a count
			// of 3, waitTime is 0.1 + 0.1 × 2 = 0.3 s. Counts of 0 or 1 give 0.1 s.
			waitTime += timeToSwitchImage * (explainImageDetailInfos[imageIndex].spriteCountToWait - 1);
		}
	}
}
