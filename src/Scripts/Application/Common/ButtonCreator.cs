/*
 * Binds a Button to a callback through a UniRx subscription and plays a tap sound on every click.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniFramework.Generic;

/// <summary>
/// ボタンを作るだけの人(system.actionかcloseにいろいろ入れてます)
/// </summary>
public class ButtonCreator
{
	public static void CreateButton(Button btn, Action callback, bool close = false)
	{
		// Without this clear, repeated calls on one button would stack handlers and fire them all.
		btn.onClick.RemoveAllListeners();
		btn.onClick.AsObservable()
			.Subscribe(_ =>
			{
				// With close set, the close sound plays; otherwise the normal tap sound plays.
				// Either sound plays even when callback is null.
				if (close)
				{
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SEIndex.CloseButtonTap);
				} else {
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SEIndex.ButtonTap);
				}
				if (callback != null)
				{
					callback();
				}
			});
	}
}
