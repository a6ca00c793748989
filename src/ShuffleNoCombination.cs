/*
 * Shuffles the board in two phases, working out the whole result before spawning. Activate starts
 * the ShuffleBoardOut coroutine, and Resolve waits until the moveable-cube count is zero and that
 * effect has stopped. After MAXFRAME_BEFORE_SPAWNCUBE counted updates, phase one binds the spawn
 * event and asks the shuffle callback for a map from each movable position to its new cube data.
 * Later updates hand this map to the spawn callback one ring at a time around targetPos, keeping
 * what it returns. The flow unbinds and returns null once the map is empty and ShuffleBoardIn has
 * finished.
 */
using UnityEngine;
using System.Collections;
using GameScenes.Data.Board;
using System.Collections.Generic;
using System.Collections.Generic;
using GameScenes.Data.GameObject.Cubes;

public class ShuffleNoCombination : BoosterFlow
{
    public const int MAXFRAME_BEFORE_SPAWNCUBE = 7;

    private BoardData boardData;
    private GameBoard<GenericBoardTileData> gameBoard;
    private CurrentTotalMoveableCubeInBoard currentMoveableCube;
    private PlayBoosterAnimation playAnim;
    private SpawnCubeToBoard spawnCube;
    private BindSpawnCube bindEvent;
    private UnBindBindSpawnCube unbindEvent;
    private IsAllFXAnimationIsDone isAllAnimationIsStillPlay;
    private ShuffleCubesInBoard getShuffleCubesData;
    private Vector2 targetPos;
    private MonoBehaviour parent;
    private List<CubeData> allMovealbeTypeList;
    private List<Vector2> allMovablePosInBoard;
    private Dictionary<Vector2, CubeData> shuffleData;
    private int currentFrame;
    private int currentRadius;

    private bool isInPhaseOne = true;
    private List<GenericCube> movingCubes;
    private GenericBoardTileData firstTileToGetShuffled;
    private GenericCube replacedCube;



    public delegate int CurrentTotalMoveableCubeInBoard();

    public delegate IEnumerator PlayBoosterAnimation(BOOSTER_FX_TYPE boosterType);

    public delegate bool IsAllFXAnimationIsDone(BOOSTER_FX_TYPE boosterType);

    /// <summary>
    /// Builds the position-to-cube map from the cube data list and the movable positions given to
    /// the constructor.
    /// </summary>
    public delegate Dictionary<Vector2,CubeData> ShuffleCubesInBoard(List<CubeData> allTypeInBoard, List<Vector2> allMovablePos);

    public delegate Dictionary<Vector2, CubeData> SpawnCubeToBoard(BOOSTER_FX_TYPE boosterType
                            , Vector2 targetBoardPosition
                            , Dictionary<Vector2, CubeData> shuffleData
                            , int radius);

    public delegate void BindSpawnCube();
    public delegate void UnBindBindSpawnCube();


    /// <summary>
    /// A cube type plus its stack count; these are the values in the shuffle map.
    /// </summary>
    public struct CubeData
    {
        public CubeType cubeType;
        public int cubeStack;
    }
    public ShuffleNoCombination(CurrentTotalMoveableCubeInBoard currentMoveableCubeCallBack

        , UnBindBindSpawnCube unbindEventCallBack
        , ShuffleCubesInBoard shuffleCubesCallback
        , Vector2 targetPosition
        , PlayBoosterAnimation playAnimCallBack

        , List<CubeData> allTypeInBoard
        , List<Vector2> allMovablePos
        , SpawnCubeToBoard spawnCubeCallBack
        , BindSpawnCube bindSpawnCubeCallBack
        , IsAllFXAnimationIsDone checkIsAnimationStillPlayCallBack
        , MonoBehaviour parentScene)
    {
        currentMoveableCube = currentMoveableCubeCallBack;
        targetPos = targetPosition;
        parent = parentScene;
        allMovealbeTypeList = allTypeInBoard;
        allMovablePosInBoard = allMovablePos;
        getShuffleCubesData = shuffleCubesCallback;
        playAnim = playAnimCallBack;
        isAllAnimationIsStillPlay = checkIsAnimationStillPlayCallBack;
        currentFrame = 0;
        currentRadius = 0;
        spawnCube = spawnCubeCallBack;
        bindEvent = bindSpawnCubeCallBack;
        unbindEvent = unbindEventCallBack;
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

        // Only phase one waits on the moveable-cube count. The ShuffleBoardOut check runs on every
        // update in both phases.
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
                // Phase one ends here without spawning and without resetting currentFrame. On the
                // next update the count is 8, still at least 7, so ring radius 0 spawns at once.
                shuffleData = getShuffleCubesData(allMovealbeTypeList, allMovablePosInBoard);
                isInPhaseOne = false;
                return GetState(ItemState.Resolve);
            }
            // The spawn callback takes the map and the current radius, and returns the entries it
            // has not placed yet. These become shuffleData for the next ring.
            shuffleData = spawnCube(BOOSTER_FX_TYPE.ShuffleBoardIn, targetPos, shuffleData, currentRadius);
            if (shuffleData.Count != 0)
            {
                // When entries remain, the seven-update delay restarts and the spawn moves one
                // ring outward.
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
