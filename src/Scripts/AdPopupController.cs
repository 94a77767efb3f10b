/*
 * Popup that offers a reward for watching an ad. OnOpen takes the ad item, the name of the
 * requesting scene and an optional close callback from its arguments. It fills the title, message
 * and icon, choosing between the coin and item lookups, then wires the buttons and opens. A watch
 * request goes to AdsManager, which calls EndAdWatch when it finishes. That shows the loading view
 * and reports to the server, whose completion calls EndAdUpdate to hide loading, run the callback
 * and close. Closing with the close button skips the callback.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniFramework.Generic;
using System;

public class AdPopupController : BasePopupController
{
    // Common
    public const string PARAM_AD_INFO = "AdInfo";
    public const string PARAM_SCENE_NAME_REQUESTS = "sceneNameRequests";
    public const string PARAM_ON_CLOSE_CALLBACK = "OnCloseCallback";

    private AdItemInfo adItemInfo;
    private string sceneNameRequestsAd;
    private Action callback;

    /// <summary>
    /// Set only in EndAdWatch, so the close callback runs only after the full watch-and-report
    /// path, never on a plain close.
    /// </summary>
    private bool watchedAll = false;

    // Child components
    public Text title;
    public Text message;
    public Text watchButtonText;
    public Image icon;
    public Button watchButton;
    public Button closeButton;
    public GameObject loading;

    public override void OnOpen(Dictionary<string, object> arguments)
    {
        if (arguments != null)
        {
            // Common
            if (arguments.ContainsKey(PARAM_AD_INFO))
            {
                adItemInfo = arguments[PARAM_AD_INFO] as AdItemInfo;
            }

            if (arguments.ContainsKey(PARAM_SCENE_NAME_REQUESTS))
            {
                sceneNameRequestsAd = (string)arguments[PARAM_SCENE_NAME_REQUESTS];
            }

            if (arguments.ContainsKey(PARAM_ON_CLOSE_CALLBACK))
            {
                callback = arguments[PARAM_ON_CLOSE_CALLBACK] as Action;
            }
        }

        title.text = TextManager.Instance.GetText(LocalizedTextType.AdSceneText, "Title");
        string adItemName = string.Empty;
        Sprite icon = null;
        // The ad item must have been passed under PARAM_AD_INFO as an AdItemInfo, otherwise this
        // dereference throws. Coin rewards look up their name by the integer value of
        // UserResourceItem.Coin; all other types use the ad item id for both the name and the
        // icon.
        if (adItemInfo.adItemType == AdItemType.Coin)
        {
            adItemName = TextManager.Instance.GetText(LocalizedTextType.UserResourceItemName, ((int)UserResourceItem.Coin).ToString());
            icon = MasterDataManager.Instance.GetCoinIcon();
        }
        else
        {
            adItemName = TextManager.Instance.GetText(LocalizedTextType.ItemName, adItemInfo.adItemId.ToString());
            icon = MasterDataManager.Instance.GetItemIcon(adItemInfo.adItemId);
        }

        this.icon.sprite = icon;
        // The localized template gets the item name as argument 0 and the amount as argument 1.
        message.text = string.Format(TextManager.Instance.GetText(LocalizedTextType.AdSceneText, "Message"), adItemName, adItemInfo.adItemAmount);
        watchButtonText.text = TextManager.Instance.GetText(LocalizedTextType.ButtonText, "WatchAd");

        ButtonCreator.CreateButton(watchButton, OnClickWatchAd);
        ButtonCreator.CreateButton(closeButton, ClosePopup, true);

        OpenPopup(arguments);
    }

    private void OnClickWatchAd()
    {
        // When no ad can be requested, a common error popup is shown on top and this popup stays
        // open.
        if (AdsManager.Instance.CanRequestAds())
        {
            // EndAdWatch is handed over as the completion, together with this popup and the
            // requesting scene name.
            AdsManager.Instance.RequestAd(adItemInfo.adItemType, EndAdWatch, this, sceneNameRequestsAd);
        }
        else
        {
            Dictionary<string, object> arguments = Common.GetAdWatchErrorDictionary(null);
            Popup("CommonPopup", arguments);
        }
    }

    private void EndAdWatch()
    {
        watchedAll = true;
        loading.SetActive(true);
        AdsManager.Instance.SendAdConditionToServer(adItemInfo.adItemType, EndAdUpdate);
    }

    /// <summary>
    /// Runs as the completion of the server update, so the loading view covers the time between the
    /// watch ending and the server answering.
    /// </summary>
    private void EndAdUpdate()
    {
        loading.SetActive(false);
        if (watchedAll && callback != null)
        {
            callback.Invoke();
        }
        ClosePopup();
    }
}
