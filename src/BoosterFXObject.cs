/*
 * Wraps a booster effect whose Animator sits on a child named Anim. Callers set SfxType and the
 * setup properties, which this class only stores, and then call PlaySFX. IsReachState2 and
 * IsSFXPlaying poll animator layer 0 for the mid-point and the end of the effect.
 */
using UnityEngine;
using System;

public class BoosterFXObject : AbstractGameSFXObject
{

	public BoosterFXObject(Transform sfxTransformObject)
	{
		Transform animationTransformObj = sfxTransformObject.FindChild("Anim");
		AnimatorTransformObj = animationTransformObj.GetComponent<Animator>();
		SFXObject = sfxTransformObject;
		this.IsPlayEffectTrigger = false;
	}
	public BOOSTER_FX_TYPE SfxType { get; set; }
	// Seq.1 Setup Information.
	public String BoosterKey { get; set;}
	public Vector2 PositionInBoard { get; set; }
	public CubeType AttachCubeType { get; set;}
	public int AttachCubeStack { get; set; }
	public object UserData { get; set; }

	public override void PlaySFX ()
	{
		// With no Animator the call returns before the effect is flagged as triggered.
		if ( AnimatorTransformObj == null ) return;
		this.IsPlayEffectTrigger = true;
		switch(SfxType)
		{
			case BOOSTER_FX_TYPE.DestroyObject:
			case BOOSTER_FX_TYPE.ShuffleBoardIn:
			case BOOSTER_FX_TYPE.ShuffleBoardOut:
			case BOOSTER_FX_TYPE.RemoveColorCube:
			case BOOSTER_FX_TYPE.NoTimeLimitation:
			case BOOSTER_FX_TYPE.StunBoss:
			case BOOSTER_FX_TYPE.SwapCubeIn:
				AnimatorTransformObj.SetTrigger ("TriggerFX");
				break;
			// These types flag the effect as triggered but fire no animator trigger.
			case BOOSTER_FX_TYPE.SwapCubeOut:
			default:
				break;
		}
	}

	public bool IsReachState2()
	{
		bool state = AnimatorTransformObj.GetCurrentAnimatorStateInfo(0).IsName("State2");
		return state;
	}

	public override bool IsSFXPlaying ()
	{
		// The effect counts as playing until layer 0 reaches Finish and is not transitioning.
		bool currentState = AnimatorTransformObj.GetCurrentAnimatorStateInfo(0).IsName("Finish");
		bool inTransite = AnimatorTransformObj.IsInTransition(0);
		return currentState == false || inTransite;
	}

}
