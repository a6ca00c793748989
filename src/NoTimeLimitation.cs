/*
 * A booster flow with no work of its own. The constructor registers callbacks for Activate,
 * WaitForInput and Resolve. Activate moves straight to Resolve, and Resolve returns null the first
 * time it runs.
 */
using UnityEngine;

public class NoTimeLimitation : BoosterFlow
{
    private Vector2 targetPos;
    private Vector2 targetPosInScene;
    private DestroyObjectInBoard destroyObjectCallback;
    private CheckIsBoosterAnimationIsDone checkBoosterAnim;
    private PlayBoosterAnimation playAnim;

    public delegate bool CheckIsBoosterAnimationIsDone(Vector2 targetPosition, BOOSTER_FX_TYPE boosterType);

    public delegate void DestroyObjectInBoard(Vector2 targetPosition);

    public delegate Vector2 PlayBoosterAnimation(BOOSTER_FX_TYPE boosterType, Vector2 targetPosition);

    public NoTimeLimitation()
    {
        SetUpdateDelegate(updateActivateCallback, ItemState.Activate);
        SetUpdateDelegate(updateWaitForInputCallback, ItemState.WaitForInput);
        SetUpdateDelegate(updateResolveCallback, ItemState.Resolve);
    }

    

    private State updateWaitForInputCallback()
    {
        // WaitForInput only hands back itself, so a flow in this state stays there; nothing here
        // moves it on.
        return GetState(ItemState.WaitForInput);
    }

    private State updateActivateCallback()
    {
        return GetState(ItemState.Resolve);
    }

    private State updateResolveCallback()
    {
        return null;
    }
}
