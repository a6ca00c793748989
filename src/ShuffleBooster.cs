/*
 * Shuffles the board in two phases driven by repeated Resolve updates. Activate starts the
 * ShuffleBoardOut coroutine. Phase one waits until the moveable-cube count is zero and that effect
 * has stopped. Then, after each delay of MAXFRAME_BEFORE_SPAWNCUBE updates, the spawn callback
 * places cubes in a ring around targetPos, one radius wider each time. Binding happens once when
 * spawning starts, and unbinding once at the end, when no cube data is left and ShuffleBoardIn has
 * finished.
 */
using UnityEngine;
using System.Collections;
using GameScenes.Data.Board;
using System.Collections.Generic;
using System.Collections.Generic;
using GameScenes.Data.GameObject.Cubes;

public class ShuffleBooster : BoosterFlow
{
    /// <summary>
    /// The number of counted Resolve updates before each spawn step. With 7, updates one to six
    /// only count and the seventh spawns.
    /// </summary>
    public const int MAXFRAME_BEFORE_SPAWNCUBE = 7;

    private BoardData boardData;
    private GameBoard<GenericBoardTileData> gameBoard;
    private CurrentTotalMoveableCubeInBoard currentMoveableCube;
    private PlayBoosterAnimation playAnim;
    private SpawnCubeToBoard spawnCube;
    private BindSpawnCube bindEvent;
    private UnBindBindSpawnCube unbindEvent;
    private IsAllFXAnimationIsDone isAllAnimationIsStillPlay;
    private Vector2 targetPos;
    private MonoBehaviour parent;
    private List<CubeData> allMovealbeTypeList;
    private int currentFrame;
    private int currentRadius;

    private bool isInPhaseOne = true;
    private List<GenericCube> movingCubes;
    private GenericBoardTileData firstTileToGetShuffled;
    private GenericCube replacedCube;



    public delegate int CurrentTotalMoveableCubeInBoard();

    public delegate IEnumerator PlayBoosterAnimation(BOOSTER_FX_TYPE boosterType);

    public delegate bool IsAllFXAnimationIsDone(BOOSTER_FX_TYPE boosterType);

    public delegate List<CubeData> SpawnCubeToBoard(BOOSTER_FX_TYPE boosterType
                            , Vector2 targetBoardPosition
                            , List<CubeData> cubeTypeList
                            , int radius);
    public delegate void BindSpawnCube();
    public delegate void UnBindBindSpawnCube();


    /// <summary>
    /// A cube type plus its stack count. The spawn callback takes a list of these and returns the
    /// ones still to be placed.
    /// </summary>
    public struct CubeData
    {
        public CubeType cubeType;
        public int cubeStack;
    }
    public ShuffleBooster(CurrentTotalMoveableCubeInBoard currentMoveableCubeCallBack

        , UnBindBindSpawnCube unbindEventCallBack
        , Vector2 targetPosition
        , PlayBoosterAnimation playAnimCallBack

        , List<CubeData> allTypeInBoard
        , SpawnCubeToBoard spawnCubeCallBack
        , BindSpawnCube bindSpawnCubeCallBack
        , IsAllFXAnimationIsDone checkIsAnimationStillPlayCallBack
        , MonoBehaviour parentScene)
    {
        unbindEvent = unbindEventCallBack;
        currentMoveableCube = currentMoveableCubeCallBack;
        targetPos = targetPosition;
        parent = parentScene;
        allMovealbeTypeList = allTypeInBoard;
        playAnim = playAnimCallBack;
        isAllAnimationIsStillPlay = checkIsAnimationStillPlayCallBack;
        currentFrame = 0;
        currentRadius = 0;
        spawnCube = spawnCubeCallBack;
        bindEvent = bindSpawnCubeCallBack;
        isInPhaseOne = true;

        SetUpdateDelegate(updateActivateCallback, ItemState.Activate);
        SetUpdateDelegate(updateResolveCallback, ItemState.Resolve);
    }

    private State updateActivateCallback()
    {

        parent.StartCoroutine(playAnim(BOOSTER_FX_TYPE.ShuffleBoardOut));

        return GetState(ItemState.Resolve);
    }

    private State updateResolveCallback()
    {

        // The moveable-count check applies only in phase one. Once spawning starts, only the
        // ShuffleBoardOut check can still hold the flow here.
        if (currentMoveableCube() != 0 && isInPhaseOne)
        {
            return GetState(ItemState.Resolve);
        }
        else if (isAllAnimationIsStillPlay(BOOSTER_FX_TYPE.ShuffleBoardOut))
        {
            return GetState(ItemState.Resolve);
        }
        currentFrame++;




        if (currentFrame >= MAXFRAME_BEFORE_SPAWNCUBE)
        {
            // START SPAWN CUBE

            if (isInPhaseOne)
            {
                bindEvent();
            }
            isInPhaseOne = false;
            // The callback gets the current radius and returns the cube data it has not placed
            // yet, which replaces allMovealbeTypeList.
            allMovealbeTypeList = spawnCube(BOOSTER_FX_TYPE.ShuffleBoardIn, targetPos, allMovealbeTypeList, currentRadius);
            if (allMovealbeTypeList.Count != 0)
            {
                // When cubes are left, the frame count restarts and the radius grows. Radius 0 is
                // placed first, then radius 1 after seven more updates, and so on.
                currentFrame = 0;
                currentRadius++;
                return GetState(ItemState.Resolve);
            }
            else if (isAllAnimationIsStillPlay(BOOSTER_FX_TYPE.ShuffleBoardIn) == false)
            {
                unbindEvent();
                return null;
            }

        }



        return GetState(ItemState.Resolve);

    }
}
