/*
 * Holds the scene-facing side of a board object: board position and the scene position the
 * subclass derives from it, a lazily found Animator, Animation and flip helper, facing direction,
 * and a record of the last trigger fired through TriggerAnimationTransition. Setting
 * PositionInBoard is what recomputes PositionInScene, so any subclass state that
 * CalculateScenePosition reads must be ready first.
 */
using UnityEngine;
using GameScenes.Data.GameObject.Cubes;


public abstract class BaseCube
{
    protected Vector2 boardPosition;
    protected Animator cachedAnimator;
    protected Animation cachedAnimation;
    private CubeFlipHelper flipHelper;
    public Transform SceneObject { get; set; }
    public Vector3 PositionInScene { get; set; }
    public SpriteRenderer CubeSprite { get; set; }
    
    public Vector2 PositionInBoard
    {
    get
        {
            return boardPosition;
        }
    
    // Every assignment, including through SetBoardPosition, recomputes PositionInScene through the
    // subclass.
    set
        {
            boardPosition = value;
            PositionInScene = CalculateScenePosition();
        }
    }
    
    	public void SetBoardPosition (int x, int y)
    	{
		PositionInBoard = new Vector2 (x, y);
    	}

	protected BaseCube ()
	{
		CurrentDirection = ObjectDirection.Right;
	}
    
    public ObjectDirection CurrentDirection { get; private set; }
    public enum ObjectDirection
    {
        Right = 0,
        Left = 1,
        Up = 2,
        Down = 3
    }
    
    /// <summary>
    /// Searched among SceneObject's children on first use and cached, so SceneObject must be set by
    /// then.
    /// </summary>
    public virtual Animator animator
    {
        get 
        {
            
            if(cachedAnimator == null)
            {
                cachedAnimator = this.SceneObject.GetComponentInChildren<Animator>();
            }
               
            return cachedAnimator;
        }
    }

    public virtual Animation animation
    {
        get 
        {
            
            if(cachedAnimation == null)
            {
                cachedAnimation = this.SceneObject.GetComponentInChildren<Animation>();
            }
               
            return cachedAnimation;
        }
    }
    	
    public bool JustTriggeredAnimationTransition { get; private set; }
    public string LastTriggeredAnimationTransition { get; private set; }
    public float TimeSinceLastAnimationTransitionTriggered { get; private set; }
    public int FrameNumberWhenAnimationTransitionTriggered { get; private set; }
    /// <summary>
    /// Clears the just-triggered flag and adds Time.deltaTime, so when called once per frame the
    /// timer holds seconds since the last trigger.
    /// </summary>
    public virtual void UpdateAnimationTransitionInfo ()
    {
    	JustTriggeredAnimationTransition = false;
	    TimeSinceLastAnimationTransitionTriggered += Time.deltaTime;
    }
    
    /// <summary>
    /// Only triggers fired here are recorded; SetAnimTrigger alone leaves the record unchanged.
    /// </summary>
    public virtual void TriggerAnimationTransition (string trigger)
    {
        SetAnimTrigger(trigger);

    	JustTriggeredAnimationTransition = true;
    	LastTriggeredAnimationTransition = trigger;
        TimeSinceLastAnimationTransitionTriggered = 0;
        FrameNumberWhenAnimationTransitionTriggered = Time.frameCount;
    }
    
    public virtual bool IsPlayInStateName (string stateName, int layer)
    {
        return animator.GetCurrentAnimatorStateInfo (layer).IsName (stateName);
    }
    
    protected void SetAnimTrigger(string trigger)
    {
        animator.SetTrigger(trigger);
    }
    
    public void PlayAnimationClip()
    {
        animation.Play();
    }
    
    public void PlayAnimationClip(string clip)
    {
        animation.Play(clip);
    }
    
    //Utility helper methods
    protected bool FlipObjectTransform(ObjectDirection newDirection)
    {
        // Looked up on a child named Anim; if the component is missing, the method returns false
        // and searches again on the next call.
        if (flipHelper == null)
        {
            flipHelper = SceneObject.FindChild("Anim").GetComponent<CubeFlipHelper>();
            if (flipHelper == null)
                return false;
        }

        if (CurrentDirection == newDirection)
            return false;

        // Right and Left call Flip with 1 and -1; Up and Down flip nothing but still update
        // CurrentDirection and return true.
        if (newDirection == ObjectDirection.Right)
        {
            flipHelper.Flip(1);
        }

        if (newDirection == ObjectDirection.Left)
        {
            flipHelper.Flip(-1);
        }

        CurrentDirection = newDirection;

        return true;
    }

    protected abstract Vector3 CalculateScenePosition();
}
