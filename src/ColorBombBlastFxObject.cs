/*
 * Flies a color-bomb blast effect from TilePos to FlyTarget. PlaySFX first tints the trail by the
 * attached cube type, then tweens the object to the target with the GUI scale at half the
 * distance-based flight time. The easing on the two curves swaps depending on whether the target
 * is above the tile. IsSFXPlaying keeps the object alive for 0.3 seconds of still frames after the
 * tween stops.
 */
using UnityEngine;

public class ColorBombBlastFxObject :AbstractGameSFXObject
{
	private Transition objTransition;
	private TrailColorController trailColorController;
	public Vector3 FlyTarget{get; set;}
	public Vector3 TilePos{get; set;}
	public CubeType AttachCubeType{get; set;}
	private float delayDestroy = 0f;
	private const float DELAY_DESTROY = 0.3f;

	public ColorBombBlastFxObject(Transform sfxTransformObject)
	{
		this.objTransition = sfxTransformObject.GetComponent<Transition>();

		this.trailColorController = sfxTransformObject.GetComponent<TrailColorController>();

		this.SFXObject = sfxTransformObject;
		this.IsPlayEffectTrigger = false;
		
	}

	public override void PlaySFX ()
	{
		// The colour index is the cube type's underlying enum integer.
		this.trailColorController.SwitchColor((int)this.AttachCubeType);
		float scale = GUIManager.inst.GetScaleForCurrentTranstform();
		float dist = MathUtils.GetDistanceBetweenPosition(this.TilePos, this.FlyTarget);
		
		// for time calculation required by delegate process result properly
		float flyTime = PhysicsUtil.GetTimeFromDistance(dist);
		// A distance that yields 0.8 s flies in 0.4 s.
		flyTime /=2f; 
		
		// Upward flights use EaseInCirc on the first curve and Linear on the second. Level or
		// downward flights, including an equal y, use the reverse pairing.
		if(this.FlyTarget.y > this.TilePos.y)
		{
			AnimationDriver.SetupMovingAndScalingSpriteEaseXYZ(this.objTransition, 
			                                             new Vector3(this.FlyTarget.x, this.FlyTarget.y, this.FlyTarget.z - 50), 
			                                             new Vector3(scale, scale, 1f), 
			                                             flyTime,
			                                             new MathUtils.EaseEquation(MathUtils.EaseInCirc), 	// x
			                                             new MathUtils.EaseEquation(MathUtils.Linear));	// between start and stop for arc
		}else{
			AnimationDriver.SetupMovingAndScalingSpriteEaseXYZ(this.objTransition,
			                                             new Vector3(this.FlyTarget.x, this.FlyTarget.y, this.FlyTarget.z - 50), 
			                                             new Vector3(scale, scale, 1f), 
			                                             flyTime,
			                                             new MathUtils.EaseEquation(MathUtils.Linear),	// x
			                                             new MathUtils.EaseEquation(MathUtils.EaseInCirc)	// between start and stop for arc
			                                             );	
		}

		this.IsPlayEffectTrigger  = true;
	}

	public override bool IsSFXPlaying ()
	{
		if(!AnimationDriver.IsMoving(this.objTransition))
		{
			delayDestroy+= Time.deltaTime;
		}

		// Only frames where the Transition is not moving count toward the 0.3 s.
		return delayDestroy < DELAY_DESTROY;
	}




}
