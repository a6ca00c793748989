/*
 * Drives a boss in a turn-limited match-3 level. Each frame, Update waits for the board and
 * captures the starting turn budget once, then counts down the post-attack delay. It declares the
 * boss the winner when turns run out before the objective is cleared. The current turn is derived
 * from the board's remaining constraint, and TurnsUntilAttack counts down to every
 * AttackFrequency-th turn. UpdateAttackRoutine, driven by BossManager, readies the attack one turn
 * ahead, and Attack then plays the animation and turns a random cube into an obstacle. SetProgress
 * maps damage progress onto the health bar, the text and the animator HP parameter, while Reset
 * and SetupNewMaxTurn restore flags for a replay or for extra turns.
 */
using UnityEngine;
using static Match3Flow;
using TALLANOR;
using GameScenes;
using GameScenes.Utils.Board;
using System;

public class BossBhv : MonoBehaviour
{
    /// <summary>
    /// Full health bar width restored by Reset; Start begins the bar at zero width.
    /// </summary>
    const float MAX_WIDTH = 150f;

    public int LevelId;
    public float BossScale;
    public bool FlipX;
    public Vector3 PositionOffset;
    public int AttackFrequency;
    public CubeType[] Obstacles;

    protected Animator animator;
    protected Sprite9Slice healthBar;
    protected TextMesh healthText;

    protected bool bossWon;
    protected bool playerWon;
    /// <summary>
    /// Turn budget taken from the board's GameConstraint on the first ready frame; zero means it
    /// has not been captured yet, and TurnsUntilAttack then reports a full cycle.
    /// </summary>
    protected int maxTurn;
    /// <summary>
    /// Set once the ReadyAttack animation has been triggered for the coming attack turn.
    /// </summary>
    protected bool readyToAttack;
    /// <summary>
    /// Marks that the current attack turn's attack was taken or skipped, so UpdateAttackRoutine
    /// does not attack twice.
    /// </summary>
    protected bool didAttacked;
    /// <summary>
    /// Seconds left, counted down in checkAttackStatus, before isAttackDone is set after an attack.
    /// </summary>
    protected float postAttackInputDelay;
    bool isAttackDone = false;
    bool isPlayPlayerWinSFX = false;
    bool isPlayBossWinSFX = false;
    /// <summary>
    /// When set, the next Attack uses up its turn with no animation, obstacle or input delay.
    /// </summary>
    private bool skipNextAttack = false;
    /// <summary>
    /// Turn of the last attack; on that turn TurnsUntilAttack returns a full AttackFrequency, so
    /// the countdown does not read zero again.
    /// </summary>
    private int lastAttackedOnTurn = 0;

    protected virtual void Start ()
    {
        animator = transform.FindChild( "Anim" ).GetComponent<Animator> ();
        healthBar = transform.FindChild( "Health Bar" ).FindChild( "HP Bar" ).GetComponent<Sprite9Slice> ();
        healthBar.Width = 0;
        healthBar.Commit ();
        healthText = transform.GetComponentInChildren<TextMesh> ();
        healthText.text = "100 %";

        lastAttackedOnTurn = 0;
    }
    
    protected virtual void Update ()
    {
        BoardManager boardManager = GameSceneManager.boardManager;

        // Nothing runs until the board is ready, and maxTurn is captured only while it is still
        // zero.
        if ( !boardManager.IsBoardReady() )
        {
            return;
        }
        else if ( maxTurn == 0 )
        {
            // we made sure the board has been initialized, and also we need to run once for defined this variables

            maxTurn = (int) GameSceneManager.boardManager.GameConstraint;
            
        }

        // Frames spent mid-transition are skipped, so state checks never read a half-blended
        // animator state.
        if ( animator.IsInTransition(0) )
            return;
        

        if ( bossWon )
        {
            checkGameEndAnimation();
        }

        // Attack timing only advances while the objective is still open and turns remain.
        if ( !boardManager.ObjectiveCleared() && boardManager.GameConstraint > 0 )
        {
            checkAttackStatus();
        }
        
        // check victory condition
        GameState curState = boardManager.GetCurrentGameState ();
        // Victory is judged only on a settled board, not while input, refill or combination
        // resolution is in progress.
        if ( curState == GameState.ProcessInput || curState == GameState.RefillBoard || curState == GameState.ResolveCombination )
        {
            return;
        }
        // The boss wins when turns reach zero with the objective uncleared; bossWon makes the
        // trigger and sound fire once.
        bool bossCanWon = !boardManager.ObjectiveCleared () && boardManager.GameConstraint == 0;
        if ( bossWon || !bossCanWon )
        {
            return;
        }

        bossWon = true;
        animator.SetTrigger ( "Win" );
        if ( isPlayBossWinSFX == false )
        {
            AudioManager.inst.PlaySound ( (int)BOSS_SOUNDS.BossWin ); // Boss Win
            isPlayBossWinSFX = true;
        }
    }

    private void checkGameEndAnimation()
    {
        var boardManager = GameSceneManager.boardManager;
        AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo( 0 );
        // If the boss is in its victory animation but the objective has since been cleared, it
        // cross-fades to Defeated.
        bool isPlayerWinAnimation = stateInfo.IsName( "victory" );
        bool isPlayerWin = boardManager.ObjectiveCleared();

        if ( isPlayerWinAnimation && isPlayerWin )
        {
            // back to defeat mode when player winning!
            animator.CrossFade( "Defeated", 0.1f );
        }
    }

    public virtual void UpdateAttackRoutine()
    {
        // Example with AttackFrequency 3: turn 2 gives 1 and readies the attack, turn 3 gives 0
        // and attacks, and turn 4 gives 2, which clears both flags for the next cycle.
        int attackTurn = TurnsUntilAttack ();

        if ( attackTurn == 1 && !readyToAttack )
        {
            ReadyAttack ();
        }
        
        if ( attackTurn == 0 && !didAttacked )
        {
            Attack ();
        }
        else if ( attackTurn > 1 )
        {
            readyToAttack = false;
            didAttacked = false;
        }

        return;
    }

    public virtual void Attack ()
    {
        AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo ( 0 );
        // The attack is deferred while the boss is in any other state; didAttacked stays false, so
        // the next call retries.
        if ( !( stateInfo.IsName ( "ReadyAttack" ) || stateInfo.IsName ( "idle1" ) || stateInfo.IsName("idle2") || stateInfo.IsName("idle3") ) )
        {
            Debug.Log( "Boss Waiting To Attack..." );
            return;
        }

        // Recording the turn makes TurnsUntilAttack stop reading zero for the rest of this turn.
        lastAttackedOnTurn = GetCurrentTurn();
        didAttacked = true;
        // A skipped attack still counts as taken for this turn and is marked done at once.
        if ( skipNextAttack == true )
        {
            skipNextAttack = false;
            isAttackDone = true;
        }
        else
        {
            readyToAttack = false;
            isAttackDone = false;

            animator.SetTrigger( "Attack" );

            GameSceneManager.boardManager.ReplaceRandomCubeWithObstacle();
            // Half a second passes before checkAttackStatus marks the attack done and IsAttacking
            // stops holding input.
            postAttackInputDelay = 0.5f;

            AudioManager.inst.PlaySound ( (int)BOSS_SOUNDS.BossAttack ); // Boss Attack
        }
    }

    public virtual void ReadyAttack()
    {
        // The ready animation starts only from an idle state; otherwise readyToAttack stays false
        // and a later call on the same turn retries.
        didAttacked = false;

        AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo ( 0 );
        if ( stateInfo.IsName("idle1") || stateInfo.IsName("idle2") || stateInfo.IsName("idle3") ) // play the ready attack animation when the wizard is in some stable idle
        {
            readyToAttack = true;
            animator.SetTrigger ( "ReadyAttack" );
            AudioManager.inst.PlaySound ( (int)BOSS_SOUNDS.BossReadyToAttack ); // Boss LookAround
        }
    }

    public virtual void Damage ()
    {
        // Damage reactions stop once either side has won.
        if ( bossWon || playerWon )
            return;

        AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo ( 0 );

        // The damaged reaction also plays during an animator transition.
        if ( !( stateInfo.IsName ( "idle1" ) || stateInfo.IsName ( "idle2" ) || stateInfo.IsName ( "idle3" ) || animator.IsInTransition(0) ) ) // to deny the weird animation broken point
        {
            return;
        }
        
        animator.SetTrigger ( "Damaged" );
        AudioManager.inst.PlaySound ( (int)BOSS_SOUNDS.BossDamaged ); // Boss Damaged
        // Clearing didAttacked also ends the didAttacked-and-not-done case of IsAttacking.
        didAttacked = false;
    }

    public virtual void SetProgress ( float percent )
    {
        // Clamps percent to 0..1; the bar's x scale shrinks as progress grows, so 0.25 gives scale
        // 0.75.
        if(percent > 1)
        {
            percent = 1;
        }
        if(percent <= 0)
        {
            percent = 0;
        }
        healthBar.transform.localScale = new Vector3 ( 1- percent, 1, 1 );
        percent *= 100;
        // Example: progress 0.004 becomes 0.4, is raised to 1, and the text shows 99 %; at 1.0 the
        // value is exactly 100 and the player win is recorded.
        percent = percent <= 1 ? 1 :percent >= 100 ? 100 : percent;
        if ( percent == 100 )
        {
            playerWon = true;

            if ( isPlayPlayerWinSFX == false )
            {
                AudioManager.inst.PlaySound ( (int)BOSS_SOUNDS.BossDefeated ); // Player Win
                isPlayPlayerWinSFX = true;
            }
        }
        healthText.text = 100 - (int)Math.Round ( percent, 0 ) + " %";

        float hpPercentage = ( 100 - percent );
        animator.SetFloat ( "HP", hpPercentage);

        // hpPercentage is never negative here, so this sound plays on each call unless the
        // remaining HP is under 0.01.
        if (hpPercentage >= 0.01)
        {
            AudioManager.inst.PlaySound ( (int)BOSS_SOUNDS.BossIdle ); // Boss damage each point
        }
       
    }

    /// <summary>
    /// The skip flag, isAttackDone, maxTurn and the play-once sound flags are left as they are.
    /// </summary>
    public virtual void Reset ()
    {
        bossWon = false;
        playerWon = false;
        readyToAttack = false;
        didAttacked = false;
        animator.CrossFade ( "Entering_Boss_sort", 0 );
        healthBar.Width = MAX_WIDTH;
        healthBar.Commit ();
        healthBar.transform.localScale = Vector3.one;
        healthText.text = "100 %";
        animator.SetFloat ( "HP", 100 );

        lastAttackedOnTurn = 0;
    }

    public int TurnsUntilAttack ()
    {
        // Before the turn budget is known, or while the board is not ready, a full cycle is
        // reported so that nothing triggers.
        if ( maxTurn == 0 )
        {
            //do early game initialize board logic
            return AttackFrequency;
        }

        var boardManager = GameSceneManager.boardManager;
        if(!boardManager.IsBoardReady())
        {
            return AttackFrequency;
        }

        int currentTurn = GetCurrentTurn();
        if (currentTurn == lastAttackedOnTurn)
        {
            return AttackFrequency;
        }
        // Attacks fall on turns that are multiples of AttackFrequency; with AttackFrequency 4 and
        // turn 6, step is 2, so 2 turns remain.
        int step = currentTurn % AttackFrequency;
        if (step == 0)
        {
            return 0;
        }
        else
        {
            return AttackFrequency - step;
        }
    }

    private int GetCurrentTurn()
    {
        BoardManager boardManager = GameSceneManager.boardManager;
        // Turns count from 1: with maxTurn 20 and 20 constraint left the current turn is 1, and
        // with 15 left it is 6.
        return maxTurn + 1 - (int)boardManager.GameConstraint;
    }

    public void SetupNewMaxTurn(int addNewConstraint)
    {
        // Raising maxTurn by the same amount as the added constraint keeps GetCurrentTurn
        // unchanged.
        maxTurn += addNewConstraint;
        resetWhenAddNewConstraint();
    }

    private void resetWhenAddNewConstraint()
    {
        bossWon = false;
        playerWon = false;
        // Returns the boss to idle and clears the win and attack flags so the fight can go on
        // after extra turns; readyToAttack is kept.
        animator.CrossFade("idle_sort", 0f);
        didAttacked = false;
        isAttackDone = false;
    }

    public bool IsAttacking()
    {
        // The boss counts as attacking on the attack turn until the attack starts, and after an
        // attack until its post-attack delay has run out. Callers use this to block input.
        return (TurnsUntilAttack() == 0 && didAttacked == false) || (didAttacked == true && isAttackDone == false);
    }

    private void checkAttackStatus()
    {
        // While the attack is readied, the ReadyAttack trigger is fired again if the boss has
        // fallen back to idle with no trigger pending and no transition.
        if (readyToAttack)
        {
            AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);
            
            if ( !animator.IsInTransition( 0 ) && !animator.GetBool ( "ReadyAttack" ) )
            {
                if (stateInfo.IsName ( "idle1" ) || stateInfo.IsName ( "idle2" ) || stateInfo.IsName ( "idle3" ) )
                {
                    animator.SetTrigger( "ReadyAttack" );
                }
            }
            
            return;
        }
        else if (didAttacked && isAttackDone == false)
        {
            // you are waiting for finished last turn attack!
            if (postAttackInputDelay > 0)
            {
                // The delay is counted down by frame time, and isAttackDone is set only when it
                // crosses zero.
                postAttackInputDelay -= Time.deltaTime;
                if (postAttackInputDelay <= 0)
                {
                    isAttackDone = true;
                }
            }
        }
    }

    public virtual void TriggerEntering ()
    {
        animator.SetTrigger ( "Entering" );
    }

    public virtual void SkipNextAttack() 
    {
        skipNextAttack = true;
    }

    public bool IsSkipNextAttack() 
    {
        return skipNextAttack;
    }
}
