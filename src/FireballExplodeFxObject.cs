/*
 * Holds an explosion particle effect for one second of polled frame time. PlaySFX only flags it as
 * triggered. IsSFXPlaying adds each frame's delta, stops the particle system once at 0.5 seconds
 * while the object stays alive, and reports finished at 1 second.
 */
using UnityEngine;

public class FireballExplodeFxObject :AbstractGameSFXObject
{
	public Vector3 SpawnPosition{get; set;}
	public int Damage{get; set;}
	public string FireballColor{get; set;}
	private float delayDestroy = 0f;
	private const float DELAY_DESTROY = 1f;
	private const float DELAY_STOPPARTICLE = 0.5f;

	private ParticleSystem particleSystem;
	private bool isStopParticle = false;

	public FireballExplodeFxObject(Transform sfxTransformObject)
	{
		this.particleSystem = sfxTransformObject.GetComponent<ParticleSystem>();
		this.SFXObject = sfxTransformObject;
		IsPlayEffectTrigger = false;
	}

	public override void PlaySFX ()
	{
		this.IsPlayEffectTrigger  = true;
	}

	public override bool IsSFXPlaying ()
	{

		this.delayDestroy += Time.deltaTime;

		if(delayDestroy >= DELAY_STOPPARTICLE
			&& !isStopParticle)
		{
			this.particleSystem.Stop();
			isStopParticle = true;
		}

		return this.delayDestroy < DELAY_DESTROY;
	}
}
