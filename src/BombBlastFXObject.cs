/*
 * Plays a blast by firing the ShowBlast trigger on the Animator of the given transform itself. The
 * effect counts as playing until animator layer 0 rests in the state named Default with no
 * transition under way.
 */
using UnityEngine;
using PathologicalGames;

public class BombBlastFXObject : AbstractGameSFXObject {

	public BombBlastFXObject(Transform sfxTransformObject)
	{
		AnimatorTransformObj = sfxTransformObject.GetComponent<Animator>();
		SFXObject = sfxTransformObject;
		this.IsPlayEffectTrigger = false;
	}

	public override void PlaySFX ()
	{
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
