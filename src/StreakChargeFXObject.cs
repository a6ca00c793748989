/*
 * Wraps a ChargeExplosion component. PlaySFX starts its effect and plays a sound picked by
 * SfxType, and IsSFXPlaying forwards the component's own playing state.
 */
using UnityEngine;

public class StreakChargeFXObject :AbstractGameSFXObject
{
	public STREAK_FX_TYPE SfxType{get; set;}
	public CubeType ChargeCubeType{get; set;}
	private ChargeExplosion explosion;

	public StreakChargeFXObject(Transform sfxTransformObject)
	{
		this.explosion = sfxTransformObject.GetComponent<ChargeExplosion>();

		this.SFXObject = sfxTransformObject;
		this.IsPlayEffectTrigger = false;
	}

	public override void PlaySFX ()
	{
		// Without a ChargeExplosion the effect never starts and IsPlayEffectTrigger stays false.
		if(this.explosion == null)
			return;

		this.explosion.PlayEffect();

		this.IsPlayEffectTrigger  = true;
		// Each listed STREAK_FX_TYPE has its own sound id; any other value plays no sound.
		switch(this.SfxType)
		{
			case STREAK_FX_TYPE.HORISONTAL:
				this.PlaySoundEffect(3027);
				break;
			case STREAK_FX_TYPE.VERTICAL:
				this.PlaySoundEffect(3026);
				break;

			case STREAK_FX_TYPE.SURROUND:
				this.PlaySoundEffect(3029);
				break;	

			case STREAK_FX_TYPE.COLOR:
				this.PlaySoundEffect(3030);
				break;		

			case STREAK_FX_TYPE.GRANDCROSS:
				this.PlaySoundEffect(3028);
				break;	
		}
	}

	public override bool IsSFXPlaying()
	{
		return this.explosion.IsSFXPlaying();
	}

}
