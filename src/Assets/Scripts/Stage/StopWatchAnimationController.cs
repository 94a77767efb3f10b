/*
 * Drives a stopwatch Animator through three bool parameters. Init clears all three and hides the
 * object, StartAnimation shows it and sets Start, and the fast-flash and end calls set their own
 * flags. Each setter skips the write when its flag is already true, so repeated calls change
 * nothing.
 */
using UnityEngine;

public class StopWatchAnimationController : MonoBehaviour
{

    //定数
    private readonly string FLAG_START     = "Start";
    private readonly string FLAG_FAST_FLASH = "FastFlash";
    private readonly string FLAG_END       = "End";

    public Animator animator;

    public void Init(){
        animator.SetBool(FLAG_START,false);
        animator.SetBool(FLAG_FAST_FLASH,false);
        animator.SetBool(FLAG_END,false);
        gameObject.SetActive(false);
    }
    public void StartAnimation(){
        if(!animator.GetBool(FLAG_START))
        {
            gameObject.SetActive(true);
            animator.SetBool(FLAG_START,true);
        }
    }
    public void StartFastFlashAnimation(){
        if(!animator.GetBool(FLAG_FAST_FLASH))
        {
            animator.SetBool(FLAG_FAST_FLASH,true);
        }
    }
    public void StartEndAnimation(){
        if(!animator.GetBool(FLAG_END))
        {
            animator.SetBool(FLAG_END,true);
        }
    }
}
