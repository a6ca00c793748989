/*
 * Boss behaviour that plays a mask-loss sequence once progress first exceeds 0.99. SetProgress
 * spots that crossing and calls LoseMask, which zeroes a timer, sets a flag and fires the Damaged
 * trigger. While the flag is set, Damage does nothing. Update advances the timer only while the
 * flag is set, and Reset puts the mask back on.
 */
using UnityEngine;

public class MonkeyKingBhv : BossBhv 
{
	#region Private Members

	private float currentProgress;
	private float timeSinceLostMask = 0;
	private bool isLoosingMask = false;

	#endregion

	#region Init

	protected override void Start()
	{
		base.Start();
		animator.SetBool("IsWearMask",true);
	}
	#endregion

	#region Public Methods

	public override void Damage()
	{	
		
		if(!isLoosingMask)
		{
			base.Damage();
		}
	}

	public override void SetProgress(float percent)
	{
		// Only the upward crossing counts: going from 0.98 to 1.0 calls LoseMask, but a second 1.0
		// does not.
		if(currentProgress <= 0.99f && percent > 0.99f)
			LoseMask();

		currentProgress = percent;
		base.SetProgress(percent);
	}

	#endregion

	#region Private Methods

	private void LoseMask()
	{
		timeSinceLostMask = 0;
		isLoosingMask = true;
		animator.SetTrigger("Damaged");
	}

	protected override void Update()
	{
		base.Update();

		if(!isLoosingMask)
			return;

		timeSinceLostMask += Time.deltaTime;
		
		// The 0.5 second minimum keeps the flag from clearing before the LosingTheMask state has
		// begun.
		if(!animator.GetCurrentAnimatorStateInfo(0).IsName("LosingTheMask") 
		   && !animator.IsInTransition(0) 
		   && timeSinceLostMask > 0.5f)
		{
			isLoosingMask = false;
		}

		if(timeSinceLostMask > 1.0f)
			animator.SetBool("IsWearMask",false);
	}
	#endregion

	#region Reset
	public override void Reset()
	{
		base.Reset();
		animator.SetBool("IsWearMask",true);

		// Only child particle systems whose names contain Firework are stopped.
		ParticleSystem[] particles = this.gameObject.GetComponentsInChildren<ParticleSystem>();
		foreach(var p in particles)
		{
			if(p.name.Contains("Firework"))
				p.Stop();
		}
	}
	#endregion
}
