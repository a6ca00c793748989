/*
 * Drives one collected-minion effect. PlaySFX turns the effect transform to face FlyTarget,
 * mirrors its "Anim" child depending on the heading, and starts a tween toward the target with
 * target scale (0, 0, 1). IsSFXPlaying is then polled each frame and reports the effect finished
 * once 0.3 seconds of frame time have passed after the Transition stops moving. FlyTarget, TilePos
 * and easeRand must be set before PlaySFX.
 */
using System;
using System.Linq;
using UnityEngine;

public class CollectMinionFxObject :AbstractGameSFXObject
{
	private Transition objTransition;
	public Vector3 FlyTarget{get; set;}
	public Vector3 TilePos{get; set;}
	public CubeType AttachCubeType{get; set;}
	private float delayDestroy = 0f;
	private const float DELAY_DESTROY = 0.3f;

	/// <summary>
	/// easeRand components are cast to int and used as indices here, so each must lie in [0,
	/// easeListCount); a value of 1.7 truncates to index 1.
	/// </summary>
	string[] ANIM_EASE_LIST = new string[]{"EaseOutSine", "EaseOutQuad"}; 

	public Vector2 easeRand{get; set;}
	public int easeListCount
	{
		get {
			return ANIM_EASE_LIST.Count();
		}
	}

	public int cubeStack{get; set;}

	public CollectMinionFxObject(Transform sfxTransformObject)
	{
		this.objTransition = sfxTransformObject.GetComponent<Transition>();
		this.SFXObject = sfxTransformObject;
		this.IsPlayEffectTrigger = false;

	}

	public void CalculateDirection()
	{
		// calculate direction first
		Vector2 distVect; 
		distVect.x = this.FlyTarget.x - this.SFXObject.transform.position.x;
		distVect.y = this.FlyTarget.y - this.SFXObject.transform.position.y;

		// type arctang angle to face vector to target
		float angle = Mathf.Atan2(distVect.y, distVect.x) * Mathf.Rad2Deg - 90.0f;

		// Only targets up and to the left, including straight up or straight left, land in this
		// range and keep positive x scale. Every other direction mirrors Anim.
		if(angle >= 0 && angle <=180) 
		{
			SFXObject.FindChild("Anim").transform.localScale = new Vector3(1f, 1f, 1f);
		}
		else
		{
			SFXObject.FindChild("Anim").transform.localScale = new Vector3(-1f, 1f, 1f);
		}


		// start rotate right away
		this.SFXObject.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, angle));


	}

	public override void PlaySFX ()
	{
		float scale = GUIManager.inst.GetScaleForCurrentTranstform();
		float dist = MathUtils.GetDistanceBetweenPosition(this.TilePos, this.FlyTarget);

		// for time calculation required by delegate process result properly
		float flyTime = PhysicsUtil.GetTimeFromDistance(dist);

		this.CalculateDirection();

		// The tween ends at FlyTarget with z reduced by 50. The two ease curves are picked by
		// easeRand.x and easeRand.y.
		AnimationDriver.SetupMovingAndScalingSpriteEaseXYZ(this.objTransition, 
		                                             new Vector3(this.FlyTarget.x, this.FlyTarget.y, this.FlyTarget.z - 50), 
		                                             new Vector3(0.0f, 0.0f, 1f), 
		                                             flyTime,
		                                             MathUtils.GetEaseEquationByName(ANIM_EASE_LIST[(int)this.easeRand.x]), 
		                                             MathUtils.GetEaseEquationByName(ANIM_EASE_LIST[(int)this.easeRand.y]));	


		this.IsPlayEffectTrigger  = true;
	}


	public override bool IsSFXPlaying ()
	{
		if(!AnimationDriver.IsMoving(this.objTransition))
		{
			delayDestroy+= Time.deltaTime;
		}

		// Time accumulates only on frames where the Transition is not moving, so a running tween
		// keeps the effect alive. It reports finished once 0.3 s of still frames add up.
		return delayDestroy < DELAY_DESTROY;
	}





}
