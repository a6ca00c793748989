/*
 * Flies a trail effect from TilePos to FlyTarget and, on landing, invokes one of three callbacks
 * with PositionInBoard, chosen by whichever Setup method ran last. PlaySFX starts the tween: move
 * only, or move and scale to the GUI scale, depending on dontScaleDownOverTime. IsSFXPlaying,
 * polled each frame, fires the callback on the first still frame after a moving one. It keeps the
 * object alive until delayDestroyTime seconds of still frames have passed. delayDestroyTime must
 * be set before polling; at its default of 0 the effect reports finished on the first poll.
 */
using System;
using UnityEngine;
using System.Linq;

public class CreateBombTileTrailFxObject :AbstractGameSFXObject
{
	/// <summary>
	/// Selects which callback IsSFXPlaying fires. Only the Setup methods change it, so the last one
	/// called wins; without any call it stays CreateBomb.
	/// </summary>
	public enum SFXUsageType : int{CreateBomb, CreateCompensationBomb, BossAttack}
	private Transition objTransition;
	public Vector3 FlyTarget{get; set;}
	public Vector3 TilePos{get; set;}
	public Vector2 PositionInBoard{get; set;}
	private float delayDestroy = 0f;
	private SFXUsageType sfxUsageType;
	private TrailColorController colorController;

	private SFXManager.CreateBombFXDelegate reachTargetCallBack;
	private SFXManager.CreateBombFXCompensationDelegate reachTargeCompensationCallback;
	private SFXManager.BossAttackFXDelegate bossAttackCallback;
	private ParticleSystem particle;

	string[] ANIM_EASE_LIST = new string[]{"EaseOutSine", "EaseInCirc", "EaseOutCirc", "EaseInSine"}; 

	/// <summary>
	/// Starts true so no callback fires before the Transition has been seen moving.
	/// </summary>
	bool isReachStateTrigger = true;
	
	public Vector2 easeRand{get; set;}
	
	public int easeListCount
	{
		get {
			return ANIM_EASE_LIST.Count();
		}
	}

	public CubeType Type{get;set; }

	public bool dontScaleDownOverTime{get; set;}

	public float delayDestroyTime{
		get; set;
	}

	public CreateBombTileTrailFxObject(Transform sfxTransformObject)
	{
		this.objTransition = sfxTransformObject.GetComponent<Transition>();
		colorController = sfxTransformObject.GetComponent<TrailColorController>();

		this.SFXObject = sfxTransformObject;
		this.IsPlayEffectTrigger = false;
		isReachStateTrigger = true;
	}

	public void SetupParticleReachTargetCallback(SFXManager.CreateBombFXDelegate callback)
	{
		this.sfxUsageType = SFXUsageType.CreateBomb;
		this.reachTargetCallBack = callback;
	}

	public void SetupParticleReachTargetCompensationCallback(SFXManager.CreateBombFXCompensationDelegate callback)
	{
		this.sfxUsageType = SFXUsageType.CreateCompensationBomb;
		this.reachTargeCompensationCallback = callback;
	}

	public void SetupBossAttachCallback(SFXManager.BossAttackFXDelegate callback)
	{
		this.sfxUsageType = SFXUsageType.BossAttack;
		this.bossAttackCallback = callback;
	}

	public override void PlaySFX ()
	{
		float scale = GUIManager.inst.GetScaleForCurrentTranstform();
		float dist = MathUtils.GetDistanceBetweenPosition(this.TilePos, this.FlyTarget);

		// for time calculation required by delegate process result properly
		float flyTime = PhysicsUtil.GetTimeFromDistance(dist);
		// Dividing by 1.5 shortens the flight, e.g. 0.9 s becomes 0.6 s.
		flyTime/=1.5f;

		// When set, the sprite keeps its scale and easeRand.y picks the second curve. Otherwise it
		// also scales toward (scale, scale, 1), and easeRand.x feeds both curves.
		if(this.dontScaleDownOverTime)
		{
			AnimationDriver.SetupMovingSpriteEaseXYZ(this.objTransition, 
			                                                   new Vector3(this.FlyTarget.x, this.FlyTarget.y, this.FlyTarget.z - 50), 
			                                                   flyTime,
			                                                   MathUtils.GetEaseEquationByName(ANIM_EASE_LIST[(int)this.easeRand.x]), 			// x
			                                                   MathUtils.GetEaseEquationByName(ANIM_EASE_LIST[(int)this.easeRand.y]));			// y
		}else{
			AnimationDriver.SetupMovingAndScalingSpriteEaseXYZ(this.objTransition, 
			                                                   new Vector3(this.FlyTarget.x, this.FlyTarget.y, this.FlyTarget.z - 50), 
			                                                   new Vector3(scale, scale, 1f), 
			                                                   flyTime,
			                                                   MathUtils.GetEaseEquationByName(ANIM_EASE_LIST[(int)this.easeRand.x]), 			// x
			                                                   MathUtils.GetEaseEquationByName(ANIM_EASE_LIST[(int)this.easeRand.x]));	
		}
	
		this.IsPlayEffectTrigger  = true;
		// Re-arms the guard, so a replay cannot fire the callback until the new tween has been
		// seen moving.
		this.isReachStateTrigger = true;
	}

	public override bool IsSFXPlaying ()
	{
		if(!AnimationDriver.IsMoving(this.objTransition))
		{
			delayDestroy+= Time.deltaTime;

			// Fires at most once per movement: the guard is cleared only on a moving frame and is
			// set again right after the callback. If the tween ended before the first poll, no
			// moving frame is seen and no callback fires.
			if(IsPlayEffectTrigger && !this.isReachStateTrigger)
			{
				if(this.sfxUsageType == SFXUsageType.CreateBomb)
				{
					if(this.reachTargetCallBack != null)
					{
						Debug.Log("CreateBombTileTrail:SpawnTile : " + this.PositionInBoard.x + ":" + this.PositionInBoard.y);
						this.reachTargetCallBack.Invoke(this.PositionInBoard);
					}
				}else if(this.sfxUsageType == SFXUsageType.CreateCompensationBomb)
				{
					if(this.reachTargeCompensationCallback != null)
					{
						Debug.Log("CreateBombTileTrailCompensation:SpawnTile : " + this.PositionInBoard.x + ":" + this.PositionInBoard.y);
						this.reachTargeCompensationCallback.Invoke(this.PositionInBoard, this.Type);
					}
				}else if(this.sfxUsageType == SFXUsageType.BossAttack)
				{
					this.bossAttackCallback.Invoke(this.PositionInBoard);
				}

				isReachStateTrigger = true;
			}

		}else{
			isReachStateTrigger = false;
		}

		// delayDestroy counts only still frames, so the effect lives for the flight plus
		// delayDestroyTime.
		return delayDestroy < delayDestroyTime;
	}




}
