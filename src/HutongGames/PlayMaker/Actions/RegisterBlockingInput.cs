/*
 * Passes the owner's transform, cast to RectTransform, to the popup manager's blocking-input
 * registration, then finishes in the same frame.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Custom")]
    [Tooltip("Register this popup into blocking stacks (uGUI only)")]
	public class RegisterBlockingInput : FsmStateAction
	{
		[RequiredField]
		[UIHint(UIHint.ScriptComponent)]
		public FsmOwnerDefault gameObject;

		public override void Reset()
		{
            gameObject = null;
		}
		
		public override void OnEnter()
		{
            // The cast requires the target to be a uGUI object that carries a RectTransform.
            PopupManager_uGUI.inst.RegisterBlockingInput((RectTransform)Fsm.GetOwnerDefaultTarget(gameObject).transform);
            Finish();
		}
	}
}
