/*
 * Fills one reward-list row from a user's reward record. It looks up the matching master reward,
 * writes the localized title, detail, amount and progress texts, picks a coin or item icon, sets
 * the gauge and wires the Get button. The caller passes in a callback, and the button later
 * invokes it with the looked-up RewardInfo, so the row does not claim rewards itself.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniFramework.Generic;
using System.Linq;

public class RewardListCellController : MonoBehaviour
{
    public Button getButton;
    public Text getButtonText;
    public Text titleText;
    public Text detailText;
    public Text progressText;
    public Text itemAmountText;
    public Image itemIcon;
    public Image gaugeImage;
    public GameObject itemBgObject;
    public GameObject coinBgObject;
    [HideInInspector] public RewardInfo targetRewardInfo;

    /// <summary>
    /// Stored by SetRewardListContentData and called only from OnClickGet, so it stays null until
    /// that setup has run.
    /// </summary>
    private Action<RewardInfo> getButtonCallback;

    private readonly string ITEM_AMOUNT_FORMAT = "x{0}";
    private readonly string PROGRESS_FORMAT = "{0}/{1}";

    //Viewにセット
    public void SetRewardListContentData(UserRewardInfo userRewardInfo, Action<RewardInfo> callback)
    {
        getButtonCallback = callback;

        //ボタンテキスト設定
        this.getButtonText.text = SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.ButtonText, "Get");

        //表示テキストを取得
        this.titleText.text = SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.RewardTitleText, userRewardInfo.rewardId.ToString());

        //報酬情報を取得
        this.targetRewardInfo = SingletonMonoBehaviour<MasterDataManager>.Instance.GetRewardInfos().rewardInfos.First(o => o.rewardId == userRewardInfo.rewardId);

        //詳細テキストの設定
        string detailTemplateText = SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.RewardDetailText, userRewardInfo.rewardId.ToString());
        // The localized detail text acts as a format string whose {0} receives the condition
        // value, so a template "Clear {0} stages" with 10 becomes "Clear 10 stages".
        this.detailText.text = string.Format(detailTemplateText, this.targetRewardInfo.rewardConditionValue);

        //アイテムアイコンの設定
        if (this.targetRewardInfo.rewardItemType == RewardItemType.Coin)
        {
            itemIcon.sprite = SingletonMonoBehaviour<MasterDataManager>.Instance.GetCoinIcon();
            coinBgObject.SetActive(true);
            itemBgObject.SetActive(false);
        }
        else
        {
            itemIcon.sprite = SingletonMonoBehaviour<MasterDataManager>.Instance.GetItemIcon(this.targetRewardInfo.rewardItemId);
            coinBgObject.SetActive(false);
            itemBgObject.SetActive(true);
        }

        itemAmountText.text = string.Format(ITEM_AMOUNT_FORMAT, this.targetRewardInfo.rewardItemAmount);
        
        //報酬進捗値をメタから取得
        RewardConditionType conditionType = SingletonMonoBehaviour<MasterDataManager>.Instance.GetRewardInfos().rewardInfos.First(o => o.rewardId == userRewardInfo.rewardId).rewardConditionType;
        // Progress is read per condition type, not per reward, so rewards sharing a condition type
        // show the same current value, e.g. "3/10".
        int progressCurrentValue = SingletonMonoBehaviour<UserDataManager>.Instance.GetRewardProgressValue(conditionType);

        progressText.text = string.Format(PROGRESS_FORMAT, progressCurrentValue, this.targetRewardInfo.rewardConditionValue);

        //ゲージ設定
        this.gaugeImage.fillAmount = 0;
        if (progressCurrentValue > 0)
        {
            this.gaugeImage.fillAmount = progressCurrentValue / this.targetRewardInfo.rewardConditionValue;
        }

        //GetボタンのButton設定
        ButtonCreator.CreateButton(this.getButton, OnClickGet);

        //報酬獲得可能フラグを取得して、ボタン活性確認
        getButton.interactable = userRewardInfo.canGet;
    }

    //GetButtonを押下した場合の処理
    void OnClickGet()
    {
        //コールバック呼び出し　※OnClickGetインスタンスは親RewardListViewにあり
        this.getButtonCallback(this.targetRewardInfo);
    }
}
