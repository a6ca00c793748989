using UnityEngine;

/// <summary>
/// The burst of a charged cube: starts its particle systems and counts as playing for Duration seconds.
/// </summary>
public class ChargeExplosion : MonoBehaviour
{
	public float Duration = 0.8f;

	private float startTime;
	private bool isPlaying;

	public void PlayEffect()
	{
		foreach (ParticleSystem particle in GetComponentsInChildren<ParticleSystem>(true))
		{
			particle.Play();
		}
		startTime = Time.time;
		isPlaying = true;
	}

	public bool IsSFXPlaying()
	{
		if (isPlaying && Time.time - startTime >= Duration)
		{
			isPlaying = false;
			foreach (ParticleSystem particle in GetComponentsInChildren<ParticleSystem>(true))
			{
				particle.Stop();
			}
		}
		return isPlaying;
	}
}
