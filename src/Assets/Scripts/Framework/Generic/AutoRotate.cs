/*
 * Spins the transform about its local z axis at speed degrees per second while the flag set by
 * StartAnimation is on; StopAnimation clears the flag and leaves the current angle as it is.
 */
using UnityEngine;
using DG.Tweening;

/*
   回転
   ・Instructions.
   　回転させたいGameObjectにアタッチする
*/
public class AutoRotate : MonoBehaviour
{
	public bool playOnAwake = true; // シーン開始時に自動的に回転するかどうか
	public float speed = 10f; // 1秒間に回転する角度
	private bool startAnimation = false; // アニメーションを開始するかどうか
	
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
	
	private void Update()
	{
		if (startAnimation == true)
		{
			// Scaling by Time.deltaTime keeps the rate independent of frame rate: at speed 10 and
			// 60 fps, each frame adds about 0.17 degrees.
			transform.Rotate(0, 0, speed * Time.deltaTime);
		}
	}
	
	/*
	 * 回転を開始する
	 */ 
	public void StartAnimation()
	{
		startAnimation = true;
	}

	/*
	 * 回転を停止する
	 */ 
	public void StopAnimation()
	{
		startAnimation = false;
		transform.Rotate(0, 0, 0);
	}
}
