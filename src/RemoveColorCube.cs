/*
 * Removes every cube of one color. Activate starts the RemoveColorCube effect as a coroutine on
 * the supplied MonoBehaviour. On each run, Resolve asks the board which positions still hold that
 * cube type. When none remain, it calls the external clear callback once and returns null.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class RemoveColorCube : BoosterFlow
{
    private Vector2 targetPos;
    private Vector2 targetPosInScene;
    private ClearAllData clearAllExternalData;
    private GetAllPositionInBoardThatContainCubeType getAllBoardPosition;
    private PlayBoosterAnimation playAnim;
    private MonoBehaviour parent;
    private CubeType currentCubeType; 
    public delegate void ClearAllData();
    public delegate IEnumerator PlayBoosterAnimation(BOOSTER_FX_TYPE boosterType, Vector2 targetPosition);
    public delegate List<Vector2>  GetAllPositionInBoardThatContainCubeType(CubeType type);
    public RemoveColorCube(ClearAllData clearAllExternalDataCallback
        , GetAllPositionInBoardThatContainCubeType getAllBoardPositionCallback
        , PlayBoosterAnimation playAnimCallBack
        , Vector2 targetPosition
        , CubeType type
        , MonoBehaviour parentScene)
    {
        clearAllExternalData = clearAllExternalDataCallback;
        getAllBoardPosition = getAllBoardPositionCallback;
        playAnim = playAnimCallBack;
        targetPos = targetPosition;
        parent = parentScene;
        currentCubeType = type;

        SetUpdateDelegate(updateActivateCallback, ItemState.Activate);
        SetUpdateDelegate(updateResolveCallback, ItemState.Resolve);
    }

    private State updateActivateCallback()
    {

        // The animation is a coroutine, so it needs a MonoBehaviour to run on. StartCoroutine
        // returns at once, and the effect plays over later frames while Resolve polls the board.
        parent.StartCoroutine(playAnim(BOOSTER_FX_TYPE.RemoveColorCube, targetPos));

        return GetState(ItemState.Resolve);
    }

    private State updateResolveCallback()
    {
        List<Vector2> pos = getAllBoardPosition(currentCubeType);

        // The position callback must return a list, not null, because Count is read. Any cube of
        // currentCubeType still on the board keeps the flow in Resolve.
        if (pos.Count != 0)
        {
            return GetState(ItemState.Resolve);
        }
        else
        {
            clearAllExternalData();
            return null;
        }
    }
}
