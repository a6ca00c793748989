/*
 * PlaySFX only marks the effect as triggered. IsSFXPlaying adds frame time from its first poll and
 * reports finished once 0.8 seconds have accumulated.
 */
using System;
using UnityEngine;

public class CreateBombTileExplodeFxObject :AbstractGameSFXObject
{
	public Vector3 SpawnPosition{get; set;}
	public CubeType Type{get; set;}
	private float delayDestroy = 0f;
	private const float DELAY_DESTROY = 0.8f;

	public CreateBombTileExplodeFxObject(Transform sfxTransformObject)
	{
		this.SFXObject = sfxTransformObject;
		this.IsPlayEffectTrigger = false;
	}

	public override void PlaySFX ()
	{
	
		this.IsPlayEffectTrigger  = true;
	}

	public override bool IsSFXPlaying ()
	{
		this.delayDestroy += Time.deltaTime;
		return this.delayDestroy < DELAY_DESTROY;
	}

}
