using UnityEngine;

/// <summary>
/// The shadow minion blocker's look: it falls asleep under sleeping powder and sleeps through the
/// next move (each move wakes it once; it takes two, as the cube's pool reset calls it), flinches
/// when a blast hits it and plays its death when a stick removes it.
/// </summary>
public class ShadowMinionBehaviour : MonoBehaviour
{
	private const int WAKE_CALLS_TO_WAKE = 2;
	private int wakeCallsLeft;
	private Animator cachedAnimator;

	protected Animator animator
	{
		get
		{
			if (cachedAnimator == null)
			{
				cachedAnimator = GetComponentInChildren<Animator>();
			}
			return cachedAnimator;
		}
	}

	protected void SetTrigger(string trigger)
	{
		if (animator != null)
		{
			animator.SetTrigger(trigger);
		}
	}

	protected bool isSleeping
	{
		get { return wakeCallsLeft > 0; }
	}

	public void PutMinionToSleep()
	{
		if (isSleeping)
		{
			return;
		}

		wakeCallsLeft = WAKE_CALLS_TO_WAKE;
		SetTrigger("sleep");
	}

	/// <summary>
	/// Does nothing to a minion that is awake, so it may be called more than once.
	/// </summary>
	public virtual void WakeUpMinion()
	{
		if (!isSleeping)
		{
			return;
		}

		wakeCallsLeft--;
		if (!isSleeping)
		{
			SetTrigger("wakeup");
		}
	}

	public void PlayHitAnimation()
	{
		SetTrigger("hit");
	}

	public void PlayDieAnimation()
	{
		SetTrigger("die");
	}
}
