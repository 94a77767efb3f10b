/*
 * Shows the stage-failed result screen. OnOpen plays the failure sound, shows the score and recipe
 * icon, wires the next and retry buttons and hides retry when hunter-mode or daily-mission
 * challenges are used up. It then sends the failure logs and uploads the save data. Update scrolls
 * two background images upward and wraps each below the other, giving an endless loop. Next
 * returns to StageSelect; Retry restarts GamePlay with the stage and item list that came in.
 */
using UnityEngine;
using UnityEngine.UI;
using UniFramework;
using UniFramework.Generic;
using System.Collections.Generic;

public class GameFailedController : BaseSceneController
{
    public const string PARAM_SCORE = "SCORE";

    public GameObject recipeBackgoundCircle;
    public Image recipeBackground1;
    public Image recipeBackground2;
    public Image imageRecipeIcon;
    public GameObject notQuiteObject;
    public Text textScore;
    public Button nextButton;
    public Button retryButton;

    /// <summary>
    /// Upward scroll speed of the background images in local units per second.
    /// </summary>
    public float moveValue = 100;
    
    private int score;
    private StageHandle previousStage;
    /// <summary>
    /// Starts as an empty list, so Retry passes an empty list when no useItemInfos argument came
    /// in.
    /// </summary>
    private List<ItemInfo> previousUseItems = new List<ItemInfo>();

    public override void OnOpen(Dictionary<string, object> arguments)
    {
        base.OnOpen(arguments);

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SEIndex.ResultFailed, true, false, false);

        if (arguments != null && arguments.ContainsKey(PARAM_SCORE))
        {
            score = (int)arguments[PARAM_SCORE];
            textScore.text = score.ToString();
        }
        if (arguments != null && arguments.ContainsKey("stage"))
        {
            previousStage = arguments["stage"] as StageHandle;
            if (arguments.ContainsKey("useItemInfos"))
            {
                previousUseItems = arguments["useItemInfos"] as List<ItemInfo>;
            }
            imageRecipeIcon.sprite = previousStage.isDailyMissionStage ? SingletonMonoBehaviour<MasterDataManager>.Instance.GetDailyMissionRecipeIcon() :
                SingletonMonoBehaviour<MasterDataManager>.Instance.GetRecipeIcon(previousStage.stageNumber);
        }

        //持ち込んだアイテム ステージセレクトへ送る用
        Dictionary<int, int> broughtItem = new Dictionary<int, int>();
        // Defaults to an empty dictionary, so the log gets an empty one rather than null when the
        // argument is absent.
        if (arguments != null && arguments.ContainsKey("broughtItem"))
        {
            broughtItem = arguments["broughtItem"] as Dictionary<int, int>;
        }
        // 使用したアイテム
        Dictionary<int, int> usedItem = new Dictionary<int, int>();
        if (arguments != null && arguments.ContainsKey("usedItem"))
        {
            usedItem = arguments["usedItem"] as Dictionary<int, int>;
        }

        ButtonCreator.CreateButton(nextButton, OnClickNext);
        ButtonCreator.CreateButton(retryButton, OnClickRetry);

        //ハンター残り回数
        UserHunterModeInfo userHunterModeInfo = SingletonMonoBehaviour<UserDataManager>.Instance.GetUserInfo().userHunterModeInfo;
        // With hunter mode active, retry stays visible only while challenges remain; the daily
        // check below overrides this for daily stages. Otherwise retry keeps its scene state.
        if (userHunterModeInfo.hunterAppear)
        {
            retryButton.gameObject.SetActive(userHunterModeInfo.leftChallengeCount > 0);
        }
        //日替わり残り回数
        if (previousStage.isDailyMissionStage)
        {
            retryButton.gameObject.SetActive(SingletonMonoBehaviour<UserDataManager>.Instance.GetUserInfo().userDailyMissionInfo.leftChallengeCount > 0);
        }

        // Stays 0 unless the stage is hunter mode.
        int hunterId = 0;
        /*GAログ(捕食モードの結果で送らないほうがよさげ。なぜなら最後送るから)*/
        if (previousStage.gurumeFeature)
        {
            hunterId = SingletonMonoBehaviour<UserDataManager>.Instance.GetUserInfo().userHunterModeInfo.currentHunterId;

            /* 捕食モードの逃走時はスコア0で送る */
            score = 0;
        }

        /*送るログ*/
        if (previousStage.isDailyMissionStage) {
            SingletonMonoBehaviour<LogManager>.Instance.SendGALogDailyMissionFailed(previousStage.stageNumber);
        }
        else {
            SingletonMonoBehaviour<LogManager>.Instance.SendGALogGameFailedGetScore(previousStage.stageNumber, score);

            // A failure logs 0 stars, and the best-stars field gets the user's totalStarAmount.
            SingletonMonoBehaviour<LogManager>.Instance.SendAFLogStagePlay(
                previousStage.stageNumber, //料理番号
                score, //スコア
                0, //獲得スター数
                SingletonMonoBehaviour<UserDataManager>.Instance.GetUserInfo().totalStarAmount, //スター最高獲得数
                broughtItem, //持ち込んだの
                usedItem, //使ったの
                hunterId //HunterRecipeNumber
            );
        }

        // Only uploads; SaveUserData is not called on this screen.
        SingletonMonoBehaviour<SaveDataManager>.Instance.SendSaveDataToServer();
    }

    private void Update()
    {
        // Moves up by moveValue per second; e.g. 100 at 60 fps is about 1.7 units per frame.
        recipeBackground1.transform.Translate(0f, moveValue * Time.deltaTime, 0f);

        // Once an image rises past its own height it jumps to minus the other image's height, just
        // below the other, so the two tile endlessly.
        if(recipeBackground1.transform.localPosition.y > recipeBackground1.rectTransform.sizeDelta.y)
        {
            recipeBackground1.transform.localPosition = new Vector2(0f, -recipeBackground2.rectTransform.sizeDelta.y);
        }

        recipeBackground2.transform.Translate(0f, moveValue * Time.deltaTime, 0f);

        if (recipeBackground2.transform.localPosition.y > recipeBackground2.rectTransform.sizeDelta.y)
        {
            recipeBackground2.transform.localPosition = new Vector2(0f, -recipeBackground1.rectTransform.sizeDelta.y);
        }
    }


    void OnClickNext()
    {
        // Returns with no arguments.
        Switch("StageSelect");
    }

    void OnClickRetry()
    {
        var dictionary = new Dictionary<string, object>();
        // Retry replays the same stage with the same item list.
        dictionary.Add("stage", previousStage);
        dictionary.Add("useItemInfos", previousUseItems);
        Switch("GamePlay", dictionary);
    }

    public override void OnAndroidBackKey()
    {
        /* ここには来ないはず */
    }

}
