/*
 * Flies a collect effect from its tile toward a target through a Transition, using separate
 * easings and tinting the trail by cube type. Callers set TilePos, FlyTarget, AttachCubeType and
 * easeRand before PlaySFX, then poll IsSFXPlaying. IsSFXPlaying keeps returning true for 0.3
 * seconds of polled frame time after the move stops.
 */
using UnityEngine;
using System.Linq;

public class CollectCubeFxObject : AbstractGameSFXObject
{
	const float DELAY_DESTROY = 0.3f;
	private TrailColorController colorController;
	private Transition objTransition;
	private float delayDestroy = 0;
	
	private string [] ANIM_EASE_LIST  = new string[] { "EaseOutSine" , "EaseInCirc" , "EaseOutCirc" , "EaseInSine"};

	public CollectCubeFxObject(Transform sfxTransformObject)
	{
		objTransition = sfxTransformObject.GetComponent<Transition>();
		colorController = sfxTransformObject.GetComponent<TrailColorController>();

		SFXObject = sfxTransformObject;
		this.IsPlayEffectTrigger = false;
	}

	public Vector3 FlyTarget { get; set;}
	public Vector3 TilePos { get; set;}
	public CubeType AttachCubeType { get; set;}

	/// <summary>
	/// Both components are truncated to indices into ANIM_EASE_LIST, so each must lie in 0 to
	/// easeListCount minus 1. For example, (1.7, 3.2) picks EaseInCirc as the first easing and
	/// EaseInSine as the second.
	/// </summary>
	public Vector2 easeRand
	{
		get;
		set;
	}
	
	public int easeListCount
	{
		get 
		{
			return ANIM_EASE_LIST.Count ();
		}
	}
	public int cubeStack
	{
		get;
		set;
	}

	public bool ShouldRunCallback
	{
		get;
		set;		
	}

	public override void PlaySFX ()
	{
		float stacleScale = GUIManager.inst.GetScaleForCurrentTranstform();
		
		float distance = MathUtils.GetDistanceBetweenPosition(TilePos, FlyTarget);
		float timeToMove = PhysicsUtil.GetTimeFromDistance(distance);
		
		// This shortens the distance-based time, so a 0.9 second flight becomes 0.6 seconds.
		timeToMove /= 1.5f;
		
		AnimationDriver.SetupMovingAndScalingSpriteEaseXYZ (objTransition,
		                                                    new Vector3 (FlyTarget.x, FlyTarget.y, FlyTarget.z - 50),
		                                                    new Vector3 (stacleScale, stacleScale, 1.0f),
		                                                    timeToMove,
		                                                    MathUtils.GetEaseEquationByName (ANIM_EASE_LIST [(int)easeRand.x]),
		                                                    MathUtils.GetEaseEquationByName (ANIM_EASE_LIST [(int)easeRand.y]),
		                                                    null);
		colorController.SwitchColor((int)AttachCubeType);
		this.IsPlayEffectTrigger = true;
	}

	public override bool IsSFXPlaying ()
	{
		if ( !AnimationDriver.IsMoving(objTransition))
		{
			// Time accumulates only on calls made once the Transition stops moving.
			delayDestroy += Time.deltaTime;
		}
		return delayDestroy < DELAY_DESTROY;
	}
}
