/*
 * Shows one Image of switchImages at a time, moving to the next every switchInterval seconds and
 * wrapping back to the first. Play shows element 0 and starts the timer checked in Update, so the
 * array needs at least one entry; Stop, which also runs on disable, hides every image and resets
 * the counter and timer.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;

/*
   イメージ連続切り替え
   ・Instructions.
   　切り替えたいイメージに設定されているImageコンポーネントが設定されたGameObjectにアタッチする
   　該当GameObjectをアタッチする
   　切り替えたい順番にImageコンポーネントを登録して使用する
*/
public class AutoImageSwitch : MonoBehaviour
{
	public Image[] switchImages; // イメージのImageコンポーネント配列
	public bool playOnAwake = true; // シーン開始時に自動的に開始するかどうか
	public bool playOnEnable = true; // OnEnabledのタイミングで開始するかどうか
	public float switchInterval = 1.0F; // 切り替え速度(秒)
	private bool startSwitch = false;
	/// <summary>
	/// Starts at 1 because Play already shows element 0; with three images, each interval then
	/// shows 1, 2, 0, 1 in turn.
	/// </summary>
	private int currentIndex = 1;
	private float timer = 0.0f;
	
	/////////////////////////////////////////////////
	// private functions
	/////////////////////////////////////////////////
	
	private void Awake()
	{
		if (playOnAwake == true)
		{
			Play();
		}		
	}
	
	private void Update () {
		if (startSwitch == true)
		{
			timer += Time.deltaTime;
			if (timer >= switchInterval)
			{
				timer = 0.0f;
				if (currentIndex > switchImages.Length - 1)
				{
					currentIndex = 0;
				}
				for (int i = 0; i < switchImages.Length; i++)
				{
					switchImages[i].enabled = (i == currentIndex);
				}
				++currentIndex;
			}
		}
	}
	
	private void OnEnable()
	{
		if (playOnEnable == true)
		{
			Play();
		}
	}
	
	private void OnDisable()
	{
		Stop();
	}
	
	public void Play()
	{
		switchImages[0].enabled = true;
		startSwitch = true;
	}
	
	public void Stop()
	{
		startSwitch = false;
		currentIndex = 1;
		foreach (Image image in switchImages)
		{
			image.enabled = false;
		}
		timer = 0.0f;
	}
}
