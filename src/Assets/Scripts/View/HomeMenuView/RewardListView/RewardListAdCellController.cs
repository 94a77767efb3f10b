/*
 * Fills the reward list cell that offers an ad: the localized button, title and detail texts, and
 * the reward's item amount and icon. It then runs the given callback when the watch-ad button is
 * clicked.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using UniFramework.Generic;

public class RewardListAdCellController : MonoBehaviour {

    // Public Data
    public Button watchAdButton;
    public Text watchAdButtonText;
    public Text titleText;
    public Text detailText;
    public Text itemAmountText;
    public Image itemIcon;

    // Private Data
    private System.Action callback;

    // リワードの情報はハードコードする
    private readonly string ITEM_AMOUNT_FORMAT = "x{0}";

    public void SetRewardAd(System.Action callback) {
        this.callback = callback;

        ButtonCreator.CreateButton(watchAdButton, this.OnClickWatchAd);
        watchAdButtonText.text = SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.ButtonText, "WatchAd");

        titleText.text = SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.RewardTitleText, Common.TEXT_KEY_AD_IN_REWARD);
        detailText.text = SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.RewardDetailText, Common.TEXT_KEY_AD_IN_REWARD);

        // First throws InvalidOperationException when master data has no ItemInRewardScene entry;
        // when several exist, the first one is used.
        AdItemInfo info = SingletonMonoBehaviour<MasterDataManager>.Instance.GetAdItemInfos().adItemInfos.First((AdItemInfo o)=> { return o.adItemType == AdItemType.ItemInRewardScene; });

        // For example, an amount of 5 is shown as x5.
        itemAmountText.text = string.Format(ITEM_AMOUNT_FORMAT, info.adItemAmount);
        itemIcon.sprite = SingletonMonoBehaviour<MasterDataManager>.Instance.GetItemIcon(info.adItemId);
    }

    private void OnClickWatchAd() {
        callback();
    }
}
