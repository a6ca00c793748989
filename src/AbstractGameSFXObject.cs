/*
 * Base type for effect wrappers. Subclasses start an effect in PlaySFX and report progress through
 * IsSFXPlaying, and they can play a sound by type through AudioManager.
 */
using UnityEngine;

public abstract class AbstractGameSFXObject
{
	public bool IsPlayEffectTrigger { get; protected set; }
	public abstract void PlaySFX();
	public abstract bool IsSFXPlaying();

	public Transform SFXObject { get; set; }
	public Animator AnimatorTransformObj { get; set; }

	protected void PlaySoundEffect(int type)
	{
		AudioManager.inst.PlaySound (type, 0f);
	}
	
}
