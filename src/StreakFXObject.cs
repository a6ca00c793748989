/*
 * Plays a streak blast through an Animator. The constructor finds the animated child. PlaySFX
 * fires the "ShowBlast" trigger and a sound chosen by SfxType. IsSFXPlaying reports true while
 * layer 0 is away from its "Default" state or mid-transition.
 */
using UnityEngine;

public class StreakFXObject :AbstractGameSFXObject
{
	public STREAK_FX_TYPE SfxType{get; set;}

	public StreakFXObject(Transform sfxTransformObject)
	{
		// Prefers a child named ExplodeTileblast and falls back to Anim; one of the two must exist
		// for GetComponent below.
		var anim = sfxTransformObject.FindChild("ExplodeTileblast");
		if(anim == null)
		{
			anim = sfxTransformObject.FindChild("Anim");
		}

		AnimatorTransformObj = anim.GetComponent<Animator>();

		this.SFXObject = sfxTransformObject;
		this.IsPlayEffectTrigger = false;
	}

	public override void PlaySFX ()
	{
		// With no Animator the effect never starts and IsPlayEffectTrigger stays false.
		if(AnimatorTransformObj == null)
			return;

		this.IsPlayEffectTrigger  = true;
		AnimatorTransformObj.SetTrigger("ShowBlast");

		switch(this.SfxType)
		{
			case STREAK_FX_TYPE.HORISONTAL:
				this.PlaySoundEffect(3027);
				break;
			case STREAK_FX_TYPE.VERTICAL:
				this.PlaySoundEffect(3026);
				break;
		
			case STREAK_FX_TYPE.SURROUND:
				this.PlaySoundEffect(3029);
				break;	
				
			case STREAK_FX_TYPE.COLOR:
				this.PlaySoundEffect(3030);
				break;		
			
			case STREAK_FX_TYPE.GRANDCROSS:
				this.PlaySoundEffect(3028);
				break;	
		}
	}

	public override bool IsSFXPlaying()
	{
		// Layer 0 counts as playing while its current state is anything but Default, or while any
		// transition is in progress.
		return !AnimatorTransformObj.GetCurrentAnimatorStateInfo(0).IsName("Default") ||  AnimatorTransformObj.IsInTransition(0); 
	}
}
