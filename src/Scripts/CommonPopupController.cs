/*
 * Opens a generic popup from a dictionary of arguments, filling the title and message when their
 * keys are present and wiring buttons from parallel arrays of labels and callbacks. A single label
 * uses button1; two labels use selectable2Buttons, more use selectable3Buttons. Each wired button
 * plays the tap sound, closes the popup and then runs its callback if it is not null. Finally a
 * default x scale of 1 is added to the arguments before they are handed to OpenPopup.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniFramework.Generic;
using System;

public class CommonPopupController : BasePopupController
{
    // Common
    public const string PARAM_TITLE_STRING = "title";
    public const string PARAM_MESSAGE_STRING = "message";
    public const string PARAM_BUTTON_TEXT_STRING_ARRAY = "buttonText";
    public const string PARAM_BUTTON_ACTION_ARRAY = "buttonAction";

    // Child components
    public Text title;
    public Text message;
    public Button button1;
    public Button[] selectable2Buttons;
    public Button[] selectable3Buttons;

    public override void OnOpen(Dictionary<string, object> arguments)
    {
        if (arguments != null)
        {
            // Common
            if (arguments.ContainsKey(PARAM_TITLE_STRING))
            {
                title.text = (string)arguments[PARAM_TITLE_STRING];
            }

            if (arguments.ContainsKey(PARAM_MESSAGE_STRING))
            {
                message.text = (string)arguments[PARAM_MESSAGE_STRING];
            }

            // Buttons are wired only when both arrays are supplied; they must be string[] and
            // Action[], and the action array must be at least as long as the label array, since
            // both are read by the same index.
            if (arguments.ContainsKey(PARAM_BUTTON_TEXT_STRING_ARRAY) && arguments.ContainsKey(PARAM_BUTTON_ACTION_ARRAY))
            {
                int i = 0;
                Text buttonText;
                string[] buttonTextArr = arguments[PARAM_BUTTON_TEXT_STRING_ARRAY] as string[];
                Action[] buttonActions = arguments[PARAM_BUTTON_ACTION_ARRAY] as Action[];
                switch (buttonTextArr.Length)
                {
                    case 1:
                        button1.gameObject.SetActive(true);
                        buttonText = button1.GetComponentInChildren<Text>();
                        buttonText.text = buttonTextArr[i];
                        Action act1 = buttonActions[i];
                        button1.onClick.AddListener(() =>
                        {
                            SoundManager.Instance.PlaySE(SEIndex.ButtonTap);
                            ClosePopup();
                            if (act1 != null)
                            {
                                act1();
                            }
                        });
                        break;

                    // Also reached with zero labels, in which case the loop activates nothing; the
                    // label count must not exceed the chosen button array's length.
                    default:
                        Button[] selectButtons = selectable2Buttons;
                        if (buttonTextArr.Length > 2)
                            selectButtons = selectable3Buttons;

                        foreach (var item in buttonTextArr)
                        {
                            Button selectBtn = selectButtons[i];
                            selectBtn.gameObject.SetActive(true);
                            buttonText = selectBtn.GetComponentInChildren<Text>();
                            buttonText.text = item;
                            Action act2 = buttonActions[i];
                            selectBtn.onClick.AddListener(() =>
                            {
                                SoundManager.Instance.PlaySE(SEIndex.ButtonTap);
                                ClosePopup();
                                if (act2 != null)
                                {
                                    act2();
                                }
                            });
                            i++;
                        }
                        break;
                }
            }
        }

        // Add requires arguments to be non-null and not already contain this key.
        arguments.Add(PARAM_DEFAULT_X_SCALE, 1f);
        OpenPopup(arguments);
    }
}
