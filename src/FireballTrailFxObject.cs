/*
 * Flies a fireball trail in a straight line from SpawnPosition to FlyTarget and reports the hit
 * through a callback once it arrives. PlaySFX starts a linear move-and-scale tween at a fixed z of
 * -80. IsSFXPlaying, polled each frame, counts only still frames. On the first still frame after a
 * moving one it stops the particles and invokes the hit callback with cube type, colour and
 * damage. It reports finished after one second of still time.
 */
using System;
using UnityEngine;
using System.Linq;

public class FireballTrailFxObject :AbstractGameSFXObject
{
	private Transition objTransition;
	public Vector3 FlyTarget{get; set;}
	public Vector3 SpawnPosition{get; set;}
	public int Damage{get; set;}
	public CubeType AttachCubeType{get; set;}
	public string FireballColor{get; set;}
	private float delayDestroy = 0f;
	private TrailColorController colorController;

	private SFXManager.FireballFXHitBossDelegate fireFireballCallback;

	string[] ANIM_EASE_LIST = new string[]{"EaseOutSine", "EaseInCirc", "EaseOutCirc", "EaseInSine"}; 

	/// <summary>
	/// Starts true so the hit callback waits until a moving frame has been observed.
	/// </summary>
	bool isReachTarget = true;
	private const float DELAY_DESTROY = 1f;
	private const float DELAY_STOPPARTICLE = 0.3f;
	private bool isStopParticle = false;

	private ParticleSystem particleSystem;
	public Vector2 easeRand{get; set;}
	public int easeListCount
	{
		get {
			return ANIM_EASE_LIST.Count();
		}
	}

	public FireballTrailFxObject(Transform sfxTransformObject)
	{
		this.objTransition = sfxTransformObject.GetComponent<Transition>();
		colorController = sfxTransformObject.GetComponent<TrailColorController>();

		this.SFXObject = sfxTransformObject;
		this.IsPlayEffectTrigger = false;
		// Read from the Transition's GameObject, which is the same object as the passed transform.
		this.particleSystem = this.objTransition.GetComponent<ParticleSystem>();
	}

	public void SetupFireballHitCallBack(SFXManager.FireballFXHitBossDelegate callback)
	{
		this.fireFireballCallback = callback;
	}

	public override void PlaySFX ()
	{
		float scale = GUIManager.inst.GetScaleForCurrentTranstform();
		float dist = MathUtils.GetDistanceBetweenPosition(this.SpawnPosition, this.FlyTarget);

		// for time calculation required by delegate process result properly
		float flyTime = PhysicsUtil.GetTimeFromDistance(dist);
		flyTime/=1.3f;

		// The GUI scale read above is overridden here, so the tween always scales to 1.
		scale = 1f;

		AnimationDriver.SetupMovingAndScalingSpriteEaseXYZ(this.objTransition, 
		                                                                     new Vector3(this.FlyTarget.x, this.FlyTarget.y, -80), 
		                                                                     new Vector3(scale, scale, 1), 
		                                                                     flyTime,
			                                                   new MathUtils.EaseEquation(MathUtils.Linear), 			// x
			                                                   new MathUtils.EaseEquation(MathUtils.Linear), 			// y
		                                                   null);		
		
		this.IsPlayEffectTrigger  = true;


	}

	public override bool IsSFXPlaying ()
	{
		if(!AnimationDriver.IsMoving(this.objTransition))
		{
			this.delayDestroy += Time.deltaTime;
			// Fires once per movement: the flag is cleared on moving frames and set right after
			// the callback.
			if(IsPlayEffectTrigger && !this.isReachTarget)
			{
				this.particleSystem.Stop();

				if(this.fireFireballCallback != null)
				{
					this.fireFireballCallback.Invoke(this.AttachCubeType, this.FireballColor, this.Damage);
				}
				isReachTarget = true;
			}

		}else{
			isReachTarget = false;
		}

		// Once 0.3 s of still time has passed, Stop runs here if this branch has not run before.
		// isStopParticle guards only this branch, so the arrival stop above may already have run.
		if(delayDestroy >= DELAY_STOPPARTICLE
			&& !isStopParticle)
		{
			this.particleSystem.Stop();
			isStopParticle = true;
		}



		bool isPlaying = this.delayDestroy < DELAY_DESTROY;


		return isPlaying;
	}




}
