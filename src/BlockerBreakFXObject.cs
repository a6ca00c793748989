/*
 * Drives a break effect through one Animation component, looked up once at construction on or
 * under the transform. The playing state is read straight from that component.
 */
using UnityEngine;

public class BlockerBreakFXObject: AbstractGameSFXObject 
{
	
	private Animation animation;
	public BlockerBreakFXObject (Transform xform)
	{
		animation = xform.GetComponentInChildren<Animation>();
		SFXObject = xform;
		this.IsPlayEffectTrigger = false;
	}
	
	public override void PlaySFX ()
	{
		this.IsPlayEffectTrigger = true;
		animation.Play();
	}
	
	public override bool IsSFXPlaying ()
	{
		return animation.isPlaying;
	}
	
}
