/*
 * One numbered button in the how-to-play list: it shows a localized title and hands its stage
 * identifier to the callback when clicked.
 */
using UnityEngine;
using UnityEngine.UI;
using UniFramework.Generic;

public class HowToPlaySelectButton : MonoBehaviour {
    // Public Data
    public Text titleText;

    // Private Data
    private string identifier;
    private System.Action<string> callback;

    // Button Title Format
    private readonly string buttonTitleBase = "{0}.  {1}";

    public void SetButtonData(int index, string identifier, System.Action<string> callback) {
        this.identifier = identifier;
        this.callback = callback;

        // For example, index 3 and the title 'Basics' give '3.  Basics', with two spaces after the
        // period.
        titleText.text = string.Format(buttonTitleBase, index, SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.HowToPlayText, identifier));
    }

    public void OnClick() {
        callback(identifier);
    }
}
