/*
 * Resolves bomb effects, the drag path and cube falls on the board. ProcessBombSequence walks
 * ProcessBombList and hands each sequence to a sequenced or non-sequenced handler. The
 * non-sequenced handler plays origin effects, destroys and scores cubes tile by tile, and adds any
 * new sequences to a shared list that is appended after the pass. The pass repeats until every
 * sequence's TileList is empty. The drag path is checked one tile at a time and drawn with pooled
 * line sprites. Cube falls run through gameBoard, using callbacks here that move tile data, gate
 * portal warps and report tile features, while the flying and landed cube lists are polled until
 * their animations stop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameScenes.Data.Board;
using GameScenes.Data.Board.Interface;
using GameScenes.Data.GameObject.Cubes;
using GameScenes.Data.GameObject.Portal;
using GameScenes.Utils.GameObject;
using PathologicalGames;
using UnityEngine;

namespace GameScenes.Utils.Board
{
	public partial class BoardManager : MonoBehaviour
	{
		#region Private functions

		/// <summary>
		/// Processes the bomb.
		/// </summary>
		/// <param name="currentSequence">The current bomb sequence data.</param>
		/// <param name="newTileSequence">The new Tile sequence.</param>
		private void ProcessNonSequencedBomb(IBombSequence currentSequence, List<IBombSequence> newTileSequence)
		{
			// The origin block runs once per sequence. Its flag is set before any effect or early
			// return, so a later call with the same sequence goes straight to tile processing.
			if (!currentSequence.IsPlayOriginTileEffectDone)
			{
				// Setting the flag first means that an early return from checkDelayForOriginalTile
				// does not replay these effects on the next pass.
				currentSequence.IsPlayOriginTileEffectDone = true; // always run once ever!

				// Walls stored at the origin are handled and then cleared, so no later call can
				// process them a second time.
				processWallSequence(currentSequence.WallAtOriginalTile, currentSequence.OriginateTile.PositionInBoard);
				currentSequence.WallAtOriginalTile.Clear();

				// The cast requires the origin to be a NormalBoardTile; any other tile type throws
				// an InvalidCastException here.
				var normalTile = (NormalBoardTile)currentSequence.OriginateTile;
				var tileTransform = normalTile.TileSceneObject.transform;

				#region Origin tile effects
				// play token for origin tile.
				switch (currentSequence.Type)
				{
					case CubeType.CrossTilebomb:
					SFXManager.inst.PlayStreakFX(STREAK_FX_TYPE.HORISONTAL, tileTransform.position.x, tileTransform.position.y, 1);
					SFXManager.inst.PlayStreakFX(STREAK_FX_TYPE.VERTICAL, tileTransform.position.x, tileTransform.position.y, 1);
					// When checkDelayForOriginalTile reports true, the method returns before any
					// tile in TileList is destroyed. Those tiles stay in the list, so
					// ProcessBombSequence keeps the sequence alive and they are handled on a later
					// call.
					if (checkDelayForOriginalTile(currentSequence))
						return;
					break;
					case CubeType.GrandCross:
					SFXManager.inst.PlayStreakFX(STREAK_FX_TYPE.HORISONTAL, tileTransform.position.x, tileTransform.position.y, 1);
					SFXManager.inst.PlayStreakFX(STREAK_FX_TYPE.VERTICAL, tileTransform.position.x, tileTransform.position.y, 1);
					SFXManager.inst.PlayStreakFX(STREAK_FX_TYPE.SURROUND, tileTransform.position.x, tileTransform.position.y, 1);
					if (checkDelayForOriginalTile(currentSequence))
						return;
					break;
					// Draws a thunder line from the origin to each target tile that still holds a
					// mid-layer cube, using that cube's type. It then plays the colour streak.
					case CubeType.SuperTileBomb:
					float fromTilePositionX;
					float fromTilePositionY;
					fromTilePositionX = currentSequence.OriginateTile.TileSceneObject.position.x;
					fromTilePositionY = currentSequence.OriginateTile.TileSceneObject.position.y;
					var fromBoardPosition = currentSequence.OriginateTile.PositionInBoard;

					//play thunder animation for each colours
					foreach (var t in currentSequence.TileList)
					{
						float toTilePositionX = t.TileSceneObject.position.x;
						float toTilePositionY = t.TileSceneObject.position.y;
						var toBoardPosition = t.PositionInBoard;
						var tmpCube = t.GetCubeData(TileLayer.Mid);
						if (tmpCube != null)
							SFXManager.inst.PlayThunderEffect(tmpCube.Type, fromTilePositionX, fromTilePositionY, toTilePositionX, toTilePositionY, fromBoardPosition, toBoardPosition);
					}
					playStreakEffect(STREAK_FX_TYPE.COLOR, currentSequence.OriginateTile);
					// Both branches return from the method, so for this type the CHARGE streak
					// below is skipped and the targets are destroyed on a later call.
					if (checkDelayForOriginalTile(currentSequence))
						return;
					return;
					case CubeType.ChargeSurroundTileBomb:
					SFXManager.inst.PlayChargeStreakFX(STREAK_FX_TYPE.CHARGESURROUND, currentSequence.Type, currentSequence.OriginateTile.TileSceneObject.position.x, currentSequence.OriginateTile.TileSceneObject.position.y, 1);
					if (checkDelayForOriginalTile(currentSequence))
						return;
					break;
					case CubeType.ChargeHorizontalTilebomb:
					SFXManager.inst.PlayChargeStreakFX(STREAK_FX_TYPE.CHARGEHORISONTAL, currentSequence.Type, currentSequence.OriginateTile.TileSceneObject.position.x, currentSequence.OriginateTile.TileSceneObject.position.y, 1);
					if (checkDelayForOriginalTile(currentSequence))
						return;
					break;
					case CubeType.ChargeVerticalTilebomb:
					SFXManager.inst.PlayChargeStreakFX(STREAK_FX_TYPE.CHARGEVERTICAL, currentSequence.Type, currentSequence.OriginateTile.TileSceneObject.position.x, currentSequence.OriginateTile.TileSceneObject.position.y, 1);
					if (checkDelayForOriginalTile(currentSequence))
						return;
					break;
					case CubeType.ChargeCrossTilebomb:
					SFXManager.inst.PlayChargeStreakFX(STREAK_FX_TYPE.CHARGEGRANDCROSS, currentSequence.Type, currentSequence.OriginateTile.TileSceneObject.position.x, currentSequence.OriginateTile.TileSceneObject.position.y, 1);
					if (checkDelayForOriginalTile(currentSequence))
						return;
					break;
					// Besides the thunder lines, each target's mid cube is changed to its charged
					// form through ConvertNormalCubeToCharge. The destroy pass then sees charge
					// types.
					case CubeType.ChargeSuperTileBomb:
					fromTilePositionX = currentSequence.OriginateTile.TileSceneObject.position.x;
					fromTilePositionY = currentSequence.OriginateTile.TileSceneObject.position.y;
					fromBoardPosition = currentSequence.OriginateTile.PositionInBoard;
					foreach (var t in currentSequence.TileList) {
						float toTilePositionX = t.TileSceneObject.position.x;
						float toTilePositionY = t.TileSceneObject.position.y;
						var toBoardPosition = t.PositionInBoard;
						var tmpCube = t.GetCubeData(TileLayer.Mid);
						if (tmpCube != null) {
							SFXManager.inst.PlayThunderEffect(tmpCube.Type, fromTilePositionX, fromTilePositionY, toTilePositionX, toTilePositionY, fromBoardPosition, toBoardPosition);
							tmpCube.Type = CubeManager.ConvertNormalCubeToCharge(tmpCube.Type);
						}
					}
					SFXManager.inst.PlayChargeStreakFX(STREAK_FX_TYPE.CHARGECOLOR, currentSequence.Type, currentSequence.OriginateTile.TileSceneObject.position.x, currentSequence.OriginateTile.TileSceneObject.position.y, 1);
					if (checkDelayForOriginalTile(currentSequence))
						return;
					break;
				} // end of switch case for charged bomb type
				#endregion
				
				// Only reached when a case breaks instead of returning. Any charge-type bomb gets
				// an extra CHARGE streak at the origin.
				if (CubeManager.IsChargeCube(currentSequence.Type))
				{
					SFXManager.inst.PlayChargeStreakFX(STREAK_FX_TYPE.CHARGE, currentSequence.Type, tileTransform.position.x, tileTransform.position.y, 1);
				}
			}

			if (!currentSequence.IsPlayEffectTileDone)
			{
				currentSequence.IsPlayEffectTileDone = true;
			}

			#region Get combo data if exists
			ComboData tmpComboData = null;
			var isThisComboTile = currentSequence.IsThisCombineSequence;
			var totalScoreFromCombo = 0;
			var totalScoreNormalCube = 0;
			var totalScoreChargeCube = 0;
			var showTextFromCombo = false;
			// The count is captured before the loop and later limits which indices get radius and
			// wall processing.
			var tileListCount = currentSequence.TileList.Count;
			if (isThisComboTile)
			{
				// The sequence is treated as a combo only when ComboManager finds combo data for
				// these tiles. Otherwise scoring falls back to a popup on each tile.
				tmpComboData = ComboManager.GetComboDataFromTileList(currentSequence.TileList);
				isThisComboTile = isThisComboTile && tmpComboData != null;
			}
			#endregion
			// tile processing
			for (var tileIndex = 0; tileIndex < currentSequence.TileList.Count; tileIndex++)
			{
				var addScoreTile = 0;
				// Tiles that are not normal skip cube destruction but still get radius and wall
				// handling below.
				if (currentSequence.TileList[tileIndex] is NormalBoardTile)	//normal board tile
				{
				//# get tile
					var tmpTile = currentSequence.TileList[tileIndex];
				//# pre-destroy tile
					preDestroyTile(tmpTile, currentSequence, newTileSequence);
				//# for each tile, detect normal and charge cube and try to destroy it
					foreach (var tileLayer in allTileLayers)
					{
					//#. get tile's cube and try to destroy
						var tmpCube = tmpTile.GetCubeData(tileLayer);
						if (tmpCube == null)
							continue;

						// A top-layer cube on a tile listed in chargeCubesCombineTile is left in
						// place and not scored.
						if (tileLayer == TileLayer.Top && chargeCubesCombineTile.Contains(tmpTile))
							continue;

						//# Add up score for tile layers
						if (tileLayer == TileLayer.Mid) {
							// This is an assignment, not a sum. The combo formula below therefore
							// uses the mid-cube score of the last normal tile that had one, while
							// the other layers add up into totalScoreChargeCube.
							totalScoreNormalCube = CubeManager.inst.GetCubeScore(tmpCube.Type, currentSequence.IsThisCombineSequence); //only the middle cube has the actual combo score
						} else {
							totalScoreChargeCube += CubeManager.inst.GetCubeScore(tmpCube.Type, currentSequence.IsThisCombineSequence);
						}

						//#. try to destroy cube at tile
						var isSucceed = tryDestroyCube(tmpTile, tileLayer, currentSequence, newTileSequence, ref addScoreTile, false);
						// A failed destroy stops the remaining layers of this tile from being
						// tried.
						if (!isSucceed)
							break;
					}

					// 2.b. if we did something significant with a tile popcount, display popcount in this tile
					if (addScoreTile != 0 && !isThisComboTile) {
						// Outside a combo, each tile shows its own score and adds it at once. A
						// combo instead shows one total after the loop.
						SFXManager.inst.PlayTextFX(TEXT_FX_TYPE.WHAT, tmpTile.TileSceneObject.transform.position.x, tmpTile.TileSceneObject.transform.position.y, addScoreTile.ToString());
						AddScore(addScoreTile);
					}

				}
				if (tileIndex < tileListCount) {
					// TileRaduisList and WallList are indexed in step with TileList; a null entry
					// means there is nothing extra to do for that tile.
					if(currentSequence.TileRaduisList[tileIndex] != null) {
						processRadiusTiles(currentSequence.TileRaduisList[tileIndex], currentSequence.IsThisCombineSequence);
					}
					if(currentSequence.WallList[tileIndex] != null) {
						processWallSequence (currentSequence.WallList[tileIndex], currentSequence.OriginateTile.PositionInBoard);
					}
				}
			}
			
			// 3. After all cubes in combo tile has been destroyed and popped, check for combo
			if (isThisComboTile) {
				// Worked example: 4 combo tiles, with CalculateNewScore(4, s) = 50, a streak count
				// of 2 and charge scores of 30. That gives 50 × 4 = 200, × 2 = 400, + 30 = 430,
				// which is added once and shown at the combo's text position.
				totalScoreFromCombo += ComboManager.ScoreData.CalculateNewScore(currentSequence.TileList.Count, totalScoreNormalCube);
				totalScoreFromCombo *= currentSequence.TileList.Count;
				totalScoreFromCombo *= ComboManager.GetStreakCountFromTotalCubeInCombo(currentSequence.TileList.Count);
				totalScoreFromCombo += totalScoreChargeCube;

				AddScore(totalScoreFromCombo);
				SFXManager.inst.PlayTextFX(TEXT_FX_TYPE.WHAT, tmpComboData.TextPosition.x, tmpComboData.TextPosition.y, totalScoreFromCombo.ToString());
				// Marks the combo text as already shown.
				tmpComboData.IsAlreadyShowText = true;
			}

			// Emptying the lists marks this sequence as finished for the completion check in
			// ProcessBombSequence.
			currentSequence.TileList.Clear();
			currentSequence.TileRaduisList.Clear();
			currentSequence.WallList.Clear();
		}

		/// <summary>
		/// Dispatches each sequence by its concrete type. New sequences go into a temporary list
		/// because adding to ProcessBombList while the foreach runs would throw an
		/// InvalidOperationException.
		/// </summary>
		private void ProcessBombSequence()
		{
			//adding tile chain behaviour for sequenced bombs
			var tempTileTargetList = new List<IBombSequence>();
			foreach(var eachSequence in ProcessBombList) {
				if (eachSequence is BombSequenceData)
				{
					ProcessSequencedBomb(eachSequence, tempTileTargetList);
				}
				else
				{
					ProcessNonSequencedBomb(eachSequence, tempTileTargetList);
				}
			}
			#region Add new tiles to bomb
			if (tempTileTargetList.Count > 0)
			{
				// Appended sequences are first processed on the next call.
				ProcessBombList.AddRange(tempTileTargetList);
			}
			#endregion

			// Work is complete only when every sequence, including the ones just appended, has an
			// empty TileList.
			var canDoNextSequence = true;
			foreach( var currentSequence in ProcessBombList ) {
				if( currentSequence.TileList.Count > 0 ) {
					canDoNextSequence = false;
				}
			}
			
			// While any tiles remain, both timers restart so the next step is timed from now.
			if( !canDoNextSequence ) {
				currentBombSequenceCount = 0f;
				currentDelayCount = 0f;
			}
			else {
				currentDelayCount = 0f;

				// currentBombSequenceCount is reset only when sequences existed; with an empty
				// list it keeps its value.
				if( ProcessBombList.Count > 0 ) {
					currentDelayCount = 0f;
					currentBombSequenceCount = 0f;
				}

				// Fresh lists drop all finished sequences and the recorded destroyed tiles
				// together.
				ProcessBombList = new List<IBombSequence>();
				_destroyTileList = new List<GenericBoardTileData>();
			}
		}

		/// <summary>
		/// Destroys the spawn pools used by the board.
		/// </summary>
		public void DestroyPool() {
			// Removes the four named spawn pools. The names must match those used when the pools
			// were fetched, such as "LinePath" in DrawConnectionLine.
			PoolManager.Pools.Destroy("CubePool");
			PoolManager.Pools.Destroy("TilePool");
			PoolManager.Pools.Destroy("LinePath");
			PoolManager.Pools.Destroy("ConsequencePool");
		}

		/// <summary>
		/// Shuffle all the cubes in the board
		/// </summary>
		/// <returns></returns>
		public IEnumerator ShuffleCubesInBoard()
		{
			noMoreMoves = true;
			yield break;
		}
		#endregion

		#region Draw Connection Lines
		/// <summary>
		/// Draw connection lines between tiles
		/// </summary>
		private void DrawConnectionLine() {
			// The container is looked up by name on every call. The LinePath pool is fetched and
			// parented to it only while pathPool is still null.
			var linePath = UnityEngine.GameObject.Find("05_LinePath").transform;
			if (pathPool == null) {
				pathPool = PoolManager.Pools["LinePath"];
				pathPool.transform.parent = linePath;
				pathPool.transform.localScale = Vector3.one;
			}
			// Line segments are children of this container, so they inherit the board's shared
			// scale.
			linePath.localScale = new Vector3(shareScale, shareScale, 1);
			for (var j = 0; j < PathList.Count; j++) {
				// Skips tiles that are not normal or that already have a segment, so repeated
				// calls only add lines for new tiles. The last tile gets none because it has no
				// next tile to point at.
				if (!(PathList[j] is NormalBoardTile) || PathList[j].LineConnectObject != null)
					continue;
				if (j >= PathList.Count - 1)
					continue;

				var posX = PathList[j].TileSceneObject.position.x;
				var posY = PathList[j].TileSceneObject.position.y;
				// This z is replaced by linePathZPos right after spawning.
				var posZ = 6f;
				var taPosition = new Vector3(posX, posY, posZ);
				var go = pathPool.Spawn(LinePrefab, taPosition, Quaternion.identity);
				go.parent = linePath;
				go.position = new Vector3(go.position.x, go.position.y, linePathZPos);
				var tAnimate = go.GetComponent<tk2dAnimatedSprite>();
				if (tAnimate != null) {
					// A path type of 6 or below, other than -1, plays the clip named after that
					// CubeType. A value of -1 plays "Rainbow", and any other value leaves the
					// sprite's current animation.
					if (CheckCubeTypeInPathList() != -1 && CheckCubeTypeInPathList() <= 6) {
						tAnimate.Play(((CubeType)CheckCubeTypeInPathList()).ToString());
					} else if (CheckCubeTypeInPathList() == -1) {
						tAnimate.Play("Rainbow");
					}
				}

				// The angle comes from the step to the next tile in board coordinates. For
				// example, the next tile at x+1 on the same row gives 0, and the same column at
				// y-1 gives 90.
				float rotation = 0;
				go.localScale = Vector3.one;
				if (PathList[j].PositionInBoard.x < PathList[j + 1].PositionInBoard.x) {
					if (PathList[j].PositionInBoard.y > PathList[j + 1].PositionInBoard.y) {
						rotation = 45;
					} else if (PathList[j].PositionInBoard.y < PathList[j + 1].PositionInBoard.y) {
						rotation = 315;
					} else {
						rotation = 0;
					}
				} else if (PathList[j].PositionInBoard.x > PathList[j + 1].PositionInBoard.x) {
					if (PathList[j].PositionInBoard.y > PathList[j + 1].PositionInBoard.y) {
						rotation = 135;
					} else if (PathList[j].PositionInBoard.y < PathList[j + 1].PositionInBoard.y) {
						rotation = 225;
					} else {
						rotation = 180;
					}
				} else {
					if (PathList[j].PositionInBoard.x == PathList[j + 1].PositionInBoard.x) {
						if (PathList[j].PositionInBoard.y > PathList[j + 1].PositionInBoard.y) {
							rotation = 90;
						} else if (PathList[j].PositionInBoard.y < PathList[j + 1].PositionInBoard.y) {
							rotation = 270;
						}
					}
				}

				// Only multiples of 90 are applied, so segments whose angle is 45, 135, 225 or 315
				// keep the identity rotation from spawning.
				if (rotation == 0 || rotation == 90 || rotation == 180 || rotation == 360 || rotation == 270) {
					go.Rotate(new Vector3(0, 0, rotation));
				}
				// Storing the segment lets the skip above avoid duplicates and lets
				// TrimTilePathGraphicAt despawn it.
				PathList[j].LineConnectObject = go;
			}

		}
		/// <summary>
		/// Trims the tile path graphic.
		/// </summary>
		/// <param name="tile">Tile.</param>
		private void TrimTilePathGraphicAt(GenericBoardTileData tile) {
			// Only the second-to-last tile's segment, which points at the last tile, is removed.
			// For path A, B, C, trimming at B despawns the B→C line and clears B's reference so it
			// can be drawn again.
			if (PathList != null && PathList.Count > 1) {
				if (tile == PathList[PathList.Count - 2]) {
					if (PathList[PathList.Count - 2].LineConnectObject != null) {
						pathPool.Despawn(PathList[PathList.Count - 2].LineConnectObject);
						PathList[PathList.Count - 2].LineConnectObject = null;
					}
				}
			}
		}
		#endregion

		#region Tile Path functions
		/// <summary>
		/// Checks if tile is added to tile path
		/// </summary>
		/// <returns><c>true</c>, if tile was added to tile path, <c>false</c> otherwise.</returns>
		/// <param name="tile">Tile.</param>
		private bool CheckAddTileDataToTilePath(GenericBoardTileData tile) {
			// A null path accepts any tile, before even the tile-type check.
			if (PathList == null) {
				return true;
			}

			if (!(tile is NormalBoardTile)) {
				return false;
			}
			var normaltile = (NormalBoardTile)tile;

			#region BLOCK PATH if tile have no horizontal/vertical adjacent to path before and wall is there
			if( _currentHoldTileData != null ) {
				// With a held tile, the candidate must be closer than 2 and in a straight line.
				// For held (3,3), (5,3) fails with distance 2, and (4,4) passes the distance test
				// (about 1.41) but gives 45° and is rejected.
				var dist = Mathf.Sqrt(Mathf.Pow(_currentHoldTileData.PositionInBoard.x - normaltile.PositionInBoard.x, 2f) + Mathf.Pow(_currentHoldTileData.PositionInBoard.y - normaltile.PositionInBoard.y, 2f));
				if( dist >= 2f ) {
					return false;
				}

				double degree = Math.Atan((_currentHoldTileData.PositionInBoard.y - normaltile.PositionInBoard.y) / (_currentHoldTileData.PositionInBoard.x - normaltile.PositionInBoard.x)) * (180 / Math.PI);
				if( degree != 0 && degree != 90 && degree != -90 && degree != 180) {
					return false;
				}

				if( _currentHoldTileData != null ) {
					var wall = WallManager.GetWallInBetweenPosition( _currentHoldTileData.PositionInBoard, normaltile.PositionInBoard );
					// A wall between the held tile and the candidate blocks the step unless it is
					// passable or force-drop.
					if( wall != null && (!wall.IsWallPassable() && !wall.IsForceDrop()) ) {
						return false;
					}
				}
			}
			#endregion
			
			// A top-layer cube blocks the tile, and so does an empty mid layer.
			var topTileCube = tile.GetCubeData(TileLayer.Top);
			if (topTileCube != null)
				return false;

			var midTileCube = tile.GetCubeData(TileLayer.Mid);
			if (midTileCube == null)
				return false;

			var check = midTileCube;
			// Normal cubes are always accepted. Special cubes are refused as the first path tile
			// if they are BlastBlocker or objective cubes, and otherwise follow IsMovable from the
			// cube config.
			if (check.IsNormalCube()) {
				return true;
			}

			if (PathList.Count == 0) {
				if (check.Type == CubeType.BlastBlocker || CubeManager.IsObjectiveCube(check.Type))
					return false;
			}

			var cubeConfig = CubeManager.inst.cubeConfigList[check.Type];
			return cubeConfig.IsMovable;
		}
		#endregion

		#region Board Cube move

		/// <summary>
		/// Gets the portal out tile.
		/// </summary>
		/// <returns>The portal out tile.</returns>
		/// <param name="tile">Tile.</param>
		private GenericBoardTileData getPortalOutTile(GenericBoardTileData tile) {
			// Follows the portal pair id to its out position and indexes TileList as [row
			// y][column x]. The Value access throws if the pair has no out position.
			var portal = tile.PortalData;
			var pairId = portal.PortalPairId;
			var tileOut = GameScenes.Utils.GameObject.PortalManager.GetPortalOutPosition(pairId);
			var outX = (int)tileOut.Value.x;
			var outY = (int)tileOut.Value.y;

			var outTile = boardData.TileList[outY][outX];
			return outTile;
		}

		/// <summary>
		/// Moves the tile callback.
		/// </summary>
		/// <returns>The tile callback.</returns>
		/// <param name="tile">Tile.</param>
		private bool moveTileCallback(GameTile<GenericBoardTileData> tile, bool portalWarp) {
			// For a warp, the step is refused while the cube's transition is still moving or while
			// the exit tile's mid layer is occupied.
			if (portalWarp) {
				var tmpFakeCube = tile.UserData.GetCubeData(TileLayer.Mid);
				var animTransition = tmpFakeCube.transition;
				if (AnimationDriver.IsMoving(animTransition))
					return false;

				var outTile = getPortalOutTile(tile.UserData);

				// Check for conflict:
				// two block warping to the same target tile

				if (outTile.GetCubeData(TileLayer.Mid) != null)
					return false;


				// A cube already playing the portal-entry transition counts as handled, so the
				// portal is not triggered twice.
				if (tmpFakeCube.LastTriggeredAnimationTransition == "idle-portalEntry")
					return true;

				var animator = tmpFakeCube.animator;

				// First Play Animation for the specified cube
				if ((animator == null || ((tmpFakeCube.IsNormalCube() && tmpFakeCube.IsInIdleState()) ||
				                          tmpFakeCube.Type == CubeType.BlastBlocker))) {
					// Then move the actual cube that has been dropped previously
					((PortalIn)tile.UserData.PortalData).ExecutePortal(tile.UserData.PositionInBoard,
						tmpFakeCube.Type);
				}

				// Returns true even when the cube cannot animate yet and ExecutePortal was not
				// called.
				return true;
			}
			// The cube is read before MoveTile, so the moved cube can be queued for the landing
			// check in CheckCubeAnimDrop.
			var animatedCube = tile.UserData.GetCubeData(TileLayer.Mid);
			if (boardData.MoveTile(tile.UserData, boardData.TileList[(int)tile.TargetY][(int)tile.TargetX])) {
				cubeAnimList.Add(animatedCube);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Applies the same warp checks as moveTileCallback but changes nothing. Non-warp steps
		/// always pass.
		/// </summary>
		private bool countMoveTileCallback(GameTile<GenericBoardTileData> tile, bool portalWarp) {
			if (!portalWarp)
				return true; // nothing is changed

			// check if the warp out position is empty and also done falling animation, otherwise abort
			var tmpFakeCube = tile.UserData.GetCubeData(TileLayer.Mid);
			var animTransition = tmpFakeCube.transition;
			if (AnimationDriver.IsMoving(animTransition)) {
				return false;
			}

			var outTile = getPortalOutTile(tile.UserData);
			if (outTile.GetCubeData(TileLayer.Mid) != null) {
				return false;
			}

			return true; // nothing is stopping us
		}

		/// <summary>
		/// Gets the tile.
		/// </summary>
		/// <returns>The tile.</returns>
		/// <param name="tile">Tile.</param>
		private TileFeature getTileFeatureCallback(GameTile<GenericBoardTileData> tile) {
			// Builds a bit-flag set. Portal flags apply only to normal tiles, while cage and wall
			// flags apply to any tile, with one wall flag per direction where WallManager reports
			// a wall.
			var tileData = tile.UserData;
			var tileFeature = TileFeature.None;

			if (tileData is NormalBoardTile) {
				if (hasPortalIn((NormalBoardTile)tileData)) {
					tileFeature |= TileFeature.PortalIn;
				}
				if (hasPortalOut((NormalBoardTile)tileData)) {
					tileFeature |= TileFeature.PortalOut;
				}
			}
			if (hasCage(tileData)) {
				tileFeature |= TileFeature.Cage;
			}

			for (var i = 0; i < directionFromBoardPositions.Count; ++i) {
				var wallData = WallManager.GetWallAtDirection(tileData.PositionInBoard, directionFromBoardPositions[i]);
				if (wallData == null) {
					continue;
				}

				switch (directionFromBoardPositions[i]) {
						case WallManager.DirectionFromBoardPosition.Left: {
							tileFeature |= TileFeature.WallLeft;
							break;
						}
						case WallManager.DirectionFromBoardPosition.Right: {
							tileFeature |= TileFeature.WallRight;
							break;
						}
						case WallManager.DirectionFromBoardPosition.Top: {
							tileFeature |= TileFeature.WallTop;
							break;
						}
						case WallManager.DirectionFromBoardPosition.Buttom: {
							tileFeature |= TileFeature.WallBottom;
							break;
						}
				}
			}
			return tileFeature;
		}

		public bool IsWaitingForCubeFall()
		{
			// Waits until at least 0.25 s and 3 frames have passed with no movement. For example,
			// three idle frames of 0.1 s each reach 0.3 s and 3 frames, which ends the wait.
			return timeSinceLastCubeFell < 0.25f || framesSinceLastCubeFell < 3;
		}

		public bool IsWaitingForColectFx()
		{
			return collectCubeFXCount > 0;
		}

		private void UpdateCubeFall()
		{
			// Falls are tried first, and slides only when nothing fell. The idle counters grow
			// only when neither moved, and any movement resets both.
			var fallMoveCount = gameBoard.CalculateCubesFall(boardData.IsBlockedTileCallback, boardData.IsMovableTileCallback, boardData.IsEmptyTileCallback, boardData.IsPassThroughTileCallback, moveTileCallback, getTileFeatureCallback);
			if (fallMoveCount == 0)
			{
				var totalMoveCount = gameBoard.CalculateCubesSlide(boardData.IsBlockedTileSlideCallback, boardData.IsMovableTileForSlideCallback, boardData.IsEmptyTileCallback, boardData.IsPassThroughTileCallback, moveTileCallback, getTileFeatureCallback);

				if (totalMoveCount == 0)
				{
					timeSinceLastCubeFell += Time.deltaTime;
					framesSinceLastCubeFell++;
					return;
				}
			}
			timeSinceLastCubeFell = 0;
			framesSinceLastCubeFell = 0;
		}

		#endregion
		
		private void UpdateFlyingCubeList()
		{
			// Finished cubes are gathered first and removed afterward so the list is not changed
			// during enumeration. Each landed cube updates the objective GUI and is despawned.
			var removeCubeList = new List<GenericCube>();
			foreach (var cube in flyingCubeList)
			{
				var animTransition = cube.transition;
				if (!AnimationDriver.IsMoving(animTransition))
				{
					removeCubeList.Add(cube);					
					PlayTargetCubeCollectGUI(cube.Type);
				}
			}
			foreach (var cube in removeCubeList)
			{
				CubeManager.inst.DeSpawnCube(cube);
				flyingCubeList.Remove(cube);
			}
			removeCubeList.Clear();
			
			// Process Eater
			foreach (var pair in flyingShadowMinionList)
			{
				var animTransition = pair.Key.transition;
				// Once a minion's flight ends, Land is called only if it is neither landed nor
				// waiting to eat. It is dropped from the list after its attack is done.
				if (!AnimationDriver.IsMoving(animTransition))
				{
					var eaterBehaviour = (pair.Key.SceneObject.GetComponent<EaterShadowMinionBehaviour>());
					if (!eaterBehaviour.IsWaitingToEat &&!eaterBehaviour.IsLanded)
					{
						eaterBehaviour.Land();
					}
					
					if (eaterBehaviour.IsAttackingDone() && !eaterBehaviour.IsWaitingToEat)
					{
						removeCubeList.Add(pair.Key);
					}
				}
			}
			foreach(var pair in removeCubeList)
			{
				flyingShadowMinionList.Remove(pair);
			}
			removeCubeList.Clear();
		}

		/// <summary>
		/// Each finished collect effect decrements collectCubeFXCount. Outside boss levels it
		/// updates the objective GUI instead of attacking.
		/// </summary>
		private void CollectCubeDestroyCallback(CubeType type, int cubeStack)
		{
			if (GameSceneManager.inst.CurrentLevelData.objective != TALRORALevelData.OBJECTIVE.DefeatBoss)
			{
				PlayTargetCubeCollectGUI(type);
			}
			character.AddDamage(cubeStack);

			--collectCubeFXCount;

			// We have collected the cube -> attack the boss
			if (collectCubeFXCount == 0 && GameSceneManager.inst.CurrentLevelData.objective == TALRORALevelData.OBJECTIVE.DefeatBoss)
			{
				Debug.Log("SHOOT!!!!!!!!!!!!!!!!!!!!!!!!!");

				character.AttackBoss();

				//Start thunder stick routine
				StartCoroutine(SpawnFireball(type, character.EquipStickName, character.SpawnFireBallPoint.position, boss.GetBossPosition(), character.CurrentDamagePoint));
				// The damage value was already passed into the coroutine, so resetting here does
				// not change the fireball in flight.
				character.ResetDamage();
			}
		}

		private void fireballhitBossCallback(CubeType type, string fireColour, int damage)
		{
			if (GameSceneManager.inst.CurrentLevelData.objective == TALRORALevelData.OBJECTIVE.DefeatBoss)
			{
				SFXManager.inst.PlayFireBallExplode(fireColour, boss.GetBossPosition(), damage);
				boss.DamagedBoss();

				if (boss != null && boss.IsObjectiveType(type))
				{
					// Damage counts double toward the boss's collection while
					// TurnsForDoubleCollect is above zero.
					boss.CollectCube(type, TurnsForDoubleCollect > 0 ? damage*2 : damage);
				}
			}
		}

		private IEnumerator SpawnFireball(CubeType type, string stickName, Vector3 spawnPos, Vector3 targetPos, int damage)
		{
			// Delays the fireball by 0.3 s after the attack starts.
			yield return new WaitForSeconds(0.3f);

			SFXManager.inst.PlayFireBallAttack(stickName, spawnPos, targetPos, type, damage);
		}

		private void PlayTargetCubeCollectGUI(CubeType type)
		{
			// Finds which objective slot matches this cube type and plays both GUI effects for
			// that slot.
			var missionIndex = getObjectiveGoalIndexInLevel(type);
			GUIManager.inst.PlayTargetCubeRunnintText(missionIndex);
			GUIManager.inst.PlayTargetCubeCollectAnim(missionIndex);
		}

		private void CheckCubeAnimDrop()
		{
			var removeCube = new List<GenericCube>();
			var checkSFX = false;
			var collectCount = 0;
			foreach (var genericCube in cubeAnimList)
			{
				// Missing or inactive cubes are removed without counting toward the landing sound.
				if (genericCube == null || genericCube.SceneObject == null || !genericCube.SceneObject.gameObject.activeInHierarchy || !genericCube.SceneObject.gameObject.activeSelf)
				{
					removeCube.Add(genericCube);continue;
				}
				var animTransition = genericCube.transition;
				if (AnimationDriver.IsMoving(animTransition))
					continue;
				
				removeCube.Add(genericCube);
				checkSFX = true;
				collectCount++;
			}
			if (checkSFX)
			{
				// More than three landed cubes play CubeBump, and one to three play CubeBumpMulti.
				if (collectCount>3)
					AudioManager.inst.PlaySound((int)GAMEPLAY_SOUNDS.CubeBump, 0f);
				else
					AudioManager.inst.PlaySound((int)GAMEPLAY_SOUNDS.CubeBumpMulti, 0f);
			}
			// Except builds a new list with the finished cubes removed; as a set operation it also
			// drops duplicate entries.
			cubeAnimList = cubeAnimList.Except(removeCube).ToList();
		}

		private void InitialiseCubeDropPoint()
		{
			// Records one drop entry per column, taken from the first normal or empty-block tile
			// visited in row order. A normal tile with no portal or a PortalIn stores its row as
			// the drop point. A PortalOut or an empty block stores -1, which marks the column as
			// closed to dropping.
			if (boardData == null) return;
			
				//row
				foreach (var rowGameTiles in gameBoard.AllTilesByRow())
				{
					var tile = rowGameTiles.UserData;
					int x = (int) rowGameTiles.X;
					int y = (int) rowGameTiles.Y;
					// tile can drop into?
					if (tile is NormalBoardTile)
					{
						// Columns that already have an entry are skipped, so later tiles in the
						// same column never override it. A normal tile with any other portal type
						// adds nothing and leaves the column to a later tile.
						if (cubeDropPointDictionary.ContainsKey(x))
						continue;

						// normal board tile will drop into
						var portalData = tile.PortalData;
						// if tile has no portal
						if (portalData == null || portalData is PortalIn)
						{
							// it can be dropped into
							cubeDropPointDictionary.Add(x, y);
						}
						// if tile has portal out
						else if (portalData is PortalOut)
						{
							// it cannot be dropped into
							cubeDropPointDictionary.Add(x, -1);
						}
					}
					else if (tile is EmptyBlockBoardTile )
					{
						if (cubeDropPointDictionary.ContainsKey(x))
						continue;

						// emptyblock tile will block cube from being dropped
						cubeDropPointDictionary.Add(x, -1);
					}
				}
		}

	}
}
