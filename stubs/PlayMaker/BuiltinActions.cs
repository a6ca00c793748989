// Stand-in for PlayMaker (HutongGames.PlayMaker.Actions): two of its built-in actions, which the
// graphs that the host builds use where the editor-made graphs would.
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	/// <summary>Calls a method by name on every script of the owner.</summary>
	public class SendMessage : FsmStateAction
	{
		public string functionName;

		public SendMessage(string functionName)
		{
			this.functionName = functionName;
		}

		public override void OnEnter()
		{
			Owner.SendMessage(functionName, SendMessageOptions.DontRequireReceiver);
			Finish();
		}
	}

	/// <summary>Activates or deactivates the owner.</summary>
	public class ActivateGameObject : FsmStateAction
	{
		public bool activate;

		public ActivateGameObject(bool activate)
		{
			this.activate = activate;
		}

		public override void OnEnter()
		{
			Owner.SetActive(activate);
			Finish();
		}
	}
}
