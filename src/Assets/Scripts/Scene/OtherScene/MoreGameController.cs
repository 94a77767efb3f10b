/*
 * Builds the more-games list screen. OnOpen stores an optional target scene name, hooks the back
 * button to this scene, creates one MoreGameSlot per entry through MakeSlots and sends an
 * impression log when the list came from online. Update enables vertical scrolling only while the
 * scroll bar is shown. MakeTapBlocker and KillTapBlocker toggle an overlay and ShowNetworkError
 * opens the common network-error popup; all three are public.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UniFramework;
using UniFramework.Generic;


public class MoreGameController : BaseSceneController {
    public ScrollRect scrollRect;
    public Transform cellParent;

    public GameObject tapBlocker;
    public GameObject scrollBarObject;

    public override void OnOpen(Dictionary<string, object> arguments) {
        base.OnOpen(arguments);

        if (arguments != null && arguments.ContainsKey(PARAM_SCENENAME_TO_GO))
        {
            sceneNameToGo = (string)arguments[PARAM_SCENENAME_TO_GO];
        }

        backButton.baseScene = this;

        /*スロット作る*/
        MakeSlots();

        /*読み込みしたのであればトラッキングを送っておく*/
        if (SingletonMonoBehaviour<MoreGameManager>.Instance.IsLoadedMoreGameListFromOnline())
        {
            SingletonMonoBehaviour<LogManager>.Instance.MGTrackingIMP();
        }
    }

    private void Update()
    {
        /*スクロールバーいるかどうかでいるかどうか判定*/
        scrollRect.vertical = scrollBarObject.activeInHierarchy;
    }

    private void MakeSlots() {
        bool isLoadedMoreGameListFromOnline = SingletonMonoBehaviour<MoreGameManager>.Instance.IsLoadedMoreGameListFromOnline();

        /*自分以外*/
        foreach (MoreGameListData moreGameData in SingletonMonoBehaviour<MoreGameManager>.Instance.GetMoreGameDataList())
        {
            // Entries with these two app ids are skipped when the list was not loaded online and
            // the store is not the Japan store.
            if (moreGameData.GetAppId() == 1002 || moreGameData.GetAppId() == 9002)
            {
                if (!isLoadedMoreGameListFromOnline && !SingletonMonoBehaviour<MoreGameManager>.Instance.IsJapanStore())
                {
                    //日本ストア以外はオンラインから読み込んでいない限りTwitterとYouTubeを表示しない
                    continue;
                }
            }
            MoreGameSlot.Create(moreGameData, cellParent, this);
        }

        /*自分*/
        if (isLoadedMoreGameListFromOnline)
        {
            // Entries from master data are added only for an online list; First throws if no entry
            // has the contentId, and 9002 is added only for the Japan store.
            MoreGameSlot.Create(SingletonMonoBehaviour<MasterDataManager>.Instance.GetMoreGameInfos().moreGameInfos.First(o => o.contentId == 9001), cellParent, this);
            if (SingletonMonoBehaviour<MoreGameManager>.Instance.IsJapanStore())
            {
                MoreGameSlot.Create(SingletonMonoBehaviour<MasterDataManager>.Instance.GetMoreGameInfos().moreGameInfos.First(o => o.contentId == 9002), cellParent, this);
            }
        }
    }

    public void MakeTapBlocker()
    {
        tapBlocker.SetActive(true);
    }

    public void KillTapBlocker()
    {
        tapBlocker.SetActive(false);
    }

    public void ShowNetworkError()
    {
        var dictionary = Common.GetNetworkErrorPopupDictionary();
        Popup("CommonPopup", dictionary);
    }

}
