/*
 * Drives the stage-clear result screen. OnOpen reads the score, star count, stage and item
 * arguments, updates the saved user data (total score, coins, best stars, hunter-mode state),
 * sends the clear logs, then saves, uploads and starts the StartAnimation coroutine. Hunter-mode
 * (gurumeFeature) and daily-mission stages hide the stars, recentre the recipe group and zero the
 * score and star count before logging. Other stages grant the recipe's coin amount and may roll a
 * hunter appearance. StartAnimation plays timed DOTween sequences and only at its end sets
 * isTouchable, so OnClickNext ignores taps until then. Next either shows an item-get popup and
 * moves on when it closes, or switches straight to StageSelect.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UniFramework;
using UniFramework.Generic;

public class GameClearController : BaseSceneController
{
    /// <summary>
    /// Argument keys read in OnOpen; the "stage", "broughtItem" and "usedItem" arguments are read
    /// by literal strings instead.
    /// </summary>
    public const string PARAM_SCORE = "SCORE";
    public const string PARAM_STAR_COUNT = "STAR_COUNT";
    public const string PARAM_GET_ITEM_NAME = "GET_ITEM_NAME";

    public Image imageRecipeIcon;
    public Text textScore;
    public Button nextButton;
    public Image imageBackgroundCircle;
    public Image panelMissionClear;

    public GameObject starsParent;
    public GameObject[] stars;

    public GameObject getImage;
    public Text getAmountText;

    public GameObject bonusCoinObject;
    public Text bonusCoinAmount;
    
    public Transform hunterParent;

    public Script_SpriteStudio_ControlPrefab twinkleRoot;
    public GameObject explosionStarsEffect;

    /// <summary>
    /// Gate for OnClickNext: false from OnOpen until StartAnimation finishes, and cleared again on
    /// the first accepted tap so further taps during the popup or scene switch do nothing.
    /// </summary>
    private bool isTouchable;

    /// <summary>
    /// Read again by StartAnimation and MoveToStageSelectScene after OnOpen sets it from the
    /// "stage" argument.
    /// </summary>
    private StageHandle previousStage;

    /// <summary>
    /// Non-null only when the arguments carry PARAM_GET_ITEM_NAME; OnClickNext uses it to decide
    /// whether the item-get popup comes first.
    /// </summary>
    private string bonusItemName; //とりあえず1個しか持たせないことで

    /*降臨してきた*/
    private bool hunterAppear;

    public override void OnOpen(Dictionary<string, object> arguments)
    {
        base.OnOpen(arguments);

        isTouchable = false;

        // Defaults used when an argument is missing: score and stars stay 0 and the item
        // dictionaries stay null in the log call.
        int score = 0;
        int starCount = 0;
        Dictionary<int, int> broughtItem = null;
        Dictionary<int, int> usedItem = null;

        if (arguments != null)
        {
            if (arguments.ContainsKey("stage"))
            {
                previousStage = arguments["stage"] as StageHandle;

                imageRecipeIcon.sprite = previousStage.isDailyMissionStage ? SingletonMonoBehaviour<MasterDataManager>.Instance.GetDailyMissionRecipeIcon() 
                : SingletonMonoBehaviour<MasterDataManager>.Instance.GetRecipeIcon(previousStage.stageNumber);
            }
            if (arguments.ContainsKey(PARAM_GET_ITEM_NAME))
            {
                bonusItemName = (string) arguments[PARAM_GET_ITEM_NAME];
            }
            if (arguments.ContainsKey(PARAM_SCORE))
            {
                score = (int)arguments[PARAM_SCORE];
                // The score is added to the saved total here, before the hunter and daily branches
                // zero the local score, so those modes still raise totalScore even though their
                // logs report 0.
                SingletonMonoBehaviour<UserDataManager>.Instance.GetUserInfo().totalScore += score;

                textScore.text = score.ToString();
            }
            if (arguments.ContainsKey(PARAM_STAR_COUNT))
            {
                starCount = (int)arguments[PARAM_STAR_COUNT];
            }
            if (arguments.ContainsKey("broughtItem"))
            {
                broughtItem = arguments["broughtItem"] as Dictionary<int, int>;
            }
            if (arguments.ContainsKey("usedItem"))
            {
                usedItem = arguments["usedItem"] as Dictionary<int, int>;
            }
        }
        // Fades in from white over 2 seconds; the completion callback does nothing.
        SingletonMonoBehaviour<Fader>.Instance.FadeIn(2f, Color.white, () => { });

        // The circle and recipe icon start at zero scale and the panel and effects start hidden,
        // so StartAnimation can scale and reveal them in order.
        imageBackgroundCircle.transform.localScale = Vector3.zero;

        panelMissionClear.gameObject.SetActive(false);
        twinkleRoot.gameObject.SetActive(false);

        explosionStarsEffect.SetActive(false);

        imageRecipeIcon.transform.localScale = Vector3.zero;


        int hunterId = 0;
        int starAmount = 0;

        bool firstClear = false;
        // Without a stage argument no sound, data update or log happens, but the button wiring,
        // save and animation below still run.
        if (previousStage != null)
        {
            if (previousStage.gurumeFeature)
            {
                /*SE*/
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SEIndex.HunterSuccess, true, false, false);

                /*捕食モードならスター周りは非表示*/
                starsParent.SetActive(false);
                // Stars are hidden, so the recipe group is recentred at the origin.
                FixRecipeGroupPositionToZero();

                /*捕食モードのセーブデータ更新*/
                SingletonMonoBehaviour<UserDataManager>.Instance.GetUserInfo().userHunterModeInfo.clear = true;

                /*捕食モードアニメーション流す*/
                hunterId = SingletonMonoBehaviour<UserDataManager>.Instance.GetUserInfo().userHunterModeInfo.currentHunterId;
                GameObject animation = GameObject.Instantiate(
                    SingletonMonoBehaviour<MasterDataManager>.Instance.GetHunterAnimationPrefab(hunterId)
                    , hunterParent);
                // Plays the "clear" trigger on the Animator of the spawned hunter prefab.
                animation.GetComponent<Animator>().SetTrigger("clear");

                /*iPhone Xだとframe落ちしないからこうしてる(300-135)*/
                if (Common.IsiPhoneXScreenSize()) {
                    // On the iPhone X screen size the hunter animation parent is moved to a fixed
                    // local position.
                    hunterParent.transform.localPosition = new Vector2(-150,-635);
                }
                
                /*捕食モードのときは敵を捕獲して骨を持ってくるのでReplayできないようにそこから情報を送らないようにしておく*/
                score = 0;
                starCount = 0;
            }
            else
            {
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SEIndex.ResultSuccess, true, false, false);

                /*日替わりの時はスターなし*/
                if (previousStage.isDailyMissionStage){
                    /*日替わりクエストならスター周りは非表示*/
                    starsParent.SetActive(false);
                    FixRecipeGroupPositionToZero();

                    /*日替わりの時は送らない*/
                    score = 0;
                    starCount = 0;
                }
                else {
                    // First throws InvalidOperationException if no recipe info has a recipeIndex
                    // equal to stageNumber.
                    int coinAmount = SingletonMonoBehaviour<MasterDataManager>.Instance.GetRecipeInfos().recipeInfos.First(o => o
                    .recipeIndex == previousStage.stageNumber).coinAmount;
                    
                    bonusCoinObject.SetActive(true);
                    bonusCoinAmount.text = coinAmount.ToString();
                    // The coin reward is added on every clear of a normal stage, not only the
                    // first.
                    SingletonMonoBehaviour<UserDataManager>.Instance.GetUserInfo().coinAmount += coinAmount;

                    /*スター表示*/
                    for (int i = 0; i < starCount; i++)
                    {
                        // Turns on the first starCount entries; e.g. starCount 2 activates
                        // stars[0] and stars[1].
                        stars[i].SetActive(true);
                    }

                    //ベストスターカウント更新
                    starAmount = SingletonMonoBehaviour<UserDataManager>.Instance.GetStarAmountByRecipeId(previousStage.stageNumber);
                    // starAmount is the stored best, read before the update. E.g. stored 0 and new
                    // 2 gives firstClear true and best 2; stored 3 and new 2 leaves the best
                    // unchanged.
                    firstClear = starAmount <= 0;
                    if (starAmount < starCount)
                    {
                        SingletonMonoBehaviour<UserDataManager>.Instance.UpdateBestStarCount(previousStage.stageNumber, starCount);
                    }
                    //捕食モードのレートを更新
                    SingletonMonoBehaviour<UserDataManager>.Instance.UpdateHunterAppearPercentage();
                    // The appearance rate is updated first, so this roll uses the new rate.
                    hunterAppear = SingletonMonoBehaviour<UserDataManager>.Instance.ShouldMakeHunterAppear();
                    
                    if (hunterAppear){
                        /*捕食モードのハンターを決定*/
                        SingletonMonoBehaviour<UserDataManager>.Instance.SetAppearedHunterInfo(SingletonMonoBehaviour<MasterDataManager>.Instance.GetNewHunterId());
                    }
                }
            }

            /*送るログ*/
            if (previousStage.isDailyMissionStage) {
                // Daily stages send only the daily clear log. Hunter-mode stages take the else
                // branch with score and stars already zeroed and hunterId set; normal stages send
                // hunterId 0.
                SingletonMonoBehaviour<LogManager>.Instance.SendGALogDailyMissionClear(previousStage.stageNumber);
            }
            else {
                SingletonMonoBehaviour<LogManager>.Instance.SendGALogGameClearScore(previousStage.stageNumber, score);
                SingletonMonoBehaviour<LogManager>.Instance.SendGALogGameClearGetStar(previousStage.stageNumber, starCount);

                SingletonMonoBehaviour<LogManager>.Instance.SendAFLogStagePlay(
                    previousStage.stageNumber, //料理番号
                    score, //スコア
                    starCount, //獲得スター数
                    starAmount, //スター最高獲得数
                    broughtItem, //持ち込んだの
                    usedItem, //使ったの
                    hunterId //HunterRecipeNumber
                );

                // firstClear can only be true on normal stages, the only branch that sets it.
                if (firstClear)
                {
                    SingletonMonoBehaviour<LogManager>.Instance.SendGALogStageFirstClear(previousStage.stageNumber);
                }
            }
        }
        
        // Wired at once, but taps are ignored until StartAnimation sets isTouchable.
        ButtonCreator.CreateButton(nextButton, OnClickNext);

        // Saves locally, then uploads, after every data change above.
        SingletonMonoBehaviour<UserDataManager>.Instance.SaveUserData();
        SingletonMonoBehaviour<SaveDataManager>.Instance.SendSaveDataToServer();

        StartCoroutine(StartAnimation());
    }

    void OnClickNext()
    {
        if (!isTouchable)
        {
            return;
        }

        isTouchable = false;

        // With a bonus item the scene switch waits for the popup to close via OnCloseItemGetPopup.
        if (bonusItemName != null)
        {
            var dictionary = Common.GetItemGetPopupDictionary(bonusItemName, null);
            Popup("ItemGetPopup", dictionary, null, OnCloseItemGetPopup);
        }
        else
        {
            MoveToStageSelectScene();
        }

    }

    void OnCloseItemGetPopup(BaseSceneController baseSceneController)
    {
        MoveToStageSelectScene();
    }

    private void MoveToStageSelectScene()
    {
        var dictionary = new Dictionary<string, object>();
        if (hunterAppear)
        {
            // Added only when true, so StageSelect sees no key rather than false.
            dictionary.Add("hunterAppear", hunterAppear);
        }

        // The bonus item name is forwarded only for hunter-mode stages.
        if (bonusItemName != null && previousStage.gurumeFeature)
        {
            dictionary.Add("hunterBonusItemName", bonusItemName);
        }

        Switch("StageSelect", dictionary);
    }

    IEnumerator StartAnimation()
    {
        // Timeline: the circle grows from 0.5 s and spins forever (360° per 20 s, loops -1); at
        // 1.3 s the icon, stars and mission panel arrive; 1.6 s explosion; 1.7 s flash; 1.9 s
        // twinkle, get image and input.
        yield return new WaitForSeconds(0.5f);

        // The flash amount is reset to 0 before the icon scales in.
        imageRecipeIcon.material.SetFloat("_FlashAmount", 0f);

        imageBackgroundCircle.transform.DOScale(Vector3.one, 0.8f).SetEase(Ease.OutCubic);
        imageBackgroundCircle.transform.DORotate(new Vector3(0f, 0f, 360f), 20f, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1);

        yield return new WaitForSeconds(0.8f);

        imageRecipeIcon.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutExpo);
        // starsParent is inactive for hunter and daily stages, so the stars only scale in on
        // normal stages.
        if (starsParent.activeInHierarchy)
        {
            starsParent.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutExpo);
        }
        // The mission-clear panel appears only on normal stages.
        if (previousStage != null && !previousStage.gurumeFeature  && !previousStage.isDailyMissionStage)
        {
            panelMissionClear.gameObject.SetActive(true);

            // Alpha is set to 0 first so the 2 second fade runs from invisible to opaque.
            var color = panelMissionClear.color;
            color.a = 0f;
            panelMissionClear.color = color;

            
            panelMissionClear.DOFade(1f, 2f);

            // Starts 600 units above its resting position and bounces back down to it over 1.5 s,
            // with snapping on.
            var assumptionPos = panelMissionClear.rectTransform.position;
            panelMissionClear.rectTransform.position += new Vector3(0, 600);
            panelMissionClear.rectTransform.DOMoveY(assumptionPos.y, 1.5f, true).SetEase(Ease.OutBounce);
        }

        yield return new WaitForSeconds(0.3f);

        explosionStarsEffect.SetActive(true);

        yield return new WaitForSeconds(0.1f);

        imageRecipeIcon.material.SetFloat("_FlashAmount", 1f);
        // Flash jumps to 1 and tweens back to 0 over 1 s.
        imageRecipeIcon.material.DOFloat(0, "_FlashAmount", 1f);

        yield return new WaitForSeconds(0.2f);

        twinkleRoot.gameObject.SetActive(true);
        
        // Shows the stage's egg amount, e.g. 5 becomes "x5".
        getAmountText.text = "x" + previousStage.eggAmount;
        /* ハンター or 日替わりの時は下に下げる*/
        if (previousStage.gurumeFeature || previousStage.isDailyMissionStage) {
            // For hunter and daily stages the get image is moved down to y 270, keeping its x.
            getImage.transform.localPosition = new Vector2(getImage.transform.localPosition.x , 270f);
        }

        // The image is made active only when the scale tween starts.
        getImage.transform.DOScale(Vector3.one, 0.8f).SetEase(Ease.OutBounce).OnStart(() => {
            getImage.SetActive(true);
        });

        // Input is enabled only after all waits, about 1.9 s after the coroutine starts.
        isTouchable = true;

        nextButton.gameObject.SetActive(true);
    }

    /*ハンター用の位置がセットされているので捕食が終わったら捕食前の位置に合わせる*/
    private void FixRecipeGroupPositionToZero() {
        // Puts the explosion, twinkle, background circle and recipe icon at local origin so they
        // line up when the stars are hidden.
        Transform recipeIconTrans = imageRecipeIcon.transform; 
        Vector3 zeroPos = Vector2.zero;
        explosionStarsEffect.transform.localPosition = zeroPos; //explodeStar
        twinkleRoot.transform.localPosition = zeroPos; //twinkel
        imageBackgroundCircle.transform.localPosition = zeroPos; //background circle
        recipeIconTrans.localPosition = zeroPos; //recipeIcon
    }

    /// <summary>
    /// Empty override: the Android back key does nothing on this screen.
    /// </summary>
    public override void OnAndroidBackKey()
    {
        /* ここには来ないはず */
    }

}
