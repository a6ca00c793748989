using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A state machine keyed by uint ids. Each state has an update delegate that returns the next
/// state (null ends the flow) and may have a transition delegate that runs once on each entry.
/// </summary>
public class GameFlow
{
	public delegate State UpdateDelegate();
	public delegate void TransitionDelegate(State fromState);

	public class State
	{
		private float enteredAt;
		private float totalElapsedTime;
		private int visitCount;

		public State(uint id)
		{
			Id = id;
		}

		public uint Id { get; private set; }

		public UpdateDelegate OnUpdate { get; set; }

		public TransitionDelegate OnTransition { get; set; }

		/// <summary>
		/// Mean time spent per visit, counting the visit in progress.
		/// </summary>
		public float GetAverageElapsedTime()
		{
			if (visitCount == 0)
			{
				return 0f;
			}
			return totalElapsedTime / visitCount;
		}

		public void Enter()
		{
			enteredAt = Time.time;
			visitCount++;
		}

		public void Leave()
		{
			totalElapsedTime += Time.time - enteredAt;
		}
	}

	private Dictionary<uint, State> states = new Dictionary<uint, State>();

	public State CurrentState { get; private set; }

	public State GetState(uint id)
	{
		State state;
		if (!states.TryGetValue(id, out state))
		{
			state = new State(id);
			states.Add(id, state);
		}
		return state;
	}

	public void SetUpdateDelegate(UpdateDelegate updateDelegate, uint id)
	{
		GetState(id).OnUpdate = updateDelegate;
	}

	public void SetTransitionDelegate(TransitionDelegate transitionDelegate, uint id)
	{
		GetState(id).OnTransition = transitionDelegate;
	}

	/// <summary>
	/// Enters the state with the given id, running its transition.
	/// </summary>
	public void Start(uint id)
	{
		changeState(GetState(id));
	}

	/// <summary>
	/// Runs one step of the current state. Returns false once the flow has ended.
	/// </summary>
	public virtual bool Update()
	{
		if (CurrentState == null)
		{
			return false;
		}
		State nextState = CurrentState.OnUpdate != null ? CurrentState.OnUpdate() : CurrentState;
		if (nextState != CurrentState)
		{
			changeState(nextState);
		}
		return CurrentState != null;
	}

	protected void changeState(State nextState)
	{
		State fromState = CurrentState;
		if (fromState != null)
		{
			fromState.Leave();
		}
		CurrentState = nextState;
		if (nextState == null)
		{
			return;
		}
		nextState.Enter();
		if (nextState.OnTransition != null)
		{
			nextState.OnTransition(fromState);
		}
	}
}
