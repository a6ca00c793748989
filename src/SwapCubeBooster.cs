/*
 * Swaps the cubes at two board positions. Activate plays the SwapCubeOut effect at both positions,
 * keeps the cube data each call returns, and fires the sound once. Resolve waits for the out
 * effects to stop, then counts MAXFRAME_BEFORE_SPAWNCUBE updates. At that count it binds the spawn
 * event and spawns each saved cube at the other position. It then waits for SwapCubeIn to finish
 * before unbinding and returning null.
 */
using UnityEngine;
using GameScenes.Data.Board;
public class SwapCubeBooster : BoosterFlow
{
    public delegate void DestroyObjectInBoard(Vector2 targetPosition);
    public delegate void BindSpawnCube();
    public delegate SwapCubeBooster.CubeData PlayBoosterAnimation(BOOSTER_FX_TYPE boosterType, Vector2 targetPosition);
    public delegate void TriggerSFX(BOOSTER_FX_TYPE boosterType);
    public delegate void UnBindBindSpawnCube();
    public delegate bool CheckIsBoosterAnimationIsDone(Vector2 targetPosition, BOOSTER_FX_TYPE boosterType);
    public delegate bool IsAllFXAnimationIsDone(BOOSTER_FX_TYPE boosterType);
    public delegate Vector2 SpawnCubeToBoard(BOOSTER_FX_TYPE boosterType
                            , Vector2 targetBoardPosition
                            , CubeData type);
    Vector2 startPos; Vector2 targetPos;
    public const int MAXFRAME_BEFORE_SPAWNCUBE = 7;
    public struct CubeData
    {
        public CubeType cubeType;
        public int cubeStack;
    }

    /// <summary>
    /// These are named by destination: startCubeType is read from targetPos and spawned at
    /// startPos, and targetCubeType the reverse.
    /// </summary>
    CubeData startCubeType; CubeData targetCubeType;

    BindSpawnCube bindEvent;
    UnBindBindSpawnCube unbindEvent;
    IsAllFXAnimationIsDone isAllAnimationIsStillPlay;
    CheckIsBoosterAnimationIsDone checkBoosterAnim;
    TriggerSFX triggerSFX;
    PlayBoosterAnimation playAnim;
    SpawnCubeToBoard spawnCube;
    /// <summary>
    /// Starts at the default 0 and is never reset, so the count reaches 7 only once.
    /// </summary>
    int currentFrame;
    bool isInPhaseOne = true;
    public SwapCubeBooster(IsAllFXAnimationIsDone checkIsAnimationStillPlayCallBack
                , PlayBoosterAnimation playAnimCallBack
                , UnBindBindSpawnCube unbindEventCallBack
                , BindSpawnCube bindSpawnCubeCallBack
                , SpawnCubeToBoard spawnCubeCallBack
                , TriggerSFX triggerSFXCallback
                , Vector2 startPosition
                , Vector2 targetPosition)
    {

        isAllAnimationIsStillPlay = checkIsAnimationStillPlayCallBack;
        playAnim = playAnimCallBack;
        targetPos = targetPosition;
        startPos = startPosition;
        spawnCube = spawnCubeCallBack;
        unbindEvent = unbindEventCallBack;
        bindEvent = bindSpawnCubeCallBack;
        triggerSFX = triggerSFXCallback;
        isInPhaseOne = true;

        SetUpdateDelegate(updateActivateCallback, ItemState.Activate);
        SetUpdateDelegate(updateResolveCallback, ItemState.Resolve);
    }

    private State updateActivateCallback()
    {
        // Crossing the results makes the swap: the cube at startPos becomes targetCubeType and is
        // later spawned at targetPos.
        targetCubeType = playAnim(BOOSTER_FX_TYPE.SwapCubeOut, startPos);

        startCubeType = playAnim(BOOSTER_FX_TYPE.SwapCubeOut, targetPos);
        triggerSFX(BOOSTER_FX_TYPE.SwapCubeOut);
        return GetState(ItemState.Resolve);
    }

    private State updateResolveCallback()
    {
        if (isAllAnimationIsStillPlay(BOOSTER_FX_TYPE.SwapCubeOut))
        {
            return GetState(ItemState.Resolve);
        }

        currentFrame++;

        if (currentFrame >= MAXFRAME_BEFORE_SPAWNCUBE)
        {
            // This guard limits the bind and the two spawns to the first update that reaches the
            // count. Later updates only poll SwapCubeIn.
            if (isInPhaseOne)
            {
                bindEvent(); 
                spawnCube(BOOSTER_FX_TYPE.SwapCubeIn, startPos, startCubeType);
                spawnCube(BOOSTER_FX_TYPE.SwapCubeIn, targetPos, targetCubeType);
            }
            isInPhaseOne = false;
            // Until the in effects finish, every later update reaches this check and falls through
            // to return Resolve.
            if (isAllAnimationIsStillPlay(BOOSTER_FX_TYPE.SwapCubeIn) == false)
            {
                unbindEvent();
                return null;
            }

        }

        return GetState(ItemState.Resolve);

    }
}
