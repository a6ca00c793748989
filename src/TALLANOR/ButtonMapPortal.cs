/*
 * Coroutines that play the portal's fly-in and fly-out animations, so a caller can yield on them
 * until each one ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TALLANOR
{
	public class ButtonMapPortal : Button2D
	{
		public IEnumerator PlayFlyInAnimation () { 
			anim.SetTrigger ("FlyIn");

			yield return new WaitForEndOfFrame ();
		
			// Waits until animator layer 1 is in Idle and not in a transition; the frame wait
			// before this gives the trigger time to take effect.
			while (!anim.GetCurrentAnimatorStateInfo (1).IsName ("Idle") || anim.IsInTransition(1)) {

				yield return null;	
			}		
		}


		public IEnumerator PlayFlyOutAnimation() {
			anim.SetTrigger ("FlyOut");

			// Fly-out has no state check and simply waits a fixed second.
			yield return new WaitForSeconds(1.0f);
		}

	}
}
