/*
 * Plays the player character's animations. Each action method fires an Animator trigger, but most
 * first check the current base-layer state and do nothing from a state that cannot take the
 * action. The variants that return a bool report whether the trigger was set, so a caller can tell
 * whether a charge or bomb action actually started.
 */
using UnityEngine;

public class CharacterBhv : MonoBehaviour
{
	public SpriteRenderer stickSprite;
	protected Animator animator;
	
	protected virtual void Start ()
	{
		animator = transform.FindChild ( "Anim" ).GetComponent<Animator> ();
	}

	public virtual void CombineCubes ()
	{
		AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo ( 0 );
		// Combining only animates from idle1 or idle2; calls from any other state are dropped, not
		// queued.
		if ( !( stateInfo.IsName ( "idle1" ) || stateInfo.IsName ( "idle2" ) ) )
		{
			return;
		}

		animator.SetTrigger ( "CombineCubes" );
	}

	public virtual bool CreateBombNormalLevel ()
	{
		// need for SFX timing
		AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo ( 0 );
		if ( !( stateInfo.IsName ( "idle1" ) || stateInfo.IsName ( "idle2" ) ) )
			return false;

		animator.SetTrigger ( "CreateBomb" ); // play the actual animation
		return true;
	}


    public virtual bool ChargeStick ()
    {
		AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo ( 0 );
		if ( !( stateInfo.IsName ( "idle1" ) || stateInfo.IsName ( "idle2" ) ) )
			return false;

		animator.SetTrigger ( "StartState_Boss" );
		return true;
    }

    public virtual bool CreateBombForBossLevel ()
    {
		AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo ( 0 );
		// A boss-level bomb can start from idle or while already charging, unlike the normal-level
		// bomb.
		if ( !( stateInfo.IsName ( "Charge Loop" ) || stateInfo.IsName ( "Charge" ) || stateInfo.IsName ( "idle1" ) || stateInfo.IsName ( "idle2" ) ) )
			return false;

        animator.SetTrigger ( "CreateBomb_Boss" );
        return true;
    }

    public virtual void AttackBoss ()
    {
		AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo ( 0 );
		// The boss attack fires only from the Charge Loop state; from any other state the call
		// does nothing.
		if ( !( stateInfo.IsName ( "Charge Loop" ) ) )
			return;

        animator.SetTrigger ( "Attack_Boss" );
    }

	public virtual void Reset ()
	{
		// A zero-duration cross-fade cuts straight to the entering state, and Move goes back to
		// 100.
		animator.CrossFade ( "Entering_sort", 0 );
		animator.SetInteger ( "Move", 100 );
	}

	public virtual void SetMove ( int movePrecentage )
	{
		animator.SetInteger ( "Move", movePrecentage );
	}

    public void ResetWhenAddNewConstraint()
    {
        animator.CrossFade( "idle_sort", 0f);
    }

	public virtual void ActiveBomb ()
	{
		AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo ( 0 );

		if ( !( stateInfo.IsName ( "idle1" ) || stateInfo.IsName ( "idle2" ) ) )
			return;

		animator.SetTrigger ( "ActiveBomb" );
	}

    public virtual bool StopChargeStick()
    {

        AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo ( 0 );
        if ( !( stateInfo.IsName ( "Charge" ) || stateInfo.IsName ( "Charge Loop" ) ) )
            return false;

        animator.SetTrigger ( "StopAction_Boss" );
        return true;
    }

    public virtual void SelectBooster ()
    {
        // Booster selection triggers fire from any state, with no state check.
        animator.SetTrigger ( "SelectBooster" );
    }

	public virtual void DeSelectBooster()
	{
		animator.SetTrigger ( "ExitUseBooster" );
	}

	public virtual void EndGame(bool win)
	{
		animator.SetTrigger ( win ? "Win" : "Lose" );
	}

	public virtual void SetMoveLeft(int moveLeft)
	{
		animator.SetInteger ( "MoveConstrainLeft", moveLeft );
	}

	public virtual void Entering ()
	{
		animator.SetTrigger ( "Entering" );
	}

	public virtual bool IsPlayingWinAnimation()
	{
		AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo ( 0 );
		// True only while Win itself is the current state, not during a transition into it.
		return stateInfo.IsName ( "Win" );
	}
}
