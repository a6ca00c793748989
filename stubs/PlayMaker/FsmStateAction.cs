// Stand-in for PlayMaker (HutongGames.PlayMaker): FsmStateAction, the base of the actions a state runs.
using UnityEngine;

namespace HutongGames.PlayMaker
{
	/// <summary>
	/// An action of a state. On entering the state each action gets OnEnter; actions that have not
	/// called Finish get OnUpdate each frame; when all have finished the FSM sends itself FINISHED.
	/// </summary>
	public abstract class FsmStateAction
	{
		public Fsm Fsm { get; internal set; }
		public FsmState State { get; internal set; }
		public bool Enabled = true;
		public bool Finished { get; internal set; }
		internal bool Entered { get; set; }

		/// <summary>The GameObject of the FSM that runs the action.</summary>
		public GameObject Owner { get { return Fsm != null ? Fsm.GameObject : null; } }

		/// <summary>Sets the fields to their defaults (the editor calls it when the action is added).</summary>
		public virtual void Reset() { }

		public virtual void OnEnter() { }

		public virtual void OnUpdate() { }

		public virtual void OnExit() { }

		public void Finish()
		{
			Finished = true;
		}

		internal FsmStateAction Copy()
		{
			return (FsmStateAction)MemberwiseClone();
		}
	}
}
