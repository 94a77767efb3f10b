/*
 * Displays one entry of the more-games list as a prefab slot. The slot has a banner, an optional
 * play mark for a video, and a button that opens the store link or shows coming soon. Create
 * instantiates the prefab under a parent and fills it from online or offline data. Online banners
 * come from the MoreGameManager texture cache, downloading first when missing, and a loading
 * indicator blocks taps until the download callback. Video playback covers the screen with the
 * controller's tap blocker, pauses background music and forces the orientation, restoring all of
 * these afterwards.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniFramework.Generic;

public class MoreGameSlot : MonoBehaviour
{
    // Public Data
    public RawImage slotImage;
    public Button button;
    public GameObject buttonTextDownload;
    public GameObject buttonTextEvsavoStore;
    public GameObject buttonTextValreVoStore;
    public GameObject comingSoon;
    public GameObject playMarkObject;
    public GameObject loading;

    // Private Data
    private MoreGameListData data;
    private string url;
    /// <summary>
    /// Set by CheckPlayMarkVisibility from the material link of online movie entries; PlayMovie
    /// plays it for online data.
    /// </summary>
    private string movieUrl;
    private string movieName;
    private int appid;
    private bool showPlayMark;
    /// <summary>
    /// Stays false for offline data, since only the online branch of Initiate sets it, so offline
    /// movies play in landscape.
    /// </summary>
    private bool isPortraitMovie;

    private MoreGameController controller;

    public MoreGameListData GetData() { return this.data; }

    /// <summary>
    /// Loads the slot prefab from Resources on each call, instantiates it under parent and
    /// initialises it. The MoreGameInfo overload below first wraps the info as offline
    /// MoreGameListData.
    /// </summary>
    public static void Create(MoreGameListData data, Transform parent, MoreGameController controller) {
        // Instantiate prefab object.
        MoreGameSlot slot = Instantiate(Resources.Load<GameObject>("prefabs/moregame/MoreGameSlot"), parent).GetComponent<MoreGameSlot>();

        // Init
        slot.Initiate(data, controller);
    }

    public static void Create(MoreGameInfo info, Transform parent, MoreGameController controller) {
        MoreGameListData data = new MoreGameListData(info);

        // Instantiate prefab object.
        MoreGameSlot slot = Instantiate(Resources.Load<GameObject>("prefabs/moregame/MoreGameSlot"), parent).GetComponent<MoreGameSlot>();

        // Init
        slot.Initiate(data, controller);
    }

    // 初期化
    private void Initiate(MoreGameListData _data, MoreGameController controller) {
        // Clear Scale.
        this.transform.localScale = Vector3.one;

        // Set MoreGameListData.
        this.data = _data;

        // Set Play Mark visible
        this.showPlayMark = false;

        // Set Controller
        this.controller = controller;

        // For online data, the play mark is shown either at once from the cache or when the
        // download finishes. showPlayMark is assigned below before that callback can run, because
        // the download coroutine suspends at its yield.
        if (data.IsOnlineData()) {
            // Set Image
            SetMoreGameImageFromOnline();

            // Check Play Mark Visible
            showPlayMark = CheckPlayMarkVisibility();
            isPortraitMovie = data.CheckPortraitMovie();
        } else {
            // Set Image
            slotImage.texture = Resources.Load<Texture>("moregame/" + data.GetImageName());
            // Offline banners load from Resources under moregame/. The play mark shows whenever a
            // movie name is set, regardless of reachability.
            movieName = data.GetMovieName();

            showPlayMark = movieName != null && movieName.Length > 0;
            playMarkObject.SetActive(showPlayMark);
        }

        // Set URL or ComingSoon.
        url = Common.GetOSType() == OSType.IOS ? data.GetLinkUrlIos() : data.GetLinkUrlAos();
        appid = data.GetAppId();

        // Set Button Text.
        if (data.GetIndex() == MoreGameManager.EVSAVO_STORE_INDEX) {
            // Store-index slots get their own label even without a URL. Other entries show a
            // download label when the URL is non-empty; entries with no URL hide the button and
            // show coming soon.
            buttonTextEvsavoStore.SetActive(true);
        }
        else if (data.GetIndex() == MoreGameManager.VALREVO_STORE_INDEX) {
            buttonTextValreVoStore.SetActive(true);
        }
        else if (url != null && url.Length > 0) {
            buttonTextDownload.SetActive(true);
        }
        else
        {
            button.gameObject.SetActive(false);
            comingSoon.SetActive(true);
        }
    }

    // 動画再生
    public void OnClickMovie() {
        SoundManager.Instance.PlaySE(SEIndex.ButtonTap);
        // Taps are ignored while the banner is still downloading.
        if (loading.activeInHierarchy) return;

        this.controller.MakeTapBlocker();
        SoundManager.Instance.PauseBGM();

        StartCoroutine(this.PlayMovie());
    }

    private IEnumerator PlayMovie() {
        // Online entries play the material link and offline entries play the movie name.
        string moviePath = data.IsOnlineData() ? movieUrl : movieName;

        // LOG lib: 
        LogManager.Instance.MGTrackingVIEWSTART( this);

        // 在这里切换方向.
        if (!this.isPortraitMovie)
            Screen.orientation = ScreenOrientation.LandscapeLeft;

        Handheld.PlayFullScreenMovie(moviePath, Color.black, FullScreenMovieControlMode.Minimal, FullScreenMovieScalingMode.AspectFit);

        yield return new WaitForEndOfFrame();   // フルスクリーン再生処理に対するオブジェクトぎっちぎち対策
        yield return new WaitForSeconds(2f);    // フルスクリーン再生処理からの復帰に対するオブジェクトぎっちぎち対策
        // Portrait is restored after the waits whatever the movie's orientation was. The tap
        // blocker and music are restored only after this step.
        Screen.orientation = ScreenOrientation.Portrait;

        // GALog.
        LogManager.Instance.SendGALogMoreGame(enMoreGameTarget.MOVIE, appid, data.IsOnlineData());
        LogManager.Instance.MGTrackingVIEWEND(this);

        this.controller.KillTapBlocker();
        SoundManager.Instance.PlayCurrentBGM();
    }

    public void OnClickButton() {
        SoundManager.Instance.PlaySE(SEIndex.ButtonTap);
        if (loading.activeInHierarchy) return;

        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            // The link is escaped with EscapeUriString before it is opened. With no reachability,
            // the controller's network error is shown instead and nothing is logged.
            Application.OpenURL(System.Uri.EscapeUriString(url));

            // GALog. 스토어인지 외부 다운로드인지로 나누어서 보낸다.
            if (appid == MoreGameManager.EVSAVO_STORE_INDEX)
            {
                // The analytics target depends on appid rather than the slot index. Only non-store
                // taps also send the download tracking event.
                LogManager.Instance.SendGALogMoreGame(enMoreGameTarget.EVSAVO_STORE, appid, data.IsOnlineData());
            }
            else
            {
                LogManager.Instance.SendGALogMoreGame(enMoreGameTarget.DOWNLOAD, appid, data.IsOnlineData());

                // LOG lib.
                LogManager.Instance.MGTrackingDOWNLOAD(this);
            }
        }
        else
        {
            controller.ShowNetworkError();
        }
    }

    void SetMoreGameImageFromOnline() {
        // When the banner is cached it is applied at once and the play mark is set here; otherwise
        // the play mark waits for OnImageDownloadDone.
        if (!SingletonMonoBehaviour<MoreGameManager>.Instance.CheckMoreGameImageDownloaded(data)) {
            // If image isn't downloaded, Start Download.
            StartDownloadImage();
        }
        else {
            // If image is downloaded, Use cached image.
            slotImage.texture = SingletonMonoBehaviour<MoreGameManager>.Instance.GetMoreGameImage(data);

            // Check Play Mark Visible
            showPlayMark = CheckPlayMarkVisibility();
            playMarkObject.SetActive(showPlayMark);
        }
    }

    private bool CheckPlayMarkVisibility() {
        // Side effect: this sets movieUrl, which PlayMovie later reads. The mark needs a movie
        // material with a non-empty link and a reachable network at the time of the check.
        movieUrl = data.IsMaterialTypeMovie() ? data.GetMaterialLink() : null;
        return (Application.internetReachability != NetworkReachability.NotReachable && movieUrl != null && movieUrl.Length > 0);
    }

    // 画像ダウンロード開始
    private void StartDownloadImage() {
        loading.SetActive(true);

        // A false return means the entry has no image URL, so no callback will come and the
        // loading indicator is hidden here.
        if (!SingletonMonoBehaviour<MoreGameManager>.Instance.DownloadMoreGameImage(data, this.OnImageDownloadDone)) {
            loading.SetActive(false);
            Debug.LogError("Invalid URL : URL is null");
        }
    }

    // 画像ダウンロード終了通知
    private void OnImageDownloadDone() {
        // The slot may be gone with its screen; a failed download leaves the image blank
        if (this == null) return;
        // The manager calls back even after a failed download, so the cache is checked first; the
        // indexer would throw on a missing entry.
        if (SingletonMonoBehaviour<MoreGameManager>.Instance.CheckMoreGameImageDownloaded(data))
            slotImage.texture = SingletonMonoBehaviour<MoreGameManager>.Instance.GetMoreGameImage(data);

        loading.SetActive(false);
        playMarkObject.SetActive(showPlayMark);
    }
}
