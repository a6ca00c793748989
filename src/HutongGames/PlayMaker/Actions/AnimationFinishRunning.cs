/*
 * Keeps a PlayMaker state action running until the owner's legacy Animation component stops
 * playing, either any clip or one named clip, and then finishes it. OnEnter caches the component,
 * and OnUpdate polls it each frame.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Animation")]
	[Tooltip("Hold until Animation finish running")]
	public class AnimationFinishRunning : FsmStateAction
	{
		[RequiredField]
		[CheckForComponent(typeof(Animation))]
		[Tooltip("The target. An Animation component and a PlayMakerAnimatorProxy component are required")]
		public FsmOwnerDefault gameObject;

		[Tooltip("Specific animation to check (Optional)")]
		public FsmString animation;

		private Animation anim;

		public override void Reset()
		{
			gameObject = null;
			animation = null;
			anim = null;
		}

		public override void OnEnter()
		{
			var go = Fsm.GetOwnerDefaultTarget(gameObject);
			anim = go.GetComponent<Animation>();
			
			// Finishes at once when no Animation component is found, leaving nothing to wait on.
			if (anim == null)
			{
				Finish();
			}
		}

		public override void OnUpdate()
		{
			// An empty or unset clip name means the action waits for all playback to stop.
			if (string.IsNullOrEmpty(animation.Value))
			{
				if (!anim.isPlaying)
				{
					Finish();
				}
			}
			else
			{
				if (!anim.IsPlaying(animation.Value))
				{
					Finish();
				}
			}
		}
	}
}
