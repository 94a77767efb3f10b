/*
 * Fills a scroll list with reward cells: an optional ad cell first, then one cell per unclaimed
 * reward. When an ad check is requested, a loading indicator stays visible until AdsManager calls
 * back, and only then are the cells built. Reward cells report clicks through OnClickGet to the
 * callback given to SetRewardListContents.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniFramework.Generic;

public class RewardListViewController : MonoBehaviour
{
    public GameObject cellPrefab;
    public GameObject adCellPrefab;
    public Transform cellParent;
    public GameObject scrollBarObject;

    public GameObject loading;

    System.Action<RewardInfo> callback;
    System.Action adCallback;

    private int contentCount;

    //報酬表示セルの生成
    public void SetRewardListContents(System.Action<RewardInfo> callback, System.Action adCallback, bool checkAd)
    {
        this.callback = callback;
        this.adCallback = adCallback;
        this.contentCount = 0;

        if (checkAd)
        {
            loading.SetActive(true);
            SingletonMonoBehaviour<AdsManager>.Instance.CheckAdCondition(EndAdCheck);
        }
        else
        {
            CreateAdContent();
            CreateRewardListContents();
        }
    }

    void Update()
    {
        // Checked every frame, so vertical scrolling is allowed only while the scroll bar object
        // is active.
        this.GetComponent<ScrollRect>().vertical = this.scrollBarObject.activeInHierarchy;
    }

    //報酬広告セルを生成
    private void CreateAdContent()
    {
        // Reads the result of the ad condition check; when it is false no ad cell is added.
        if (SingletonMonoBehaviour<AdsManager>.Instance.adConditionCheckInfo.item)
        {
            RewardListAdCellController rewardAdCell = Instantiate(this.adCellPrefab, cellParent).GetComponent<RewardListAdCellController>();
            rewardAdCell.SetRewardAd(this.adCallback);
            this.contentCount++;
        }
    }

    //報酬コンテンツセルを生成
    void CreateRewardListContents()
    {
        // canGet sorts descending, so claimable rewards come first, then by ascending rewardId;
        // for example ids 3 (claimable), 1 and 2 give the order 3, 1, 2.
        var userRewardInfos = SingletonMonoBehaviour<UserDataManager>.Instance.GetUserInfo().userRewardInfos.OrderByDescending(o => o.canGet)
                                                                                                            .ThenBy(o => o.rewardId).ToList();
        foreach (UserRewardInfo rewardInfo in userRewardInfos)
        {
            if (!rewardInfo.alreadyGot)
            {
                RewardListCellController rewardCell = Instantiate(this.cellPrefab, cellParent).GetComponent<RewardListCellController>();
                rewardCell.SetRewardListContentData(rewardInfo, OnClickGet);
                this.contentCount++;
            }
        }
    }

    public void OnClickGet(RewardInfo rewardInfo)
    {
        this.callback(rewardInfo);
    }

    private void EndAdCheck()
    {
        CreateAdContent();
        CreateRewardListContents();

        loading.SetActive(false);
    }
}
