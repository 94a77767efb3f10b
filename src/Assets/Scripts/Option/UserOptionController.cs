/*
 * Drives the options panel: BGM and SE toggles that save each change at once, the language row
 * with its flag icon, and a sliding base that moves aside to reveal the language or how-to-play
 * list. Awake reads the saved options and reports the starting toggle values to whichever of the
 * option or pause controller is set. It then lays out the panel. Both slide handlers share one
 * tweener, so a new slide is refused while one is playing.
 */
using UnityEngine;
using UnityEngine.UI;
using UniFramework.Generic;
using DG.Tweening;

public class UserOptionController : MonoBehaviour {
    // Public Datas
    public OptionController optionController;
    public PuzzlePauseController pauseController;

    public Toggle BGMToggleOn;
    public Toggle BGMToggleOff;
    public Toggle SEToggleOn;
    public Toggle SEToggleOff;

    public GameObject languageGroup;
    public Image countryIcon;
    public Text languageButtonText;
    public Text howToPlayButtonText;

    public Transform howToPlayTransform;
    public Transform optionBase;
    public GameObject languageSelect;
    public GameObject howToPlayList;

    // Private Datas
    private Tweener tween;

    // Country Index
    private readonly int JAPANESE_FLAG_ID = 8;
    private readonly int ENGLISH_FLAG_ID = 1;
    private readonly int KOREAN_FLAG_ID = 9;

    // 言語選択ボタンを表示するかどうか
    public bool showLanguageSelect = true;

    void Awake()
    {
        UserOptionInfo optionInfo = SingletonMonoBehaviour<UserDataManager>.Instance.GetUserInfo().userOptionInfo;

        // isOn is set before AddListener so that the initial value does not trigger the tap sound
        // or a save. Only the On toggles get listeners.
        BGMToggleOn.isOn = optionInfo.playBGM;
        BGMToggleOn.onValueChanged.AddListener(OnBGMValueChanged);
        BGMToggleOff.isOn = !optionInfo.playBGM;

        // The option controller takes precedence; the pause controller gets the values only when
        // the option controller is not assigned.
        if (optionController != null) optionController.BGMValueOnAwake = optionInfo.playBGM;
        else if (pauseController != null) pauseController.BGMValueOnAwake = optionInfo.playBGM;

        SEToggleOn.isOn = optionInfo.playSE;
        SEToggleOn.onValueChanged.AddListener(OnSEValueChanged);
        SEToggleOff.isOn = !optionInfo.playSE;

        if (optionController != null) optionController.SEValueOnAwake = optionInfo.playSE;
        else if (pauseController != null) pauseController.SEValueOnAwake = optionInfo.playSE;

        languageGroup.SetActive(showLanguageSelect);
        if (showLanguageSelect) {
            int index;
            // Maps the language to a flag id for GetCountryFlagIcon: Japanese 8, English 1, Korean
            // 9. Any other language falls back to the Japanese flag.
            switch (SingletonMonoBehaviour<UserDataManager>.Instance.GetCurrentLanguage())
            {
                case LanguageType.Japanese: index = JAPANESE_FLAG_ID; break;
                case LanguageType.English: index = ENGLISH_FLAG_ID; break;
                case LanguageType.Korean: index = KOREAN_FLAG_ID; break;
                default: index = JAPANESE_FLAG_ID; break;
            }
            countryIcon.sprite = SingletonMonoBehaviour<MasterDataManager>.Instance.GetCountryFlagIcon(index);
            languageButtonText.text = SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.ButtonText, "Language");
        }
        else {
            // 非表示の場合
            howToPlayTransform.localPosition = new Vector2(howToPlayTransform.localPosition.x, languageGroup.transform.localPosition.y);
        }

        howToPlayButtonText.text = SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.ButtonText, "HowToPlay");
    }

    public void OnBGMValueChanged(bool on) {
        SoundManager.Instance.PlaySE(SEIndex.ButtonTap);
        SingletonMonoBehaviour<UserDataManager>.Instance.SetBGMOption(on);
        SingletonMonoBehaviour<UserDataManager>.Instance.SaveUserData();
    }

    public void OnSEValueChanged(bool on) {
        SoundManager.Instance.PlaySE(SEIndex.ButtonTap);
        SingletonMonoBehaviour<UserDataManager>.Instance.SetSEOption(on);
        SingletonMonoBehaviour<UserDataManager>.Instance.SaveUserData();
    }

    public void OnClickLanguage(bool showLanguageList) {
        // The shared tweener blocks a new slide while one is still moving.
        if (tween != null && tween.IsPlaying())
            return;

        SoundManager.Instance.PlaySE(SEIndex.ButtonTap);
        // Slides to x -733 to show the list and back to 17 to hide it, over 0.2 s. The list is
        // activated at the start of a slide in and deactivated only after a slide out completes,
        // so it stays visible while moving.
        this.tween = optionBase.DOLocalMoveX(showLanguageList ? -733 : 17, 0.2f).SetEase(Ease.Linear).OnStart(()=> {
            if (showLanguageList) {
                languageSelect.SetActive(true);
            }
        }).OnComplete(()=> {
            if (!showLanguageList) {
                languageSelect.SetActive(false);
            }
        });
    }

    // 言語選択後の確認
    public void ConfirmBackToTitle(LanguageType languageType) {
        optionController.ConfirmBackToTitle(languageType);
    }

    // How To Play ボタンが押されたとき
    public void OnClickHowToPlay(bool showHowToPlayList)
    {
        if (tween != null && tween.IsPlaying())
            return;

        SoundManager.Instance.PlaySE(SEIndex.ButtonTap);
        // Unlike the language slide, SetUpdate(true) makes this tween ignore Time.timeScale, so it
        // still runs while the game is paused.
        this.tween = optionBase.DOLocalMoveX(showHowToPlayList ? -733 : 17, 0.2f).SetEase(Ease.Linear).SetUpdate(true).OnStart(() => {
            if (showHowToPlayList)
            {
                howToPlayList.SetActive(true);
            }
        }).OnComplete(() =>
        {
            if (!showHowToPlayList)
            {
                howToPlayList.SetActive(false);
            }
        });
    }
}
