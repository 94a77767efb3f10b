/*
 * Runs the reward list screen, where the player can claim one reward, claim all pending rewards,
 * or open an ad popup. Each claim adds the items through UserDataManager, saves, sends the save to
 * the server, shows an item-get popup and logs what was granted. Closing that popup rebuilds the
 * list. The acting flag is shared by all three click handlers, so only one action runs at a time.
 * It is set on click and cleared only by a popup's close callback.
 */
using UnityEngine;
using UnityEngine.UI;
using UniFramework;
using UniFramework.Generic;
using System.Collections.Generic;
using System.Linq;

public class RewardController : BaseSceneController
{
    public RewardListViewController listViewController;
    public Button allGetButton;
    public Text allGetButtonText;
    /// <summary>
    /// Set by each click handler and cleared only in OnCloseItemGetPopup or OnClosePopup, so clicks
    /// made while a popup flow is still open are ignored.
    /// </summary>
    bool acting;
    /// <summary>
    /// Item name followed by amount, e.g. a name with amount 3 gives "&lt;name&gt; x3".
    /// </summary>
    readonly string ITEM_NAME_FORMAT = "{0} x{1}";

    public override void OnOpen(Dictionary<string, object> arguments)
    {
        base.OnOpen(arguments);

        // Arguments are optional; without PARAM_SCENENAME_TO_GO, sceneNameToGo keeps whatever the
        // base class set.
        if (arguments != null)
        {
            if (arguments.ContainsKey(PARAM_SCENENAME_TO_GO))
            {
                this.sceneNameToGo = (string)arguments[PARAM_SCENENAME_TO_GO];
            }
        }

        backButton.baseScene = this;

        ButtonCreator.CreateButton(allGetButton, OnClickAllGet);
        allGetButtonText.text = SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.ButtonText, "AllGet");

        // Reward state is initialised before CreateRewardList, which refreshes and reads it.
        SingletonMonoBehaviour<UserDataManager>.Instance.InitUserReward();
        CreateRewardList (true);
    }

    /// <summary>
    /// Refreshes reward infos and saves them before building the cells, so the list and the all-get
    /// button reflect the same data; checkAd is passed through to the list view.
    /// </summary>
    private void CreateRewardList(bool checkAd)
    {
        SingletonMonoBehaviour<UserDataManager>.Instance.UpdateUserRewardInfos();

        SingletonMonoBehaviour<UserDataManager>.Instance.SaveUserData();
        listViewController.SetRewardListContents(OnClickGet
            , OnClickRewardAd
            , checkAd);
        // The all-get button is enabled only while at least one reward is claimable.
        allGetButton.interactable = SingletonMonoBehaviour<UserDataManager>.Instance.HasRewardToGet();
    }

    private void ReloadRewardList(bool checkAd)
    {
        // Unity's Destroy takes effect at the end of the frame, so the old cells still exist while
        // CreateRewardList adds the new ones in this frame.
        foreach (Transform child in listViewController.cellParent)
        {
            Destroy(child.gameObject);
        }
        CreateRewardList(checkAd);
    }

    /// <summary>
    /// Claims every pending reward at once and builds one summary line per reward type.
    /// </summary>
    private void OnClickAllGet()
    {
        if (acting)
        {
            return;
        }
        acting = true;

        List<RewardInfo> getRewardInfos = SingletonMonoBehaviour<UserDataManager>.Instance.AddRewardItems();
        SingletonMonoBehaviour<UserDataManager>.Instance.SaveUserData();
        string message = string.Empty;
        // Amounts are summed per type. For example, coin rewards of 100 and 50 plus an item reward
        // of 2 give two lines: "<coin name> x150" and "<bomb name> x2".
        var groupRewardInfos = getRewardInfos.GroupBy(o => o.rewardItemType);
        foreach (var groupRewardInfo in groupRewardInfos)
        {
            if(message.Length > 0)
            {
                message += "\n";
            }

            int total = groupRewardInfo.Sum(o => o.rewardItemAmount);
            if (groupRewardInfo.Key == RewardItemType.Coin)
            {
                message += string.Format(ITEM_NAME_FORMAT,
                    SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.UserResourceItemName, ((int)UserResourceItem.Coin).ToString()),
                    total);
            }
            else if (groupRewardInfo.Key == RewardItemType.Item)
            {
                // Every Item-type group is labelled with the bomb item's name, not with each
                // reward's own item id.
                message += string.Format(ITEM_NAME_FORMAT,
                    SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.ItemName, Common.ITEM_BOMB_ID.ToString()),
                    total);
            }
            else if(groupRewardInfo.Key == RewardItemType.Mitten)
            {
                message += string.Format(ITEM_NAME_FORMAT,
                                         SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.ItemName, Common.ITEM_MITTEN_ID.ToString()),
                                         total);
                                         
            }
        }

        // The summary goes in as the popup message with no title, unlike OnClickGet, which passes
        // its text as the title.
        ShowItemGetPopup(null, message);

        SingletonMonoBehaviour<LogManager>.Instance.SendAFLogReward(getRewardInfos);
    }

    /// <summary>
    /// Claims a single reward; called from the list cells through the callback given in
    /// CreateRewardList.
    /// </summary>
    public void OnClickGet(RewardInfo rewardInfo)
    {
        if (acting)
        {
            return;
        }
        acting = true;

        SingletonMonoBehaviour<UserDataManager>.Instance.AddRewardItem(rewardInfo);
        SingletonMonoBehaviour<UserDataManager>.Instance.SaveUserData();
        string itemName = null;
        if (rewardInfo.rewardItemType == RewardItemType.Coin)
        {
            itemName = SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.UserResourceItemName, ((int)UserResourceItem.Coin).ToString());
        }
        else
        {
            itemName = SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.ItemName, rewardInfo.rewardItemId.ToString());
        }

        string message = null;
        // The amount is shown only when above 1. An amount of 3 gives "<name> x3", while 1 gives
        // just the name.
        if (rewardInfo.rewardItemAmount > 1)
        {
            message = string.Format(ITEM_NAME_FORMAT, itemName, rewardInfo.rewardItemAmount);
        }
        else
        {
            message = itemName;
        }

        ShowItemGetPopup(message, null);
        List<RewardInfo> rewardInfos = new List<RewardInfo>();
        rewardInfos.Add(rewardInfo);
        SingletonMonoBehaviour<LogManager>.Instance.SendAFLogReward(rewardInfos);
    }

    public void ShowItemGetPopup(string title, string message)
    {
        // The save is sent to the server before the popup opens, after the caller has already
        // saved locally.
        SingletonMonoBehaviour<SaveDataManager>.Instance.SendSaveDataToServer();

        Dictionary<string, object> arguments = Common.GetItemGetPopupDictionary(title, message);
        Popup("ItemGetPopup", arguments, this.OnOpenItemGetPopup, this.OnCloseItemGetPopup);
    }

    private void OnOpenItemGetPopup(BaseSceneController baseSceneController)
    {
        // Scrolls the list back to the top, since verticalNormalizedPosition 1 is the top of a
        // ScrollRect.
        listViewController.GetComponent<ScrollRect>().verticalNormalizedPosition = 1f;
    }

    private void OnCloseItemGetPopup(BaseSceneController baseSceneController)
    {
        // Unlocks the screen and rebuilds the list without the ad check, so the claimed reward no
        // longer appears.
        acting = false;
        ReloadRewardList(false);
    }

    /// <summary>
    /// Opens the ad popup for the reward-scene ad item. The popup receives its own close callback
    /// through the arguments dictionary.
    /// </summary>
    public void OnClickRewardAd()
    {
        if (acting)
        {
            return;
        }
        acting = true;

        Dictionary<string, object> args = new Dictionary<string, object>();
        args.Add("AdInfo", SingletonMonoBehaviour<MasterDataManager>.Instance.GetAdItemInfoByAdItemType(AdItemType.ItemInRewardScene));
        args.Add("sceneNameRequests", "Reward");
        // The AdPopup calls this callback, which reloads the list with the ad check turned on.
        System.Action OnCloseCallback = new System.Action (this.OnCloseRewardAd);
        args.Add("OnCloseCallback", OnCloseCallback);
        // OnClosePopup only clears acting; the list reload comes from OnCloseRewardAd.
        Popup("AdPopup", args, null, OnClosePopup);
    }

    public void OnCloseRewardAd()
    {
        ReloadRewardList(true);
    }

    private void OnClosePopup(BaseSceneController baseSceneController)
    {
        acting = false;
    }

    void OnGUI()
    {
    }
}
