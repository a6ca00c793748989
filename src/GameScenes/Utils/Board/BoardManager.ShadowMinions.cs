/*
 * Drives shadow-minion behaviour on the board and answers a few board and objective queries.
 * Sleeping minions get an fx played and registered against their tile before they are put to
 * sleep, while eater minions are stunned directly. processEaterShadowMinion scans every normal
 * tile once and lets each awake eater claim one nearby normal or charge cube not claimed by
 * another eater. It then swaps the tile data at once and hands the visuals to two coroutines that
 * wait on animation states. isProcessEaterShadowMinion is set after a pass, makes further calls
 * return false, and is also passed into the stun calls.
 */
using System.Collections;
using System.Collections.Generic;
using GameScenes.Data.Board;
using GameScenes.Data.GameObject.Cubes;
using GameScenes.Utils.GameObject;
using GameScenes;


namespace GameScenes.Utils.Board
{
    public partial class BoardManager : UnityEngine.MonoBehaviour
    {

        /// <summary>
        /// Call this before delete cube for playing stuff fx
        /// and register target tile data to STUFF FX for SFX Manager for sending 
        /// targetted tile.
        /// </summary>
        /// <param name="shadowMinion"></param>
        public void PutShadowMinionToSleep(GenericCube shadowMinion, STUFF_FX_TYPE fxType)
        {
            var obj = shadowMinion.SceneObject.GetComponent<ShadowMinionBehaviour>();
            if (obj != null)
            {
                var positionInBoard = shadowMinion.PositionInBoard;
                var pos = shadowMinion.SceneObject.transform.position;
                // The fx spawns 35 units, multiplied by APP_SCALE, below the minion's scene
                // position.
                var sfxTrans = SFXManager.inst.PlayStuffFX(fxType, pos.x, pos.y - 35 * Main.APP_SCALE, 0);
                // Registering the board position tells the fx manager which tile this fx targets.
                SFXManager.inst.RegisterStuffFXTileData(sfxTrans, fxType, positionInBoard);
                SFXManager.inst.SetupOnStuffFxStrikeCallBack(onSfxStrikeDummyCallback);
                obj.PutMinionToSleep();
            }
        }

        public void PutShadowMinionToStun(GenericCube shadowMinion)
        {
            var obj = shadowMinion.SceneObject.GetComponent<EaterShadowMinionBehaviour>();
            if(obj != null){
                obj.PutMinionToStun(isProcessEaterShadowMinion);
            }
        }

        /// <summary>
        /// Only a CreepingBlocker on the given layer is stunned, and true is returned when a stun
        /// was issued. The component is used without a null check, so a CreepingBlocker's scene
        /// object is expected to carry EaterShadowMinionBehaviour.
        /// </summary>
        public bool TryStunShadowMinion(NormalBoardTile boardTile, TileLayer layer)
        {
            var obj = boardTile.GetCubeData(layer);
            if (obj != null && obj.Type == CubeType.CreepingBlocker)
            {
                var cubeObj = obj.SceneObject.GetComponent<EaterShadowMinionBehaviour>();
                cubeObj.PutMinionToStun(isProcessEaterShadowMinion);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Dummy event to prevent sfx strike call back object not found
        /// since we set the strike call back event to hadle this problem.
        /// </summary>
        /// <param name="boosterType"></param>
        /// <param name="targetPositionInBoard"></param>
        /// <param name="cubeType"></param>
        private void onSfxStrikeDummyCallback(STUFF_FX_TYPE boosterType, UnityEngine.Vector2 targetPositionInBoard, CubeType cubeType)
        {
        }


        public void WakeUpShadowMinion(GenericCube shadowMinion)
        {
            var obj = shadowMinion.SceneObject.GetComponent<ShadowMinionBehaviour>();
            if (obj != null)
            {
                obj.WakeUpMinion();
            }
        }

        private bool processEaterShadowMinion()
        {
            // Returning false here stops a second pass once one has run.
            if (isProcessEaterShadowMinion) return false;

            // Keyed by the eater's tile and valued by the tile it will eat, so each eater has at
            // most one entry.
            var moveList = new Dictionary<GenericBoardTileData, GenericBoardTileData>();

            foreach (GameTile<GenericBoardTileData> gameBoardRow in gameBoard.AllTilesByRow())
            {

                var boardTile = gameBoardRow.UserData;
                if (!(boardTile is NormalBoardTile)) continue;
                var tileCube = boardTile.GetCubeData(TileLayer.Mid);
                if (tileCube == null) continue;
                var minionBehav = tileCube.SceneObject.GetComponent<EaterShadowMinionBehaviour>();
                if (minionBehav != null)
                {
                    if (minionBehav.IsSleeping()) continue;
                    minionBehav.SetupBoardTile(boardTile);
                    minionBehav.SetupShadowMinionCallback(boardData.GetSurroundPositionAtDistance);
                    // Targets are tried in the order GetEatingTargetTile returns them. The first
                    // one with a normal or charge cube in Mid, nothing on Top and no earlier claim
                    // wins, and the break makes each eater attack once.
                    foreach (var targetPos in minionBehav.GetEatingTargetTile()){
                        GenericBoardTileData cubeTile = boardData.TileList[(int)targetPos.y][(int)targetPos.x];
            
                        GenericCube cubeData = cubeTile.GetCubeData(TileLayer.Mid);

                        // Should check eater eating condition - there is just normal cube or charge cube.

                        if (cubeData == null) continue;
                        if (cubeTile.GetCubeData(TileLayer.Top) != null) continue;
                        if (CubeManager.IsNormalCube(cubeData.Type) || CubeManager.IsChargeCube(cubeData.Type))
                        {
                            // ContainsValue keeps two eaters from claiming the same cube; an eater
                            // later in row order moves on to its next target.
                            if (!moveList.ContainsValue(cubeTile))
                            {
                                moveList.Add(boardTile, cubeTile);
                                var flipHelper = tileCube.SceneObject.FindChild("Anim").GetComponent<EaterMinionFlipHelper>();
                                // The sprite faces -1 when the target lies at a smaller x than the
                                // eater, and 1 otherwise, including the same column.
                                if (cubeTile.PositionInBoard.x < boardTile.PositionInBoard.x)
                                {
                                    flipHelper.Flip(-1);
                                }
                                else
                                {
                                    flipHelper.Flip(1);
                                }
                                minionBehav.Attack();
                                break;
                            }
                        }
                    }

                }
            }

            // Board data changes here, before any animation finishes: the eater leaves its tile
            // and takes the target tile's Mid slot, while the coroutines only play the visuals.
            foreach (var one in moveList)
            {
                var boardTile = one.Key;
                var cubeTile = one.Value;

                GenericCube cubeData = boardTile.GetCubeData(TileLayer.Mid);
                cubeData.SceneObject.position = cubeData.SceneObject.position + new UnityEngine.Vector3(0f, 0f, -10f);

                // The eaten cube must be read before SetCubeData below overwrites the target's Mid
                // layer, or the reference needed for despawning would be lost.
                GenericCube eatenCube = cubeTile.GetCubeData(TileLayer.Mid);

                var objTransition = cubeData.transition;
                var positionForTargetTile = cubeTile.PositionInScene;
                // The landing point is the target tile's scene position lowered by
                // halfHeightOffset.
                positionForTargetTile = positionForTargetTile + new UnityEngine.Vector3(0f, -halfHeightOffset, 0f); ;
                var eaterMinion = cubeData.SceneObject.GetComponent<EaterShadowMinionBehaviour>();

                StartCoroutine(MoveEaterMinion(eaterMinion, objTransition, positionForTargetTile));
                // flyingShadowMinionList pairs each moving eater with the tile it is heading to.
                flyingShadowMinionList.Add(cubeData, cubeTile);
                StartCoroutine(DelayDestroyCubeByEaterMinion(eaterMinion, eatenCube));
                boardTile.SetCubeData(TileLayer.Mid, null);
                cubeTile.SetCubeData(TileLayer.Mid, cubeData);
            }
            // The flag is set even when no eater found a target, so any first pass returns true.
            isProcessEaterShadowMinion =  true;
            return true;
        }

        private IEnumerator MoveEaterMinion(EaterShadowMinionBehaviour eaterMinion, Transition objTransition, UnityEngine.Vector3 positionForTargetTile)
        {
            // Polls once per frame until the eater's jump has started, then moves it linearly with
            // a duration of 0.5 to the landing point.
            while (!eaterMinion.IsJumping())
            {
                yield return 0;
            }
            AnimationDriver.SetupMovingSprite(objTransition, positionForTargetTile, 0.5f, MathUtils.Linear);
        }

        private IEnumerator DelayDestroyCubeByEaterMinion(EaterShadowMinionBehaviour eaterMinion, GenericCube cube)
        {
            // Waits once per frame until the eater stops waiting to eat, fires the cube's "eaten"
            // trigger, waits until animator layer 0 reaches "eaten_done", and only then despawns,
            // so the cube stays visible through its animation.
            while (eaterMinion.IsWaitingToEat)
            {
                yield return 0;
            }
            cube.animator.SetTrigger("eaten");
            while (!cube.animator.GetCurrentAnimatorStateInfo(0).IsName("eaten_done"))
            {
                yield return 0;
            }
            CubeManager.inst.DeSpawnCube(cube);
        }
        /// <summary>
        /// Checks every TileLayer of every tile, so a tile holding the type on two layers adds two;
        /// tiles of every kind are included.
        /// </summary>
        public int CountCubeInBoard(CubeType cubeType)
        {
            int count = 0;
            foreach (GameTile<GenericBoardTileData> gameBoardRow in gameBoard.AllTilesByRow())
            {
                var boardTile = gameBoardRow.UserData;
                
                foreach(TileLayer layer in System.Enum.GetValues(typeof(TileLayer)))
                {
                    var cube = boardTile.GetCubeData(layer);
                    if (cube == null || cube.Type!=cubeType) continue;
                    count++;
                }
            }
            return count;
        }


        /// <summary>
        /// TargetTile1 and TargetTile2 report JellyCount. Any other type is converted by name to a
        /// TARGET_TYPE, so a CubeType with no same-named TARGET_TYPE makes Enum.Parse throw.
        /// targetType, targetNumber and GameTarget are read as parallel lists at the same index.
        /// </summary>
        public int CountRemainingObjective(CubeType cubeType)
        {
            if(cubeType == CubeType.TargetTile1 || cubeType == CubeType.TargetTile2)
            {
                return JellyCount;
            }

            var targetType = (TALRORALevelData.TARGET_TYPE)System.Enum.Parse(typeof(TALRORALevelData.TARGET_TYPE), cubeType.ToString());
            for(int i =0;i< GameSceneManager.inst.CurrentLevelData.targetNumber.Count;i++)
            {
                if (GameSceneManager.inst.CurrentLevelData.targetType[i] != targetType)
                    continue;
                int maxStage = GameSceneManager.inst.CurrentLevelData.targetNumber[i];
                int currentStage = GameTarget[i];
                // The first matching target gives the result, clamped to 0..target. Example:
                // target 20 with progress 25 gives -5, clamped to 0, and progress 12 gives 8. A
                // type that is not a level target returns 0.
                return UnityEngine.Mathf.Clamp(maxStage - currentStage, 0, maxStage);
            }
            return 0;
        }

        /// <summary>
        /// A UnityEvent carrying one Vector2 argument.
        /// </summary>
        public class SendInputEvent : UnityEngine.Events.UnityEvent<UnityEngine.Vector2>
        {
        }

        public enum BoardEventType
        {
            CreateCube,
        }

        public enum CharacterAnimation
        {
            ActivateItem = 0,
            FinishUsingItem = 1,
        }

        public enum DestroyMode
        {
            AllLayers,
            SpecifiedLayerOnly,
            AllExceptSpecifiedLayer,
            BlastDamage,
        }

        public enum PortalPrefabIndex
        {
            PortalIn = 0,
            PortalOut = 1,
        }

        public enum TilePrefabIndex
        {
            Normal = 0,
            Objective = 1,
            BlackMask = 2,
            Blank = 3,
        }


        /// <summary>
        /// For game usage, call before using item for get checking option from confirmation script.
        /// </summary>
        /// <returns></returns>
        public FailConfirmationData.Offer GetFailConfirmationOffer()
        {
            return failConfirmationManager.GetOffer();
        }
        /// <summary>
        /// Like GetFailConfirmationOffer, but asks the quit confirmation manager for its offer.
        /// </summary>
        public FailConfirmationData.Offer GetQuitConfirmationOffer()
        {
            return quiteConfirmationManager.GetOffer();
        }
    }
}
