/*
 * Moves a loading overlay through the Loading, Removing and Destroyed states by driving its
 * Animator. A countdown sets IsReady, and ChangeState(Removing) sets IsFinishLoading. Once the
 * animator reaches its Destroy state, the loader marks itself Destroyed and fires
 * OnRemoveCallback.
 */
using UnityEngine;

public class JungleMiniLoader : MonoBehaviour
{
    public enum MiniloaderState
    {
        Loading,
        Removing,
        Destroyed
    }

    private Transform hourGlass;
    private MiniloaderState state = MiniloaderState.Loading;
    private Animator anim = null;
    public float DelayTime = 0.0f;

    [HideInInspector]
    public UnityEngine.Events.UnityAction OnRemoveCallback;

    void Start()
    {
        transform.localScale = new Vector3(Main.APP_SCALE, Main.APP_SCALE, 1.0f);
        anim = GetComponent<Animator>();
    }

    void Update()
    {
        if (state == MiniloaderState.Removing)
        {
            if (anim.GetCurrentAnimatorStateInfo(0).IsName("Destroy"))
            {
                state = MiniloaderState.Destroyed;
                FireRemoveCallback();
            }
        }

        // The Animator is fetched in Start, which must have run first. A DelayTime of 0 is not
        // below zero, so it is decremented once and IsReady is set on the following frame.
        if (DelayTime < 0)
        {
            anim.SetBool("IsReady", true);
        }
        else
        {
            DelayTime -= Time.deltaTime;
        }
    }

    public bool IsReadyToBeDestroyed()
    {
        return state == MiniloaderState.Destroyed;
    }

    public bool IsLoading()
    {
        return state == MiniloaderState.Loading && anim.GetBool("IsReady");
    }

    public void ChangeState(MiniloaderState nextState)
    {
        Debug.Log("Mini Loader Stage " + state + " new " + nextState);
        state = nextState;
        if(state == MiniloaderState.Removing)
        {
            Debug.Log("[MiniLoader] Removing");
            anim.SetBool("IsFinishLoading", true);
        }
    }

    public void FireRemoveCallback()
    {
        if (OnRemoveCallback != null)
        {
            OnRemoveCallback();
            // Clearing the delegate after the call makes each registered handler fire once.
            OnRemoveCallback = null;
        }
    }
}
