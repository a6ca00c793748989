// Stand-in for PlayMaker (PlayMakerFSM): the component that runs an FSM, with a small API to build the FSM's graph in code.
using HutongGames.PlayMaker;
using UnityEngine;

/// <summary>
/// Runs one FSM. Its graph is authored in Unity's editor in the real game and is not in this
/// repository, so the start program and tests build it in code:
/// <c>fsm.AddState("Idle").AddState("Open", new SomeAction()).AddTransition("Idle", "ActivatePopup", "Open")</c>.
/// The FSM enters its start state at the component's Start (or at the first event sent before
/// that); an FSM with no states accepts events and does nothing else.
/// </summary>
public class PlayMakerFSM : MonoBehaviour
{
	/// <summary>The FSM whose graph this one copies when it has none (Instantiate copies this field).</summary>
	[SerializeField]
	int fsmSource;

	Fsm fsm;
	bool wasDisabled;

	public Fsm Fsm {
		get {
			if (fsm == null) {
				Fsm source = fsmSource != 0 ? Fsm.Find(fsmSource) : null;
				fsm = source != null ? source.CopyFor(this) : new Fsm(this);
				fsmSource = fsm.Id;
			}
			return fsm;
		}
	}

	public string FsmName {
		get { return Fsm.Name; }
		set { Fsm.Name = value; }
	}

	public FsmEvent[] FsmEvents { get { return Fsm.Events; } }

	public FsmVariables FsmVariables { get { return Fsm.Variables; } }

	public string ActiveStateName { get { return Fsm.ActiveStateName; } }

	public PlayMakerFSM AddState(string name, params FsmStateAction[] actions)
	{
		Fsm.AddState(name, actions);
		return this;
	}

	public PlayMakerFSM AddTransition(string fromState, string eventName, string toState)
	{
		Fsm.AddTransition(fromState, eventName, toState);
		return this;
	}

	public PlayMakerFSM AddGlobalTransition(string eventName, string toState)
	{
		Fsm.AddGlobalTransition(eventName, toState);
		return this;
	}

	public PlayMakerFSM AddVariable(NamedVariable variable)
	{
		Fsm.Variables.Add(variable);
		return this;
	}

	public PlayMakerFSM SetStartState(string name)
	{
		Fsm.StartState = name;
		return this;
	}

	/// <summary>Follows the event's transition; ignored while the FSM's object is inactive or the component disabled.</summary>
	public void SendEvent(string eventName)
	{
		if (!isActiveAndEnabled)
			return;
		Fsm.Start();
		Fsm.Event(FsmEvent.GetFsmEvent(eventName));
	}

	void Start()
	{
		Fsm.Start();
	}

	void Update()
	{
		Fsm.Update();
	}

	void OnEnable()
	{
		if (wasDisabled && Fsm.RestartOnEnable)
			Fsm.Start();
	}

	void OnDisable()
	{
		wasDisabled = true;
		if (Fsm.RestartOnEnable)
			Fsm.Stop();
	}
}
