/*
 * Runs the board's per-frame resolve and refill states and turns touches and swipes into drag
 * paths. UpdateData advances gameFlow each frame, and the ResolveCombination and RefillBoard
 * callbacks pass control back and forth by returning the next state. UpdateData also runs the
 * time-attack and time-limitation clocks, but only while something on the board is active.
 * ResolveCombination finds combines, runs bomb sequences, and counts matches, spawns and falls
 * through callbacks; it goes back to user input only when nothing changed and the objective is not
 * cleared. HitTest maps a ray or swipe to a tile and extends PathList through
 * CheckMovementLimitation, while the valid-target helpers and ItemValidTileCoord support booster
 * targeting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GameScenes.Data;
using GameScenes.Data.Board;
using GameScenes.Data.Board.Interface;
using GameScenes.Data.GameObject.Cubes;
using JsonFx.Json;

namespace GameScenes.Utils.Board
{
	public partial class BoardManager : MonoBehaviour
	{		
		/// <summary>
		/// gameFlow runs this callback every frame and uses the returned state as the next one.
		/// Returning ResolveCombination runs this callback again on the next frame.
		/// </summary>
		private GameFlow.State updateResolveCombinationCallback()
		{	
			// A pending custom delay holds the state and is counted down by frame time. For
			// example, 0.5 at 60 fps holds for about 30 frames.
			if (CustomCombinationDelay > 0f) {
				CustomCombinationDelay -= Time.deltaTime;	
				return gameFlow.GetState(Match3Flow.GameState.ResolveCombination);
			}
			// Once the compensation resolve limit is reached, every frame runs the end game
			// sequence instead of resolving further.
			if (reachedMaxResolveAfterMoveCompensation()) {
				EndingGame();
				return gameFlow.GetState(Match3Flow.GameState.ResolveCombination);
			}
			
			// Sampled before the drop control data is reset below.
			bool canCheckCombination = canCheckForCombination();
			
			DropControlUtil.ResetDataForEachMove();
			DropControlUtil.ResetPositionListOfControlCube();
			
			if (EnableCubeCombine && canCheckCombination)
			{
				CheckIsCubeCombineInBoardExist();
				if (_combineListForDestroy.Count > 0)
				{
					// overAllCombo grows by the number of combine groups found in this pass. For
					// example, two groups add 2.
					overAllCombo += _combineListForDestroy.Count;
					deActivateNoTimeLimitBooster();
					PlayReadyToCombineAnimation(_combineListForDestroy);
					
					// hasGoalCube becomes true if any combined cube type is a level objective, and
					// it is passed to the character's combine reaction.
					bool hasGoalCube = false;							
						foreach (CombineCubeData _iCombine in _combineListForDestroy) {
						CollectiveManager.SendEventMessage(CollectiveEventDefinition.EventDataType.CombinedCubes, _iCombine.CombineCubeType.ToString(), _iCombine.TileList.Count);									
						CollectiveManager.SendEventMessage(CollectiveEventDefinition.EventDataType.NormalCombination, string.Empty);
						if (getObjectiveGoalIndexInLevel(_iCombine.CombineCubeType) != -1) {
							hasGoalCube = true;
						}
					}

					if (!isProcessBonusSequence)
					{
						playCombineEffect(character.CombineCubes(TempBombSequencePool != null, hasGoalCube, _bombPatternList.Count > 0));
					}
					ComboManager.InitComboDatas(_bombPatternList, _combineListForDestroy);
				}
			}
			
			UpdateFlyingCubeList();	
			// Update cubes, tiles and portals first
			foreach (GameTile<GenericBoardTileData> tile in gameBoard.AllTilesByRow())
            {	
				GenericBoardTileData currentBoardTile = tile.UserData;
				// transition tiles
				if (currentBoardTile is NormalBoardTile)
				{										
					updateCubeMessage((NormalBoardTile)currentBoardTile);
					UpdateObjectiveGem(currentBoardTile);
				}
			}

			// No bomb, bonus or charge work starts while a bomb delay runs. At most one of the
			// three branches runs per frame, and generating charge cubes sends the flow straight
			// to RefillBoard.
			if (!isDelayForBombSequence)
			{
				if (ProcessBombList.Count != 0)
				{
					ProcessBombSequence();
				}
				else if (isProcessBonusSequence)
				{
					GenerateBombTileData();
				}
				else if (GenerateChargeCubes()) 
				{
					return gameFlow.GetState(Match3Flow.GameState.RefillBoard);
				}
			}
			
			WallManager.DestroyAllWallInDestroyList(new WallManager.DespawnWallData(CubeManager.inst.DeSpawnWall));
			// Reset here and read after the three match passes below, which report their matches
			// through the count callbacks.
			combinationCount = 0;

			// Squares are checked before lines, and this pass gets the dummy processed-tile check.
			gameBoard.Calculate2x2Matches( new GameBoard<GenericBoardTileData>.GetCubeTypeDelegate(getCubeTypeCallback),
			new GameBoard<GenericBoardTileData>.CanHoldCubeInTileDelegate(boardData.CanHoldCubeInTileCallback),
			new GameBoard<GenericBoardTileData>.IsEmptyTileDelegate(boardData.IsEmptyTileCallback),
			new GameBoard<GenericBoardTileData>.IsCubeCombinableDelegate(boardData.IsCombinableCallback),
			new GameBoard<GenericBoardTileData>.IsTileProcessedDelegate(isTileProcessedDummy),
			new GameBoard<GenericBoardTileData>.ProcessMatchDelegate(countSquareMatchCallback));

			gameBoard.CalculateHorizontalMatches( new GameBoard<GenericBoardTileData>.GetCubeTypeDelegate(getCubeTypeCallback),
			new GameBoard<GenericBoardTileData>.CanHoldCubeInTileDelegate(boardData.CanHoldCubeInTileCallback),
			new GameBoard<GenericBoardTileData>.IsEmptyTileDelegate(boardData.IsEmptyTileCallback),
			new GameBoard<GenericBoardTileData>.IsCubeCombinableDelegate(boardData.IsCombinableCallback),
			new GameBoard<GenericBoardTileData>.ProcessMatchDelegate(countMatchCallback));
			
			gameBoard.CalculateVerticalMatches(	new GameBoard<GenericBoardTileData>.GetCubeTypeDelegate(getCubeTypeCallback),
			new GameBoard<GenericBoardTileData>.CanHoldCubeInTileDelegate(boardData.CanHoldCubeInTileCallback),
			new GameBoard<GenericBoardTileData>.IsEmptyTileDelegate(boardData.IsEmptyTileCallback),
			new GameBoard<GenericBoardTileData>.IsCubeCombinableDelegate(boardData.IsCombinableCallback),
			new GameBoard<GenericBoardTileData>.ProcessMatchDelegate(countMatchCallback));

			// A counted match, a path line delay, or any flying cube or shadow minion keeps the
			// flow here without spawning or falling this frame.
			if ((combinationCount > 0) || isDelayAfterDestroyPathLine || (flyingCubeList.Count > 0) || (flyingShadowMinionList.Count > 0))
			{
				return gameFlow.GetState(Match3Flow.GameState.ResolveCombination);
			}

			// Cubes fall
			cubeSpawnCount = 0;
			gameBoard.FillBoardWithNewCubes(new GameBoard<GenericBoardTileData>.SpawnNewCubesDelegate(countCubeSpawnCallback),
				new GameBoard<GenericBoardTileData>.CanHoldCubeInTileDelegate(boardData.CanHoldCubeInTileCallback),
				new GameBoard<GenericBoardTileData>.IsEmptyTileDelegate(boardData.IsEmptyTileCallback),
				new GameBoard<GenericBoardTileData>.IsBlockedTileDelegate(boardData.IsBlockedTileCallback),
				new GameBoard<GenericBoardTileData>.IsPassThroughTileDelegate(boardData.IsPassThroughTileCallback),
				new GameBoard<GenericBoardTileData>.GetTileFeatureDelegate(getTileFeatureCallback));

			// Falls are calculated first, and slides are tried only when no cube fell this frame.
			int numCubesFel = gameBoard.CalculateCubesFall(new GameBoard<GenericBoardTileData>.IsBlockedTileDelegate(boardData.IsBlockedTileCallback),
				new GameBoard<GenericBoardTileData>.HasDropableCubeDelegate(boardData.IsMovableTileCallback),
				new GameBoard<GenericBoardTileData>.IsEmptyTileDelegate(boardData.IsEmptyTileCallback),
				new GameBoard<GenericBoardTileData>.IsPassThroughTileDelegate(boardData.IsPassThroughTileCallback),
				new GameBoard<GenericBoardTileData>.MoveTileDelegate(countMoveTileCallback),
				new GameBoard<GenericBoardTileData>.GetTileFeatureDelegate(getTileFeatureCallback));
			// Cubes slide
			if (numCubesFel == 0)
			{
				numCubesFel = gameBoard.CalculateCubesSlide(new GameBoard<GenericBoardTileData>.IsBlockedTileDelegate(boardData.IsBlockedTileCallback), 
					new GameBoard<GenericBoardTileData>.HasSlidableCubeDelegate(boardData.IsMovableTileCallback),
					new GameBoard<GenericBoardTileData>.IsEmptyTileDelegate(boardData.IsEmptyTileCallback),
					new GameBoard<GenericBoardTileData>.IsPassThroughTileDelegate(boardData.IsPassThroughTileCallback),
					new GameBoard<GenericBoardTileData>.MoveTileDelegate(countMoveTileCallback),
					new GameBoard<GenericBoardTileData>.GetTileFeatureDelegate(getTileFeatureCallback));
			}

			// If none of the cubes could spawn, move or be destroyed continue updating until the end game or freeplay time expires
			if ((combinationCount != 0) || (cubeSpawnCount != 0) || (numCubesFel != 0) || (_combineListForDestroy.Count != 0) || (collectCubeFXCount > 0))
			{				
				// Any spawn, move, match, combine or collect effect still running hands over to
				// RefillBoard to animate it.
				return gameFlow.GetState(Match3Flow.GameState.RefillBoard);
			}
			if (processEaterShadowMinion() || flyingShadowMinionList.Count > 0)
			{
				return gameFlow.GetState(Match3Flow.GameState.ResolveCombination);
			}
			// With a settled board and the objective not yet cleared, control returns to the
			// player.
			if (ObjectiveCleared() == false)
			{
				return gameFlow.GetState(Match3Flow.GameState.WaitForUserInput);
			}

			// The objective is cleared, so the end sequence runs each frame while the flow stays
			// in ResolveCombination.
			EndingGame();				
				
			return gameFlow.GetState(Match3Flow.GameState.ResolveCombination);
		}
		
		/// <summary>
		/// True while the end game delay is still counting down in EndingGame.
		/// </summary>
		public bool IsWaitingForEndGameDelay()
		{
			return endGameDelay > 0f;
		}

		IEnumerator PlayJewelBlastAnimation()
		{
			yield return new WaitForSeconds(0.5f);
			PopupInSceneManager.inst.SpawnPopup(PopupType.BonusPopup);	
		}
		

		/// <summary>
		/// On the first call, endGameDelay still equals END_GAME_DELAY exactly, so the bonus popup
		/// coroutine starts only then. Later calls count the delay down by frame time. Once it
		/// reaches zero or below, every call enables bonus time and advances the since-last-fall
		/// timers.
		/// </summary>
		private void EndingGame()
		{
			// Capture and play all end game combinations for END_GAME_DELAY seconds
			if (endGameDelay > 0f)
			{
				if (endGameDelay == END_GAME_DELAY)
				{
					//Jewel Blast Animation
					StartCoroutine(PlayJewelBlastAnimation());
				}
				endGameDelay -= Time.deltaTime;
				return;
			}
			
			EnableBonusTime();
			
			timeSinceLastCubeFell += Time.deltaTime;
			framesSinceLastCubeFell++;
		}
		
		/// <summary>
		/// Animates falling and flying cubes, spawns new cubes when allowed, and stays in
		/// RefillBoard until motion and delays end. It then goes back to ResolveCombination to look
		/// for new matches.
		/// </summary>
		private GameFlow.State updateRefillBoardCallback()
		{
			UpdateCubeFall();
			UpdateFlyingCubeList();	
			CheckCubeAnimDrop();
			
			DropControlUtil.ResetPositionListOfControlCube();
						
			// Cubes spawn
			if (canSpawnNewCubes())
			{
                AdjustDropRate();
                gameBoard.FillBoardWithNewCubes(new GameBoard<GenericBoardTileData>.SpawnNewCubesDelegate(spawnNewCubesCallback),
					new GameBoard<GenericBoardTileData>.CanHoldCubeInTileDelegate(boardData.CanHoldCubeInTileCallback),
					new GameBoard<GenericBoardTileData>.IsEmptyTileDelegate(boardData.IsEmptyTileCallback),
					new GameBoard<GenericBoardTileData>.IsBlockedTileDelegate(boardData.IsBlockedTileCallback),
					new GameBoard<GenericBoardTileData>.IsPassThroughTileDelegate(boardData.IsPassThroughTileCallback),
				new GameBoard<GenericBoardTileData>.GetTileFeatureDelegate(getTileFeatureCallback));
			}

			// Update cubes, tiles and portals
			foreach (GameTile<GenericBoardTileData> tile in gameBoard.AllTilesByRow())
			{
				GenericBoardTileData currentBoardTile = tile.UserData;

				// transition tiles
				if (currentBoardTile is NormalBoardTile)
				{
					updatePortalMessage(currentBoardTile);
					updateCubeVisibility(tile);
				}
			}

			// Stay in refresh board state until cubes had finish falling and the entrace effect it's done.
			if (CheckAllCubeIsMoving() || isDelayForBombSequence || IsWaitingForCubeFall())
			{
				return gameFlow.GetState(Match3Flow.GameState.RefillBoard);
			}
			// Counts refill passes that finish after the objective is cleared with GameConstraint
			// below 1. reachedMaxResolveAfterMoveCompensation reads this count.
			if (ObjectiveCleared() && GameConstraint < 1f)
			{
				afterMoveCompensationResolveCount++;
			}
			return gameFlow.GetState(Match3Flow.GameState.ResolveCombination);
		}

		private bool canCheckForEndGame()
		{
			// The end game may be checked either while waiting for input, or during refill or the
			// end sequence (which stays in ResolveCombination) once the objective is already cleared.
			return (gameFlow.CurrentState.Id == (int)Match3Flow.GameState.WaitForUserInput) ||
				((gameFlow.CurrentState.Id == (int)Match3Flow.GameState.RefillBoard || gameFlow.CurrentState.Id == (int)Match3Flow.GameState.ResolveCombination) && ObjectiveCleared());
		}
		
		/// <summary>
		/// Per-frame entry point. It returns true before cubes are initialised. Afterwards it is
		/// true only when combinations and the end game can both be checked and no bomb sequence is
		/// pending, unless the compensation limit is reached.
		/// </summary>
		public bool UpdateData()
		{		
			if (!isInitCube)
			{
				return true;
			}
			
			// Update Character Animation state
			_currentTimeCount += Time.deltaTime;
			updateAnimationTransitionInfo();

			gameFlow.Update();

			ScanBoardColumn();
			
			updatePortalData();
			
			// Cached so that the time-attack check and UpdateTimeLimitationCount use the same
			// value this frame.
			isCubeMovingCache = CheckAllCubeIsMoving();
			
			// Time-attack time is consumed only while a bomb or path line delay, a beach ball
			// drop, moving cubes or a drag path is active, so idle time on a settled board is not
			// spent.
			if (!GameSceneManager.inst.OnTutorial && GameSceneManager.inst.CurrentLevelData.constraint == TALRORALevelData.CONSTRAINT.TimeAttack && GameConstraint > 0f)
			{
				if (isDelayForBombSequence ||
					isDelayAfterDestroyPathLine ||
					isDelayBeachBallDrop ||
					isCubeMovingCache ||
					PathList.Count > 0)
				{
					GameConstraint -= Time.deltaTime;
					TimeSpent += Time.deltaTime;
				}
			}
			
			UpdateTimeLimitationCount ();
			
			if(GameSceneManager.inst.CurrentLevelData.constraint == TALRORALevelData.CONSTRAINT.TimeAttack){
				GUIManager.inst.SwitchIceBlender = true;
			}
			
			ProcessBoardManagerMessage();
			
			return canCheckForCombination() && canCheckForEndGame() &&
				(ProcessBombList.Count == 0 || reachedMaxResolveAfterMoveCompensation());
		}
		
		/// <summary>
		/// Counts the time limit only while the board is busy, and clamps at currentMoveLimitation.
		/// For example, with a limit of 3 and a count of 2.99, adding 0.02 gives 3. On reaching the
		/// limit it releases the drag, stops counting, blocks input through EnableForceReleaseInput
		/// and plays the gauge timeout.
		/// </summary>
		public void UpdateTimeLimitationCount ()
		{
			if (GameSceneManager.inst.OnTutorial || GameSceneManager.inst.CurrentLevelData.moveLimitation != TALRORALevelData.LIMITATION_CONSTRAINT.TimeLimitation
				|| !EnableCountTimeForTimeLimitation)
			{
				return;
			}
			
			if (!isDelayForBombSequence &&
				!isDelayAfterDestroyPathLine &&
				!isDelayBeachBallDrop &&
				!isCubeMovingCache &&
				PathList.Count <= 0)
			{
				return;
			}
						
			if (TimeLimitationCount +
				Time.deltaTime >= currentMoveLimitation)
			{
				TimeLimitationCount = currentMoveLimitation;
			}
			else
			{
				TimeLimitationCount += Time.deltaTime;
			}
			
			if (TimeLimitationCount >= currentMoveLimitation)
			{
				ReleaseDragMouse (true);
				EnableCountTimeForTimeLimitation = false;
				EnableForceReleaseInput = true;
				GUIManager.inst.PlayGuageTimeout ();
			}
		}

		/// <summary>
		/// Called when the drag enters a new tile. It resets the idle timer and the goal reminder,
		/// then grows PathList according to the level's limitation mode. Re-entering the previous
		/// swap tile swaps back with false instead of adding the tile.
		/// </summary>
		private void CheckMovementLimitation(GenericBoardTileData tile)
		{
			if (GameSceneManager.inst == null)
			{
				return;
			}
			
			_currentTimeCount = 0f;
			GoalRemindingUtil.ResetShowGoalRemindingTypeCount();
			switch(GameSceneManager.inst.CurrentLevelData.moveLimitation)
			{
			case TALRORALevelData.LIMITATION_CONSTRAINT.TileLimitation:
				if (!PathList.Contains(tile))
				{
					// Adds while PathList.Count is at most the limit. A limit of 3 allows adds at
					// counts 0 through 3, so the path can reach four entries.
					if (currentMoveLimitation >= PathList.Count)
					{
						PathList.Add(tile);
						SwapDragTile(_currentHoldTileData, tile);
					}
				}
				else if (_previousSwaptileData != null && _previousSwaptileData == tile)
				{
					SwapDragTile(_currentHoldTileData, tile, false);
				}
				else
				{
					if (currentMoveLimitation >= PathList.Count)
					{
						PathList.Add(tile);
						SwapDragTile(_currentHoldTileData, tile);
					}
				}
				EnableRecieveTouchInput = true;
				lastPathtilePosition = tile.PositionInBoard;
				break;
			case TALRORALevelData.LIMITATION_CONSTRAINT.TimeLimitation:
				if (!PathList.Contains(tile))
				{
					// Time counting starts from the second path tile, and never when the limit is
					// -1.
					if (PathList.Count > 0 && currentMoveLimitation != -1)
					{
						EnableCountTimeForTimeLimitation = true;
					}
					
					PathList.Add(tile);
					
					startSpinningHourGlass();
					
					SwapDragTile(_currentHoldTileData, tile);
					RenderTimeRange(tile);
				}
				else if (_previousSwaptileData != null && _previousSwaptileData == tile)
				{
					SwapDragTile(_currentHoldTileData, tile, false);
					RenderTimeRange(tile);					
				}
				else
				{					
					PathList.Add(tile);
					
					startSpinningHourGlass();
					
					SwapDragTile(_currentHoldTileData, tile);					
					RenderTimeRange(tile);
				}
				EnableRecieveTouchInput = true;
				lastPathtilePosition = tile.PositionInBoard;
				break;
			// In area mode, a tile joins the path only if CurrentMoveRange lists it as available.
			case TALRORALevelData.LIMITATION_CONSTRAINT.AreaLimitation:
				RenderAreaRange(tile);
				if (!PathList.Contains(tile))
				{
					if (CurrentMoveRange != null && CurrentMoveRange.IsTileExistinAvaliableMoveList(tile))
					{
						PathList.Add(tile);
						SwapDragTile(_currentHoldTileData, tile);
					}
				}
				else if (_previousSwaptileData != null && _previousSwaptileData == tile)
				{
					SwapDragTile(_currentHoldTileData, tile, false);
				}
				else
				{
					if (CurrentMoveRange != null && CurrentMoveRange.IsTileExistinAvaliableMoveList(tile))
					{
						PathList.Add (tile);
						SwapDragTile(_currentHoldTileData, tile);
					}
				}
				EnableRecieveTouchInput = true;
				lastPathtilePosition = tile.PositionInBoard;
				break;
			}
		}
		
		public Match3Flow.GameState GetCurrentGameState()
		{
			return (Match3Flow.GameState)gameFlow.CurrentState.Id;
		}

		/// <summary>
		/// Returns whether the touch or swipe was accepted as input. A tutorial mismatch returns
		/// false and leaves isTutorialMismatch set before returning.
		/// </summary>
		public bool HitTest(Vector2 touch, Ray ray, Vector2? swipeDir = null)
		{
			bool validInput = false;
			bool isTutorialMismatch = false;
			// && binds tighter than ||, so the activeItem check applies only to the UsingBooster
			// state.
			bool isStateProcessingInput = gameFlow.CurrentState.Id == (int)Match3Flow.GameState.WaitForUserInput ||
					gameFlow.CurrentState.Id == (int)Match3Flow.GameState.DragAndSlide ||
					gameFlow.CurrentState.Id == (int)Match3Flow.GameState.UsingBooster && activeItem != null;
			
			// if boss is attacking, disallow user input
			if (boss && boss.IsBossAttacking())
				isStateProcessingInput = false;
			
			if(boardData == null || 
				GameConstraint <= 0f || 
				!EnableRecieveTouchInput || 
				EnableForceReleaseInput ||
				!isStateProcessingInput)
			{
				return false;
			}
			
			// An active item with no in-game booster consumes the input itself.
			if (activeItem != null && BoosterManager.inst.CurrentActiveIngameBooster == null)
			{
				return activeItem.ProcessInput(touch, ray, swipeDir);
			}
			
			isReceivingInput = true;
			
			//Make current holding cube to disappear and show a mask with finger touch position
			RenderHoldingCube(touch, ray, true);
			
			foreach (GameTile<GenericBoardTileData> gameTile in gameBoard.AllTilesByRow())
			{
				GenericBoardTileData tile = gameTile.UserData;
				if (tile.TileSceneObject == null)
				{
					continue;
				}
				
				Bounds b = tile.TileSceneObject.collider.bounds;
				
				// With a swipe, the ray test is skipped. The target is taken from
				// lastPathtilePosition plus the swipe direction, and the loop breaks after
				// processing one tile.
				if (!b.IntersectRay(ray) && !swipeDir.HasValue)
				{
					continue;
				}

				// Touching the tile already held does nothing and returns false here.
				if (_currentHoldTileData == tile && !swipeDir.HasValue) 
				{
					return isTutorialMismatch;
				}				
				
				if (swipeDir.HasValue)
				{
					tile = getTileUserDataCallback((uint)(swipeDir.Value.x + lastPathtilePosition.x), (uint)(swipeDir.Value.y + lastPathtilePosition.y));
					if (tile == null || tile.TileSceneObject == null)
					{
						continue;
					}
				}
				if (!(tile is NormalBoardTile) && (_lastHoldTileForSwapBooster != null || currentBooster != null))
				{
					if (BoosterManager.inst.CurrentActiveIngameBooster.BoosterType == BoosterTypeDef.Swap_Cube)
					{
						SetCharacterAnimation(CharacterAnimation.FinishUsingItem);
						SetShowingValidTargetMode(false);
						triggerDeSelectedBoosterCallBack();
						
						return isTutorialMismatch;
					}
				}
				if (activateBoosterToBoard(tile.PositionInBoard))
				{
					return true;
				}
				
				if (_lastHoldTileForSwapBooster != null)
				{
					return true;
				}
				
				if(isBoosterTrigger)
				{
					return isTutorialMismatch;
				}
				if(isRemoveingCubeBooster || isSwapingCubeBooster || isDestroyObstacleBooster || isShuffleBoardBooster)
				{
					ResetPathTileList();
				}
				
				// The tutorial check is keyed as "Level" plus the level id plus "GamePlay",
				// together with the tile name.
				if(!TutorialManager.inst.IsInputValid("Level" + GameSceneManager.inst.CurrentLevelData.id + "GamePlay", tile.TileName))
				{
					isTutorialMismatch = true;
					
					return false;
				}
				
				if(!TutorialEventManager.Instance.IsGameBoardInputValid(tile.TileName))
				{
					return false;
				}
				
				// With the destroy obstacle booster, a tile is added if its mid cube type lies in
				// the enum range StandardBlocker1 through CreepingBlocker, or if it has any top
				// cube.
				if (!PathList.Contains(tile) && isDestroyObstacleBooster)
				{
					GenericCube lastMidCube = tile.GetCubeData(TileLayer.Mid);
					GenericCube topCube = tile.GetCubeData(TileLayer.Top);
					if(lastMidCube != null || topCube != null)
					{
						if ((lastMidCube != null && (int)lastMidCube.Type >= (int)CubeType.StandardBlocker1 && (int)lastMidCube.Type <= (int)CubeType.CreepingBlocker) 
							|| topCube != null)
						{
							PathList.Add(tile);
							lastPathtilePosition = tile.PositionInBoard;
							validInput = true;
						}
					}
				}
				else if (CheckAddTileDataToTilePath(tile) && !isTutorialMismatch && !isBoosterTrigger && currentBooster == null)
				{
					CheckMovementLimitation(tile);
					validInput = true;
				}
				else if (PathList.Count > 0)
				{
					// Hitting the last path tile, or a tile off the path that has a mid cube,
					// forces the drag to release. The nested HitTest then returns false at the
					// guard because EnableForceReleaseInput is set.
					if(lastPathtilePosition == tile.PositionInBoard ||
						!PathList.Contains(tile))
					{
						//if hit a tile that is not in path list or a locked candy. Force release the swap state.						
						if (tile.HasCubeData() && tile.GetCubeData(TileLayer.Mid) != null)
						{
							ReleaseDragMouse (true);
							EnableForceReleaseInput = true;
							HitTest (touch, ray, swipeDir);
						}
					}
				}
	
				// Turns the held cube and its neighbours to face the touch.
				SetDirectionForSurroundCube(touch, tile.PositionInBoard);
				
				// we only need to process one tile for swiping, break out of the loop.
				if (swipeDir.HasValue)
				{
					break;
				}
			}
			
			// After the pass, an active swap booster is deselected and the character finishes its
			// item animation.
			if (currentBooster is SwapCubeBooster)
			{
				SetCharacterAnimation(CharacterAnimation.FinishUsingItem);
				SetShowingValidTargetMode(false);
				triggerDeSelectedBoosterCallBack();	
			}
			
			if (PathList.Count == 0)
			{
				return validInput;
			}
			else
			{
				return validInput;				
			}
		}
		
		/// <summary>
		/// Once the finger moves past the cube type's pickup threshold from the pickup point, the
		/// held cube turns ghostly and the finger indicator follows the touch.
		/// </summary>
		public void RenderHoldingCube(Vector2 touch, Ray ray, bool isHolding)
		{
			if (_currentHoldCubeData == null || !EnableRecieveTouchInput)
			{
				return;
			}
			
			if (_origianlCubePickupPoint != null)
			{
				float distance = MathUtils.DistanceVector2d(_origianlCubePickupPoint.Value, touch);
				
				CubeConfig config = CubeManager.inst.cubeConfigList[_currentHoldCubeData.Type];
				
				if (config != null && distance > config.ThresholdOffsetForPickup)
				{
					fingerIndicator.SetPosition(touch);
					setShowHoldingCubes(_currentHoldCubeData, false);
				}
			}
			
			ShowCombinationIndicator(true);
		}
		
		/// <summary>
		/// "startghost" fires only if animator layer 1 is not already in ghostcolor, so the ghost
		/// animation is not restarted. The cube is reset to idle in either case.
		/// </summary>
		private void setShowHoldingCubes(GenericCube cube, bool show)
		{
			Animator cubeAnimator = cube.animator;
			
			if (show)
			{
				cubeAnimator.SetTrigger("stopghost");
			}
			else if (!cubeAnimator.GetCurrentAnimatorStateInfo(1).IsName("ghostcolor"))
			{
				cubeAnimator.SetTrigger("startghost");
			}
			cube.ResetGameObjectStateToIdle();
		}
		
		/// <summary>
		/// The held cube faces right when the touch x is at or past the last path tile's scene x.
		/// Normal neighbours on another row face by the touch x relative to their own x. Same-row
		/// neighbours face the touched tile; for example, a neighbour at x=4 next to a touch at x=3
		/// looks Left.
		/// </summary>
		public void SetDirectionForSurroundCube(Vector2 touch, Vector2 positionInBoard)
		{
			if (_currentHoldTileData != null && _currentHoldCubeData != null && PathList.Count > 0)
			{
				GenericBoardTileData lastTile = PathList[PathList.Count - 1];
				
				if (touch.x >= lastTile.PositionInScene.x)
				{
					_currentHoldCubeData.SetObjectDirection(BaseCube.ObjectDirection.Right, this);
				}
				else
				{
					_currentHoldCubeData.SetObjectDirection(BaseCube.ObjectDirection.Left, this);
				}
			}
			
			foreach (GameTile<GenericBoardTileData> gameTile in gameBoard.AdjacentTiles((int)positionInBoard.x, (int)positionInBoard.y))
			{
				//simple temp solution because cube in top layer doesn't animating
				if (gameTile.UserData is NormalBoardTile)
				{
					NormalBoardTile tileData = (NormalBoardTile)gameTile.UserData;
					GenericCube renderCube = tileData.GetCubeData(TileLayer.Mid);
					if (renderCube == null)
						continue;
					
					if (!CubeManager.IsNormalCube(renderCube.Type))
						continue;
					
					float cubeXPosition = tileData.TileSceneObject.position.x;
					BaseCube.ObjectDirection characterEyeDirection;
					if (tileData.PositionInBoard.y != positionInBoard.y)
					{
						characterEyeDirection = touch.x >= cubeXPosition ? BaseCube.ObjectDirection.Right : BaseCube.ObjectDirection.Left ;
					}
					else
					{
						characterEyeDirection = tileData.PositionInBoard.x > positionInBoard.x ? BaseCube.ObjectDirection.Left : BaseCube.ObjectDirection.Right;
					}
					renderCube.SetObjectDirection(characterEyeDirection, this);
					
				}
			}
		}
		
		/// <summary>
		/// Collects adjacent normal tiles that have a mid cube and any layer cube whose config has
		/// IsDesCombineRd set. The break adds each tile at most once. A SurroundTileBombChild cube
		/// is changed to SurroundTileBomb in place, and shadow minion blockers play a hit animation
		/// without being added.
		/// </summary>
		public List<GenericBoardTileData> GetSurroundTileListForCombineRadius(Vector2 positionInBoard)
		{
			List<GenericBoardTileData> tileList = new List<GenericBoardTileData>();
			
			foreach (GameTile<GenericBoardTileData> gameTile in gameBoard.AdjacentTiles((int)positionInBoard.x, (int)positionInBoard.y))
			{
				if (!(gameTile.UserData is NormalBoardTile))
				{
					continue;
				}
				
				NormalBoardTile normalTile = (NormalBoardTile)gameTile.UserData;
				
				// No cubes in this tile
				if (normalTile.GetCubeData(TileLayer.Mid) == null)
				{
					continue;
				}

				foreach (TileLayer layer in allTileLayers)
				{	
					if (normalTile.GetCubeData(layer) == null)
					{
						continue;
					}
					
					GenericCube renderCube = normalTile.GetCubeData(layer);
					if (renderCube.Type == CubeType.SurroundTileBombChild)
					{
						renderCube.Type = CubeType.SurroundTileBomb;
					}
					
					CubeConfig config = CubeManager.inst.cubeConfigList[renderCube.Type];
					if (config.IsDesCombineRd)
					{
						tileList.Add(normalTile);
						break;
					}
					else if (renderCube.Type == CubeType.ShadowMinionBlocker)
					{
						ShadowMinionBehaviour shadowMinion = ((Component)renderCube.SceneObject).GetComponent<ShadowMinionBehaviour>();
						shadowMinion.PlayHitAnimation();
					}
				}
			}
			return tileList;
		}
		
		/// <summary>
		/// For each bomb tile with no radius list yet and a blast-emitting mid cube, assigns the
		/// adjacent tiles not already in a combine pattern or claimed by an earlier bomb, so no
		/// tile appears in two radius lists.
		/// </summary>
		private void GenerateCombineRadiusForProcessBombList(List<CombineCubeData> combineList)
		{
			List<GenericBoardTileData> allPatternTileRadius = new List<GenericBoardTileData>();
			List<GenericBoardTileData> currentPatternTileRadius = new List<GenericBoardTileData>();

			foreach (CombineCubeData data in combineList)
			{
				allPatternTileRadius.AddRange(data.TileList);
			}

			foreach (IBombSequence bombSequence in ProcessBombList)
			{
				for (int index = 0; index < bombSequence.TileList.Count; index++)
				{
					GenericBoardTileData bombTile = bombSequence.TileList[index];
					List<GenericBoardTileData> tileList = bombSequence.TileRaduisList[index];
					
					if (tileList != null || bombTile.GetCubeData(TileLayer.Mid) == null)
					{
						continue;
					}					
					
					CubeConfig config = CubeManager.inst.cubeConfigList[bombTile.GetCubeData(TileLayer.Mid).Type];

					if (!config.IsEmitBlastRd)
					{
						continue;
					}
					
					List<GenericBoardTileData> surroundTileList = GetSurroundTileListForCombineRadius(bombTile.PositionInBoard);
					List<GenericBoardTileData> tmpTileList = new List<GenericBoardTileData>();
					
					foreach (GenericBoardTileData tmpTile in surroundTileList)
					{
						if (allPatternTileRadius.Exists(t => t == tmpTile) || 
							currentPatternTileRadius.Exists(t => t == tmpTile))
						{
							continue;
						}
						
						currentPatternTileRadius.Add(tmpTile);
						tmpTileList.Add(tmpTile);
					}
					
					bombSequence.TileRaduisList[index] = tmpTileList;
				}
			}
		}
		
		public void ClearTileBlackMasks()
		{
			foreach (GameTile<GenericBoardTileData> gameTile in gameBoard.AllTilesByRow())
			{
				GenericBoardTileData boardTile = gameTile.UserData;
				if (boardTile.TileMaskSceneObject == null)
				{
					continue;
				}
				
				boardTile.ShowTileBlackMask(false);
			}
		}
		
		/// <summary>
		/// Changes the overlay and description only when the mode actually flips, so repeated calls
		/// with the same value do nothing.
		/// </summary>
		public void SetShowingValidTargetMode(bool enable)
		{
			if(enable && !isShowingValidTarget)
			{
				isShowingValidTarget = true;
				ShowValidTargetMainOverlay(true);
				GUIManager.inst.ShowItemDescription(activeItem);
			}
			else if(!enable && isShowingValidTarget)
			{
				isShowingValidTarget = false;
				ShowValidTargetMainOverlay(false);
				ClearValidTargetBorder();
				GUIManager.inst.HideItemDescription();
			}
		}
		
		private void ClearValidTargetBorder()
		{
			ClearItemValidTileData();
			foreach (GameTile<GenericBoardTileData> gameTile in gameBoard.AllTilesByRow())
            {				
				if (gameTile.UserData.TileSceneObject != null)
				{
					gameTile.UserData.TileSceneObject.GetComponent<BorderTileRender>().ResetValidTargetBorder();
				}
			}
		}

		private void ShowValidTargetMainOverlay(bool show)
		{
			if (show)
			{
				GUIManager.inst.SetUIValidTargetMode(true);
				ValidTargetMainOverlay.renderer.enabled = true;
				ValidTargetMainOverlay.animation.Play("legacy_fade_in");
			}
			else if (!show)
			{	
				ValidTargetMainOverlay.animation.Play("legacy_fade_out");
				// The renderer is turned off 0.2 seconds later through the method name, so the
				// fade-out can play first.
				Invoke("DelayDisableRenderer", 0.2f);
			}
		}
		
		private void DelayDisableRenderer()
		{
			ValidTargetMainOverlay.renderer.enabled = false;
			GUIManager.inst.SetUIValidTargetMode(false);
		}
		
		/// <summary>
		/// Indexed row first as [y, x], matching ClearItemValidTileData.
		/// </summary>
		public void SetItemValidTileData(int y, int x, bool data)
		{
			ItemValidTileCoord[y,x] = data;
		}
		
		private void ClearItemValidTileData()
		{
			// Clears a fixed 9 by 9 grid of valid-target flags.
			for (int x=0 ; x<9 ; ++x)
			{
				for (int y=0 ; y<9 ; ++y)
				{
					ItemValidTileCoord[y,x] = false;
				}
			}
		}
	}
}
