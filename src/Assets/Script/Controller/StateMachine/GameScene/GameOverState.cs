/*
 * Runs when a puzzle stage is failed. OnEnter shows the game-over panel and removes every block
 * from the board. Blocks in the lower rows are given a random upward velocity, and OnUpdate
 * applies gravity to them each frame, so they scatter. GameFailedCoroutine slides the panel in and
 * out. It then restarts the tutorial when one is running with arguments, and otherwise switches to
 * the GameFailed scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;
using TouchScript;
using UniFramework;
using UniFramework.Puzzle;
using UniFramework.Generic;
using System.Linq;
using DG.Tweening;
using System;

public class GameOverState : GameBaseState
{
    GameObject panelGameOver;
    /// <summary>
    /// Filled in OnEnter and read every frame by OnUpdate, so OnEnter must run before the first
    /// OnUpdate.
    /// </summary>
    private Block[][] blocks;
    private StageHandle stageHandler;
    private List<ItemInfo> useItemInfos;

    private Dictionary<int, int> broughtItemDic;

    private Dictionary<string, object> howToPlayModeArgs;
    /// <summary>
    /// True only in tutorial mode with non-null arguments; it decides between retrying GamePlay and
    /// switching to GameFailed.
    /// </summary>
    private bool retryHowToPlay;

    public GameOverState(PuzzleContainer container
        , StageHandle stageHandler
        , List<ItemInfo> useItemInfos
        , Dictionary<int, int> broughtItemDic
        , Dictionary<string, object> args)
        : base(container)
    {
        this.stageHandler = stageHandler;
        this.broughtItemDic = broughtItemDic;
        this.howToPlayModeArgs = args;

        this.useItemInfos = useItemInfos;

    }

    public override void Awake()
    {
        base.Awake();
        panelGameOver = container.ui.panelGameOver;
        panelGameOver.SetActive(false);
        // The panel was just deactivated, so includeInactive true is needed to find its Text.
        Text messageText = panelGameOver.GetComponentInChildren<Text>(true);
        messageText.text = SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.GameSceneText, "Mission_Failed");
    }

    public override void OnEnter(IDictionary paramDic)
    {
        base.OnEnter(paramDic);
        container.board.ForceActionExit();
        container.board.MakePauseButtonDisabled();
        panelGameOver.SetActive(true);

        TouchManager.Instance.TouchesEnded += TouchesEndedHandler;

        retryHowToPlay = container.board.IsHowToPlayMode() && howToPlayModeArgs != null;

        blocks = container.board.ToArray();
        container.board.popBlockList.Clear();
        // blocks is indexed [column][row] here; i is the row index within each column.
        for (int j = 0; j < blocks.Length; j++)
        {
            for (int i = 0; i < blocks[j].Length; i++)
            {
                if (blocks[j][i] != null)
                {
                    container.board.RemoveBlock(blocks[j][i]);
                    // 次の積み上げエリア以下にあるブロックは物理的に弾ける
                    if (i < container.board.ValidGridRow * 3)
                    {
                        // With ValidGridRow 4, rows 0 to 11 are launched. In Unity's int
                        // Random.Range the upper bound is exclusive, so x is -1000 to 999 and y is
                        // 0 to 999.
                        blocks[j][i].DestY = -1000;
                        blocks[j][i].Velocity = new Vector2(UnityEngine.Random.Range(-1000, 1000), UnityEngine.Random.Range(0, 1000));
                    }
                }
            }
        }
        container.board.puzzleController.PlayGameCharacterAnimation(GameCharaAnimation.AnimationState.GameOver);

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SEIndex.PuzzleTowerCollapse);

        SingletonMonoBehaviour<LogManager>.Instance.SendGALogUsedItem(stageHandler.stageNumber
            , container.board.puzzleController.usedItemDic.Keys.ToList());

        Owner.StartCoroutine(GameFailedCoroutine());
    }

    public override void OnExit()
    {
        base.OnExit();
        TouchManager.Instance.TouchesEnded -= TouchesEndedHandler;
        // The panel is hidden on exit only if Awake found it.
        if (panelGameOver != null)
        {
            panelGameOver.SetActive(false);
        }
    }

    public override void OnPause()
    {
    }

    public override void OnResume()
    {
    }

    override public void OnUpdate()
    {
        base.OnUpdate();
        // Gravity is applied to every block in the array, launched or not, once per frame.
        for (int j = 0; j < blocks.Length; j++)
        {
            for (int i = 0; i < blocks[j].Length; i++)
            {
                if (blocks[j][i] != null)
                {
                    blocks[j][i].ApplyGravity();
                }
            }
        }
    }

    IEnumerator GameFailedCoroutine()
    {
        yield return new WaitForSeconds(1.5f);

        Image gameOverPanel = container.ui.panelGameOver.GetComponent<Image>();
        Vector3 pos = gameOverPanel.rectTransform.localPosition;

        Vector3 origin = pos;
        // The panel is placed at y = 500 and slides back to its original y over 1 s while fading
        // in. The game-over sound plays when the slide starts.
        pos.y = 500;

        gameOverPanel.DOFade(1f, 1f);
        gameOverPanel.GetComponentInChildren<Text>().DOFade(1f, 1f);

        gameOverPanel.rectTransform.localPosition = pos;
        gameOverPanel.rectTransform.DOLocalMoveY(origin.y, 1f)
            .SetEase(Ease.OutCubic)
            .OnStart(()=>
                     {
                        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SEIndex.GameOver);
                     });

        // After 2.5 s the panel fades out over 0.5 s and moves to y = -500 over 2 s.
        yield return new WaitForSeconds(2.5f);

        gameOverPanel.DOFade(0f, 0.5f);
        gameOverPanel.GetComponentInChildren<Text>().DOFade(0f, 0.5f);

        gameOverPanel.rectTransform.DOLocalMoveY(-500f, 2f)
            .SetEase(Ease.OutCubic);

        // The scene switches 1.5 s into that 2 s move, about 5.5 s after the coroutine starts.
        yield return new WaitForSeconds(1.5f);
        
        if (retryHowToPlay)
        {
            controller.Switch("GamePlay", howToPlayModeArgs);
        }
        else
        {
            // Unlike the clear state, no star count or bonus item is passed, but the items used
            // this stage are.
            Dictionary<string, object> args = new Dictionary<string, object>();
            args.Add("stage", stageHandler);
            args.Add("useItemInfos", useItemInfos);
            args.Add("broughtItem", broughtItemDic);
            args.Add("usedItem", container.board.puzzleController.usedItemDic);
            args.Add("SCORE", container.playerData.score.Value);
            controller.Switch("GameFailed", args);
        }
    }

    private void TouchesEndedHandler(object sender, TouchEventArgs e)
    {
    }

}
