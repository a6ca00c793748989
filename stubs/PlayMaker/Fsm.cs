// Stand-in for PlayMaker (HutongGames.PlayMaker): Fsm, FsmState and FsmTransition, the running state machine of a PlayMakerFSM.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace HutongGames.PlayMaker
{
	public class FsmTransition
	{
		public FsmEvent FsmEvent { get; internal set; }
		public string ToState { get; internal set; }
	}

	public class FsmState
	{
		internal readonly List<FsmStateAction> actions = new List<FsmStateAction>();
		internal readonly List<FsmTransition> transitions = new List<FsmTransition>();

		public string Name { get; internal set; }
		public Fsm Fsm { get; internal set; }
		public FsmStateAction[] Actions { get { return actions.ToArray(); } }
		public FsmTransition[] Transitions { get { return transitions.ToArray(); } }
	}

	/// <summary>
	/// States with their actions, transitions by event name (the state's own first, then the global
	/// ones), named variables and the active state. Events sent from inside an action are followed
	/// at once: the rest of the state's actions do not run, the state's actions get OnExit and the
	/// next state's actions get OnEnter.
	/// </summary>
	public class Fsm
	{
		/// <summary>Transitions followed in one go before the FSM gives up (an endless FINISHED loop).</summary>
		public const int MaxLoopCount = 1000;

		private static readonly Dictionary<int, WeakReference<Fsm>> built = new Dictionary<int, WeakReference<Fsm>>();
		private static int lastId;

		private readonly List<FsmState> states = new List<FsmState>();
		private readonly List<FsmTransition> globalTransitions = new List<FsmTransition>();
		private FsmState pending;
		private bool busy, exiting, halted;

		internal int Id { get; private set; }

		public string Name { get; set; }
		/// <summary>The state entered on start; the first state added when not set.</summary>
		public string StartState { get; set; }
		/// <summary>Whether re-enabling the FSM starts it over from its start state (PlayMaker's default).</summary>
		public bool RestartOnEnable { get; set; }
		public PlayMakerFSM Owner { get; private set; }
		public GameObject GameObject { get { return Owner != null ? Owner.gameObject : null; } }
		public FsmVariables Variables { get; private set; }
		public FsmState ActiveState { get; private set; }
		public string ActiveStateName { get { return ActiveState != null ? ActiveState.Name : ""; } }
		public bool Started { get; private set; }

		public FsmState[] States { get { return states.ToArray(); } }
		public FsmTransition[] GlobalTransitions { get { return globalTransitions.ToArray(); } }

		/// <summary>The events the FSM's transitions answer to, each once.</summary>
		public FsmEvent[] Events {
			get {
				var events = new List<FsmEvent>();
				var names = new HashSet<string>();
				foreach (var state in states)
					foreach (var transition in state.transitions)
						if (names.Add(transition.FsmEvent.Name))
							events.Add(transition.FsmEvent);
				foreach (var transition in globalTransitions)
					if (names.Add(transition.FsmEvent.Name))
						events.Add(transition.FsmEvent);
				return events.ToArray();
			}
		}

		internal Fsm(PlayMakerFSM owner)
		{
			Owner = owner;
			Name = "FSM";
			RestartOnEnable = true;
			Variables = new FsmVariables();
			lock (built) {
				Id = ++lastId;
				if (Id % 256 == 0)
					foreach (var id in new List<int>(built.Keys))
						if (!built[id].TryGetTarget(out Fsm _))
							built.Remove(id);
				built[Id] = new WeakReference<Fsm>(this);
			}
		}

		internal static Fsm Find(int id)
		{
			lock (built) {
				WeakReference<Fsm> reference;
				Fsm fsm;
				return built.TryGetValue(id, out reference) && reference.TryGetTarget(out fsm) ? fsm : null;
			}
		}

		public FsmState GetState(string name)
		{
			return states.Find(s => s.Name == name);
		}

		internal FsmState AddState(string name, FsmStateAction[] actions)
		{
			if (GetState(name) != null)
				throw new ArgumentException("The FSM already has a state " + name);
			var state = new FsmState { Name = name, Fsm = this };
			foreach (var action in actions)
				state.actions.Add(action);
			states.Add(state);
			return state;
		}

		internal void AddTransition(string fromState, string eventName, string toState)
		{
			var state = GetState(fromState);
			if (state == null)
				throw new ArgumentException("The FSM has no state " + fromState);
			state.transitions.Add(new FsmTransition { FsmEvent = FsmEvent.GetFsmEvent(eventName), ToState = toState });
		}

		internal void AddGlobalTransition(string eventName, string toState)
		{
			globalTransitions.Add(new FsmTransition { FsmEvent = FsmEvent.GetFsmEvent(eventName), ToState = toState });
		}

		/// <summary>
		/// A copy of this FSM's graph for another PlayMakerFSM (a clone made by Instantiate): the
		/// variables with their values, and copies of the actions whose variable fields point at the
		/// copy's variables. The copy has not started.
		/// </summary>
		internal Fsm CopyFor(PlayMakerFSM owner)
		{
			var copy = new Fsm(owner) { Name = Name, StartState = StartState, RestartOnEnable = RestartOnEnable };
			var variableCopies = new Dictionary<NamedVariable, NamedVariable>(ReferenceEqualityComparer.Instance);
			foreach (var variable in Variables.GetAllNamedVariables()) {
				var variableCopy = variable.Copy();
				copy.Variables.Add(variableCopy);
				variableCopies[variable] = variableCopy;
			}
			foreach (var state in states) {
				var stateCopy = new FsmState { Name = state.Name, Fsm = copy };
				foreach (var action in state.actions) {
					var actionCopy = action.Copy();
					actionCopy.Fsm = null;
					actionCopy.State = null;
					actionCopy.Finished = false;
					actionCopy.Entered = false;
					foreach (var field in VariableFields(actionCopy.GetType())) {
						object value = field.GetValue(actionCopy);
						if (value is NamedVariable variable) {
							NamedVariable mapped;
							field.SetValue(actionCopy, variableCopies.TryGetValue(variable, out mapped) ? mapped : variable.Copy());
						} else if (value is FsmOwnerDefault ownerDefault) {
							field.SetValue(actionCopy, ownerDefault.Copy());
						}
					}
					stateCopy.actions.Add(actionCopy);
				}
				foreach (var transition in state.transitions)
					stateCopy.transitions.Add(new FsmTransition { FsmEvent = transition.FsmEvent, ToState = transition.ToState });
				copy.states.Add(stateCopy);
			}
			foreach (var transition in globalTransitions)
				copy.globalTransitions.Add(new FsmTransition { FsmEvent = transition.FsmEvent, ToState = transition.ToState });
			return copy;
		}

		/// <summary>Enters the start state; an FSM with no states starts and stays without a state.</summary>
		internal void Start()
		{
			if (Started || halted)
				return;
			PrepareActions();
			Started = true;
			FsmState start = StartState != null ? GetState(StartState) : null;
			if (start == null && states.Count > 0)
				start = states[0];
			if (start == null)
				return;
			pending = start;
			if (!busy)
				ProcessPending();
		}

		/// <summary>Leaves the active state (its actions get OnExit); the FSM is then not started.</summary>
		internal void Stop()
		{
			if (!Started)
				return;
			if (ActiveState != null && !exiting)
				ExitState(ActiveState);
			ActiveState = null;
			pending = null;
			Started = false;
		}

		/// <summary>Follows the transition for the event from the active state, or a global one; other events are ignored.</summary>
		public void Event(FsmEvent fsmEvent)
		{
			if (fsmEvent == null || !Started || exiting)
				return;
			FsmState target = TransitionTarget(fsmEvent);
			if (target == null)
				return;
			pending = target;
			if (!busy)
				ProcessPending();
		}

		/// <summary>Each frame: OnUpdate of the active state's actions that have not finished.</summary>
		internal void Update()
		{
			if (!Started || ActiveState == null || busy)
				return;
			FsmState state = ActiveState;
			busy = true;
			try {
				foreach (var action in state.actions) {
					if (!action.Enabled || action.Finished)
						continue;
					action.OnUpdate();
					if (pending != null || ActiveState != state)
						break;
				}
				if (pending == null && ActiveState == state)
					CheckFinished(state);
			} finally {
				busy = false;
			}
			if (pending != null)
				ProcessPending();
		}

		public GameObject GetOwnerDefaultTarget(FsmOwnerDefault ownerDefault)
		{
			if (ownerDefault == null || ownerDefault.OwnerOption == OwnerDefaultOption.UseOwner)
				return GameObject;
			return ownerDefault.GameObject;
		}

		private FsmState TransitionTarget(FsmEvent fsmEvent)
		{
			FsmTransition found = null;
			if (ActiveState != null)
				found = ActiveState.transitions.Find(t => t.FsmEvent.Name == fsmEvent.Name);
			if (found == null)
				found = globalTransitions.Find(t => t.FsmEvent.Name == fsmEvent.Name);
			if (found == null)
				return null;
			FsmState target = GetState(found.ToState);
			if (target == null)
				Debug.LogError("PlayMaker: " + Name + ": event " + fsmEvent.Name + " leads to a missing state " + found.ToState);
			return target;
		}

		private void ProcessPending()
		{
			busy = true;
			try {
				int loops = 0;
				while (pending != null) {
					if (++loops > MaxLoopCount) {
						Debug.LogError("PlayMaker: " + Name + " on " + (GameObject != null ? GameObject.name : "?") + ": loop count exceeded in state " + ActiveStateName + "; the FSM stops");
						pending = null;
						halted = true;
						Stop();
						break;
					}
					FsmState next = pending;
					pending = null;
					if (ActiveState != null)
						ExitState(ActiveState);
					if (!Started)
						break;
					ActiveState = next;
					EnterState(next);
				}
			} finally {
				busy = false;
			}
		}

		private void EnterState(FsmState state)
		{
			foreach (var action in state.actions) {
				action.Finished = false;
				action.Entered = false;
			}
			foreach (var action in state.actions) {
				if (!action.Enabled) {
					action.Finished = true;
					continue;
				}
				action.Entered = true;
				action.OnEnter();
				if (pending != null || ActiveState != state)
					return;
			}
			CheckFinished(state);
		}

		private void ExitState(FsmState state)
		{
			exiting = true;
			try {
				foreach (var action in state.actions)
					if (action.Entered) {
						action.Entered = false;
						action.OnExit();
					}
			} finally {
				exiting = false;
			}
		}

		private void CheckFinished(FsmState state)
		{
			foreach (var action in state.actions)
				if (action.Enabled && !action.Finished)
					return;
			FsmState target = TransitionTarget(FsmEvent.Finished);
			if (target != null)
				pending = target;
		}

		/// <summary>
		/// Ties each action to this FSM. As Unity's serialisation does, a variable field left null
		/// gets a blank value; a field made with a variable name is bound to the FSM's variable.
		/// </summary>
		private void PrepareActions()
		{
			foreach (var state in states) {
				foreach (var action in state.actions) {
					action.Fsm = this;
					action.State = state;
					foreach (var field in VariableFields(action.GetType())) {
						object value = field.GetValue(action);
						if (value == null) {
							if (!field.FieldType.IsAbstract)
								field.SetValue(action, Activator.CreateInstance(field.FieldType));
						} else if (value is NamedVariable variable && variable.UseVariable) {
							NamedVariable bound = Variables.GetVariable(variable.Name);
							if (bound != null && field.FieldType.IsInstanceOfType(bound))
								field.SetValue(action, bound);
						}
					}
				}
			}
		}

		private static IEnumerable<FieldInfo> VariableFields(Type actionType)
		{
			foreach (var field in actionType.GetFields(BindingFlags.Public | BindingFlags.Instance))
				if (typeof(NamedVariable).IsAssignableFrom(field.FieldType) || field.FieldType == typeof(FsmOwnerDefault))
					yield return field;
		}
	}
}
