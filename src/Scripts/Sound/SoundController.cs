/*
 * Plays one BGM track and sound effects through seven group AudioSources. bgmCurrentIndex holds
 * the loaded track, and None means stopped. PlaySE maps an SEIndex to a group source and clip and
 * restarts that source, so effects in the same group cut each other off. It can also stop the BGM
 * or pause it. A paused BGM is left to Update, which polls the effect's source and starts the BGM
 * again when that source stops playing. The last looping effect's source is kept so StopLoopSE can
 * end it.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoundController : MonoBehaviour
{
	public BGMControl bgmControl;
	public SEControl seControl;

	/// <summary>
	/// Set only by PlaySE with pauseBGM. A looping effect never stops playing, so the BGM stays
	/// paused until StopLoopSE.
	/// </summary>
	private AudioSource restartBGMCheckTarget;
	private AudioSource loopSEAudioSource;
	/// <summary>
	/// Each group enum's values are positions in that group's seGroupClips array, so clips must be
	/// set in the inspector in this order.
	/// </summary>
	private enum SEGroup1Index
	{
		GameOver,
		GameClear,
		ResultSuccess,
		ResultFailed,
		PuzzleTowerCollapse,
		HunterAppear,
		HunterAttack,
		HunterSuccess,
		GameStart,
	}

	private enum SEGroup2Index
	{
		ButtonTap,
		CloseButtonTap,
		Scroll,
		ItemGet,
	}

	private enum SEGroup3Index
	{
		PuzzleBlockMove,
		PuzzleBlockDestroy,
	}

	private enum SEGroup4Index
	{
		PuzzleIngredientBlockDestroy,
	}

	private enum SEGroup5Index
	{
		CreateItem,
	}

	private enum SEGroup6Index
	{
		Bomb,
		LockStart,
		LockEnd,
		Mitten,
	}

	private enum SEGroup7Index
	{
		StopWatch,
	}

	void Update()
	{
		// The target is cleared before StartBGM so the restart happens once. If StopBGM ran
		// meanwhile, the index is None and StartBGM does nothing.
		if ((restartBGMCheckTarget != null) && !restartBGMCheckTarget.isPlaying)
		{
			restartBGMCheckTarget = null;
			this.StartBGM();
		}
	}

	public void SetBGMVolume(float value)
	{
		bgmControl.bgmAudioSource.volume = value;
	}
	
	public void SetSEVolume(float value)
	{
		// Only sources in seAudioSources get the volume; a group source changes only if it is also
		// in that array.
		foreach (AudioSource se in seControl.seAudioSources)
		{
			se.volume = value;
		}
	}
	
	public void PlayBGM(BGMIndex index, bool playImmediately)
	{
		if (index == BGMIndex.None)
		{
			return;
		}

		this.PlayBGMAudio((int)index, playImmediately);
	}

	private void PlayBGMAudio(int index, bool playImmediately)
	{

		// The condition means "not playing, or a different track". Asking for the track already
		// playing does nothing, so it doesn't restart; a paused track counts as not playing.
		if ((!bgmControl.bgmAudioSource.isPlaying) || (bgmControl.bgmAudioSource.isPlaying && bgmControl.bgmCurrentIndex != index))
		{
			bgmControl.bgmCurrentIndex = index;		
			bgmControl.bgmAudioSource.Stop();
			// BGMIndex values are used directly as positions in bgmClips; PlayBGM keeps None out.
			bgmControl.bgmAudioSource.clip = bgmControl.bgmClips[index];
			
			// With playImmediately false, the clip is loaded and the index set but stays silent
			// until StartBGM runs, e.g. via PlayCurrentBGM.
			if (playImmediately) {
				this.StartBGM();
			}
		}
	}

	private void StartBGM()
	{
		if (bgmControl.bgmCurrentIndex == (int)BGMIndex.None)
		{
			return;
		}

		bgmControl.bgmAudioSource.Play();
	}

	public void PlayCurrentBGM()
	{
		// After StopBGM the index is None, so PlayBGM returns without playing anything.
		this.PlayBGM((BGMIndex)bgmControl.bgmCurrentIndex, true);
	}

	public void StopBGM()
	{
		bgmControl.bgmAudioSource.Stop();
		// Setting None stops Update's restart and PlayCurrentBGM from bringing this track back.
		bgmControl.bgmCurrentIndex = (int)BGMIndex.None;
	}
	
	public void PauseBGM()
	{
		// bgmCurrentIndex is kept, so StartBGM or PlayCurrentBGM can play this track again.
		bgmControl.bgmAudioSource.Pause();
	}

	public void PlaySE(SEIndex index, bool stopBGM, bool pauseBGM, bool loop)
	{
		AudioSource se = null;
		AudioClip clip = null;

		// An SEIndex with no case leaves se null, and the guard below plays nothing.
		switch (index)
		{
			case SEIndex.GameOver:
				se = seControl.seGroup1.seGroupAudioSource;
				clip = seControl.seGroup1.seGroupClips[(int)SEGroup1Index.GameOver];
				break;
			case SEIndex.GameClear:
				se = seControl.seGroup1.seGroupAudioSource;
				clip = seControl.seGroup1.seGroupClips[(int)SEGroup1Index.GameClear];
				break;
			case SEIndex.ResultSuccess:
				se = seControl.seGroup1.seGroupAudioSource;
				clip = seControl.seGroup1.seGroupClips[(int)SEGroup1Index.ResultSuccess];
				break;
			case SEIndex.ResultFailed:
				se = seControl.seGroup1.seGroupAudioSource;
				clip = seControl.seGroup1.seGroupClips[(int)SEGroup1Index.ResultFailed];
				break;
			case SEIndex.PuzzleTowerCollapse:
				se = seControl.seGroup1.seGroupAudioSource;
				clip = seControl.seGroup1.seGroupClips[(int)SEGroup1Index.PuzzleTowerCollapse];
				break;
			case SEIndex.HunterAppear:
				se = seControl.seGroup1.seGroupAudioSource;
				clip = seControl.seGroup1.seGroupClips[(int)SEGroup1Index.HunterAppear];
				break;
			case SEIndex.HunterAttack:
				se = seControl.seGroup1.seGroupAudioSource;
				clip = seControl.seGroup1.seGroupClips[(int)SEGroup1Index.HunterAttack];
				break;
			case SEIndex.HunterSuccess:
				se = seControl.seGroup1.seGroupAudioSource;
				clip = seControl.seGroup1.seGroupClips[(int)SEGroup1Index.HunterSuccess];
				break;
			case SEIndex.GameStart:
				se = seControl.seGroup1.seGroupAudioSource;
				clip = seControl.seGroup1.seGroupClips[(int)SEGroup1Index.GameStart];
				break;
			case SEIndex.ButtonTap:
				se = seControl.seGroup2.seGroupAudioSource;
				clip = seControl.seGroup2.seGroupClips[(int)SEGroup2Index.ButtonTap];
				break;
			case SEIndex.CloseButtonTap:
				se = seControl.seGroup2.seGroupAudioSource;
				clip = seControl.seGroup2.seGroupClips[(int)SEGroup2Index.CloseButtonTap];
				break;
			case SEIndex.Scroll:
				se = seControl.seGroup2.seGroupAudioSource;
				clip = seControl.seGroup2.seGroupClips[(int)SEGroup2Index.Scroll];
				break;
			case SEIndex.ItemGet:
				se = seControl.seGroup2.seGroupAudioSource;
				clip = seControl.seGroup2.seGroupClips[(int)SEGroup2Index.ItemGet];
				break;
			case SEIndex.PuzzleBlockMove:
				se = seControl.seGroup3.seGroupAudioSource;
				clip = seControl.seGroup3.seGroupClips[(int)SEGroup3Index.PuzzleBlockMove];
				break;
			case SEIndex.PuzzleBlockDestroy:
				se = seControl.seGroup3.seGroupAudioSource;
				clip = seControl.seGroup3.seGroupClips[(int)SEGroup3Index.PuzzleBlockDestroy];
				break;
			case SEIndex.PuzzleIngredientBlockDestroy:
				se = seControl.seGroup4.seGroupAudioSource;
				clip = seControl.seGroup4.seGroupClips[(int)SEGroup4Index.PuzzleIngredientBlockDestroy];
				break;
			case SEIndex.CreateItem:
				se = seControl.seGroup5.seGroupAudioSource;
				clip = seControl.seGroup5.seGroupClips[(int)SEGroup5Index.CreateItem];
				break;
			case SEIndex.Bomb:
				se = seControl.seGroup6.seGroupAudioSource;
				clip = seControl.seGroup6.seGroupClips[(int)SEGroup6Index.Bomb];
				break;
			case SEIndex.LockStart:
				se = seControl.seGroup6.seGroupAudioSource;
				clip = seControl.seGroup6.seGroupClips[(int)SEGroup6Index.LockStart];
				break;
			case SEIndex.LockEnd:
				se = seControl.seGroup6.seGroupAudioSource;
				clip = seControl.seGroup6.seGroupClips[(int)SEGroup6Index.LockEnd];
				break;
			case SEIndex.Mitten:
				se = seControl.seGroup6.seGroupAudioSource;
				clip = seControl.seGroup6.seGroupClips[(int)SEGroup6Index.Mitten];
				break;
			case SEIndex.StopWatch:
				se = seControl.seGroup7.seGroupAudioSource;
				clip = seControl.seGroup7.seGroupClips[(int)SEGroup7Index.StopWatch];
				break;
		}

		if ((se != null) && (clip != null))
		{
			// Stopping first cuts off any effect still playing on this shared group source before
			// its clip is swapped.
			se.Stop();
			se.clip = clip;
			se.loop = loop;
			se.Play();

			// stopBGM wins when both flags are set; pauseBGM is then ignored and nothing is
			// scheduled for restart.
			if (stopBGM)
			{
				this.StopBGM();
			} else if (pauseBGM)
			{
				restartBGMCheckTarget = se;
				this.PauseBGM();
			}

			// Only the most recent looping source is remembered, and StopLoopSE stops that one.
			if (loop)
			{
				loopSEAudioSource = se;
				loopSEAudioSource.loop = true;
			}
		}
	}

	public void StopLoopSE()
	{
		if (loopSEAudioSource != null)
		{
			loopSEAudioSource.loop = false;
			loopSEAudioSource.Stop();
			loopSEAudioSource = null;
		}
	}
}

[System.Serializable]
public class BGMControl
{
	public AudioSource bgmAudioSource;
	public AudioClip[] bgmClips;
	/// <summary>
	/// Starts as None; only PlayBGMAudio and StopBGM change it.
	/// </summary>
	[HideInInspector]
	public int bgmCurrentIndex = (int)BGMIndex.None;
}

[System.Serializable]
public class SEControl
{
	/// <summary>
	/// Used only by SetSEVolume; the groups below hold the sources that actually play.
	/// </summary>
	public AudioSource[] seAudioSources;
	public SEGroup seGroup1;
	public SEGroup seGroup2;
	public SEGroup seGroup3;
	public SEGroup seGroup4;
	public SEGroup seGroup5;
	public SEGroup seGroup6;
	public SEGroup seGroup7;
}

[System.Serializable]
public class SEGroup
{
	public AudioSource seGroupAudioSource;
	public AudioClip[] seGroupClips;
}
