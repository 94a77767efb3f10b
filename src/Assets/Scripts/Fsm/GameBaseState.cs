/*
 * Base for game FSM states: keeps the puzzle container passed in, then fetches the owner's scene
 * controller and event trigger on Awake.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UniFramework;
using UniFramework.Fsm;

public abstract class GameBaseState : GameFSMState {
	protected PuzzleContainer container;
	protected BaseSceneController controller;
	protected EventTrigger trigger;

	public GameBaseState(PuzzleContainer container) {
		this.container = container;
	}

	public override void Awake() {
		base.Awake();

		// Unity's GetComponent returns null when the owner lacks that component.
		controller = Owner.GetComponent<BaseSceneController>();
		trigger = Owner.GetComponent<EventTrigger>();
	}
}
