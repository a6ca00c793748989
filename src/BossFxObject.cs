/*
 * Boss effect wrapper. Its Animator comes from a child named Anim, and PlaySFX fires ShowBlast.
 * The effect counts as playing until layer 0 rests in Default outside a transition.
 */
using UnityEngine;

public class BossFxObject : AbstractGameSFXObject
{
	public BossFxObject(Transform sfxTransformObject)
	{
		Transform animationTransformObj = sfxTransformObject.FindChild("Anim");
		AnimatorTransformObj = animationTransformObj.GetComponent<Animator>();
		SFXObject = sfxTransformObject;
		this.IsPlayEffectTrigger = false;
	}
	/// <summary>
	/// PlaySFX fires the same trigger whatever value this holds.
	/// </summary>
	public BOSS_FX_TYPE SfxType { get; set; }
	
	public override void PlaySFX ()
	{
		if ( AnimatorTransformObj == null ) return;
		this.IsPlayEffectTrigger = true;
		
		AnimatorTransformObj.SetTrigger ("ShowBlast");
		
	}
	
	public override bool IsSFXPlaying ()
	{
		bool currentState = AnimatorTransformObj.GetCurrentAnimatorStateInfo(0).IsName("Default");
		bool inTransite = AnimatorTransformObj.IsInTransition(0);
		return currentState == false || inTransite;
	}
}
