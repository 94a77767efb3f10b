/*
 * Drives a character Animator through four bool parameters, one for each non-idle state.
 * PlayAnimation clears every parameter and then sets the one for the requested state, so at most
 * one is true; Idle leaves all of them false. Once GameClear or GameOver has been played, later
 * requests are ignored.
 */
using UnityEngine;

public class GameCharaAnimation : MonoBehaviour
{
    public enum AnimationState
    {
        Idle,
        Phase1,
        Phase2,
        GameClear,
        GameOver
    }

    readonly string PARAM_NAME_PHASE1 = "phase1";

    readonly string PARAM_NAME_PHASE2 = "phase2";

    readonly string PARAM_NAME_GAME_CLEAR = "gameClear";

    readonly string PARAM_NAME_GAME_OVER = "gameOver";

    Animator animator;

    AnimationState currentState;

    void Awake()
    {
        // Expects an Animator on the same GameObject; PlayAnimation uses it without a null check.
        this.animator = this.GetComponent<Animator>();
    }

    public void PlayAnimation(AnimationState state)
    {
        // Inactive objects drop the request without recording the state.
        if (this.gameObject.activeInHierarchy == false) return;

        // End states are final: after GameOver, neither a phase nor GameClear can replace it.
        if (this.currentState == AnimationState.GameClear ||
            this.currentState == AnimationState.GameOver)
        {
            return;
        }

        this.currentState = state;

        // Clearing first keeps a previous phase flag from staying true alongside the new one.
        this.InitParams();

        switch (state)
        {
            case AnimationState.Phase1:
                this.PlayPhase1();
                break;
            case AnimationState.Phase2:
                this.PlayPhase2();
                break;
            case AnimationState.GameClear:
                this.PlayGameClear();
                break;
            case AnimationState.GameOver:
                this.PlayGameOver();
                break;
        }
    }

    void InitParams()
    {
        this.animator.SetBool(PARAM_NAME_PHASE1, false);
        this.animator.SetBool(PARAM_NAME_PHASE2, false);
        this.animator.SetBool(PARAM_NAME_GAME_CLEAR, false);
        this.animator.SetBool(PARAM_NAME_GAME_OVER, false);
    }

    void PlayPhase1()
    {
        this.animator.SetBool(PARAM_NAME_PHASE1, true);
    }

    void PlayPhase2()
    {
        this.animator.SetBool(PARAM_NAME_PHASE2, true);
    }

    void PlayGameClear()
    {
        this.animator.SetBool(PARAM_NAME_GAME_CLEAR, true);
    }

    void PlayGameOver()
    {
        this.animator.SetBool(PARAM_NAME_GAME_OVER, true);
    }
}
