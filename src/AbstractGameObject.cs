/*
 * Drives a board object's Animator from game states. A requested ObjectState is checked against
 * the per-type config in CubeManager. A coroutine then fires the matching trigger for normal
 * cubes, waits one frame, and commits MainState and its sound only if layer 0 is transitioning by
 * then. Once the object reaches ActiveIdle, a random idle trigger may follow. Scene position comes
 * from board coordinates plus a depth step per tile layer, and several queries read the current
 * Animator state by name. Coroutines run on a MonoBehaviour passed in by the caller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class AbstractGameObject : BaseCube
{
    public static readonly float TILE_WIDTH = Main.BOARD_TILESIZE;
    public static readonly float TILE_HEIGHT = Main.BOARD_TILESIZE;
    public static readonly float STARTLOCATION_X = Main.BOARD_STARTLOCATION_X;
    /// <summary>
    /// Shifted down by half the scaled object image, so objects sit lower than positions computed
    /// from the plain board start Y.
    /// </summary>
    public static readonly float STARTLOCATION_Y = Main.BOARD_STARTLOCATION_Y - Main.BOARD_OBJECTIMAGESIZE * 0.5f * Main.BOARD_OBJECTSCALE;
    
    /// <summary>
    /// Picked uniformly in PlayRandomAnimationAtActiveIdleState; Random.Next excludes its upper
    /// bound, so the index is 0 or 1 with two entries.
    /// </summary>
    public static readonly string[] RandomIdleTriggers = new string[]
    {
        "idle-wiggle",
        "idle-turnAround"
    };
    
	#region CubeProperties
	public CubeType Type{ get; set;}
	public List<MessageData> OutputMessageList{ get; protected set; }
    public ObjectState MainState { get; private set; }
    
	/// <summary>
	/// Read fresh from CubeManager's config for the current Type on every access; a null list makes
	/// IsSupportMainState return false.
	/// </summary>
	private List<ObjectState> AvaliableMainStateList
	{
	    get
	    {
	        return CubeManager.inst.cubeConfigList[Type].MainStateList;
	    }
	}

	#endregion

	private Transition cachedTransition;

	/// <summary>
	/// Fetched from SceneObject on first read and cached, so SceneObject must be assigned by then.
	/// </summary>
	public Transition transition 
	{
		get 
		{
			if( cachedTransition == null )
			{
				cachedTransition = SceneObject.gameObject.GetComponent<Transition>();
			}

			return cachedTransition;
		}
	}
    
    /// <summary>
    /// Type must be set before PositionInBoard, because the setter calls this method. Example:
    /// board (2,3) on a layer with TileLayer value 1 gives x = 2*TILE_WIDTH + STARTLOCATION_X, y =
    /// STARTLOCATION_Y - 3*TILE_HEIGHT, z = 50; rows grow downward and each layer step adds 50 to
    /// depth.
    /// </summary>
    protected override Vector3 CalculateScenePosition()
    {
        float sceneX = (boardPosition.x * TILE_WIDTH) + STARTLOCATION_X;
		float sceneY = STARTLOCATION_Y - (boardPosition.y * TILE_HEIGHT);
        Vector3 newVector = new Vector3(sceneX, sceneY, 0);
        var config = CubeManager.inst.cubeConfigList[Type];
        // The layer comes from a string in the config; Enum.Parse throws if that string names no
        // TileLayer member.
        TileLayer layer = (TileLayer)Enum.Parse(typeof(TileLayer), config.TileLayer);
        newVector += new Vector3(0, 0, ((int)layer) * 50);
        return newVector;
    }
    
    protected bool IsSupportMainState(ObjectState checkState)
    {
        return (AvaliableMainStateList != null) && AvaliableMainStateList.Exists(x => x == checkState);
    }
    
    /// <summary>
    /// Returns true only when mainState is supported for this type. Even then, the state change
    /// happens a frame later in the coroutine and may not happen at all. An unsupported state falls
    /// back to requesting ActiveIdle and returns false. A missing scene object or animator also
    /// returns false.
    /// </summary>
    public bool SetGameobjectMainState(ObjectState mainState, MonoBehaviour sceneParent)
    {
        if (SceneObject == null || animator == null)
        {
            return false;
        }
        
        //New State coming is supported for this object type
        if (IsSupportMainState(mainState))
        {
            sceneParent.StartCoroutine(CheckTransitionIsAvaliableForMainState(mainState));
            return true;
        }
        
        sceneParent.StartCoroutine(CheckTransitionIsAvaliableForMainState(ObjectState.ActiveIdle));
        return false;
    }
    
    public void SetMovingStateFromDirection(MoveDirection direction, MonoBehaviour parentScene)
    {
        // Needs at least one of the four move states in the config list, else nothing plays.
        if (SceneObject == null || !AvaliableMainStateList.Exists(s => s == ObjectState.MoveLeft || s == ObjectState.MoveRight || s == ObjectState.MoveUp || s == ObjectState.MoveDown ))
        {
            return;
        }
        
        // Triggers go straight to the Animator, so the last-trigger record in BaseCube and
        // MainState are left unchanged.
        Animator anim = animator;
        switch (direction)
        {
            case MoveDirection.Left:
                anim.SetTrigger("idle-moveLeft");
                break;
                
            case MoveDirection.Right:
                anim.SetTrigger("idle-moveRight");
                break;
            
            case MoveDirection.Up:
                anim.SetTrigger("idle-moveUp");
                break;
                
            case MoveDirection.Down:
                anim.SetTrigger("idle-moveDown");
                break;
        }
    }
    
    public override void TriggerAnimationTransition (string trigger)
    {
        base.TriggerAnimationTransition (trigger);
    }
    
    /// <summary>
    /// Bypasses TriggerAnimationTransition, so the reminder is not recorded as the last triggered
    /// transition.
    /// </summary>
    public void TriggerReminderAnimation(string trigger)
    {
        SetAnimTrigger(trigger);
    }
    
    public void ForcePlayReadyToCombine()
    {
        if (SceneObject == null || !IsSupportMainState(ObjectState.ReadyToCombine))
        {
            return;
        }

        Animator anim = animator;
        if (anim == null)
            return;

        // A zero-length CrossFade jumps immediately: layer 0 plays combine and layer 1 plays
        // combinecolor.
        anim.CrossFade("combine", 0f, 0);
        anim.CrossFade("combinecolor", 0f, 1);
    }
    
    public abstract void Update();
    public abstract void Destroy();
    public abstract void DestroyNoScore();
    public abstract void InDirectDestroy();
    
    public bool IsNormalCube()
    {
        return CubeManager.IsNormalCube(this.Type);
    }

    public bool IsTargetTile()
    {
        return CubeManager.IsTargetTile(Type);
    }

    public bool IsStandardBlockerTile()
    {
        return CubeManager.IsStandardBlocker(Type);
    }

    public bool IsChargeCube()
    {
        return CubeManager.IsChargeCube(Type);
    }

    public bool IsObjectiveGem()
    {
        return CubeManager.IsObjectiveCube(Type);
    }
    
    public void ResetGameObjectStateToIdle ()
    {
        ResetGameObjectStateToIdle(1f);
    }
    
    /// <summary>
    /// Only sets MainState to ActiveIdle and fires no trigger; nothing changes when the scene
    /// object or animator is missing.
    /// </summary>
    public void ResetGameObjectStateToIdle (float time)
    {
        if (SceneObject == null)
        {
            return;
        }
        
        Animator anim = animator;

		if( anim == null )
			return;

        MainState = ObjectState.ActiveIdle;
    }
    
    public void StartPlayRandomAtiveIdleSubState()
    {
        if (MainState == ObjectState.ActiveIdle)
        {
            PlayRandomAnimationAtActiveIdleState();
        }
    }
    
    public void SetObjectDirection(BaseCube.ObjectDirection newDirection, MonoBehaviour sceneParent)
    {
        if (SceneObject != null)
        {
            sceneParent.StartCoroutine(CheckTransitionForSetDirection(newDirection));
        }
    }
    
    /// <summary>
    /// Only standard blockers shake, and the trigger bypasses the transition record.
    /// </summary>
    public void PlayCubeShakeAnimation()
    {
        if(!CubeManager.IsStandardBlocker(Type)) return;
        SetAnimTrigger("ShakeTrigger");
    }
    
    /// <summary>
    /// Types that are not normal cubes fire no trigger here but still reach the frame wait. They
    /// adopt newState only if layer 0 is already transitioning for some other reason.
    /// </summary>
    private IEnumerator CheckTransitionIsAvaliableForMainState(ObjectState newState)
    {
        if (CubeSprite == null)
            yield break;
        
        Animator currentAnim = animator;
        if (currentAnim == null)
            yield break;
        
        //This will ensure any cube will follow setFromCube states before normal cubes
        if (IsNormalCube())
        {
            string transitionName = null;
            switch (newState)
            {
            case ObjectState.Selection:
                transitionName = "idle-select";
                break;
            case ObjectState.ActiveIdle:
                // Avoids firing select-idle twice in a row; transitionName stays null, so nothing
                // is triggered.
                if(LastTriggeredAnimationTransition == "select-idle") break;
                transitionName = "select-idle";
                break;
            case ObjectState.Pick:
                transitionName = "select-pickup";
                break;
            case ObjectState.Move:
                transitionName = "move";
                break;
            case ObjectState.Hold:
                transitionName = "hold";
                break;
            case ObjectState.Drop:
                transitionName = "drop";
                break;
            }
            
            if(transitionName != null)
            {
                TriggerAnimationTransition(transitionName);
            }
        }
        
        // Waits one frame so the Animator can begin the transition the trigger requested.
        yield return 0;
        // If layer 0 is not transitioning after that frame, the request is dropped: MainState, the
        // sound and the random idle are all skipped.
        if (!currentAnim.IsInTransition(0))
        {
            yield break;
        }
        
        MainState = newState;
        playMainStateSoundEffect(newState);
        
        if (MainState == ObjectState.ActiveIdle)
        {
            PlayRandomAnimationAtActiveIdleState();
        }
    }
    
    private IEnumerator CheckTransitionForSetDirection(BaseCube.ObjectDirection newDirection)
    {
        if (CubeSprite == null)
            yield break;
        
        Animator currentAnim = animator;
        if (currentAnim == null)
            yield break;
        // Waits a frame before flipping; the final yield only ends the coroutine one frame later.
        yield return 0;

        if (!FlipObjectTransform(newDirection))
            yield break;
        
        yield return 0;
    }
    
    private void PlayRandomAnimationAtActiveIdleState()
    {
        // No random idle right after a portal entry trigger, while layer 0 is transitioning, or
        // for types other than normal cubes and BlastBlocker.
        if (SceneObject == null || LastTriggeredAnimationTransition == "idle-portalEntry")
        {
            return;
        }
        
        Animator anim = animator;
        if (anim == null || anim.IsInTransition(0))
        {
            return;
        }
        
        if(!IsNormalCube() && Type != CubeType.BlastBlocker)
        {
            return;
        }
        
        System.Random rand = new System.Random();
        int randIndex = rand.Next(0, RandomIdleTriggers.Length);
        TriggerAnimationTransition(RandomIdleTriggers[randIndex]);
    }

    public bool IsInIdleState()
    {
        Animator anim = animator;
        AnimatorStateInfo info = anim.GetCurrentAnimatorStateInfo(0);
        // Idle means the idle, wiggle or turnAround state on layer 0 with no transition in
        // progress; animator must be available.
        return !anim.IsInTransition(0) && (info.IsName ("idle") || info.IsName ("wiggle") || info.IsName ("turnAround"));
    }
    
    public bool IsInIdleStateForAll()
    {
        Animator anim = animator;
        // Normal cubes and BlastBlocker return true without reading the Animator; other types use
        // the same test as IsInIdleState.
        if(IsNormalCube() || Type == CubeType.BlastBlocker)
        {
            return true;
        }
        
        AnimatorStateInfo info = anim.GetCurrentAnimatorStateInfo(0);
        return !anim.IsInTransition(0) && (info.IsName ("idle") || info.IsName ("wiggle") || info.IsName ("turnAround"));
    }
    
    public bool CanTransitionToIdle()
    {
        Animator anim = animator;
        AnimatorStateInfo info = anim.GetCurrentAnimatorStateInfo(0);
        // False while transitioning or in hold, move, pickup or portalEntry; any other state name
        // allows the move to idle.
        return !anim.IsInTransition(0) && !info.IsName ("hold") && !info.IsName ("move") && !info.IsName ("pickup") && !info.IsName ("portalEntry");
    }
    
    public bool IsInResetState()
    {
        Animator anim = animator;
        AnimatorStateInfo info = anim.GetCurrentAnimatorStateInfo(0);
        return !anim.IsInTransition(0) && info.IsName("reset");
    }

    private void playMainStateSoundEffect(ObjectState state)
    {
        // Switch and Move share the CubeSwitch sound; every other state is silent.
        switch (state)
        {
        case ObjectState.Selection:
            AudioManager.inst.PlaySound((int)GAMEPLAY_SOUNDS.CubeSelect);
            break;
        case ObjectState.Switch:
            AudioManager.inst.PlaySound((int)GAMEPLAY_SOUNDS.CubeSwitch);
            break;
        case ObjectState.Move:
            AudioManager.inst.PlaySound((int)GAMEPLAY_SOUNDS.CubeSwitch);
            break;
        }
    }
}
