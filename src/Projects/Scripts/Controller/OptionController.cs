/*
 * Runs an options popup whose close button is wired when it opens. A language change first shows a
 * confirmation popup, and its "Yes" action saves the chosen language, sets changedLanguage and
 * closes. The pending language waits in a field between the request and the save.
 */
using System.Collections.Generic;
using UniFramework.Audio;
using UniFramework.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OptionController : BasePopupController
{
	public Button closeButton;
	public UserOptionHowToPlaySelectController howToPlayController;

	[HideInInspector]
	public bool changedLanguage;
	[HideInInspector]
	public bool BGMValueOnAwake;
	[HideInInspector]
	public bool SEValueOnAwake;

	private LanguageType languageTypeToChange;

	public override void OnOpen(Dictionary<string, object> arguments)
	{
		OpenPopup(arguments);

		ButtonCreator.CreateButton(closeButton, OnClickClose, true);
	}

	public void ConfirmBackToTitle(LanguageType languageType)
	{
		// Kept in a field because GoBackToTitle later runs as a button callback that takes no
		// arguments.
		languageTypeToChange = languageType;

		// buttonAction pairs with buttonText by index: "No" gets a null action, "Yes" calls
		// GoBackToTitle.
		Dictionary<string, object> args = new Dictionary<string, object>()
		{
			{ "title", SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.OptionSceneText, "Back_To_Title_Caution") },
			{ "message", SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.OptionSceneText, "Back_To_Title_Message") },
			{ "buttonText", new string[]
				{ SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.ButtonText, "No"),
				  SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.ButtonText, "Yes")
				} 
			},
			{ "buttonAction", new System.Action[]
				{ null,
				  GoBackToTitle
				}
			},
		};

		Popup("CommonPopup", args);
	}

	public void GoBackToTitle()
	{
		SingletonMonoBehaviour<UserDataManager>.Instance.SetLanguageOption(languageTypeToChange);
		SingletonMonoBehaviour<UserDataManager>.Instance.SaveUserData();

		changedLanguage = true;
		ClosePopup();
	}

	private void OnClickClose()
	{
		ClosePopup();
	}

	public override void OnAndroidBackKey()
	{
		// With no how-to-play controller, or its explanation hidden, the back key goes to the base
		// popup handling; otherwise it closes only the explanation.
		if (howToPlayController != null && howToPlayController.explainController.gameObject.activeInHierarchy)
		{
			howToPlayController.explainController.OnClose();
		}
		else
		{
			base.OnAndroidBackKey();
		}
	}

}
