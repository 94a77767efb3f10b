/*
 * Destroys its GameObject once duration seconds of scaled time, summed from Time.deltaTime each
 * frame, have passed; a timeScale of 0 pauses the countdown.
 */
using UnityEngine;

/*
   指定した時間後に消滅
   ・Instructions.
   　消滅させたいGameObjectにアタッチする
*/
public class DestroyOnTime : MonoBehaviour
{
	public float duration = 1.0F; // 消滅するまでの時間(秒)
	private float currentTime = 0.0F;
	
	/////////////////////////////////////////////////
	// private functions
	/////////////////////////////////////////////////
	void Update()
	{
		currentTime += Time.deltaTime;	
		if (currentTime >= duration)
		{
			Destroy(gameObject);
		}
	}
}
