/*
 * Pause popup for the puzzle scene that records how the player left it in resultType: NONE on
 * close, RETRY or RETIRE after a confirmation. Awake localizes the retire and retry labels and
 * wires all three buttons. Tapping retire or retry saves user data and opens a "CommonPopup" whose
 * callback sets the result and closes this popup. The Android back key first closes an open
 * how-to-play explanation, otherwise it falls back to the base behaviour.
 */
using UnityEngine;
using UniFramework;
using System.Collections.Generic;
using UnityEngine.UI;

public class PuzzlePauseController : BasePopupController
{
    [SerializeField] private Button closeButton;
    [SerializeField] private Button retireButton;
    [SerializeField] private Button retryButton;

    [SerializeField] private Text retireButtonText;
    [SerializeField] private Text retryButtonText;

    [HideInInspector]
    public bool BGMValueOnAwake = false;

    [HideInInspector]
    public bool SEValueOnAwake = false;

    [HideInInspector]
    public bool isHunterMode = false;

    [HideInInspector]
    public bool isDailyMission = false;

    /// <summary>
    /// Only the close button resets this to NONE; otherwise it keeps the last confirmed choice.
    /// </summary>
    public PuzzlePauseResultType resultType = PuzzlePauseResultType.NONE;

    public UserOptionHowToPlaySelectController howToPlayController;

    public enum PuzzlePauseResultType { NONE, RETRY, RETIRE };

    protected override void Awake()
    {
        base.Awake();

        retireButton.gameObject.SetActive(true);
        retireButtonText.text = SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.ButtonText, "Retire");

        retryButton.gameObject.SetActive(true);
        retryButtonText.text = SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.ButtonText, "Retry");

        ButtonCreator.CreateButton(retireButton, OnTapRetire);
        ButtonCreator.CreateButton(retryButton, OnTapRetry);
        // Only the close button passes true to CreateButton.
        ButtonCreator.CreateButton(closeButton, OnTapClose, true);
    }

    public override void OnOpen(Dictionary<string, object> arguments)
    {
        OpenPopup(arguments);
    }

    void OnRetire()
    {
        // Runs only as the confirmation callback, so the result is set before ClosePopup.
        resultType = PuzzlePauseResultType.RETIRE;
        ClosePopup();
    }

    void OnTapRetire()
    {
        Dictionary<string, object> args = Common.GetRetirePopupDictionary(null, OnRetire, isHunterMode, isDailyMission);
        // Data is saved on the tap itself, before the player confirms.
        SingletonMonoBehaviour<UserDataManager>.Instance.SaveUserData();
        Popup("CommonPopup", args);
    }


    void OnRetry()
    {
        resultType = PuzzlePauseResultType.RETRY;
        ClosePopup();
    }

    void OnTapRetry()
    {
        Dictionary<string, object> args = Common.GetRetryPopupDictionary(null, OnRetry, isHunterMode, isDailyMission);
        SingletonMonoBehaviour<UserDataManager>.Instance.SaveUserData();
        Popup("CommonPopup", args);
    }

    void OnTapClose()
    {
        resultType = PuzzlePauseResultType.NONE;
        ClosePopup();
    }

    public void HideRetryButton()
    {
        retryButton.gameObject.SetActive(false);
        // With retry hidden, retire moves to x = -66 and keeps its y, read from localPosition
        // rather than anchoredPosition.
        retireButton.GetComponent<RectTransform>().anchoredPosition
            = new Vector2(-66, retireButton.transform.localPosition.y);

    }

    public override void OnAndroidBackKey()
    {
        // An active explanation is closed instead of the pause popup; the null check covers a
        // missing how-to-play controller.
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
