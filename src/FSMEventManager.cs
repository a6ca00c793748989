using HutongGames.PlayMaker;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Broadcasts named events to every registered PlayMaker FSM.
/// </summary>
public class FSMEventManager : MonoBehaviour
{
	private static FSMEventManager instance;
	
	private List<PlayMakerFSM> fsms;
	
	public static FSMEventManager Instance
	{
		get
		{
			return instance;
		}
	}
	
	private void Awake()
	{
		instance = this;
		// The list is created in Awake, so registering before Awake has run throws.
		fsms = new List<PlayMakerFSM>();
	}
	
	/// <summary>
	/// Registers every FSM on the object. Calling this twice adds no duplicates, so each FSM
	/// receives every event once.
	/// </summary>
	public void RegisterFSM(GameObject obj)
	{
		PlayMakerFSM[] fsmsFound = obj.GetComponents<PlayMakerFSM>();
		
		foreach (PlayMakerFSM fsm in fsmsFound)
		{
			RegisterFSM(fsm);
		}
	}
	
	public void RegisterFSM(PlayMakerFSM fsm)
	{
		if (!fsms.Contains(fsm))
		{
			fsms.Add(fsm);
		}
	}
	
	public void UnregisterFSM(GameObject obj)
	{
		PlayMakerFSM[] fsmsFound = obj.GetComponents<PlayMakerFSM>();
		
		foreach (PlayMakerFSM fsm in fsmsFound)
		{
			UnregisterFSM(fsm);
		}
	}
	
	public void UnregisterFSM(PlayMakerFSM fsm)
	{
		// Removes only one entry per call; registration keeps at most one entry per FSM.
		fsms.Remove(fsm);
	}
	
	/// <summary>
	/// An FSM must not register or unregister during this loop, because changing the list while
	/// enumerating it throws.
	/// </summary>
	public void SendEvent(string name)
	{
		foreach (PlayMakerFSM fsm in fsms)
		{
			fsm.SendEvent(name);
		}
	}
	
	private bool eventExist(string name)
	{
		foreach (PlayMakerFSM fsm in fsms)
		{
			foreach (HutongGames.PlayMaker.FsmEvent fsmEvent in fsm.FsmEvents)
			{
				if (fsmEvent.Name == name)
				{
					return true;
				}
			}
		}
		return false;
	}
}

[ActionCategory("JewelCubes")]
public class RegisterFSMAction : FsmStateAction
{
	/// <summary>
	/// Registers the whole owning object, so sibling FSMs on it are added as well.
	/// </summary>
	public override void OnEnter()
	{
		FSMEventManager.Instance.RegisterFSM(Owner);
		
		Finish();
	}
}
