/*
 * Drives a popup's staged appearance and removal. Update staggers Initialize calls over
 * ToShowList, and once toDestroy is set it staggers Destroy calls over ToDestroyList; otherwise it
 * counts down DelayPopupDestroy and then despawns the popup through PopupInSceneManager.
 * DespawnPopup starts the exit animation on node, and IsFinishedDestroy reports when that
 * animation is over.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class BasePopup : MonoBehaviour
{
	protected Transform node;
	public bool toDestroy;
	public bool toShow;
	
	private float delayButton=0.1f;
	[UnityEngine.Range (0f,1f)]
	public float DelayGapBtn = 0.1f;
	[UnityEngine.Range (0f,1f)]
	public float DelayDesBtn = 0.1f;
	public List<Element> ToShowList;
	public List<Element> ToDestroyList;
	/// <summary>
	/// Any value above -10 is a countdown in seconds, and -10 itself means no timed despawn. For
	/// example, 2 despawns the popup about two seconds after both the show and destroy phases have
	/// stopped.
	/// </summary>
	public float DelayPopupDestroy =-10f;
	
	protected string destroyAnimName="Slide-TopOUT";
	
	protected Action<string> callback;
	public virtual void Init(string param){
		ToShowList.RemoveAll( element=> (element==null) );
	}
	public void AddCallback( Action<string> cb ){
		callback = cb;
	}	
	/// <summary>
	/// Reports completion in one of three ways. With a legacy Animation, toDestroy must be set and
	/// the exit clip not playing; with an Animator on node, its base layer must be in the Destroy
	/// state; otherwise any child Animator must be absent or out of transition. A missing node
	/// counts as finished.
	/// </summary>
	public virtual bool IsFinishedDestroy(){
		if( !node ) return true;
		if( node.animation!=null ){
			return (toDestroy && ! node.animation.IsPlaying( destroyAnimName ));
		}else if( node.GetComponent<Animator>()!=null ){
			Animator animator = node.GetComponent<Animator>();
			return (toDestroy && animator.GetCurrentAnimatorStateInfo(0).IsName("Destroy"));
		}else{

			Animator animator = node.GetComponentInChildren<Animator>();
			return (toDestroy && (animator==null || !animator.IsInTransition(0)));
		}
	}
	
	public virtual void Update(){
		if( toShow ){
			// The first element waits out the initial 0.1 s, and each later one waits DelayGapBtn;
			// an empty list ends the show phase.
			if( delayButton<=0 ){
				if( ToShowList.Count>0 ){
					if( ToShowList[0]!=null )
						ToShowList[0].Initialize();
					ToShowList.RemoveAt(0);
					delayButton = DelayGapBtn;
				}else{
					delayButton=0;
					toShow=false;
					
				}
			}else{
				delayButton-=Time.deltaTime ;
			}
		}else if( toDestroy  ){
			if( delayButton<=0 ){
				if( ToDestroyList.Count>0 ){
					if( ToDestroyList[0]!=null )
						ToDestroyList[0].Destroy();
					
					ToDestroyList.RemoveAt(0);
					delayButton = DelayDesBtn;
				}else{
					delayButton=0;
				}
			}else{
				delayButton-=Time.deltaTime ;
			}
		}else if( DelayPopupDestroy>-10f ){
			DelayPopupDestroy-=Time.deltaTime ;
			if( DelayPopupDestroy<0f ){
				PopupInSceneManager.inst.DespawnPopup(this);
				DelayPopupDestroy=-10f;
			}
		}
	}
	
	public void SpawnPopup(){
		
	}
	
	public virtual bool ProcessInput(bool pressed, bool hold, bool released, Ray ray){
		return true;
	}
	
	public virtual void DespawnPopup(){
		if( node!=null ){
			if( node.animation!=null ){
				node.animation.Play( destroyAnimName );
			}else{
				Animator animator = node.GetComponent<Animator>();
				if( animator!=null ){
					animator.SetBool("ToDestroy", true );				
				}
			}
		}
	}
	
	public virtual void ForceDespawnPopup(){
		Destroy( this.gameObject );
	}
	
	public virtual void SetAllText ()
	{
	}

    public virtual void DidBecomeActive()
    {
    }

    public virtual void DidBecomeDeactive()
    {
    }
}
