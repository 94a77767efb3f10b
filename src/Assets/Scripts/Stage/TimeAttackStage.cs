/*
 * Runs a timed stage: a slider counts down from playTime, the player clears by tapping the cloche,
 * and the stage ends when time runs out. Install places the board, slider, star display and
 * cloche. Update advances the clock and keeps the cloche 20 units below the board's Highest value.
 * ClearAnimation drops the cloche under gravity and lets its rotation follow the board.
 * CalculateClearScore turns the remaining time into stars and a score, and it must run before
 * CalculateStarCount, which only returns the stored count.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using UniFramework.Extension;

public class TimeAttackStage : StageHandle
{
    public float playTime = 200f;
    public GameObject sliderTimePrefab;
    public GameObject clochePrefab;

    private float time;
    private Slider sliderTime;
    private GameObject cloche;
    private Cloche clocheController;
    private bool isClear;
    private int starCount;
    private bool fixClocheRotation;

    public override bool GameOverOnNoMove { get { return false; } }
    
    public override void Install(PuzzleContainer container)
    {
        base.Install(container);
        container.board.InitBoard(container.manager.blockFactory, blockRowCount, initialBlockInfos, null, isDailyMissionStage);
        var glg = container.ui.panelConditionList.GetComponent<GridLayoutGroup>();
        // The grid layout is turned off so it does not rearrange the slider placed in the
        // condition panel.
        glg.enabled = false;
        var sliderObj = Object.Instantiate(sliderTimePrefab, container.ui.panelConditionList.transform);
        sliderTime = sliderObj.GetComponent<Slider>();
        sliderTime.maxValue = playTime;
        sliderTime.value = playTime;
        time = 0;
        isClear = false;
        cloche = Object.Instantiate(clochePrefab, container.board.transform);
        clocheController = cloche.GetComponent<Cloche>();
        clocheController.onClick += () =>
        {
            // A cloche click counts as a clear only when no UI element lies under the pointer.
            if (IsPointerOverUIObject() == false) isClear = true;
        };
        var scoreStars = sliderTime.GetComponentInChildren<ScoreStarsController>();
        scoreStars.SetScoreStars(this);
        gameStartMessageKey = "Start_TimeAttack";
        starCount = 0;
        fixClocheRotation = false;
        isTimeAttackMode = true;
    }

    public override void OnPopBlock(Block block) { }

    public override void Update()
    {
        clocheController.Touchable = true;
        // While stopTime is set, the clock is frozen; otherwise the slider shows the time left, so
        // after 50 s of a 200 s stage it reads 150.
        if (!stopTime)
        {
            time += Time.deltaTime;
            sliderTime.value = playTime - time;
        }

        cloche.transform.position = new Vector2(0f, container.board.Highest - 20f);
    }
    
    public override bool IsClear()
    {
        return isClear;
    }
    
    public override bool IsOver()
    {
        if (time >= playTime) return true;
        return false;
    }
    
    /// <summary>
    /// UIレイヤーのタップかどうかを判定
    /// </summary>
    private bool IsPointerOverUIObject()
    {
        var eventData = new PointerEventData(EventSystem.current)
        {
            position = new Vector2(Input.mousePosition.x, Input.mousePosition.y)
        };
        var results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventData, results);
        // Any hit from any raycaster in the current EventSystem at the mouse position counts as
        // pointer-over-UI.
        return 0 < results.Count;
    }

    public override IEnumerator ClearAnimation()
    {
        yield return new WaitForSeconds(1.5f);
        
        var v = new Vector2();
        var dest = container.board.Highest - 30f;
        // The cloche falls with a velocity that grows by Physics2D.gravity each frame until it
        // passes 30 units below Highest, then snaps exactly there before the clear effect plays.
        while (cloche.transform.position.y >= dest)
        {
            yield return null;
            v += Physics2D.gravity * Time.deltaTime;
            cloche.transform.SetY(cloche.transform.position.y + v.y * Time.deltaTime);
        }
        cloche.transform.SetY(dest);
        clocheController.PlayClearEffect();
        // From here on, FixClocheRotation copies the given rotation to the cloche; before the drop
        // finishes, those calls do nothing.
        fixClocheRotation = true;
        yield return new WaitForSeconds(0.5f);
    }
    
    public override void FixClochePosition()
    {
        base.FixClochePosition();
        if (cloche.transform.position.y != container.board.Highest)
        {
            cloche.transform.position = new Vector2(0f, container.board.Highest - 20f);            
        }
    }

    public override void FixClocheRotation(Quaternion rotation)
    {
        if (fixClocheRotation)
        {
            base.FixClocheRotation(rotation);
            cloche.transform.rotation = rotation;            
        }
    }

    public override int CalculateClearScore()
    {
        // Uses the slider value rather than time: 50 of 200 left gives 0.25, so stars are judged
        // from 25. The count is stored for CalculateStarCount.
        var leftTimePercentage = sliderTime.value / playTime;
        starCount = GetStarCount((int)(leftTimePercentage * 100f));
        return scoreManager.CalculateTimeattackStageClearScore(leftTimePercentage, stageNumber, blockRowCount, starCount);
    }

    public override int CalculateStarCount()
    {
        return starCount;
    }
}
