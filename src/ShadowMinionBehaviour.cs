using UnityEngine;

/// <summary>
/// The shadow minion blocker's look: it falls asleep under sleeping powder, wakes at the next move,
/// flinches when a blast hits it and plays its death when a stick removes it.
/// </summary>
public class ShadowMinionBehaviour : MonoBehaviour
{
	protected bool isSleeping;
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

	public void PutMinionToSleep()
	{
		if (isSleeping)
		{
			return;
		}

		isSleeping = true;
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

		isSleeping = false;
		SetTrigger("wakeup");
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
