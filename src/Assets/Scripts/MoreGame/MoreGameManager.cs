/*
 * Keeps the list of cross-promotion games and the list of in-house ads shown on the more-games
 * screens, plus texture caches for their images and icons. Start builds both lists from master
 * data. GetMoreGameListFromServer may later replace the cross-promotion list with the server's
 * list, sending the store region code and member id as query parameters. Callers check a cache by
 * the entry's cache index and start a download coroutine when the texture is missing, then read
 * the texture once their callback fires. A countdown decides when CheckAndMakeRecommendGameData
 * picks a game to recommend: a fixed app for the Japan store and a random entry elsewhere.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;
using UniFramework.Generic;

public class MoreGameManager : SingletonMonoBehaviour<MoreGameManager>
{
    // API URL
    public const string MOREGAMELIST_API_URL_RELEASE = "http://more-api.example/:more_Web/";
    public const string MOREGAMELIST_API_URL_DEVELOP = "http://more-dev.example/:more_Web/";

    // API Params.
    private const string APP_ID = "YOUR_APP_ID";
    /// <summary>
    /// Filled by string.Format in RequestMoreGameList in this order: app id, upper-cased store
    /// region, data type, member id.
    /// </summary>
    private string MOREGAMELIST_API_PARAMS = "index?app_id={0}&locale={1}&adset_type={2}&member_id={3}";
    private string INSTALLCONFIRM_API_PARAMS = "setUserApp?member_id={0}&app_id={1}";
    private const string DATA_TYPE_MC = "MC";
    private const string DATA_TYPE_INHOUSE = "IH";

    // Store Index of Evsavo Game.(9001)
    public const int EVSAVO_STORE_INDEX = 9001;

    public const int VALREVO_STORE_INDEX = 9002;

    // App Id of Cook Okawari.
    public const int COOK_OKAWARI_APPID = 1002;

    // Material type
    public const string MATERIAL_TYPE_MOVIE = "mov";
    public const string MATERIAL_TYPE_IMAGE = "img";

    /// <summary>
    /// Starting value of the recommend countdown. CheckAndMakeRecommendGameData picks a game only
    /// once DecreaseRecommendAppearCount has brought the count to zero or below, for example after
    /// three decrements from 3.
    /// </summary>
    public const int RECOMMEND_APPEAR_COUNT_INIT = 3;

    // Loading state.
    private bool initiated;
    private bool isLoadedMoreGameListFromOnline;
    private bool isLoadedInHouseListFromOnline;

    private int recommendAppearCount;
    private MoreGameListData recommendGameData;

    // 국가코드
    private string moreGameRegionCode = string.Empty;

    // MoreGame data.
    private List<MoreGameListData> moreGameList = new List<MoreGameListData>();
    public List<MoreGameListData> inHouseAdsList = new List<MoreGameListData>();

    // Cached image texture.
    private Dictionary<int, Texture> cachedMoreGameImageDic = new Dictionary<int, Texture>();
    private Dictionary<int, Texture> cachedMoreGameIconDic = new Dictionary<int, Texture>();
    private Dictionary<int, Texture> cachedInHouseAdsImageDic = new Dictionary<int, Texture>();

    // Store Region Code.
    private string storeRegionCode = "GO";

    public bool IsLoadedMoreGameListFromOnline() { return this.isLoadedMoreGameListFromOnline; }
    public bool IsLoadedInHouseListFromOnline() { return this.isLoadedInHouseListFromOnline; }

    public List<MoreGameListData> GetMoreGameDataList() { return this.moreGameList; }

    public int GetRecommendAppearCount() { return this.recommendAppearCount; }
    public void DecreaseRecommendAppearCount() { this.recommendAppearCount--; }
    public void ResetRecommendAppearCount() { this.recommendAppearCount = RECOMMEND_APPEAR_COUNT_INIT; }

    public bool CheckMoreGameImageDownloaded(MoreGameListData data) {
        return cachedMoreGameImageDic.ContainsKey(data.GetCacheIndex());
    }

    /// <summary>
    /// Call only after CheckMoreGameImageDownloaded returns true, because the dictionary indexer
    /// throws KeyNotFoundException for an index that is not cached yet. The icon and in-house
    /// getters follow the same rule.
    /// </summary>
    public Texture GetMoreGameImage(MoreGameListData data) {
        return this.cachedMoreGameImageDic[data.GetCacheIndex()];
    }

    public bool CheckMoreGameIconDownloaded(MoreGameListData data) {
        return this.cachedMoreGameIconDic.ContainsKey(data.GetCacheIndex());
    }

    public Texture GetMoreGameIcon(MoreGameListData data) {
        return this.cachedMoreGameIconDic[data.GetCacheIndex()];
    }

    public MoreGameListData GetRecommendGameData() { return this.recommendGameData; }

    public bool CheckInHouseAdsImageDownloaded(MoreGameListData data) {
        return this.cachedInHouseAdsImageDic.ContainsKey(data.GetCacheIndex());
    }

    public Texture GetInHouseAdsImage(MoreGameListData data) {
        return this.cachedInHouseAdsImageDic[data.GetCacheIndex()];
    }

    public void SetStoreRegionCode(string code) { this.storeRegionCode = code; }
    public string GetStoreRegionCode() { return this.storeRegionCode; }

    // Use this for initialization
    void Start () {
        this.Initiate();
    }

    /*
     * 初回だけ行う初期化
     */
    void Initiate() {
        // The guard turns repeated calls into no-ops, so the lists are built from master data only
        // once per manager instance.
        if (this.initiated) return;

        this.MakeOfflineDataList();
        this.isLoadedMoreGameListFromOnline = false;
        this.isLoadedInHouseListFromOnline = false;
        this.moreGameRegionCode = "";

        this.ResetRecommendAppearCount();

        this.initiated = true;
    }

    // Make Offline Data List from ScriptableObject.
    public void MakeOfflineDataList() {
        // Clearing first lets this be called again to rebuild both lists without duplicates. Any
        // list loaded from the server is replaced by the offline data.
        moreGameList.Clear();
        inHouseAdsList.Clear();

        // Entries with dataType 1 go to the cross-promotion list and entries with dataType 2 to
        // the in-house list; any other value is skipped.
        foreach (MoreGameInfo moreGameInfo in SingletonMonoBehaviour<MasterDataManager>.Instance.GetMoreGameInfos().moreGameInfos) {
            if (moreGameInfo.dataType == 1) {   // クロスプロモーション
                moreGameList.Add(new MoreGameListData(moreGameInfo));
            }
            else if (moreGameInfo.dataType == 2) {   // インハウス
                // This uses the region code current at call time. The value 1002 matches
                // COOK_OKAWARI_APPID, so that ad is kept only when IsJapanStore is true, and a
                // region set after this runs does not re-filter the list.
                if (!IsJapanStore() && moreGameInfo.appId == 1002) continue; //料理替え玉
                inHouseAdsList.Add(new MoreGameListData(moreGameInfo));
            }
        }
    }

    /*
     * 從服務器取得 More Game的 Ad List
     */
    public void GetMoreGameListFromServer() {
        // A fetch is skipped when the list was already loaded for the same region or when the
        // device reports no reachability. For example, after a load for JP, calling
        // SetStoreRegionCode('US') makes the next call fetch again. The comparison with the code
        // stored on success is case-sensitive.
        Debug.Log("■■■■ Check " + GetStoreRegionCode() + " " + moreGameRegionCode);

        // If Data is updated with same region, Don't update from server.
        if (IsLoadedMoreGameListFromOnline() && GetStoreRegionCode().Equals(moreGameRegionCode)) return;

        // No Internet Connection, Don't update from server.
        if (Application.internetReachability == NetworkReachability.NotReachable) return;

        // Request
        RequestMoreGameList();
    }

    // More Game List 取得
    private void RequestMoreGameList() {
        string storeParam = GetStoreRegionCode().ToUpper();
        string memberId = PPLoginMemberInfo.GetPPMemberId();
        string url = MOREGAMELIST_API_URL_RELEASE;

        // The query carries the upper-cased region, so a stored 'jp' is sent as JP.
        url += string.Format(MOREGAMELIST_API_PARAMS, APP_ID, storeParam, DATA_TYPE_MC, memberId);
        // No failure callback is passed, so on a network error the current list and the loaded
        // flag stay as they were.
        StartCoroutine(this.Connect(url, this.OnRequestMoreGameListSuccess));
    }

    // More game list 取得 成功
    private void OnRequestMoreGameListSuccess(WWW www) {
        // The parsed content_list replaces the whole list. Atoms are numbered from 1 in response
        // order, for example three entries get indexes 1, 2 and 3, before each is wrapped as
        // online data.
        MoreGameListJSON json = JsonUtility.FromJson<MoreGameListJSON>(www.text);

        moreGameList.Clear();

        int index = 1;
        foreach(MoreGameListJSONAtom atom in json.content_list) {
            atom.index = index;
            MoreGameListData data = new MoreGameListData(atom, true);
            moreGameList.Add(data);
            index++;
        }

        // GetMoreGameListFromServer checks this flag and the region recorded below to skip later
        // requests.
        isLoadedMoreGameListFromOnline = true;
        moreGameRegionCode = GetStoreRegionCode();

        Debug.Log("■■■■ More Game List Updated from online ■■■■ " + moreGameRegionCode + " " + moreGameList.Count);
    }

    public void SendInstallConfirm() {
        // If already Install Confirmed, don't send API request to server.
        if (SingletonMonoBehaviour<UserDataManager>.Instance.GetUserInfo().installConfirm) return;

        // Once confirmed, the flag in the saved user data stops further requests. A failed request
        // leaves the flag false, so the next call tries again.
        string memberId = PPLoginMemberInfo.GetPPMemberId();
        string url = MOREGAMELIST_API_URL_RELEASE;

        url += string.Format(INSTALLCONFIRM_API_PARAMS, memberId, APP_ID);
        StartCoroutine(this.Connect(url, this.OnSuccessInstallConfirm));
    }

    private void OnSuccessInstallConfirm(WWW www) {
        SingletonMonoBehaviour<UserDataManager>.Instance.GetUserInfo().installConfirm = true;
        SingletonMonoBehaviour<UserDataManager>.Instance.SaveUserData();
    }

    /// <summary>
    /// Returns false while the countdown is still positive. Otherwise it sets recommendGameData and
    /// returns true, except outside the Japan store when no eligible entry exists. The countdown is
    /// not reset here; ResetRecommendAppearCount restores it to 3.
    /// </summary>
    public bool CheckAndMakeRecommendGameData() {
        if (recommendAppearCount > 0) return false;

        this.recommendGameData = null;

        // For the Japan store, the COOK_OKAWARI_APPID entry in the current list wins, with master
        // data as the fallback. If neither has that entry, the method still returns true with
        // recommendGameData null.
        if (IsJapanStore()) {
            foreach(MoreGameListData moreGameData in moreGameList) {
                if (moreGameData.GetAppId() != MoreGameManager.COOK_OKAWARI_APPID) continue;
                this.recommendGameData = moreGameData;
                break;
            }

            // Load from offine data.
            if (this.recommendGameData == null) {
                foreach (MoreGameInfo moreGameInfo in SingletonMonoBehaviour<MasterDataManager>.Instance.GetMoreGameInfos().moreGameInfos) {
                    if (moreGameInfo.appId != MoreGameManager.COOK_OKAWARI_APPID) continue;
                    this.recommendGameData = new MoreGameListData(moreGameInfo);
                    break;
                }
            }
        }
        else {
            List<int> randomIndexList = new List<int>();
            int index = 0;

            foreach(MoreGameListData moreGameData in moreGameList) {
                // Collects list positions, not indexes, of entries that are not the EVSAVO or
                // VALREVO store slots. For example, with a store slot at position 0 of four
                // entries, the candidates are 1, 2 and 3.
                if (moreGameData.GetIndex() != MoreGameManager.EVSAVO_STORE_INDEX && moreGameData.GetIndex() != MoreGameManager.VALREVO_STORE_INDEX) randomIndexList.Add(index);
                index++;
            }

            if (randomIndexList.Count == 0) return false;

            // Random.Range with int arguments excludes the upper bound, so the pick is one of the
            // collected positions, each equally likely.
            int randomIndex = randomIndexList[Random.Range(0, randomIndexList.Count)];
            this.recommendGameData = moreGameList[randomIndex];
        }

        return true;
    }

    // Result得到 Templete
    private IEnumerator Connect(string url, System.Action<WWW> successCallback, System.Action<WWW> failedCallback = null) {
        // Generic request coroutine that waits for the WWW to finish. It then calls
        // successCallback when error is null, or otherwise failedCallback if one was given; either
        // callback may be null.
        Debug.Log("MoreGameManager ::::>>>> Start Connecting : URL = " + url);
        WWW www = new WWW(url);

        yield return www;

        if (www.error == null) {
            if (successCallback != null) successCallback(www);
        }
        else if (failedCallback != null) failedCallback(www);
    }

    public bool DownloadMoreGameImage(MoreGameListData data, System.Action callback) {
        string imageUrl = data.GetImageUrl();
        if (imageUrl == null) return false;

        StartCoroutine(this.DoDownloadMoreGameImage(imageUrl, data, callback));

        return true;
    }

    // More Game Image 取得
    private IEnumerator DoDownloadMoreGameImage(string url, MoreGameListData data, System.Action callback) {
        Debug.Log("MoreGameManager::::>>>> Start Connecting : More Game Image URL = " + url);
        WWW www = new WWW(url);

        yield return www;

        // Only a texture that loaded is cached, and the indexer assignment overwrites any earlier
        // texture for the same index.
        if (www.error == null && www.texture != null) {
            cachedMoreGameImageDic[data.GetCacheIndex()] = www.texture;
        }

        // The callback runs on success and on failure alike, so the caller must check the cache
        // before reading it.
        if (callback != null)
            callback();
    }

    // More Game Icon 取得
    public bool DownloadMoreGameIcon(MoreGameListData data, System.Action callback) {
        string iconUrl = data.GetIconUrl();
        if (iconUrl == null) return false;

        StartCoroutine(this.DoDownloadIcon(iconUrl, data, callback));

        return true;
    }

    // More Game Icon 取得
    private IEnumerator DoDownloadIcon(string url, MoreGameListData data, System.Action callback) {
        Debug.Log("MoreGameManager::::>>>> Start Connecting : Icon URL = " + url);
        WWW www = new WWW(url);

        yield return www;

        if (www.error == null && www.texture != null) {
            // Add throws if the index is already cached, so an icon must not be downloaded twice
            // for one cache index. The callback runs only on success.
            cachedMoreGameIconDic.Add(data.GetCacheIndex(), www.texture);

            if (callback != null) callback();
        }
    }

    // In House Ads Image 取得
    public bool DownloadInHouseAdsImage(MoreGameListData data, System.Action callback) {
        string imageUrl = data.GetImageUrl();
        if (imageUrl == null) return false;

        StartCoroutine(this.DoDownloadInHouseAdsImage(imageUrl, data, callback));

        return true;
    }

    // In House Ads Image 取得
    private IEnumerator DoDownloadInHouseAdsImage(string url, MoreGameListData data, System.Action callback) {
        Debug.Log("MoreGameManager::::>>>> Start Connecting : In House Ads Image URL = " + url);
        WWW www = new WWW(url);

        yield return www;

        if (www.error == null && www.texture != null) {
            // As with icons, Add rejects a repeated index, and the callback is skipped when the
            // download fails.
            cachedInHouseAdsImageDic.Add(data.GetCacheIndex(), www.texture);

            if (callback != null) callback();
        }
    }

    public bool IsJapanStore() {
        // The comparison is case-insensitive, so 'jp' and 'JP' both count as the Japan store.
        if (storeRegionCode.ToUpper().Equals("JP")) return true;
        else return false;
    }
}
