using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UniFramework.Fsm
{
	public interface IState
	{
	}

	/// <summary>
	/// A state machine run by its owner's Update. Events are named after the target state;
	/// a transition sent during a frame is applied at the end of that frame's Update.
	/// </summary>
	public class FSMSystem
	{
		private readonly MonoBehaviour owner;
		private readonly List<GameFSMState> states = new List<GameFSMState>();
		private readonly Dictionary<string, GameFSMState> statesByName = new Dictionary<string, GameFSMState>();
		private GameFSMState current;
		private string pendingEvent;

		// (previous state, current state)
		public event Action<IState, IState> OnChangedState;

		public IState CurrentState { get { return current; } }

		public bool IsPlay { get; private set; }

		public FSMSystem(MonoBehaviour owner)
		{
			this.owner = owner;
		}

		public void AddState(GameFSMState state, string name)
		{
			state.Bind(this, owner);
			states.Add(state);
			statesByName[name] = state;
		}

		public void Build()
		{
			foreach (GameFSMState state in states)
			{
				state.Awake();
			}
		}

		/// <summary>Enters the first state added.</summary>
		public void Play()
		{
			if (IsPlay || states.Count == 0)
			{
				return;
			}
			IsPlay = true;
			pendingEvent = null;
			current = states[0];
			current.OnEnter(null);
		}

		public void Stop()
		{
			if (!IsPlay)
			{
				return;
			}
			IsPlay = false;
			pendingEvent = null;
			GameFSMState last = current;
			current = null;
			last.OnExit();
		}

		public void SendEvent(string stateName)
		{
			if (IsPlay)
			{
				pendingEvent = stateName;
			}
		}

		public void Update()
		{
			if (!IsPlay)
			{
				return;
			}
			current.OnUpdate();
			if (!IsPlay)
			{
				return;
			}
			current.OnDetermine();
			if (!IsPlay || pendingEvent == null)
			{
				return;
			}

			GameFSMState next;
			string name = pendingEvent;
			pendingEvent = null;
			if (!statesByName.TryGetValue(name, out next))
			{
				Debug.LogError("FSMSystem: no state " + name);
				return;
			}
			GameFSMState previous = current;
			previous.OnExit();
			current = next;
			next.OnEnter(null);
			if (OnChangedState != null)
			{
				OnChangedState(previous, next);
			}
		}
	}

	public abstract class GameFSMState : IState
	{
		private FSMSystem fsm;
		private MonoBehaviour owner;

		protected FSMSystem Fsm { get { return fsm; } }

		// The MonoBehaviour given to the FSMSystem
		protected MonoBehaviour Owner { get { return owner; } }

		internal void Bind(FSMSystem fsm, MonoBehaviour owner)
		{
			this.fsm = fsm;
			this.owner = owner;
		}

		// Called once by FSMSystem.Build, after the owner is known
		public virtual void Awake() { }

		public virtual void OnEnter(IDictionary paramDic = null) { }

		public virtual void OnUpdate() { }

		// Decides the transitions, after OnUpdate
		public virtual void OnDetermine() { }

		public virtual void OnExit() { }

		public virtual void OnPause() { }

		public virtual void OnResume() { }

		protected void SendEvent(string stateName)
		{
			fsm.SendEvent(stateName);
		}

		/// <summary>Calls the action after the given seconds (scaled time), on the owner's coroutines.</summary>
		protected void Invoke(float seconds, Action action)
		{
			owner.StartCoroutine(InvokeAfter(seconds, action));
		}

		private IEnumerator InvokeAfter(float seconds, Action action)
		{
			yield return new WaitForSeconds(seconds);
			action();
		}
	}

	public abstract class GameFSMState<T> : GameFSMState
	{
		protected GameFSMState(T stateId)
		{
		}
	}
}
