/*
 * Scene-wide singleton front for sound. Awake clones the SoundController prefab from Resources,
 * and every method forwards to it. Defaults let callers write PlayBGM(index) to start a track at
 * once, or PlaySE(index) for a one-shot effect that leaves the BGM alone.
 */
using UnityEngine;

public class SoundManager : UniFramework.Generic.SingletonMonoBehaviour<SoundManager>
{
	private SoundController soundController;
	
	private readonly string SOUND_CONTROLLER_PREFAB_PATH = "prefabs/sound/SoundController";

	private void Awake()
	{
		// The controller is created as a child of this object, so both exist together; calls made
		// before Awake find soundController unset.
		soundController = Instantiate(
				Resources.Load<GameObject>(SOUND_CONTROLLER_PREFAB_PATH),
				this.transform)
			.GetComponent<SoundController>();
	}

	public void SetBGMVolume(float value)
	{
		this.soundController.SetBGMVolume(value);
	}

	public void SetSEVolume(float value)
	{
		this.soundController.SetSEVolume(value);
	}
	
	public void PlayBGM(BGMIndex index, bool playImmediately = true)
	{
		this.soundController.PlayBGM(index, playImmediately);
	}

	public void PlayCurrentBGM()
	{
		this.soundController.PlayCurrentBGM();
	}

	public void StopBGM()
	{
		this.soundController.StopBGM();
	}

	public void PauseBGM()
	{
		this.soundController.PauseBGM();
	}
	
	public void PlaySE(SEIndex index, bool stopBGM = false, bool pauseBGM = false, bool loop = false)
	{
		this.soundController.PlaySE(index, stopBGM, pauseBGM, loop);
	}

	public void StopLoopSE()
	{
		this.soundController.StopLoopSE();
	}
}
