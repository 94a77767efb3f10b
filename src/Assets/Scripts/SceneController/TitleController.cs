/*
 * Runs the title scene. On open it shows the version and a loading indicator, initializes logging,
 * and chains a version check into login. Only after login does it hide loading, apply the saved
 * BGM and SE volumes, play music, fade in a language-specific logo, and enable the tap that
 * switches to StageSelect.
 */
using System.Collections.Generic;
using UniFramework;
using UniFramework.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.iOS;

using DG.Tweening;


public class TitleController : BaseSceneController
{
    public Button tapToStart;
    public Image titleLogo;

    public Text versionText;

    /// <summary>
    /// The path plus a language id gives a Resources path such as "titleLogo/titleLogo_en".
    /// </summary>
    private readonly string TITLE_LOGO_PATH = "titleLogo/titleLogo_";
    private readonly string TITLE_LOGO_ID_ENGLISH = "en";
    private readonly string TITLE_LOGO_ID_JAPANESE = "jp";

    // アニメーションコントローラーのオブジェクト
    public GameObject animationObject;
    // タップでスタートのオブジェクト
    public GameObject tapToStartText;
    public GameObject loading;
    // ロゴのアルファアニメーション量情報
    public LogoAlphaAnimationParams logoAnimParams;

    /// <summary>
    /// StartLogin hands EndLogin to this controller as the completion callback.
    /// </summary>
    private SelleDorLoginController loginController = new SelleDorLoginController();

    /// <summary>
    /// The empty override keeps the base class's pause handling from running on this scene.
    /// </summary>
    protected override void OnApplicationPause(bool pauseStatus)
    {
    }
    protected override void Awake()
    {
        base.Awake();

        // Title以外のシーンでBGMが流れるように設定
        SingletonMonoBehaviour<SoundManager>.Instance.PauseBGM();
    }

    /// <summary>
    /// シーンを開いたときの処理
    /// </summary>
    /// <param name="arguments">外部から渡された引数</param>
    public override void OnOpen(Dictionary<string, object> arguments)
    {
        base.OnOpen(arguments);
        // バージョン番号の表示
        versionText.text = "Ver. " + Common.GetAppVersion();

        // ローディング画像の表示
        loading.SetActive(true);

        // AppsFlyerの初期設定
        SingletonMonoBehaviour<LogManager>.Instance.InitAppsFlyer();

        // selledorからのタイトル表示が完全に終わり、タイトルイメージが動き終わってからバージョンチェックを開始する
        SingletonMonoBehaviour<VersionCheckManager>.Instance.CheckVersion(this, StartLogin);
    }

    private void StartLogin () {
        // JumpCodeでのログインフローの開始
        loginController.StartLogin(EndLogin);
    }

    private void EndLogin () {
        loading.SetActive(false);
        animationObject.SetActive(true);
        tapToStartText.SetActive(true);

        // The tap is enabled only after login, so StageSelect cannot be reached before login
        // completes.
        tapToStart.interactable = true;
        // タイトル画面でのタップを操作を受け付ける
        ButtonCreator.CreateButton(tapToStart, OnTapArea, false);

        // BGMとSEのボリューム設定は前提条件のため(できる限りシーン前半進行が望ましい)、
        // OptionSceneにおけるBGM、SEのON/OFFタップの直接の結果処理をしている
        SingletonMonoBehaviour<SoundManager>.Instance.SetBGMVolume(SingletonMonoBehaviour<UserDataManager>.Instance.GetUserInfo().userOptionInfo.playBGM ? 1 : 0);
        // Saved on/off flags become volume 1 or 0, and they are set before PlayCurrentBGM starts
        // the title music.
        SingletonMonoBehaviour<SoundManager>.Instance.SetSEVolume(SingletonMonoBehaviour<UserDataManager>.Instance.GetUserInfo().userOptionInfo.playSE ? 1 : 0);

        // タイトルのBGMの再生
        SingletonMonoBehaviour<SoundManager>.Instance.PlayCurrentBGM();

        LocalizeAndShowTitleLogo();
    }

    private void LocalizeAndShowTitleLogo () {
        // The Japanese logo is the default; English and Korean use the English logo, and any other
        // language keeps Japanese.
        var titleLogoId = TITLE_LOGO_ID_JAPANESE;
        switch (SingletonMonoBehaviour<UserDataManager>.Instance.GetUserInfo().userOptionInfo.selectedLanguage) {
            case LanguageType.English:
            case LanguageType.Korean:
                titleLogoId = TITLE_LOGO_ID_ENGLISH;
                break;
            default:
                break;
        }

        titleLogo.sprite = Resources.Load<Sprite>(TITLE_LOGO_PATH + titleLogoId);

        // ロゴをフェードインさせる
        titleLogo.DOFade(1, logoAnimParams.duration).SetEase(Ease.Linear);
    }

    /// <summary>
    /// ユーザー操作への対応等
    /// </summary>
    private void OnTapArea()
    {
        // Switching runs StageSelect's OnOpen.
        Switch("StageSelect");
    }
}
