/*
 * Turns Unity animator state callbacks into UniRx streams: each override pushes the state's
 * AnimatorStateInfo into its own Subject, and subscribers receive it through a read-only
 * observable. Enter and exit fire on state transitions, while update fires every frame the state
 * stays active, so subscribers to that stream should stay cheap.
 */
using UniRx;
using UnityEngine;

public class StateMachineObservables : StateMachineBehaviour
{
    Subject<AnimatorStateInfo> onStateEnterSubject = new Subject<AnimatorStateInfo>();
    /// <summary>
    /// AsObservable hides the Subject, so outside code can subscribe but cannot push values into
    /// the stream.
    /// </summary>
    public IObservable<AnimatorStateInfo> OnStateEnterObservable { get { return onStateEnterSubject.AsObservable(); } }
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        onStateEnterSubject.OnNext(stateInfo);
    }

    Subject<AnimatorStateInfo> onStateExitSubject = new Subject<AnimatorStateInfo>();
    public IObservable<AnimatorStateInfo> OnStateExitObservable { get { return onStateExitSubject.AsObservable(); } }
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        onStateExitSubject.OnNext(stateInfo);
    }

    Subject<AnimatorStateInfo> onStateUpdateSubject = new Subject<AnimatorStateInfo>();
    public IObservable<AnimatorStateInfo> OnStateUpdateObservable { get { return onStateUpdateSubject.AsObservable(); } }
    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        onStateUpdateSubject.OnNext(stateInfo);
    }
}
