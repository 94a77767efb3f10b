/*
 * Runs when a puzzle stage is cleared. OnEnter grants the stage rewards, saves once and starts
 * GameClearCoroutine. The coroutine flashes the remaining blocks, shows the mission-clear banner,
 * fades the blocks out with effects, then scores the stage. After that it either moves the first
 * tutorial on to step 2 or fades to the GameClear scene. bonusItemName is set in OnEnter and read
 * at the end of the coroutine. During tutorial 1-1 no eggs are awarded and no banner is shown.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using System.Linq;
using UniFramework;
using UniFramework.Puzzle;
using TouchScript;
using UniFramework.Generic;
using UnityEngine.UI;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

public class GameClearState : GameBaseState
{
	/// <summary>
	/// Item name followed by amount, matching the format used by RewardController.
	/// </summary>
	readonly string ITEM_NAME_FORMAT = "{0} x{1}";
	
    private GameObject panelGameClear;
    private StageHandle stageHandle;

    /// <summary>
    /// Passed unchanged into the GameClear scene arguments as "broughtItem".
    /// </summary>
    private Dictionary<int, int> broughtItemDic;

    /// <summary>
    /// Text for the granted bonus item, later sent to the GameClear scene as "GET_ITEM_NAME"; it
    /// stays null when no bonus applies.
    /// </summary>
    string bonusItemName;
    /// <summary>
    /// The same dictionary is reused to restart GamePlay at tutorial step 2, so it must be non-null
    /// in tutorial 1-1.
    /// </summary>
    private Dictionary<string, object> howToPlayModeArgs;

    public GameClearState(PuzzleContainer container
        , StageHandle stageHandle
        , Dictionary<int, int> broughtItemDic
        , Dictionary<string, object> args)
		: base(container)
    {
        this.stageHandle = stageHandle;
        this.broughtItemDic = broughtItemDic;
        this.howToPlayModeArgs = args;
    }

    public override void Awake()
    {
        base.Awake();
    }

    public override void OnEnter(IDictionary paramDic)
    {
        base.OnEnter(paramDic);
        // Ends any block action still in progress and disables pause before rewards are granted.
        container.board.ForceActionExit();
        container.board.MakePauseButtonDisabled();

        if (!container.board.IsHowToPlayMode1_1())
        {
            SingletonMonoBehaviour<UserDataManager>.Instance.GetUserInfo().eggAmount += stageHandle.eggAmount;
        }

        // The hunter bonus text is the plain item name with no amount, even when the amount is
        // above 1.
        if (stageHandle.gurumeFeature)
        {
            int id = SingletonMonoBehaviour<UserDataManager>.Instance.GetUserInfo().userHunterModeInfo.currentHunterId;
            int bonusItemId = SingletonMonoBehaviour<MasterDataManager>.Instance.GetHunterBonusItemId(id);
            int bonusItemAmount = SingletonMonoBehaviour<MasterDataManager>.Instance.GetHunterBonusItemAmount(id);
            SingletonMonoBehaviour<UserDataManager>.Instance.AddUserItemInfos(new int[] { bonusItemId }, new int[] { bonusItemAmount });
            bonusItemName = SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.ItemName, bonusItemId.ToString());
        }

        // If a stage has both features, this branch runs second and its text replaces the hunter
        // bonus text.
        if (stageHandle.isDailyMissionStage)
        {
            container.board.puzzleController.UpdateMoveCountInDailyMission(0);

            int id = SingletonMonoBehaviour<MasterDataManager>.Instance.GetDailyMissionBonusItem(stageHandle.stageNumber);
            int amount = SingletonMonoBehaviour<MasterDataManager>.Instance.GetDailyMissionBonusAmount(stageHandle.stageNumber);
            SingletonMonoBehaviour<UserDataManager>.Instance.UpdateExpiredDailyMissionStage();

            SingletonMonoBehaviour<UserDataManager>.Instance.AddUserItemInfos(new int[] { id }, new int[] { amount });

            string name = SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.ItemName, id.ToString());

            // For example, an amount of 2 gives "<name> x2", while 1 gives just the name.
            if (amount > 1)
            {
                bonusItemName = string.Format(ITEM_NAME_FORMAT, name, amount);
            }
            else
            {
                bonusItemName = name;
            }
        }

        // One save covers the eggs and both possible bonus grants above.
        SingletonMonoBehaviour<UserDataManager>.Instance.SaveUserData();
        // Subscribed here and removed in OnExit; the handler does nothing.
        TouchManager.Instance.TouchesEnded += TouchesEndedHandler;

        SingletonMonoBehaviour<LogManager>.Instance.SendGALogUsedItem(stageHandle.stageNumber
            , container.board.puzzleController.usedItemDic.Keys.ToList());

        // The coroutine runs on the state machine's owner MonoBehaviour, because the state cannot
        // start coroutines itself.
        Owner.StartCoroutine(GameClearCoroutine());

        container.board.puzzleController.PlayGameCharacterAnimation(GameCharaAnimation.AnimationState.GameClear);
    }

    public override void OnExit()
    {
        base.OnExit();
        TouchManager.Instance.TouchesEnded -= TouchesEndedHandler;
    }

    public override void OnPause()
    {
    }

    public override void OnResume()
    {
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
        // Each frame the stage's cloche is kept matched to the seesaw's current rotation.
        stageHandle.FixClocheRotation(container.board.seesaw.transform.rotation);
    }

    IEnumerator GameClearCoroutine()
    {
        container.board.PlayBackgroundAnimation ();

        // blocks is indexed [column][row], and the row count is taken from the first column, so
        // all columns are assumed to have that length.
        Block[][] blocks = container.board.ToArray();
        // The seesaw stays locked while blocks are removed and animated, and is unlocked after the
        // fade pass.
        container.board.LockSeesaw();
        int maxHeight = blocks[0].Length;

        for (int j = 0; j < maxHeight; j++)
        {
            for (int i = 0; i < blocks.Length; i++)
            {
                if (blocks[i][j] != null)
                {
                    // Blocks are taken off the board here, but the array still holds them so the
                    // second pass can fade them out.
                    container.board.RemoveBlock(blocks[i][j]);
                    // Only rows below ValidGridRow flash. Higher blocks are removed without the
                    // flash.
                    if (j < container.board.ValidGridRow)
                    {
                        SpriteRenderer[] spRenders = blocks[i][j].GetComponentsInChildren<SpriteRenderer>();
                        foreach (SpriteRenderer sr in spRenders)
                        {
                            sr.material.shader = container.resource.flashShader;
                            // The flash starts 0.1 s later per row, so row 0 starts at once and
                            // row 3 after 0.3 s. Each flash takes 1 s.
                            sr.material.DOFloat(1f, "_FlashAmount", 1f)
                                .SetDelay(0.1f * j);
                        }
                    }
                }
            }
        }

        yield return new WaitForSeconds(1.5f);

        // Read once and reused below to skip the banner and to choose the final scene switch.
        bool goToHowToPlay1_2 = container.board.IsHowToPlayMode1_1();
        if (!goToHowToPlay1_2)
        {
            container.ui.panelGameMissonClear.SetActive(true);
            Text message = container.ui.panelGameMissonClear.GetComponentInChildren<Text>();
            message.text = SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.GameSceneText, "Mission_Clear");

            Image missionPanel = container.ui.panelGameMissonClear.GetComponent<Image>();
            Vector3 pos = missionPanel.rectTransform.localPosition;

            // The banner starts 750 units to the right and slides to x = 0 with an elastic ease.
            // The clear sound plays when the slide starts.
            pos.x = 750;

            missionPanel.rectTransform.localPosition = pos;
            missionPanel.rectTransform.DOLocalMoveX(0f, 1f)
                .SetEase (Ease.OutElastic)
                .OnStart(() =>
                         {
                         SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SEIndex.GameClear);
                         });

            yield return new WaitForSeconds(1.5f);

            // After 1.5 s on screen the banner slides out to the left, and the panel is
            // deactivated when that tween completes.
            missionPanel.rectTransform.DOLocalMoveX(-750f, 1f)
                .SetEase(Ease.InElastic)
                .OnComplete(() => container.ui.panelGameMissonClear.SetActive(false));
        }

        // leftBlocks stays null for gurume stages, which turns off both block collection and
        // scoring below.
        List<Block> leftBlocks = null;
        if (!stageHandle.gurumeFeature)
        {
            leftBlocks = new List<Block>();
        }
        for (int j = 0; j < maxHeight; j++)
        {
            for (int i = 0; i < blocks.Length; i++)
            {
                if (blocks[i][j] != null)
                {
                    // Every remaining block is collected here, including rows at or above
                    // ValidGridRow that get no fade.
                    if(leftBlocks != null)
                    {
                        leftBlocks.Add(blocks[i][j]);
                    }
                    
                    if (j < container.board.ValidGridRow)
                    {
                        // Each iteration captures its own block in b, so every delayed callback
                        // spawns its effect at the right position.
                        Block b = blocks[i][j];
                        SpriteRenderer[] spRenders = blocks[i][j].GetComponentsInChildren<SpriteRenderer>();
                        foreach (SpriteRenderer sr in spRenders)
                        {
                            Color color = sr.color;
                            color.a = 0;
                            // Alpha goes to 0 and scale to zero over 1 s, with the same per-row
                            // delay as the flash.
                            sr.DOColor(color, 1f)
                                .SetDelay(0.1f * j)
                                .SetEase(Ease.OutExpo);
                            
                            sr.transform.DOScale(new Vector3(0, 0, 0), 1f)
                                .SetDelay(0.1f * j);
                            
                        }
                        // The sequence waits the row's delay and then spawns the clear-block
                        // effect, so the effect appears as that row starts fading.
                        DOTween.Sequence()
                            .AppendInterval(0.1f * j)
                            .AppendCallback(()=>
                                            {
                                                var effect =  GameObject.Instantiate(container.resource.gameClearBlockPrefab,
                                                                                     b.transform.position,
                                                                                     Quaternion.identity);
                                                SpriteStudioUtil.Init(effect);
                                            });
                    }
                }
            }
        }

        container.board.UnLockSeesaw();

        int starCount = 0;
        if (leftBlocks != null)
        {
            // The collected blocks are stored only when the stage already has a non-null
            // leftBlocks list.
            if (stageHandle.leftBlocks != null)
            {
                stageHandle.leftBlocks = leftBlocks;
            }
            // Score and stars are computed only for non-gurume stages; on gurume stages starCount
            // stays 0 and no score is added.
            container.board.AddScore(stageHandle.CalculateClearScore());
            starCount = stageHandle.CalculateStarCount();
        }

        yield return stageHandle.ClearAnimation();
        yield return new WaitForSeconds(1f);

        // Tutorial 1-1 restarts GamePlay with howToPlay1_index set to 2, written into the
        // constructor's dictionary.
        if (goToHowToPlay1_2)
        {
            howToPlayModeArgs["howToPlay1_index"] = 2;
            controller.Switch("GamePlay", howToPlayModeArgs);

        }
        else
        {

            // A 2 s white fade runs first, and the GameClear switch happens in its completion
            // callback.
            SingletonMonoBehaviour<Fader>.Instance.FadeOut(2f, Color.white, () =>
                                                           {
                                                           // Any block or banner tweens still running are
                                                           // jumped to their end values before the scene
                                                           // changes.
                                                           DG.Tweening.DOTween.CompleteAll();
                                                           Dictionary<string, object> args = new Dictionary<string, object>();
                                                           args.Add("GET_ITEM_NAME", bonusItemName);
                                                           args.Add("stage", stageHandle);
                                                           args.Add("broughtItem", broughtItemDic);
                                                           args.Add("usedItem", container.board.puzzleController.usedItemDic);
                                                           // The score is read after AddScore above, so it
                                                           // includes the clear score.
                                                           args.Add("SCORE", container.playerData.score.Value);
                                                           args.Add("STAR_COUNT", starCount);
                                                           controller.Switch("GameClear", args);
                                                           });
        }
    }

    private void TouchesEndedHandler(object sender, TouchEventArgs e)
    {
    }

}
