/*
 * On the first Update, finds the SpriteStudio root under this GameObject, registers AnimEnd as the
 * play-end callback and starts playback; the null check keeps this setup to a single run.
 */
using UnityEngine;

public class DestroySpriteAnimation : MonoBehaviour
{
	private Script_SpriteStudio_Root ScriptRoot = null;

	private void Start()
	{
	}
	private void Update()
	{
		if (null == ScriptRoot)
		{
			ScriptRoot = Library_SpriteStudio.Utility.Parts.RootGetChild(gameObject);
			ScriptRoot.FunctionPlayEnd = AnimEnd;
			ScriptRoot.AnimationPlay(0, 1, 0, 1.0f, Script_SpriteStudio_Root.PlayStyle.NO_CHANGE, "", int.MinValue, "", int.MaxValue);
		}
	}
	public bool AnimEnd(Script_SpriteStudio_Root InstanceRoot, GameObject ObjectControl)
	{
		return false;
	}
}
