/*
 * Runs a single-target destroy booster in two states. Activate starts the DestroyObject effect at
 * the board position given to the constructor. Resolve then polls the supplied check callback
 * until it reports that this effect is done for that position.
 */
using UnityEngine;

public class DestroyObjectBooster : BoosterFlow
{
    private Vector2 targetPos;
    private Vector2 targetPosInScene;
    private CheckIsBoosterAnimationIsDone checkBoosterAnim;
    private PlayBoosterAnimation playAnim;

    public delegate bool CheckIsBoosterAnimationIsDone(Vector2 targetPosition, BOOSTER_FX_TYPE boosterType);

    public delegate void DestroyObjectInBoard(Vector2 targetPosition);

    public delegate Vector2 PlayBoosterAnimation(BOOSTER_FX_TYPE boosterType, Vector2 targetPosition);

    public DestroyObjectBooster(CheckIsBoosterAnimationIsDone checkBoosterAnimCallback
                                , PlayBoosterAnimation playAnimCallBack
                                , Vector2 targetPosition)
    {
        checkBoosterAnim = checkBoosterAnimCallback;
        playAnim = playAnimCallBack;
        targetPos = targetPosition;

        SetUpdateDelegate(updateActivateCallback, ItemState.Activate);
        SetUpdateDelegate(updateResolveCallback, ItemState.Resolve);
    }

    private State updateActivateCallback()
    {
        // The animation callback returns a scene position, which is kept in targetPosInScene.
        // Resolve works from the board position targetPos.
        targetPosInScene = playAnim(BOOSTER_FX_TYPE.DestroyObject, targetPos);

        return GetState(ItemState.Resolve);
    }

    private State updateResolveCallback()
    {
        // While the effect is unfinished, Resolve is handed back so the check runs again. Once the
        // check reports true, null is returned instead of a state.
        if (checkBoosterAnim(targetPos, BOOSTER_FX_TYPE.DestroyObject) == false)
        {
            return GetState(ItemState.Resolve);
        }

        return null;

    }
}
