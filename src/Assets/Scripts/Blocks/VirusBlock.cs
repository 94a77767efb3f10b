/*
 * A color block that runs its action through the action listener every interval seconds while
 * blinking grey. It matches only color blocks of the same color.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VirusBlock : ColorBlock
{
    public InfectionAction action;

    public float interval = 10;
    private float currentTime = 0;

    protected override void Awake()
    {
        base.Awake();


    }

    protected void OnEnable()
    {
        StartCoroutine(BlinkCoroutine());
    }

    protected void Update()
    {
        currentTime += Time.deltaTime;

        if (currentTime > interval)
        {
            RunAction(action);
            // Resetting to zero drops the overshoot: with interval 10 and 0.3-second frames, it
            // fires at 10.2 seconds, then at 20.4.
            currentTime = 0;
        }
    }

    public override bool Matchable(Block block)
    {
        ColorBlock matched = block as ColorBlock;

        if (matched == null)
        {
            return false;
        }

        if (Color == matched.Color)
        {
            return true;
        }

        return false;
    }

    public IEnumerator BlinkCoroutine()
    {
        while (true)
        {
            // White is set at the end of one pass and again at the start of the next, so one cycle
            // is 0.15 seconds white and 0.1 seconds grey.
            spriteRenderer.color = new Color(1, 1, 1, 1);
            yield return new WaitForSeconds(0.15f);
            spriteRenderer.color = new Color(0.5f, 0.5f, 0.5f, 1.00f);
            yield return new WaitForSeconds(0.1f);
            spriteRenderer.color = new Color(1, 1, 1, 1);
        }
    }
}
