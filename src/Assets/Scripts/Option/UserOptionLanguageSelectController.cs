/*
 * Links each language button to this controller and forwards a chosen language to the option
 * controller's back-to-title confirmation.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UniFramework.Generic;

public class UserOptionLanguageSelectController : MonoBehaviour
{
    // Public Datas
    public UserOptionController userOptionController;
    public List<LanguageSelectObject> selectableLanguageList;
    public Text backButtonText;

    void Awake() {
        int count = 0;

        foreach (LanguageSelectObject o in selectableLanguageList) {
            // Each button's index is its position in the list, which OnClickLanguage uses to look
            // up its language type.
            o.languageSelectController = this;
            o.index = count;
            count++;
        }

        backButtonText.text = SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.ButtonText, "Back");
    }

    public void OnClickLanguage(int index)
    {
        SoundManager.Instance.PlaySE(SEIndex.ButtonTap);
        userOptionController.ConfirmBackToTitle(selectableLanguageList[index].languageType);

    }
}
