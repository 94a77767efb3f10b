/*
 * Fills and opens an item-received popup. A title template is filled with the caller's title, and
 * a message text or a default image is shown depending on whether a message was passed. The OK
 * button is localized and handed to ButtonCreator with ClosePopup, and a sound effect plays when
 * the popup opens.
 */
using UnityEngine;
using UnityEngine.UI;
using UniFramework;
using UniFramework.Generic;
using System.Collections.Generic;

public class ItemGetPopupController : BasePopupController
{
    public const string PARAM_TITLE_STRING = "title";
    public const string PARAM_MESSAGE_STRING = "message";

    public Text title;
    public Text message;
    public Image image;
    public Button button;

    public override void OnOpen(Dictionary<string, object> arguments)
    {
        // With null arguments no text or button is set up, but the popup still opens and the sound
        // still plays.
        if (arguments != null)
        {
            if (arguments.ContainsKey(PARAM_TITLE_STRING))
            {
                // The localized "Title" text is used as a format string, so the caller's title
                // fills its placeholder.
                title.text = string.Format(SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.ItemGetSceneText, "Title"), (string)arguments[PARAM_TITLE_STRING]);
            }
            else
            {
                title.text = SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.ItemGetSceneText, "Default_Title");
            }
            if (arguments.ContainsKey(PARAM_MESSAGE_STRING))
            {
                message.gameObject.SetActive(true);
                message.text = (string)arguments[PARAM_MESSAGE_STRING];
            }
            else
            {
                // The image is shown only when no message is given, so exactly one of the message
                // or the image is switched on.
                image.gameObject.SetActive(true);
            }

            Text text = button.GetComponentInChildren<Text>();
            text.text = SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.ButtonText, "OK");

            ButtonCreator.CreateButton(button, ClosePopup);
        }

        OpenPopup(arguments);

        /* SE */
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SEIndex.ItemGet, false, true, false);
    }

}
