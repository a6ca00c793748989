/*
 * Connects booster effects, tile destruction and the game-flow states of a match-3 board to one
 * another. Booster effects played through SFXManager call back into this class at their middle
 * state, through whichever callback was bound last with SetupMiddleStateBoosterCallBack. Those
 * callbacks remove, warp out or spawn cubes in boardData tiles. Tile destruction adds blast scores
 * and queues single-tile bomb sequences into ProcessBombList, with BombSequencePool swapped to
 * TempBombSequencePool each time. SpendMove sets justSpentMove, and the next transition into
 * WaitForUserInput runs the per-move upkeep once. The WaitForUserInput, ProcessInput and
 * ResolveBooster update callbacks each return the next GameFlow state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

using GameScenes.Data.Board;
using GameScenes.Data.Board.Interface;
using GameScenes.Data.GameObject;
using GameScenes.Data.GameObject.Cubes;


namespace GameScenes.Utils.Board
{
	public partial class BoardManager : MonoBehaviour
	{
        /// <summary>
        /// Clears the target tile when a booster effect reaches its middle state, then shows and
        /// adds the summed blast score once. The boosterType, cubeType, cubeStack and userData
        /// parameters only match the SFXManager callback shape and are not read here.
        /// </summary>
        private void removeColorCubeBoosterFXCallBack(BOOSTER_FX_TYPE boosterType, Vector2 targetPositionInBoard, CubeType cubeType, int cubeStack, object userData)
        {
            // Board positions carry the column in x and the row in y, so position (3,1) reads
            // TileList[1][3]. The int cast truncates any fraction.
            int x = (int)targetPositionInBoard.x;
            int y = (int)targetPositionInBoard.y;

            GenericBoardTileData gbtd = boardData.TileList[y][x];
            GenericCube mid = gbtd.GetCubeData(TileLayer.Mid);
            GenericCube top = gbtd.GetCubeData(TileLayer.Top);
            GenericCube bot = gbtd.GetCubeData(TileLayer.Bottom);
            GenericCube tileBomb = gbtd.GetCubeData(TileLayer.TileBomb);
            // A direct cast, so it throws InvalidCastException when the tile is not a
            // NormalBoardTile.
            NormalBoardTile tile = (NormalBoardTile)gbtd;

            int score = 0;
            bool dirtyTile = false;

            Debug.Log("Remove pos" + gbtd.PositionInBoard);

            if (mid != null)
            {
                // A charge cube in Mid, or any cube in the TileBomb layer, queues a one-tile bomb
                // sequence before the cubes are destroyed. The Mid type is read while the cube
                // still exists.
                if (CubeManager.IsChargeCube(mid.Type) || tileBomb != null)
                {
                    CheckTileBombSequence((NormalBoardTile)gbtd,(int)(gbtd.GetCubeData(TileLayer.Mid).Type));

                    // The pool is swapped right after CheckTileBombSequence, in the same order as
                    // in destroyAllObjectInsideTile.
                    BombSequencePool = TempBombSequencePool;

                    IBombSequence sequence = new BombNoneSequenceData();
                    sequence.OriginateTile = gbtd;
                    sequence.TileList.Add(gbtd);

                    // The null entries keep TileRaduisList and WallList the same length as
                    // TileList, one entry for each tile.
                    sequence.TileRaduisList.Add(null);

                    sequence.WallList.Add(null);

                    ProcessBombList.Add(sequence);
                }
            }

            // The Bottom cube is removed only while a Mid cube exists. With an empty Mid, Bottom
            // is left in place and adds no score.
            if (bot != null && mid != null)
            {
                // The config is looked up before the cube is passed by ref to the destroy call, so
                // the score uses the cube's type from before destruction.
                CubeConfig cubeConfToDestroy = CubeManager.inst.cubeConfigList[bot.Type];
                destroyCubeInBoardTile(ref bot, ref tile, TileLayer.Bottom);
                score += cubeConfToDestroy.BlastScore;
                dirtyTile = true;
            }
            
            if (mid != null)
            {
                CubeConfig cubeConfToDestroy = CubeManager.inst.cubeConfigList[mid.Type];
                // A return value of -1 means the Mid type is not a level goal. Otherwise the goal
                // text plays and a cube flying to that goal panel is set up before the cube is
                // destroyed.
                int goalIndexInLevel = getObjectiveGoalIndexInLevel(mid.Type);
                if (goalIndexInLevel != -1)
                {
                    GUIManager.inst.PlayTargetCubeRunnintText(goalIndexInLevel);
                    SetupFlyingToObjectivePanel(gbtd, mid, goalIndexInLevel);
                }

                destroyCubeInBoardTile(ref mid, ref tile, TileLayer.Mid);
                score += cubeConfToDestroy.BlastScore;
                dirtyTile = true;
            }

            if (top != null)
            {
                CubeConfig cubeConfToDestroy = CubeManager.inst.cubeConfigList[top.Type];
                destroyCubeInBoardTile(ref top, ref tile, TileLayer.Top);
                score += cubeConfToDestroy.BlastScore;
                dirtyTile = true;
            }

            // Example: a Mid cube worth 10 and a Top cube worth 20 show one text effect reading
            // "30" at the tile and call AddScore(30). An empty tile shows nothing.
            if (dirtyTile)
            {
                SFXManager.inst.PlayTextFX(TEXT_FX_TYPE.WHAT, gbtd.TileSceneObject.transform.position.x, gbtd.TileSceneObject.transform.position.y, score.ToString());
                AddScore(score);
            }
        }

        /// <summary>
        /// The warp-out middle-state callback. It removes only the Mid cube, through
        /// destroyCubeInBoardTileWithoutProcessTargetCube, and adds no score. An empty Mid does
        /// nothing.
        /// </summary>
        private void warpOutCubeBoosterFXCallBack(BOOSTER_FX_TYPE boosterType, Vector2 targetPositionInBoard, CubeType cubeType, int cubeStack, object userData)
        {
            int x = (int)targetPositionInBoard.x;
            int y = (int)targetPositionInBoard.y;

            GenericBoardTileData gbtd = boardData.TileList[y][x];
            GenericCube mid = gbtd.GetCubeData(TileLayer.Mid);
            NormalBoardTile tile = (NormalBoardTile)gbtd;

            if (mid != null)
            {
                CubeConfig cubeConfToDestroy = CubeManager.inst.cubeConfigList[mid.Type];
                destroyCubeInBoardTileWithoutProcessTargetCube(ref mid, ref tile, TileLayer.Mid);
            }
        }

        /// <summary>
        /// Binds the warp-in callback so that warp-in effects played afterwards spawn their carried
        /// cube when they reach the middle state.
        /// </summary>
        private void bindWarpInSpawnCubeCallBack()
        {
            SFXManager.inst.SetupMiddleStateBoosterCallBack(warpInCubeBoosterFXCallBack);
        }

        private bool isBoosterFXStillInPlayList(BOOSTER_FX_TYPE boosterType)
        {
            return SFXManager.inst.IsAnyBoosterFXStillExistInPlayList(boosterType);
        }

        /// <summary>
        /// Plays one warp-in effect for each surrounding position at the radius, taking cube data
        /// from the front of the list, and returns the entries left unused. Example: 8 positions
        /// and 5 entries play 5 effects and return an empty list. 3 positions and 5 entries play 3
        /// effects and return the last 2 entries.
        /// </summary>
        private List<ShuffleBooster.CubeData> playWarpinSpawnCubeForShuffleBoardBooster(BOOSTER_FX_TYPE boosterType, Vector2 targetBoardPosition, List<ShuffleBooster.CubeData> cubeTypeList, int radius)
        {
            List<Vector2> boardPositionList = boardData.GetSurroundPositionAtRadius(targetBoardPosition, radius);
            // Works on a copy, so RemoveAt does not shorten the caller's list.
            cubeTypeList = cubeTypeList.ToList();

            foreach (Vector2 boardPosition in boardPositionList)
            {
                int x = (int)boardPosition.x;
                int y = (int)boardPosition.y;

                GenericBoardTileData gbtd = boardData.TileList[y][x];
                if (cubeTypeList.Count > 0)
                {
                    // The cube type and stack travel with the effect, so the warp-in callback
                    // receives them when the effect reaches its middle state.
                    SFXManager.inst.PlayBoosterFX(boosterType, gbtd.TileSceneObject.position.x, gbtd.TileSceneObject.position.y, boardPosition, 1, cubeTypeList[0].cubeType, cubeTypeList[0].cubeStack);
                    cubeTypeList.RemoveAt(0);
                }
                else
                {
                    // Stops at the first position reached after the data runs out.
                    break;                
                }
            }

            return cubeTypeList; 
        }

        /// <summary>
        /// Spawns the carried cube type into the tile and sets its value to the carried stack
        /// count.
        /// </summary>
        private void warpInCubeBoosterFXCallBack(BOOSTER_FX_TYPE boosterType, Vector2 targetPositionInBoard, CubeType cubeType, int cubeStack, object userData)
        {
            int x = (int)targetPositionInBoard.x;
            int y = (int)targetPositionInBoard.y;

            GenericBoardTileData gbtd = boardData.TileList[y][x];

            // This call's result is used without a null check before SetValue.
            GenericCube mid = CubeManager.inst.SpawnCubeInTile(cubeType, gbtd);
            mid.SetValue(cubeStack);
        }

        /// <summary>
        /// Unbinds every SFXManager callback first, so no middle-state callback fires after
        /// completion. The finish animation plays only when OnBoosterComplete has a listener.
        /// </summary>
        private void clearAllExternalDataForRemoveColorCubeBoosterCallBack()
        {
            SFXManager.inst.UnbindAllCallBack();

            if (OnBoosterComplete != null)
            {
                OnBoosterComplete();

                SetCharacterAnimation(CharacterAnimation.FinishUsingItem);
            }
        }

        /// <summary>
        /// Captures the Mid cube's type and stack, starts its warp-out effect and returns the
        /// captured data so the caller can place the cube again. It reads mid directly, so the Mid
        /// layer must be occupied.
        /// </summary>
        private SwapCubeBooster.CubeData playSwapCubeWarpOutCubeBoosterAnimation(BOOSTER_FX_TYPE boosterType, Vector2 positionInBoard)
        {
            int x = (int)positionInBoard.x;
            int y = (int)positionInBoard.y;

            GenericBoardTileData gbtd = boardData.TileList[y][x];
            GenericCube mid = gbtd.GetCubeData(TileLayer.Mid);
            SwapCubeBooster.CubeData cubeData = new SwapCubeBooster.CubeData
            {
                cubeType = mid.Type,
                cubeStack = mid.Value
            };

            // When an effect of this type is already playing at this position, the captured data
            // is returned without binding the callback or starting a second effect.
            bool isAnimationPlaying = SFXManager.inst.IsBoosterIsExistInPlayList(boosterType, positionInBoard.x, positionInBoard.y);

            if (isAnimationPlaying)
                return cubeData;

            Transform target = gbtd.GetCubeData(TileLayer.Mid).SceneObject;

            // Bound before the effect plays, so the cube is removed at the effect's middle state
            // rather than right away.
            SFXManager.inst.SetupMiddleStateBoosterCallBack(warpOutCubeBoosterFXCallBack);
            SFXManager.inst.PlayBoosterFX(boosterType, target.position.x, target.position.y, positionInBoard);

            return cubeData;
        }

        /// <summary>
        /// Starts a warp-in effect over the tile that carries the captured type and stack. Spawning
        /// is left to the middle-state callback that is bound at that time. The position is
        /// returned unchanged.
        /// </summary>
        private Vector2 playWarpinSpawnCubeForSwapCubeBooster(BOOSTER_FX_TYPE boosterType, Vector2 positionInBoard, SwapCubeBooster.CubeData type)
        {
            int x = (int)positionInBoard.x;
            int y = (int)positionInBoard.y;

            GenericBoardTileData gbtd = boardData.TileList[y][x];

            SFXManager.inst.PlayBoosterFX(boosterType, gbtd.TileSceneObject.position.x, gbtd.TileSceneObject.position.y, positionInBoard, 1, type.cubeType, type.cubeStack);

            return positionInBoard;
        }

        /// <summary>
        /// Plays the same warp-out sequence as playSwapCubeWarpOutCubeBoosterAnimation, but without
        /// checking whether an effect is already playing. The Mid layer must be occupied.
        /// </summary>
        private void playWaitInputForSwapCubeBooster(BOOSTER_FX_TYPE boosterType, Vector2 positionInBoard)
        {
            int x = (int)positionInBoard.x;
            int y = (int)positionInBoard.y;

            GenericBoardTileData gbtd = boardData.TileList[y][x];
            Transform target = gbtd.GetCubeData(TileLayer.Mid).SceneObject;

            SFXManager.inst.SetupMiddleStateBoosterCallBack(warpOutCubeBoosterFXCallBack);

            SFXManager.inst.PlayBoosterFX(boosterType, target.position.x, target.position.y, positionInBoard);

            CubeType type = gbtd.GetCubeData(TileLayer.Mid).Type;
        }

        private void setTriggerSFXForSwapCube(BOOSTER_FX_TYPE boosterType)
        {
            SFXManager.inst.SetTriggerBoosterFX(boosterType);
        }

        /// <summary>
        /// Removes the cube in the given layer through the variant that skips target processing,
        /// then spawns the new type into the tile. SpawnCubeInTile receives no layer argument.
        /// </summary>
        public void replaceCubeInTile(GameTile<GenericBoardTileData> gameTile, CubeType cubeTypeToReplace, TileLayer layer = TileLayer.Mid)
        {
            NormalBoardTile tile = (NormalBoardTile)gameTile.UserData;
            GenericCube cube = tile.GetCubeData(layer);

            destroyCubeInBoardTileWithoutProcessTargetCube(ref cube, ref tile, layer);
            CubeManager.inst.SpawnCubeInTile(cubeTypeToReplace, tile);
        }

        /// <summary>
        /// Walks every TileLayer in enum declaration order. It skips empty layers, beacons and
        /// types with no config. SpecifiedLayerOnly keeps only specifiedLayer, and
        /// AllExceptSpecifiedLayer skips it. The score is summed and shown once at the end.
        /// </summary>
        public void destroyAllObjectInsideTile(Vector2 positionInBoard, DestroyMode destroyMode = DestroyMode.BlastDamage, TileLayer specifiedLayer = TileLayer.Mid, bool destroyNewlySpawnedCubesInTile = true)
        {
            // The names are swapped relative to their use, but the indexing matches the rest of
            // the code: TileList[y][x].
            int row = (int)positionInBoard.x;
            int column = (int)positionInBoard.y;
            NormalBoardTile tile = (NormalBoardTile)boardData.TileList[column][row];
            int score = 0;
            bool somethingDestroyed = false;

            // go through all layers in tile
            foreach (TileLayer layer in Enum.GetValues(typeof(TileLayer)))
            {
                GenericCube cube = tile.GetCubeData(layer);

                // Beacon cubes are never destroyed or scored here.
                if (cube == null || IsBeacon(cube.Type))
                    continue;

                CubeConfig config = CubeManager.inst.cubeConfigList[cube.Type];

                if (config == null) continue;

                if ((destroyMode == DestroyMode.SpecifiedLayerOnly && layer != specifiedLayer) || (destroyMode == DestroyMode.AllExceptSpecifiedLayer && layer == specifiedLayer))
                    continue;

                // Under BlastDamage, a Mid cube for which TryStunShadowMinion returns true is
                // skipped: nothing is scored and nothing is destroyed.
                if (destroyMode == DestroyMode.BlastDamage && layer == TileLayer.Mid && TryStunShadowMinion(tile, layer))
                    continue;

                // The score is added before the layer branch, so a Bottom cube counts toward the
                // score even though it is not destroyed below.
                score += config.BlastScore;

                if (layer == TileLayer.Mid)
                {
                    playCubeBreakEffect(tile);

                    // A charge cube in Mid queues a one-tile bomb sequence typed with that cube,
                    // while the cube still exists.
                    if (CubeManager.IsChargeCube((tile.GetCubeData(TileLayer.Mid).Type)))
                    {
                        CheckTileBombSequence(tile, (int)(tile.GetCubeData(TileLayer.Mid).Type));

                        BombSequencePool = TempBombSequencePool;

                        IBombSequence sequence = new BombNoneSequenceData();
                        sequence.Type = (tile.GetCubeData(TileLayer.Mid).Type);
                        sequence.OriginateTile = tile;
                        sequence.TileList.Add(tile);

                        sequence.TileRaduisList.Add(null);
                        sequence.WallList.Add(null);

                        ProcessBombList.Add(sequence);
                    }
                }
                else if (layer == TileLayer.Top)
                {
                    // play web break
                    Transform cubeTransform = cube.SceneObject;
                    SFXManager.inst.PlayWebBreak(cubeTransform.position.x, cubeTransform.position.y);
                }
                else if (layer == TileLayer.Bottom)
                {
                    // The Bottom layer is not destroyed here; it only queues a bomb sequence for
                    // the tile, coloured by the Mid cube's type, or -1 when no Mid cube is left.
                    CheckTileBombSequence(tile, tile.GetCubeData(TileLayer.Mid) != null ? (int)(tile.GetCubeData(TileLayer.Mid).Type) : -1);

                    BombSequencePool = TempBombSequencePool;

                    IBombSequence sequence = new BombNoneSequenceData();
                    sequence.OriginateTile = tile;
                    sequence.TileList.Add(tile);
                    sequence.TileRaduisList.Add(null);
                    sequence.WallList.Add(null);

                    ProcessBombList.Add(sequence);
                }

                // Only non-Bottom cubes are destroyed and mark the call as having destroyed
                // something.
                if (layer != TileLayer.Bottom)
                {
                    if (cube.Type == CubeType.StandardBlocker1)
                    {
                        // hitting a standard blocker will hit the cube in the Mid layer if it got one too.
                        GenericCube midCube = tile.GetCubeData(TileLayer.Mid);
                        // The Mid cube under the blocker is removed through the variant that skips
                        // target processing, before the blocker itself is destroyed.
                        destroyCubeInBoardTileWithoutProcessTargetCube(ref midCube, ref tile, TileLayer.Mid);
                    }

                    destroyCubeInBoardTile(ref cube, ref tile, layer);
                    somethingDestroyed = true;
                }

                // Under BlastDamage, or when destroyNewlySpawnedCubesInTile is false, the loop
                // ends after the first layer that destroyed something. Only that layer is removed,
                // and its DestroySwap chain is not followed.
                if ((destroyMode == DestroyMode.BlastDamage || destroyNewlySpawnedCubesInTile == false) && somethingDestroyed)
                    break;

                // destroy any cube that in that tile cause by destroying the current cube
                while (config != null && config.DestroySwap != string.Empty)
                {
                    // DestroySwap holds a CubeType member name. Enum.Parse throws
                    // ArgumentException when the name does not match. Each pass destroys the cube
                    // now in the same layer and adds that type's score. The chain continues until
                    // a config has an empty DestroySwap.
                    CubeType type = (CubeType)Enum.Parse(typeof(CubeType), config.DestroySwap);
                    config = CubeManager.inst.cubeConfigList[type];

                    // A null config makes the while condition false, which ends the chain.
                    if (config == null) continue;

                    if (layer == TileLayer.Mid)
                    {
                        playCubeBreakEffect(tile);
                    }

                    cube = tile.GetCubeData(layer);
                    score += config.BlastScore;

                    destroyCubeInBoardTile(ref cube, ref tile, layer);
                }
            }


            // Bonus time starts only when this call destroyed something and the objectives report
            // cleared.
            if (somethingDestroyed && ObjectiveCleared())
            {
                EnableBonusTime();
            }

            // The score text appears even when the total is 0.
            SFXManager.inst.PlayTextFX(TEXT_FX_TYPE.WHAT, tile.TileSceneObject.transform.position.x, tile.TileSceneObject.transform.position.y, score.ToString());
            AddScore(score);
        }

        /// <summary>
        /// Runs on entry to WaitForUserInput. It recomputes noMoreMoves every time, but runs the
        /// per-move upkeep only once for each SpendMove, because it clears justSpentMove at the
        /// end.
        /// </summary>
        protected virtual void waitForUserInputTransitionCallback(GameFlow.State fromState)
	    {
            Debug.Log("waitForUserInputTransitionCallback");
			noMoreMoves = !hasValidMoves();

	        if (justSpentMove)
	        {
	            // With one move or fewer left, the call-to-action is triggered with 5f.
	            if (GameConstraint <= 1)
	            {
	                TriggerCallToAction(5f);
	            }
                

				GameSceneManager.inst.SetEnableTimeCountForItemPanelHighlight(true);

                OnMoveConstraintChangeEvent.Invoke();

	            // Captured before the decrements, so the prism effect stops only on the move where
	            // both counters reach zero. Example: collect 1 and score 0 means running is true,
	            // collect drops to 0, and the effect stops.
	            bool doubleScoreRunning = TurnsForDoubleCollect > 0 || TurnsForDoubleScore > 0;

	            if (TurnsForDoubleCollect > 0)
	                TurnsForDoubleCollect--;
				
				if (TurnsForDoubleScore > 0)
	                TurnsForDoubleScore--;
				
				if (doubleScoreRunning && TurnsForDoubleCollect == 0 && TurnsForDoubleScore == 0)
					SFXManager.inst.StopPrismPowderFX();

	            foreach (GameTile<GenericBoardTileData> gameTile in this.gameBoard.AllTilesByRow())
	            {
	                GenericBoardTileData userData = gameTile.UserData;

	                if (userData is NormalBoardTile == false)
	                    continue;

	                GenericCube cube = userData.GetCubeData(TileLayer.Mid);

	                // Each Mid cube with a value above 1 loses one per move: a 3 becomes a 2. A
	                // value of 1 stays as it is.
	                if (cube != null && cube.Value > 1)
	                {
	                    cube.DecrementValue(1);
	                }
	            }

	            justSpentMove = false;
	        }
		}
        /// <summary>
		/// Utilizes the BoardAnalyzer to estimate the drop chance for various elements.
        /// </summary>
        private void AdjustDropRate()
        {
            // The analyzer is given the board's tile callbacks and a cube-type callback, then each
            // analyzed type is adjusted in turn.
            boardAnalyzer.Analyze(getCubeTypeCallback,
                boardData.CanHoldCubeInTileCallback,
                boardData.IsEmptyTileCallback,
                boardData.IsCombinableCallback);

			// Index i pairs cubeTypesForBoardAnalyzer with cubeChanceForBoardAnalyzer. Types with
			// a chance of zero or below are skipped.
			for(int i=0; i < cubeTypesForBoardAnalyzer.Length; i++)
			{
                // Disabling the adjustment for empty tiles, in attempt to avoid excessive blockers.
                if (cubeChanceForBoardAnalyzer[i] > 0.0f)
                {
                    AdjustDropRateForForType((CubeType)cubeTypesForBoardAnalyzer[i]);
                }
			}
        }

        /// <summary>
        /// Maps the cube type to the level's target type by name, and Enum.Parse throws if no
        /// target type has that name. The first matching target gets the remaining goal passed to
        /// AdjustDropChance. Types that are not targets use MINIMUM_MUD_TOSHOW_GOALREMINDER and 5
        /// instead.
        /// </summary>
        private void AdjustDropRateForForType(CubeType cubeType)
        {
            //Revert Cube type to a Level file friendly result
            TALRORALevelData.TARGET_TYPE type = (TALRORALevelData.TARGET_TYPE)Enum.Parse(typeof(TALRORALevelData.TARGET_TYPE), cubeType.ToString());

            // targetType and targetNumber are read as parallel lists, and GameTarget[i] holds the
            // count still needed for that target.
            for (int i = 0; i < GameSceneManager.inst.CurrentLevelData.targetNumber.Count; i++)
            {
                if (GameSceneManager.inst.CurrentLevelData.targetType[i] != type)
                {
                    continue;
                }

                int totalNeeded = GameSceneManager.inst.CurrentLevelData.targetNumber[i];
                int remainingGoal = GameTarget[i];

                boardAnalyzer.AdjustDropChance((int) cubeType, totalMovesAvailable, MoveUsed, totalNeeded, remainingGoal, dropAiSettings);
                return;
            }

			//Use Mud as an alternate if we don't need the cube in the current level
            boardAnalyzer.AdjustDropChance((int) cubeType, totalMovesAvailable, MoveUsed, MINIMUM_MUD_TOSHOW_GOALREMINDER, 5, dropAiSettings);
        }


        /// <summary>
        /// Consumes a move and must be followed by a WaitForUserInput transition, which does the
        /// upkeep that justSpentMove marks. Pending double turns are armed here, so the move that
        /// armed them also counts. Example: a pending 3 becomes TurnsForDoubleScore 3, and the next
        /// transition takes it to 2.
        /// </summary>
        private void SpendMove()
        {
            justSpentMove = true;
            GameConstraint--;
            MoveUsed++;

            CollectiveManager.SendEventMessage(CollectiveEventDefinition.EventDataType.NormalMoveSpent, string.Empty, 1);
            CubeManager.inst.CountDownTimeBombs();

            character.UsedMove((int)GameConstraint);
            CheckAndPlayMoveReminder();
            
			if (turnsForDoubleCollectToSet > 0)
            {
                TurnsForDoubleCollect = turnsForDoubleCollectToSet;
                turnsForDoubleCollectToSet = 0;
            }

            if (turnsForDoubleScoreToSet > 0)
            {
                TurnsForDoubleScore = turnsForDoubleScoreToSet;
                turnsForDoubleScoreToSet = 0;
            }

            // Every spent move clears isProcessEaterShadowMinion and wakes all shadow minions from
            // sleeping powder.
            isProcessEaterShadowMinion = false;
            SetShadowMinionsSleepState(false, STUFF_FX_TYPE.SleepingPowder);
        }

	    private bool IsLowOnMoves()
	    {
	        // Moves are low at 1 or fewer, or when the remaining moves taken as a truncated
	        // percentage of objConfig fall below 20.
	        return GameConstraint <= 1 || (int)((GameConstraint / GameSceneManager.inst.CurrentLevelData.objConfig) * 100) < 20;
	    }
		
		private void CheckAndPlayMoveReminder()
		{
			if ( IsLowOnMoves() )
				GUIManager.inst.PlayLowMoveReminder(true);
			else
				GUIManager.inst.PlayLowMoveReminder(false);
		}

        public bool IsBossAttacking()
        {
            // Unity's bool conversion makes this false for a missing or destroyed boss.
            return boss && boss.IsBossAttacking();
        }
		
        /// <summary>
        /// The per-frame update for WaitForUserInput. In order, it flushes the combo total, runs
        /// the boss, handles a board with no moves and updates idle cubes. It then goes to
        /// ResolveBooster for a triggered booster or an active item, and to ResolveCombination once
        /// objectives are cleared. Otherwise it goes to ProcessInput while input is arriving.
        /// </summary>
        private GameFlow.State updateWaitForUserInputCallback()
	    {
	        if (overAllCombo > 0)
	        {
                Debug.Log("Total Combo: " + overAllCombo);
	            SFXManager.inst.PlayTotalCombinationFX(overAllCombo);
	            // Reset right after the effect plays, so the total shows once and not on every
	            // frame.
	            overAllCombo = 0;
				ComboManager.ResetStreakCount();
	        }
			
			if (boss != null)
			{
				// if there is no more collecting happening, stop the charge action.
				if(collectCubeFXCount == 0)
					character.StopChargeAction();
				boss.UpdateAttackRoutine();
				// While the boss attacks and moves remain, the state returns early, so no
				// shuffles, boosters or input are handled.
				if(boss.IsBossAttacking() && GameConstraint > 0)
					return gameFlow.GetState(Match3Flow.GameState.WaitForUserInput);
			}
			
			if (noMoreMoves)
			{
                // Below 3 board resets, the board is shuffled and touch input is disabled. From 3
                // on, an EndGame message goes to the in-game board thread, with no return, so the
                // rest of this frame still runs.
                if(resetBoardCount < 3)
				{
					if(EnableRecieveTouchInput || noMoreMoves)
					{
						shuffleBoard();
                        EnableRecieveTouchInput = false;
						return gameFlow.GetState(Match3Flow.GameState.WaitForUserInput);
					}
					else
					{
                        return gameFlow.GetState(Match3Flow.GameState.ResolveBooster);
					}
				}
				else
                {
                    MessageData message = new MessageData
                    {
                        To = (int)MessageData.MessageInfoThread.InGameBoard,
                        From = (int)MessageData.MessageInfoThread.InGameBoard,
                        EventType = (int)MessageData.EventTypeDef.EndGame
                    }; SceneManager.inst.PushMessageData(message);
                                         
				}	
			}
			else if(!isBoosterTrigger)
			{
				// The reset count returns to 0 only when moves exist and no booster has been
				// triggered.
				resetBoardCount = 0;
			}
			
	        // These are set to fixed values on every frame spent in this state.
	        this.timeSinceLastCubeFell = 5f; // for purpose of idle transition
	        this.framesSinceLastCubeFell = 100;
			
	        foreach (GameTile<GenericBoardTileData> gameTile in this.gameBoard.AllTilesByRow())
            {
                GenericBoardTileData userData = gameTile.UserData;

                if (userData is NormalBoardTile == false)
                    continue;
			
               updateCubeIdleTransition(userData);
	        }
	        
	        if (isBoosterTriggered() || activeItem != null)
	        {
                return gameFlow.GetState(Match3Flow.GameState.ResolveBooster);
	        }

			if(ObjectiveCleared())
			{
				return gameFlow.GetState(Match3Flow.GameState.ResolveCombination);
			}
			
			TriggerCallToAction(_currentTimeCount);
	
	        if (isReceivingInput)
	        {
	            return gameFlow.GetState(Match3Flow.GameState.ProcessInput);
	        }
	        else
	        {
	            return gameFlow.GetState(Match3Flow.GameState.WaitForUserInput);
	        }
	    }
		
		/// <summary>
		/// An active item sends control back to WaitForUserInput. Once the input has ended and a
		/// combination can be checked, the board masks and the move range are cleared before
		/// resolving. Otherwise the state stays in ProcessInput.
		/// </summary>
		private GameFlow.State updateProcessInputCallback()
		{
	        if (activeItem != null)
	        {
	            return gameFlow.GetState(Match3Flow.GameState.WaitForUserInput);
	        }
	        
	        if (isReceivingInput == false && canCheckForCombination())
	        {
				ClearTileBlackMasks();
				// The drag's reach goes with its masks, so the next pick-up shows its own.
				CurrentMoveRange.ClearAllData();
				
	            return gameFlow.GetState(Match3Flow.GameState.ResolveCombination);
	        }	
	        
	        return gameFlow.GetState(Match3Flow.GameState.ProcessInput);
		}


		/// <summary>
		/// Runs on entry to ResolveBooster. Without an active item, currentBooster must be set or
		/// the Activate call throws.
		/// </summary>
		private void transitionToResolveBoosterCallback(GameFlow.State fromState)
		{
			if (activeItem != null)
				return; //Some items use the Booster State to manage their action
			
			currentBooster.Activate();
		}
		
		/// <summary>
		/// The cast throws InvalidCastException when the active item is not an ItemWithFlow. It
		/// returns true while the item's flow still has a current state.
		/// </summary>
		private bool IsItemActive()
		{
			if (activeItem == null)
				return false;
			
			ItemWithFlow active = (ItemWithFlow)activeItem;
			return (active.flow.CurrentState != null);
		}
		
		private GameFlow.State updateResolveBoosterCallback()
		{
			if (activeItem != null)
			{
                // The item keeps the state while its Update returns true and neither a boss attack
                // nor a win is detected, or for as long as its flow still has a state.
                if ((activeItem.Update() && !((boss && boss.IsBossAttacking()) || GameSceneManager.inst.WinConditionChecker(true))) || IsItemActive())
					return gameFlow.GetState(Match3Flow.GameState.ResolveBooster);
				
				activeItem = null;
				// Clearing the item sets a 0.5 second activation delay. When no booster is
				// pending, valid-target mode is also left and the item-finish animation plays.
				itemActivateDelay = 0.5f;
				
				if (currentBooster == null)
				{
					SetShowingValidTargetMode(false);
					GameSceneManager.inst.SetEnableTimeCountForItemPanelHighlight(true);
					
                    SetCharacterAnimation(CharacterAnimation.FinishUsingItem);
				}
				
				GUIManager.inst.CancelButtonSelection();
				
                return gameFlow.GetState(Match3Flow.GameState.ResolveCombination);
			}
			
	        // The booster keeps the state while its Update returns true. After that, the booster
	        // fields are cleared and every booster is enabled again.
	        if (currentBooster.Update())
	        {
                return gameFlow.GetState(Match3Flow.GameState.ResolveBooster);
            }
	       
	        currentBooster = null;
	        _lastHoldTileForSwapBooster = null;
	        isBoosterTrigger = false;
            BoosterManager.inst.EnableAllBooster();

	        // After a no-time-limit booster, touch input is re-enabled, the booster icon is hidden
	        // and a fresh auto-path list starts.
	        if (isNoTimeLimitBoosterUsed)
	        {
	            EnableRecieveTouchInput = true;
	            GUIManager.inst.ForceHideBoosterIcon();
                _newAutoPathLine = new List<GenericBoardTileData>();
	        }

            return gameFlow.GetState(Match3Flow.GameState.ResolveCombination);
		}
		
		private void triggerSelectedBoosterCallBack(BoosterStatus selectedBooster)
		{
            Debug.Log("TriggerSelectedBoosterCallBack Type: " + selectedBooster.BoosterType);
		}
		
		/// <summary>
		/// The booster, its effects and the callbacks are cleared only when a booster was selected.
		/// isBoosterTrigger is cleared in every case.
		/// </summary>
		private void triggerDeSelectedBoosterCallBack()
		{
			Debug.Log("DeSelectedBoosterCallBack Type");

            if (currentBooster != null)
            {
                _lastHoldTileForSwapBooster = null;
                currentBooster = null;

                SFXManager.inst.StopBoosterFX();
                SFXManager.inst.UnbindAllCallBack();
            }

		    isBoosterTrigger = false;
        }

        private bool reachedMaxResolveAfterMoveCompensation()
        {
            // Becomes true from the sixth resolve onward: a count of 6 is greater than 5.
            return afterMoveCompensationResolveCount > 5;
        }

		/// <summary>
		/// Builds parallel lists of scene and board positions from the bomb patterns' origin tiles.
		/// The boss action starts from the boss bomb point with a 0.3 delay, the normal action
		/// starts from the fireball point with 0.2, and any other action plays nothing.
		/// </summary>
		private void playCombineEffect(CharacterManager.CharacterAction action)
		{
			List<Vector3> vBombTileGlobalPosList = _bombPatternList.Select( x => x.TileBombOrigin.GlobalPositionInScene ).ToList();
            List<Vector2> tempBombPositionInBoard = _bombPatternList.Select( x => x.TileBombOrigin.PositionInBoard ).ToList();
			switch (action)
			{
				case CharacterManager.CharacterAction.CreateBombBossAction:
					character.PlayCreateBombTileSFX(character.CreateBombForBossPoint.position, vBombTileGlobalPosList, tempBombPositionInBoard, 0.3F);  
					break;
				case CharacterManager.CharacterAction.CreateBomb:
					character.PlayCreateBombTileSFX(character.SpawnFireBallPoint.position, vBombTileGlobalPosList, tempBombPositionInBoard, 0.2F);
					break;
			}
		}
	}
}
