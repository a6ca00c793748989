/*
 * Runs the board's boss setup and boss obstacle attacks, weighted random cube picks, column
 * refills with drop animation, match-detection callbacks, white-gem charge combines and in-game
 * booster activation. The match callbacks write CombinationData records into combinationList, and
 * the square callback also marks tiles in processedTiles, which isTileProcessed then reads. Refill
 * spawning adds each new cube to cubeAnimList, and canCheckForCombination stays false while that
 * list is non-empty. Booster activation works through isBoosterTrigger, currentBooster and the
 * swap-booster hold tile, while the no-time-limit booster flips the move limit and its flag
 * through activateNoTimeLimitBooster and deActivateNoTimeLimitBooster.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GameScenes.Data.Board;
using GameScenes.Data.GameObject.Cubes;

namespace GameScenes.Utils.Board
{
	public partial class BoardManager : MonoBehaviour
	{
		/// <summary>
		/// Sets up the boss only when the level objective is DefeatBoss; any other objective leaves
		/// boss null. The boss is placed at the average x and y of the Mid cubes on boss tiles, and
		/// its cube goal is built from the level targets.
		/// </summary>
		private void setupBoss ()
		{
			if (GameSceneManager.inst.CurrentLevelData.objective != TALRORALevelData.OBJECTIVE.DefeatBoss) {
				boss = null;
				return;
			}
			boss = GetComponent<BossManager> ();
			boss.Reset ();
			boss.EnableBoss (true);
			boss.SetBossParent (CubeManager.inst.transform);

			Vector3 cubesAveragePosition = Vector3.zero;
			int count = 0;

			// x and y are summed so they can be averaged below, while z is overwritten each time,
			// so the last boss cube found row by row sets the depth. For example, boss cubes at x
			// 1 and x 3 give an average x of 2.
			foreach (GameTile<GenericBoardTileData> gameTile in gameBoard.AllTilesByRow()) {
				if (boardData.IsBossCube (gameTile)) {
					GenericBoardTileData userData = gameTile.UserData;
					GenericCube cubeData = userData.GetCubeData (TileLayer.Mid);

					cubesAveragePosition.x += cubeData.SceneObject.gameObject.transform.position.x;
					cubesAveragePosition.y += cubeData.SceneObject.gameObject.transform.position.y;
					cubesAveragePosition.z = cubeData.SceneObject.gameObject.transform.position.z;
					count++;
				}
			}

			cubesAveragePosition.x /= count;
			cubesAveragePosition.y /= count;

			boss.SetBossPosition (cubesAveragePosition);

			// targetType and targetNumber are read as parallel lists with the same index, so
			// targets of 5 and 7 give CubesRequired = 12.
			int cubesRequired = 0;
			for (int i = 0; i < GameSceneManager.inst.CurrentLevelData.targetType.Count; i++) {
				CubeType type = convertTargetTypeToCubeType (GameSceneManager.inst.CurrentLevelData.targetType [i]);
				boss.AddObjective (type);
				cubesRequired += GameSceneManager.inst.CurrentLevelData.targetNumber [i];
			}
			boss.CubesRequired = cubesRequired;
		}

		/// <summary>
		/// Picks one random tile to receive a boss obstacle and plays only the attack effect from
		/// the boss to it. A candidate must be a NormalBoardTile with cube data and must not be in
		/// hintList, so shown hints are not covered. Its only cube must be a normal one in the Mid
		/// layer, with no Top or TileBomb layer.
		/// </summary>
		public void ReplaceRandomCubeWithObstacle ()
		{
			List<GameTile<GenericBoardTileData>> NormalCubesTiles = new List<GameTile<GenericBoardTileData>> ();
			foreach (GameTile<GenericBoardTileData> gameTile in this.gameBoard.AllTilesByRow()) {
				GenericBoardTileData tileData = gameTile.UserData;
				if (!(tileData is NormalBoardTile) || !tileData.HasCubeData ()) {
					continue;
				}
				if (hintList.Contains (gameTile)) {
					continue;
				}

				GenericCube TopCubeData = tileData.GetCubeData (TileLayer.Top);
				GenericCube MidCubeData = tileData.GetCubeData (TileLayer.Mid);
				GenericCube TileBombCubeData = tileData.GetCubeData (TileLayer.TileBomb);
				if (TopCubeData == null && MidCubeData != null && TileBombCubeData == null) {
					if (MidCubeData.IsNormalCube ()) {
						NormalCubesTiles.Add (gameTile);
					}
				}
			}
			// With no candidate tile, or with a boss that has no obstacle types, nothing is
			// played.
			if (NormalCubesTiles.Count == 0) {
				return;
			}
			int randTile = rand.Next (0, NormalCubesTiles.Count);
			GenericBoardTileData targetTile = NormalCubesTiles [randTile].UserData;
			if (boss.ObstaclesTypes.Length < 1) {
				return;
			}
			Transform destinationTile = targetTile.TileSceneObject.transform;
			SFXManager.inst.PlayBossAttackFx (boss.GetBossPosition (), destinationTile.position, targetTile.PositionInBoard);
		}

		/// <summary>
		/// Places a random obstacle type from the boss into the tile at the given board position
		/// and plays a particle effect there. gameBoard is indexed [x, y], while boardData.TileList
		/// elsewhere is indexed [y][x].
		/// </summary>
		private void replaceRamdomCubeWithObstableCallBack (Vector2 positionInBoard)
		{
			int indexX = (int)positionInBoard.x;
			int indexY = (int)positionInBoard.y;

			GenericBoardTileData tile = gameBoard [indexX, indexY].UserData;
			int rand = this.rand.Next (0, boss.ObstaclesTypes.Length);

			CubeManager.inst.SpawnCubeInTile (boss.ObstaclesTypes [rand], tile);
			Transform destinationTile = tile.TileSceneObject.transform;
			SFXManager.inst.PlayParticleFX (PARTICLE_FX_TYPE.DARK_SPORE_PARTICLE, destinationTile.position.x, destinationTile.position.y, -100, 0, 0);
		}

		/// <summary>
		/// Weighted random choice: each analyzer cube type owns a slice of [0, sum) that is as wide
		/// as its adjusted drop chance. For example, chances {2, 1, 1} give a sum of 4, and a roll
		/// of 2.5 lands in [2, 3), so the method returns type index 1.
		/// </summary>
		private CubeType getRandomCubeType ()
		{
			float[] chanceForCube = boardAnalyzer.GetAdjustedDropChance ();
			// The sum covers every entry of chanceForCube, but the loop only walks the indices
			// listed in cubeTypesForBoardAnalyzer, so a roll can fall past every slice.
			float sumOfChance = chanceForCube.Sum ();

			float randomValue = (float)rand.NextDouble () * sumOfChance;

			float prevChance = 0;

			for (int i = 0; i < cubeTypesForBoardAnalyzer.Length; i++) {
				int typeIndex = cubeTypesForBoardAnalyzer [i];

				float startingChance = prevChance;
				prevChance += chanceForCube [typeIndex];

				if (randomValue >= startingChance && randomValue < prevChance) {
					return (CubeType)typeIndex;
				}
			}

			// Reached only when no slice holds the roll. It casts the count of analyzer types
			// minus one to a CubeType.
			return (CubeType)(cubeTypesForBoardAnalyzer.Length - 1);
		}

		/// <summary>
		/// Refills one column. Tiles are reversed in place, including in the caller's list, and the
		/// column is read from the first tile only, so all tiles are taken to share one column.
		/// Cube types are popped from that column's pool and, for drop objectives, reshaped by
		/// DropControlUtil before they are used from the front of the list.
		/// </summary>
		private void spawnNewCubesCallback (List<GameTile<GenericBoardTileData>> tiles)
		{
			int spawnCount = 0;
			tiles.Reverse ();
			if (tiles.Count == 0) {
				return;
			}
			int curPosX = (int)tiles [0].X;
			List<CubeType> cubeTypes = boardData.PopCubesFromCubePool (curPosX, tiles.Count);

			if (GameSceneManager.inst.CurrentLevelData.objective == TALRORALevelData.OBJECTIVE.DropToBottom || 
				(GameSceneManager.inst.CurrentLevelData.objective == TALRORALevelData.OBJECTIVE.Multiple && GameSceneManager.inst.CurrentLevelData.IsHasDropTargetObject ())) {
				cubeTypes = DropControlUtil.GetCubeList (cubeTypes, curPosX);
			}

			foreach (GameTile<GenericBoardTileData> tile in tiles) {
				int posX = (int)tile.X;
				int posY = (int)tile.Y;

				CubeType cubeType = cubeTypes [0];
				spawnCount++;

				// Each later cube starts one more tile higher, so the cubes stack above the board
				// instead of overlapping. With tile size T, posY 2 and spawnCount 1, the start
				// offset is 3T.
				float cubePosY = Main.BOARD_TILESIZE * (posY + spawnCount);

				GenericCube newCube = CubeManager.inst.SpawnCubeForDropAtDropPoint (cubeType, new Vector2 (posX, posY), cubePosY);
				Transition cubeTransition = newCube.transition;
				// The target x comes from the board tile, and the target y is the spawn y minus
				// the same offset. The travel distance therefore equals that offset, and the fall
				// time is derived from it.
				Vector3 newCubePosInWorld = new Vector3 (boardData.TileList [posY] [posX].PositionInScene.x, 
					                            newCube.PositionInScene.y - cubePosY, 
					                            newCube.PositionInScene.z);
				Vector3 originalPosition = newCube.SceneObject.localPosition;

				float animatedDistance = originalPosition.y - newCubePosInWorld.y;
				float timeToMove = PhysicsUtil.GetTimeFromDistanceForCubeMove (animatedDistance);
				AnimationDriver.SetupMovingSprite (cubeTransition, 
					newCubePosInWorld, 
					timeToMove, 
					new MathUtils.EaseEquation (MathUtils.Linear));
				// A cube in cubeAnimList holds off combination checks in canCheckForCombination
				// until that list empties.
				cubeAnimList.Add (newCube);

				// The Mid layer is assigned at once, so board data already holds the cube while it
				// is still falling.
				boardData.TileList [posY] [posX].SetCubeData (TileLayer.Mid, newCube);
				cubeTypes.RemoveAt (0);
			}
		}

		/// <summary>
		/// Counting variant of the spawn callback: it adds up how many tiles would be refilled and
		/// spawns nothing.
		/// </summary>
		private void countCubeSpawnCallback (List<GameTile<GenericBoardTileData>> tiles)
		{
			cubeSpawnCount += tiles.Count;
		}

		/// <summary>
		/// Charged cubes report the type number of their normal counterpart, so a charged cube
		/// matches normal cubes of the same color. It reads the Mid layer without a null check, so
		/// the tile must hold a Mid cube.
		/// </summary>
		private int getCubeTypeCallback (GameTile<GenericBoardTileData> tile)
		{
			if (CubeManager.IsChargeCube (tile.UserData.GetCubeData (TileLayer.Mid).Type)) {
				return (int)CubeManager.ConvertChargeCubeToNormal (tile.UserData.GetCubeData (TileLayer.Mid).Type);
			} else {
				return (int)tile.UserData.GetCubeData (TileLayer.Mid).Type;
			}
		}

		private bool isTileProcessed (GameTile<GenericBoardTileData> gameTile)
		{
			return processedTiles.Contains (gameTile);
		}

		/// <summary>
		/// Always returns false, so a scan that uses it treats every tile as unprocessed.
		/// </summary>
		private bool isTileProcessedDummy (GameTile<GenericBoardTileData> gameTile)
		{
			return false;
		}

		/// <summary>
		/// Only lines of three or more are recorded, each as a start tile, a direction and a
		/// length.
		/// </summary>
		private void processMatchCallback (GameTile<GenericBoardTileData> startTile, int matchCount, int xDir, int yDir)
		{
			if (matchCount < 3) {
				return;
			}

			CombinationData comboData = new CombinationData ();
			comboData.x = (int)startTile.X;
			comboData.y = (int)startTile.Y;
			comboData.xDir = xDir;
			comboData.yDir = yDir;
			comboData.count = matchCount;
			combinationList.Add (comboData);
		}

		/// <summary>
		/// The threshold uses matchCount scaled by the summed directions. For example, matchCount 2
		/// with xDir 1 and yDir 1 gives 4 and is recorded, while matchCount 1 gives 2 and is
		/// dropped.
		/// </summary>
		private void processSquareMatchCallback (GameTile<GenericBoardTileData> startTile, int matchCount, int xDir, int yDir)
		{
			int totalMatchCount = matchCount * xDir + matchCount * yDir;
			if (totalMatchCount < 3) {
				return;
			}

			CombinationData comboData = new CombinationData ();
			comboData.x = (int)startTile.X;
			comboData.y = (int)startTile.Y;
			comboData.xDir = xDir;
			comboData.yDir = yDir;
			comboData.count = matchCount;
			combinationList.Add (comboData);

			// The loops start at the combo's own coordinates and stop at the start plus
			// matchCount, so the square's own tiles get marked.
			for (int i = comboData.y; i < comboData.y + matchCount; i++) {
				for (int j = comboData.x; j < comboData.x + matchCount; j++) {
					processedTiles.Add (gameBoard [j, i]);
				}
			}
		}

		/// <summary>
		/// Builds a combination from the first two tiles of chargeCubesCombineTile, so that list
		/// must hold at least two entries. When one cube is a WhiteGem and the other is normal, the
		/// normal cube's tile becomes the destination.
		/// </summary>
		private void processChargeCombine ()
		{
			int xDestination = -1;
			int yDestination = -1;
			int xDir = 0;
			int yDir = 0;
			GenericCube firstCube = chargeCubesCombineTile [0].GetCubeData (TileLayer.Mid);
			GenericCube secondCube = chargeCubesCombineTile [1].GetCubeData (TileLayer.Mid);

			if (firstCube == null || secondCube == null) {
				return;
			}

			// Two white gems, or a white gem next to a cube that is not normal, give no
			// combination.
			if (firstCube.Type == CubeType.WhiteGem && secondCube.Type == CubeType.WhiteGem) {
				return;
			}

			if (firstCube.Type == CubeType.WhiteGem) {
				if (!secondCube.IsNormalCube ()) {

					return;
				}
				xDestination = (int)secondCube.PositionInBoard.x;
				yDestination = (int)secondCube.PositionInBoard.y;

				// Each direction points from the destination toward the white gem: +1 when the gem
				// has the larger coordinate. For example, a gem at (3,2) and a normal cube at
				// (2,2) give xDir 1 and yDir 0.
				if ((int)firstCube.PositionInBoard.x != xDestination) {
					xDir = (int)firstCube.PositionInBoard.x > xDestination ? 1 : -1;
				}
				if ((int)firstCube.PositionInBoard.y != yDestination) {
					yDir = (int)firstCube.PositionInBoard.y > yDestination ? 1 : -1;
				}
			} else if (secondCube.Type == CubeType.WhiteGem) {
				if (!firstCube.IsNormalCube ()) {

					return;
				}
				xDestination = (int)firstCube.PositionInBoard.x;
				yDestination = (int)firstCube.PositionInBoard.y;

				if ((int)secondCube.PositionInBoard.x != xDestination) {
					xDir = (int)secondCube.PositionInBoard.x > xDestination ? 1 : -1;
				}
				if ((int)secondCube.PositionInBoard.y != yDestination) {
					yDir = (int)secondCube.PositionInBoard.y > yDestination ? 1 : -1;
				}
			}
			// If neither cube is a WhiteGem, the record still gets added, with coordinates -1 and
			// zero directions. count is the number of tiles in chargeCubesCombineTile, not a line
			// length.
			CombinationData comboData = new CombinationData ();
			comboData.x = xDestination;
			comboData.y = yDestination;
			comboData.xDir = xDir;
			comboData.yDir = yDir;
			comboData.count = chargeCubesCombineTile.Count;
			combinationList.Add (comboData);
		}

		/// <summary>
		/// Side-effect-free form of the acceptance test in processChargeCombine: exactly one white
		/// gem paired with a normal cube, and no null cube.
		/// </summary>
		private bool IsCanCombineWhiteGem (GenericCube firstCube, GenericCube secondCube)
		{
			if (firstCube == null || secondCube == null) {
				return false;
			}
			// different types
			if (firstCube.Type == CubeType.WhiteGem && secondCube.IsNormalCube ()) {
				return true;
			}
			if (secondCube.Type == CubeType.WhiteGem && firstCube.IsNormalCube ()) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Turns pending bomb patterns whose type falls in the charged range into charge cubes and
		/// reports whether any were made. A null list or a level with bomb creation disabled resets
		/// the list to empty and creates nothing.
		/// </summary>
		private bool GenerateChargeCubes ()
		{
			if (_bombPatternList == null || GameSceneManager.inst.CurrentLevelData.DisableBombCreation) {
				_bombPatternList = new List<CombinePatternData> ();
				return false;
			}
			var result = false;
			var patternListToRemove = new List<CombinePatternData> ();
			foreach (var pattern in _bombPatternList) {
				// The range check relies on the charged cube types lying between ChargedAmethyst
				// and ChargedTopaz in enum order. Patterns outside that range stay in the list.
				if (pattern.BombType >= CubeType.ChargedAmethyst && pattern.BombType <= CubeType.ChargedTopaz) {
					generateBombToTile (pattern);
					patternListToRemove.Add (pattern);
					result = true;
				}
			}
			// Removal happens after the loop, because changing a List while a foreach is
			// enumerating it throws InvalidOperationException.
			foreach (var pattern in patternListToRemove) {
				_bombPatternList.Remove (pattern);
			}
			// chargeCubesCombineTile is cleared on every path past the early return, whether or
			// not any bomb was generated.
			chargeCubesCombineTile.Clear ();
			return result;
		}

		private void countMatchCallback (GameTile<GenericBoardTileData> startTile, int matchCount, int xDir, int yDir)
		{
			if (matchCount < 3) {
				return;
			}

			combinationCount++;
		}

		/// <summary>
		/// Unlike processSquareMatchCallback, this counts every reported square without a size
		/// threshold.
		/// </summary>
		private void countSquareMatchCallback (GameTile<GenericBoardTileData> startTile, int matchCount, int xDir, int yDir)
		{
			combinationCount++;
		}

		private void updateAnimationTransitionInfo ()
		{
			foreach (GameTile<GenericBoardTileData> gameTile in this.gameBoard.AllTilesByRow()) {
				GenericBoardTileData tileData = gameTile.UserData;
				if (!tileData.HasCubeData ()) {
					continue;
				}

				// Only normal cubes and BlastBlocker cubes get their animation transition info
				// refreshed; null entries are skipped.
				foreach (GenericCube cube in tileData.CubesData()) {
					if (cube == null || (!cube.IsNormalCube () && 
					    cube.Type != CubeType.BlastBlocker)) {
						continue;
					}
					cube.UpdateAnimationTransitionInfo ();
				}
			}
		}

		private void updatePortalData ()
		{
			foreach (GameTile<GenericBoardTileData> gameTile in this.gameBoard.AllTilesByRow()) {
				GenericBoardTileData tileData = gameTile.UserData;
				if (tileData.PortalData == null) {
					continue;
				}
				tileData.PortalData.Update ();
			}
		}

		private bool canSpawnNewCubes ()
		{
			return !isDelayAfterDestroyPathLine && !isDelayBeachBallDrop;
		}

		/// <summary>
		/// Combination checks wait until no bomb sequence is pending, no spawned cube is still
		/// animating, spawning is not held back and no cube is moving.
		/// </summary>
		private bool canCheckForCombination ()
		{
			return !isDelayForBombSequence && cubeAnimList.Count == 0 && canSpawnNewCubes () && !this.CheckAllCubeIsMoving ();
		}

		private bool isBoosterTriggered ()
		{
			return this.isBoosterTrigger;
		}
			
		/// <summary>
		/// Applies the selected in-game booster to the tapped position. It needs an active booster,
		/// no booster already triggered and no running no-time-limit booster. returnResult only
		/// changes inside the UseBooster callbacks, so the method returns true only if that
		/// callback has already run when it returns.
		/// </summary>
		private bool activateBoosterToBoard (Vector2 positionInBoard)
		{
			bool returnResult = false;
			if (BoosterManager.inst.CurrentActiveIngameBooster != null && 
				!isBoosterTrigger && 
				!isNoTimeLimitBoosterUsed) {
				// The booster target is set before the checks below, so it is updated even when
				// the tap is then refused.
				BoosterManager.inst.SetTargetForInGameBooster (positionInBoard);

				GenericBoardTileData tile = boardData.TileList [(int)positionInBoard.y] [(int)positionInBoard.x];
				// Tapping a boss cube never applies a booster.
				if (tile.GetCubeData (TileLayer.Mid) != null && 
					CubeManager.IsBossCube (tile.GetCubeData (TileLayer.Mid).Type)) {
					return returnResult;
				}

				switch (BoosterManager.inst.CurrentActiveIngameBooster.BoosterType) {
				case BoosterTypeDef.ShuffleBoard:
					if (tile.GetCubeData (TileLayer.Mid) != null && 
						tile.GetCubeData (TileLayer.Top) == null && 
						!CubeManager.IsObjectiveCube (tile.GetCubeData (TileLayer.Mid).Type)) {

						// && binds tighter than ||, so this reads (Mid exists and is not movable)
						// or Mid is a BlastBlocker, and either case refuses the shuffle.
						if (tile.GetCubeData (TileLayer.Mid) != null && 
							!CubeManager.inst.cubeConfigList [tile.GetCubeData(TileLayer.Mid).Type].IsMovable ||
							tile.GetCubeData (TileLayer.Mid).Type == CubeType.BlastBlocker) {
							return returnResult;
						}

						BoosterManager.inst.UseBooster (BoosterManager.inst.CurrentActiveIngameBooster.BoosterType, (bool purchaseSuccessful) => {
							if (purchaseSuccessful) {
								List<ShuffleBooster.CubeData> cubeTypeList = new List<ShuffleBooster.CubeData> ();
								List<GenericCube> allMovableCube = boardData.GetAllMoveableCubeInBoard();
								
								foreach (var cube in allMovableCube) {
									cubeTypeList.Add (new ShuffleBooster.CubeData () {
										cubeType = cube.Type,
										cubeStack = cube.Value
									});
								}

								this.currentBooster = new ShuffleBooster (boardData.GetTotalMoveableCubeInBoard, 
									clearAllExternalDataForRemoveColorCubeBoosterCallBack,
									BoosterManager.inst.BoosterTargetBoardPosition,
									playShuffleCubeWarpOutCubeBoosterAnimation,
									cubeTypeList,
									playWarpinSpawnCubeForShuffleBoardBooster,
									bindWarpInSpawnCubeCallBack,
									isBoosterFXStillInPlayList,
									this);
								this.isBoosterTrigger = true;
								AudioManager.inst.PlaySound ((int)BOOSTER_SOUNDS.GameBoosterExecuteShuffleBoard, 0f);
								ReleaseDragMouse (false);
								returnResult = true;
							} else {
								// If the purchase fails, every booster is enabled again and the
								// auto path line is reset. The other booster branches below do the
								// same.
								BoosterManager.inst.EnableAllBooster ();
								_newAutoPathLine = new List<GenericBoardTileData> ();
							}
						}, Analytics.ScreenType.GameScreen);
					}
					break;
				case BoosterTypeDef.DestroyObject:
					// Destroy needs a Mid or Top cube, and a Mid cube that is an objective cube
					// blocks it.
					if (tile.GetCubeData (TileLayer.Mid) != null || tile.GetCubeData (TileLayer.Top) != null) {
						if (tile.GetCubeData (TileLayer.Mid) == null || !CubeManager.IsObjectiveCube (tile.GetCubeData (TileLayer.Mid).Type)) {
							BoosterManager.inst.UseBooster (BoosterManager.inst.CurrentActiveIngameBooster.BoosterType, (bool purchaseSuccessful) => {
								if (purchaseSuccessful) {
									currentBooster = new DestroyObjectBooster (checkIsBoosterAnimationIsDone,
										playDestroyObjectBoosterAnimation,
										BoosterManager.inst.BoosterTargetBoardPosition);
									this.isBoosterTrigger = true;
									AudioManager.inst.PlaySound ((int)BOOSTER_SOUNDS.GameBoosterExecuteDestroyObject, 0f);
									ReleaseDragMouse (false);
									returnResult = true;
								} else {
									BoosterManager.inst.EnableAllBooster ();
									_newAutoPathLine = new List<GenericBoardTileData> ();
								}
							}, Analytics.ScreenType.GameScreen);
						}
					}
					break;
				case BoosterTypeDef.RemoveColorCube:
					if (tile.GetCubeData (TileLayer.Mid) != null || tile.GetCubeData (TileLayer.Top) != null) {
						// Remove-color needs a Mid cube that is not an objective cube, because
						// that cube's type picks the color to remove.
						if (tile.GetCubeData (TileLayer.Mid) != null && !CubeManager.IsObjectiveCube (tile.GetCubeData (TileLayer.Mid).Type)) {

							if (tile.GetCubeData (TileLayer.Mid) != null && 
								!CubeManager.inst.cubeConfigList [tile.GetCubeData(TileLayer.Mid).Type].IsMovable ||
								tile.GetCubeData (TileLayer.Mid).Type == CubeType.BlastBlocker) {
								return returnResult;
							}
								
							BoosterManager.inst.UseBooster (BoosterManager.inst.CurrentActiveIngameBooster.BoosterType, (bool purchaseSuccessful) => {
								if (purchaseSuccessful) {
									currentBooster = new RemoveColorCube (clearAllExternalDataForRemoveColorCubeBoosterCallBack,
										boardData.GetAllPositionInBoardForCubeType,
										playRemoveColorCubeBoosterAnimation,
										BoosterManager.inst.BoosterTargetBoardPosition,
										tile.GetCubeData (TileLayer.Mid).Type,
										this);
									this.isBoosterTrigger = true;
									AudioManager.inst.PlaySound ((int)BOOSTER_SOUNDS.GameBoosterExecuteRemoveColorCube, 0f);
									ReleaseDragMouse (false);
									returnResult = true;
								} else {
									BoosterManager.inst.EnableAllBooster ();
									_newAutoPathLine = new List<GenericBoardTileData> ();
								}
							}, Analytics.ScreenType.GameScreen);
						}
					}
					break;
				case BoosterTypeDef.NoTimeLimitation:
					BoosterManager.inst.UseBooster (BoosterManager.inst.CurrentActiveIngameBooster.BoosterType, (bool purchaseSuccessful) => {
						if (purchaseSuccessful) {
							// isBoosterTrigger is set and then cleared within the same callback.
							// From here on, isNoTimeLimitBoosterUsed, set by
							// activateNoTimeLimitBooster, is what blocks further booster taps.
							currentBooster = new NoTimeLimitation ();
							this.isBoosterTrigger = true;
							GUIManager.inst.ShowFreezeTimeBar (true);
							activateNoTimeLimitBooster ();
			                AudioManager.inst.PlaySound ((int)BOOSTER_SOUNDS.GameBoosterExecuteNoTimeLimitation, 0f);
			                returnResult = true;
							this.isBoosterTrigger = false;
							UnityEngine.Input.ResetInputAxes ();
							_newAutoPathLine = new List<GenericBoardTileData> ();
							GUIManager.inst.ForceStopHourGlass ();
			            } else {
			                BoosterManager.inst.EnableAllBooster ();
							_newAutoPathLine = new List<GenericBoardTileData> ();
			            }
			        }, Analytics.ScreenType.GameScreen);
			        break;
			    // Swap is a two-tap flow: the first valid tap stores a SwapCubeBooster with an
			    // empty second position and remembers the tile, and a later tap on a different
			    // tile buys the booster and builds the real swap.
			    case BoosterTypeDef.Swap_Cube:
					if (tile.GetCubeData (TileLayer.Mid) != null && 
						tile.GetCubeData (TileLayer.Top) == null && 
						!CubeManager.IsObjectiveCube (tile.GetCubeData (TileLayer.Mid).Type)) {

						if (tile.GetCubeData (TileLayer.Mid) != null && 
							!CubeManager.inst.cubeConfigList [tile.GetCubeData(TileLayer.Mid).Type].IsMovable ||
							tile.GetCubeData (TileLayer.Mid).Type == CubeType.BlastBlocker) {
							// An invalid target while a swap is half chosen cancels the selection
							// and resets the character animation.
							if (_lastHoldTileForSwapBooster != null || currentBooster != null) {
								SetCharacterAnimation (CharacterAnimation.FinishUsingItem);
								SetShowingValidTargetMode (false);
								triggerDeSelectedBoosterCallBack ();
							}
							return returnResult;
						}

						if (currentBooster == null) {
							playWaitInputForSwapCubeBooster (BOOSTER_FX_TYPE.SwapCubeOut, tile.PositionInBoard);

							currentBooster = new SwapCubeBooster (isBoosterFXStillInPlayList,
								playSwapCubeWarpOutCubeBoosterAnimation,
								clearAllExternalDataForRemoveColorCubeBoosterCallBack,
								bindWarpInSpawnCubeCallBack,
								playWarpinSpawnCubeForSwapCubeBooster,
								setTriggerSFXForSwapCube,
								BoosterManager.inst.BoosterTargetBoardPosition,
								new Vector2 ());

							_lastHoldTileForSwapBooster = tile;
							return false;
						}

						if (_lastHoldTileForSwapBooster != null) {
							// Tapping the held tile again does nothing.
							if (_lastHoldTileForSwapBooster.PositionInBoard == tile.PositionInBoard) {
								return false;
							}	
						}
						_lastHoldTileData = tile;
						BoosterManager.inst.UseBooster (BoosterManager.inst.CurrentActiveIngameBooster.BoosterType, (bool purchaseSuccessful) => {
							if (purchaseSuccessful) {
								SetShowingValidTargetMode (false);
								currentBooster = new SwapCubeBooster (isBoosterFXStillInPlayList,
									playSwapCubeWarpOutCubeBoosterAnimation,
									clearAllExternalDataForRemoveColorCubeBoosterCallBack,
									bindWarpInSpawnCubeCallBack,
									playWarpinSpawnCubeForSwapCubeBooster,
									setTriggerSFXForSwapCube,
									BoosterManager.inst.BoosterTargetBoardPosition,
									_lastHoldTileForSwapBooster.PositionInBoard);
								this.isBoosterTrigger = true;
								AudioManager.inst.PlaySound ((int)BOOSTER_SOUNDS.GameBoosterExecuteDestroyObject, 0f);
								ReleaseDragMouse (false);
								returnResult = true;
							} else {
								BoosterManager.inst.EnableAllBooster ();
								_newAutoPathLine = new List<GenericBoardTileData> ();
							}
						}, Analytics.ScreenType.GameScreen);
					}
					break;
			    default:
					break;
				}
			}
			return returnResult;
		}

	    /// <summary>
	    /// A move limit of -1 marks the no-limit state, and the flag stops activateBoosterToBoard
	    /// from taking more boosters until deActivateNoTimeLimitBooster runs.
	    /// </summary>
	    private void activateNoTimeLimitBooster()
	    {
			currentMoveLimitation = -1;
			this.isNoTimeLimitBoosterUsed = true;
			GUIManager.inst.ForceHideBoosterIcon();
	    }
	    
	    /// <summary>
	    /// Restores the level's default move limit and the booster UI only if the booster was
	    /// active; the flag is cleared in either case.
	    /// </summary>
	    private void deActivateNoTimeLimitBooster()
	    {
			if (this.isNoTimeLimitBoosterUsed) {
				GUIManager.inst.ForceShowBoosterIcon ();
				currentMoveLimitation = defaultLevelMoveLimitation;
				GUIManager.inst.ShowFreezeTimeBar (false);
				this.isBoosterTrigger = false;
				GUIManager.inst.ForceShowBoosterIcon ();
				BoosterManager.inst.EnableAllBooster ();
			}
			this.isNoTimeLimitBoosterUsed = false;
	    }

		private bool checkIsBoosterAnimationIsDone (Vector2 positionInScene, BOOSTER_FX_TYPE boosterType)
		{
			return SFXManager.inst.IsBoosterEffectIsPlayingInMiddleState (boosterType, positionInScene.x, positionInScene.y);
		}

		/// <summary>
		/// Returns (-1, -1) when the tile has neither a Mid nor a Top cube. Otherwise it registers
		/// the middle-state callback, starts the effect and returns the tile's world position with
		/// z dropped by the Vector2 conversion.
		/// </summary>
		private Vector2 playDestroyObjectBoosterAnimation (BOOSTER_FX_TYPE boosterType, Vector2 positionInBoard)
		{
			int indexX = (int)positionInBoard.x;
			int indexY = (int)positionInBoard.y;
			GenericBoardTileData tile = boardData.TileList [indexY] [indexX];
			if (tile.GetCubeData (TileLayer.Mid) == null && 
				tile.GetCubeData (TileLayer.Top) == null) {
				return new Vector2 (-1, -1);
			}

			Transform transform = tile.TileSceneObject.transform;
			SFXManager.inst.SetupMiddleStateBoosterCallBack (destroyObjBoosterFXCallBack);
			SFXManager.inst.PlayBoosterFX (boosterType, 
				transform.position.x, transform.position.y, 
				positionInBoard);
			return transform.position;
		}

		/// <summary>
		/// Callbacks are unbound first, then every layer of the target tile is destroyed.
		/// </summary>
		private void destroyObjBoosterFXCallBack (BOOSTER_FX_TYPE boosterType, 
			Vector2 targetPositionInBoard,
			CubeType cubeType,
			int cubeStack,
			System.Object userData)
		{
			SFXManager.inst.UnbindAllCallBack ();
			destroyAllObjectInsideTile (targetPositionInBoard, DestroyMode.AllLayers, TileLayer.Mid, true);
		}

		/// <summary>
		/// Coroutine that plays the remove effect on every cube of the tapped cube's type, in a
		/// random order, 0.1 seconds apart. The middle-state callback is registered before the
		/// empty-tile check, so it stays registered even when nothing plays.
		/// </summary>
		private IEnumerator playRemoveColorCubeBoosterAnimation (BOOSTER_FX_TYPE boosterType, Vector2 positionInBoard)
		{
			int indexX = (int)positionInBoard.x;
			int indexY = (int)positionInBoard.y;
			GenericBoardTileData tile = boardData.TileList [indexY] [indexX];
			List<Vector2> result = new List<Vector2> ();
			SFXManager.inst.SetupMiddleStateBoosterCallBack (removeColorCubeBoosterFXCallBack);
			if (tile.GetCubeData (TileLayer.Mid) == null && 
				tile.GetCubeData (TileLayer.Top) == null) {
				yield break;
			}
			result = boardData.GetAllPositionInBoardForCubeType (tile.GetCubeData (TileLayer.Mid).Type);
			List<int> randdomIndex = RandomUtil.GenerateRandomIndexList (result.Count);
			foreach (int index in randdomIndex) {
				// Positions whose Mid cube has already gone by the time the loop reaches them are
				// skipped, with no wait.
				GenericCube cubeLayer = boardData.TileList[(int)result[index].y][(int)result[index].x].GetCubeData(TileLayer.Mid);
				if (cubeLayer != null) {
					SFXManager.inst.PlayBoosterFX (boosterType,
						cubeLayer.SceneObject.position.x, cubeLayer.SceneObject.position.y, 
						result[index]);
					yield return new WaitForSeconds (0.1f);
				}
			}
		}

		/// <summary>
		/// Coroutine that plays the warp-out effect on movable cubes 0.01 seconds apart, in an
		/// order set by each cube's GetHashCode rather than by board position. Cubes covered by a
		/// Top layer are skipped.
		/// </summary>
		private IEnumerator playShuffleCubeWarpOutCubeBoosterAnimation (BOOSTER_FX_TYPE boosterType)
		{
			SFXManager.inst.SetupMiddleStateBoosterCallBack (warpOutCubeBoosterFXCallBack);			
			List<Vector2> allMovablePos = boardData.GetAllMoveableCubeInBoard ()
				.OrderBy (b => b.GetHashCode ())
				.Select (m => m.PositionInBoard).ToList ();

			foreach (Vector2 pos in allMovablePos) {
				GenericCube cubeLayer = boardData.TileList [(int)pos.y] [(int)pos.x].GetCubeData (TileLayer.Mid);
				if (cubeLayer != null && boardData.TileList [(int)pos.y] [(int)pos.x].GetCubeData (TileLayer.Top) == null) {
					SFXManager.inst.PlayBoosterFX (boosterType,
						cubeLayer.SceneObject.position.x, cubeLayer.SceneObject.position.y, 
						pos);
					yield return new WaitForSeconds (0.01f);
				}
			}
		}
	}
}
