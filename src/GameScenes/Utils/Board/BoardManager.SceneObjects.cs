/*
 * Builds the scene objects for the board and keeps them in step with the board data.
 * GenerateBoardTranformInScene spawns pooled tile, mask and portal objects and scans the board
 * bounds before CenterBoard runs; GenerateAllCubeTranformInScene then places the cube, bomb and
 * consequence layers with the same shareScale and offsets. Per-tile updates drive idle animations,
 * sprite visibility, cube destroy messages and portal warps. A warp passes from
 * updatePortalMessage into boardMessageData and is finished by ProcessBoardManagerMessage, which
 * keeps a message pending while handlePortalWarpInMessage returns false. ProcessTargetCube adds
 * collected cubes to GameTarget, and ProcessMoveCompensation turns the moves left into bomb spawns
 * and score.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameScenes.Data;
using GameScenes.Data.Board;
using GameScenes.Data.GameObject;
using GameScenes.Data.GameObject.Cubes;
using GameScenes.Data.GameObject.Portal;
using GameScenes.Utils.GameObject;
using PathologicalGames;
using Action = System.Action;
using Vector3 = UnityEngine.Vector3;

namespace GameScenes.Utils.Board
{
	public partial class BoardManager : MonoBehaviour
	{
		/// <summary>
		/// On DropToBottom levels that have a drop target, picks a random column with a drop point
		/// and takes the tile at that column's drop row. It draws again until the tile has no Top
		/// cube, then puts ObjectiveGem1 in its Mid layer and registers the gem with
		/// DropControlUtil for that column.
		/// </summary>
		private void ReplaceBeachBall()
		{
			int objectiveCubeCount = 0;
			foreach (GameTile<GenericBoardTileData> gameTile in gameBoard.AllTilesByRow())
			{
				GenericBoardTileData userData = gameTile.UserData;
				if (!(userData is NormalBoardTile))
					continue;

				if (userData.GetCubeData(TileLayer.Mid) != null && CubeManager.IsObjectiveCube(userData.GetCubeData(TileLayer.Mid).Type))
					objectiveCubeCount++;
			}

			if (GameSceneManager.inst.CurrentLevelData.objective != TALRORALevelData.OBJECTIVE.DropToBottom || !GameSceneManager.inst.CurrentLevelData.IsHasDropTargetObject())
				return;

			UnityEngine.Random.seed = DateTime.Now.Second;
			GenericBoardTileData newData = new EmptyBlockBoardTile();
			while (true)
			{
				// rand.Next(0, 9) gives columns 0 to 8. A column missing from
				// cubeDropPointDictionary or mapped to -1 is drawn again. For example, if column 3
				// maps to row 0, drawing 3 selects TileList[0][3].
				int randomNum = rand.Next(0, 9);

				if (!cubeDropPointDictionary.ContainsKey(randomNum) || cubeDropPointDictionary[randomNum] == -1)
					continue;

				int index = cubeDropPointDictionary[randomNum];
				// TileList is indexed [row][column], so the dictionary value is the row and the
				// drawn number is the column.
				newData = boardData.TileList[index][randomNum];

				if (newData.GetCubeData(TileLayer.Top) == null)
					break;
			}

			// Any Mid cube is despawned first, so the gem replaces it instead of being spawned
			// over it.
			if (newData.GetCubeData(TileLayer.Mid) != null)
				CubeManager.inst.DeSpawnCube(newData.GetCubeData(TileLayer.Mid));

			CubeManager.inst.SpawnCubeInTile(CubeType.ObjectiveGem1, newData);
			DropControlUtil.AddSpawnControlCube(CubeType.ObjectiveGem1, (int)newData.PositionInBoard.x);
		}

		/// <summary>
		/// Records, for each column, the Y of the first NormalBoardTile that
		/// AllTilesByRowFromBottom yields. The ContainsKey check makes the first one met win; tiles
		/// later in the iteration never overwrite it.
		/// </summary>
		private void InitialiseCubeButtomPoint()
		{
			if (boardData == null)
				return;

			foreach (GameTile<GenericBoardTileData> gameTile in gameBoard.AllTilesByRowFromBottom())
			{
				GenericBoardTileData userData = gameTile.UserData;
				if (!(userData is NormalBoardTile))
					continue;

				if (!cubeButtomPointDictionary.ContainsKey((int)gameTile.X))
					cubeButtomPointDictionary.Add((int)gameTile.X, (int)gameTile.Y);
			}
		}

		/// <summary>
		/// Handles an objective cube that reaches an ObjectiveBoardTile with no portal. The sprite
		/// slides to y -60 over 0.5 seconds, and the coroutine despawns it after the same 0.5
		/// seconds. The Mid layer is cleared at once, so the board treats the tile as empty while
		/// the sprite is still moving.
		/// </summary>
		private void UpdateObjectiveGem(GenericBoardTileData tile)
		{
			GenericCube cubeData = tile.GetCubeData(TileLayer.Mid);

			if (cubeData == null || !CubeManager.IsObjectiveCube(cubeData.Type) || tile.PortalData != null || !(tile is ObjectiveBoardTile))
				return;

			Transition transition = cubeData.transition;
			Vector3 targetPos = new Vector3(tile.PositionInScene.x, -60f, tile.PositionInScene.z + 5f);
			AnimationDriver.SetupMovingSprite(transition, targetPos, 0.5f, MathUtils.EaseInSine);
			// The lowercased cube type name is matched against lowercased TARGET_TYPE names in
			// ReachButtomObject. A cube type with no TARGET_TYPE of the same name adds to no
			// target.
			StartCoroutine(ReachButtomObject(cubeData, cubeData.Type.ToString().ToLowerInvariant()));
			tile.SetCubeData(TileLayer.Mid, null);
			currentBeachballCount = 0f;
		}

		/// <summary>
		/// Calls tile.Update, then leaves a moving cube alone. A resting cube goes back to
		/// ActiveIdle unless one of the conditions below holds.
		/// </summary>
		private void updateCubeIdleTransition(GenericBoardTileData tile)
		{
			GenericCube cubeData = tile.GetCubeData(TileLayer.Mid);

			if (cubeData == null || cubeData.SceneObject == null)
				return;

			tile.Update();

			Transition transition = cubeData.transition;
			if (AnimationDriver.IsMoving(transition))
				return;

			// Cubes are not reset in these cases: the cube is the one being held, it last played
			// the portal-entry or move transition, it is a normal cube that cannot go idle yet, or
			// it is already idle for all states.
			if (cubeData != _currentHoldCubeData && cubeData.LastTriggeredAnimationTransition != "idle-portalEntry" &&
			    cubeData.LastTriggeredAnimationTransition != "move" && (!cubeData.IsNormalCube() || cubeData.CanTransitionToIdle()) && !cubeData.IsInIdleStateForAll())
				cubeData.SetGameobjectMainState(ObjectState.ActiveIdle, this);
		}

		/// <summary>
		/// Reads WarpOut messages from the tile's portal. In each message, Data[1] is the portal id
		/// and Data[3] is the cube type. A successful warp appends PortalManager's output,
		/// including the WarpIn message, to boardMessageData for ProcessBoardManagerMessage to
		/// finish later.
		/// </summary>
		private void updatePortalMessage(GenericBoardTileData tile)
		{
			if (tile.PortalData == null)
				return;

			GenericCube cubeData = tile.GetCubeData(TileLayer.Mid);
			List<MessageData> outputMessageList = tile.PortalData.OutputMessageList;

			foreach (MessageData messageData in outputMessageList)
			{
				if (messageData.EventType == (int)GenericPortal.PortalEventType.WarpOut)
				{
					List<object> data = messageData.Data;
					var portalId = Convert.ToInt32(data[1]);
					var cubeType = (CubeType)(int)data[3];

					if (PortalManager.GetPortalOutPosition(portalId).HasValue && PortalManager.WarpCubeOut(boardData.TileList, portalId, cubeType))
					{
						boardMessageData.AddRange(PortalManager.OutputMessageList);
						((PortalIn)tile.PortalData).PlayEntryAnimation();
						cubeData.ResetGameObjectStateToIdle();

						if (cubeData.IsNormalCube() || cubeData.Type == CubeType.BlastBlocker)
							cubeData.TriggerAnimationTransition("idle-portalEntry");
					}

					// PortalManager's messages are cleared after every WarpOut, whether or not the
					// warp succeeded, so the next message starts from an empty list.
					PortalManager.ClearMessageData();
				}
			}

			// Clearing the portal's output list stops the same WarpOut from being handled again on
			// the next update.
			tile.PortalData.OutputMessageList.Clear();
		}

		/// <summary>
		/// Applies DirectDestroyCube messages from the cubes on every layer of the tile. Any other
		/// event type in the list is ignored here.
		/// </summary>
		private void updateCubeMessage(NormalBoardTile tile)
		{
			foreach (TileLayer layer in allTileLayers)
			{
				GenericCube cubeData = tile.GetCubeData(layer);

				if (cubeData == null)
					continue;

				List<MessageData> outputMessageList = cubeData.OutputMessageList;

				if (outputMessageList == null)
					continue;

				foreach (MessageData messageData in outputMessageList)
				{
					// The cube is read again for each message because destroyCubeInBoardTile can
					// empty the layer. Once the layer is empty, the remaining messages for that
					// layer are skipped.
					cubeData = tile.GetCubeData(layer);

					if (cubeData == null)
						break;

					GenericCube cube;

					switch (messageData.EventType)
					{
						case (int)GenericCube.CubeEventType.DirectDestroyCube:
							if (cubeData.IsStandardBlockerTile())
							{
								playCubeBreakEffect(tile);
								// For standard blockers the break effect plays first, and the
								// layer is read again after it before the cube is destroyed.
								cube = tile.GetCubeData(layer);
								destroyCubeInBoardTile(ref cube, ref tile, layer);
							}
							else
								destroyCubeInBoardTile(ref cubeData, ref tile, layer);

							break;
					}
				}
			}
		}

		/// <summary>
		/// Turns on the Mid cube's sprite once its local y has dropped to a threshold, and never
		/// turns it off. The threshold is 742 by default. If the column has a drop row, it is that
		/// tile's scene y plus 0.88 tile heights, both truncated to int. For example, with y 500
		/// and a tile height of 100, the threshold is 500 + 88 = 588. A portal tile uses its own y
		/// plus 40 instead.
		/// </summary>
		private void updateCubeVisibility(GameTile<GenericBoardTileData> gameTile)
		{
			GenericBoardTileData userData = gameTile.UserData;

			if (userData.GetCubeData(TileLayer.Mid) != null && userData.GetCubeData(TileLayer.Mid).SceneObject != null)
			{
				int column = (int)gameTile.X;
				float showBelowY = 742f;

				// The indexer needs every column to have an entry in cubeDropPointDictionary; a
				// missing key throws KeyNotFoundException.
				if (cubeDropPointDictionary[column] != -1)
				{
					int dropRow = cubeDropPointDictionary[column];
					showBelowY = (int)boardData.TileList[dropRow][column].PositionInScene.y + (int)(AbstractGameObject.TILE_HEIGHT * 0.88f);
				}

				if (userData.PortalData != null)
					showBelowY = userData.PositionInScene.y + 40f;

				if (userData.GetCubeData(TileLayer.Mid).SceneObject.localPosition.y <= showBelowY && userData.GetCubeData(TileLayer.Mid).CubeSprite != null)
					userData.GetCubeData(TileLayer.Mid).CubeSprite.renderer.enabled = true;
			}
		}

		/// <summary>
		/// Counts normal tiles whose Bottom layer holds TargetTile1 or TargetTile2. On DestroyGel,
		/// DropToBottom and Multiple levels, JellyCount is that count minus FreeJellyCount, floored
		/// at 0. For example, 12 tiles with 2 free give a JellyCount of 10. If JellyMaxCount was 8,
		/// it is raised to the raw count of 12, not to 10.
		/// </summary>
		private void ScanBoardColumn()
		{
			if (boardData == null)
				return;

			int jellyTileCount = 0;
			foreach (GameTile<GenericBoardTileData> gameTile in gameBoard.AllTilesByColumnFromBottom())
			{
				if (!(gameTile.UserData is NormalBoardTile))
					continue;

				NormalBoardTile userData = (NormalBoardTile)gameTile.UserData;

				if (userData.GetCubeData(TileLayer.Bottom) != null &&
				    (userData.GetCubeData(TileLayer.Bottom).Type == CubeType.TargetTile2 || userData.GetCubeData(TileLayer.Bottom).Type == CubeType.TargetTile1))
					jellyTileCount++;
			}

			if (GameSceneManager.inst.CurrentLevelData.objective == TALRORALevelData.OBJECTIVE.DestroyGel || GameSceneManager.inst.CurrentLevelData.objective == TALRORALevelData.OBJECTIVE.DropToBottom || GameSceneManager.inst.CurrentLevelData.objective == TALRORALevelData.OBJECTIVE.Multiple)
			{
				JellyCount = jellyTileCount - FreeJellyCount;

				if (JellyCount < 0)
					JellyCount = 0;

				if (JellyCount <= JellyMaxCount)
					return;

				JellyMaxCount = jellyTileCount;
			}
		}

		/// <summary>
		/// The FingerPool is looked up and parented under the "7_FingerIndicator" object only once.
		/// Every call spawns a new indicator at x 0, y 0, keeping the prefab's z. The Find call
		/// needs that object to be in the scene.
		/// </summary>
		private void generateBoardFingerIndicator()
		{
			Transform transform = UnityEngine.GameObject.Find("7_FingerIndicator").transform;

			if (fingerPool == null)
			{
				fingerPool = PoolManager.Pools["FingerPool"];
				fingerPool.transform.parent = transform;
				fingerPool.transform.localScale = Vector3.one;
			}

			var fingerPosition = new Vector3(0f, 0f, FingerIndicator.position.z);
			fingerIndicator.SetupSceneObject(fingerPool.Spawn(FingerIndicator, fingerPosition, Quaternion.identity).transform);
		}

		/// <summary>
		/// Spawns three kinds of object for every tile: a hidden mask at z -75, a tile sprite whose
		/// local z is 20, and a portal sprite at z -55 where the tile has a portal. Every tile,
		/// whatever its type, adds one to TotalCubeInBoard.
		/// </summary>
		private void GenerateBoardTranformInScene()
		{
			var tileScale = new Vector3(0.625f, 0.625f, 1f);
			Transform boardTileLayer = UnityEngine.GameObject.Find("1_BoardTile").transform;

			if (tilePool == null)
			{
				tilePool = PoolManager.Pools["TilePool"];
				tilePool.transform.parent = boardTileLayer;
				tilePool.transform.localScale = Vector3.one;
			}

			boardData.TotalCubeInBoard = 0;
			foreach (GameTile<GenericBoardTileData> gameTile in gameBoard.AllTilesByRow())
			{
				GenericBoardTileData userData = gameTile.UserData;
				var maskPosition = new Vector3(userData.PositionInScene.x, userData.PositionInScene.y, -75f);
				// TilePrefab[2] is the mask. Its renderer starts disabled, and the Transform is
				// kept on TileMaskSceneObject.
				Transform mask = tilePool.Spawn(TilePrefab[2], maskPosition, Quaternion.identity).transform;
				mask.localPosition = maskPosition;
				mask.localScale = new Vector3(tileScale.x, tileScale.y, 1f);
				mask.renderer.enabled = false;
				userData.TileMaskSceneObject = mask;

				boardData.TotalCubeInBoard++;

				// Only normal tiles widen the boundaries. These must all be scanned before
				// CenterBoard runs after the loop.
				if (userData is NormalBoardTile)
					ScanBoardBoundary((int)gameTile.X, (int)gameTile.Y);

				var tilePosition = new Vector3(userData.PositionInScene.x, userData.PositionInScene.y, 0.0f);
				var surroundingTiles = new List<GenericBoardTileData>();

				// The neighbouring tiles are collected so that RenderBorder can draw this tile's
				// edges against them.
				foreach (GameTile<GenericBoardTileData> gameTile2 in gameBoard.SurroundingTiles((int)userData.PositionInBoard.x, (int)userData.PositionInBoard.y))
					surroundingTiles.Add(gameTile2.UserData);

				if (userData is ObjectiveBoardTile)
				{
					Transform tileObject = tilePool.Spawn(TilePrefab[1], tilePosition, Quaternion.identity).transform;
					tileObject.localScale = tileScale;
					tilePosition = new Vector3(userData.PositionInScene.x, userData.PositionInScene.y, 20f);
					tileObject.localPosition = tilePosition;
					userData.TileSceneObject = tileObject;
					tileObject.GetComponent<BorderTileRender>().RenderBorder(userData, surroundingTiles);

					// Shades tiles in a checkerboard. An even x + y gets alpha 0.5 and an odd one
					// gets 0.7, so tile (2,3), with a sum of 5, gets 0.7.
					if ((userData.PositionInBoard.x + (double)userData.PositionInBoard.y) % 2.0 == 0.0)
						tileObject.GetComponent<SpriteRenderer>().color = new Color(0.0f, 0.0f, 0.0f, 0.5f);
					else
						tileObject.GetComponent<SpriteRenderer>().color = new Color(0.0f, 0.0f, 0.0f, 0.7f);
				}
				else if (!(userData is NormalBoardTile))
				{
					// Tiles that are neither objective nor normal still get a sprite and borders.
					// Their fill colour has alpha 0, which makes this SpriteRenderer invisible.
					Transform tileObject = tilePool.Spawn(TilePrefab[0], tilePosition, Quaternion.identity).transform;
					tileObject.localScale = tileScale;
					tilePosition = new Vector3(userData.PositionInScene.x, userData.PositionInScene.y, 20f);
					tileObject.localPosition = tilePosition;
					userData.TileSceneObject = tileObject;
					tileObject.GetComponent<BorderTileRender>().RenderBorder(userData, surroundingTiles);
					tileObject.GetComponent<SpriteRenderer>().color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
				}
				else
				{
					Transform tileObject = tilePool.Spawn(TilePrefab[0], tilePosition, Quaternion.identity).transform;
					tileObject.localScale = tileScale;
					tilePosition = new Vector3(userData.PositionInScene.x, userData.PositionInScene.y, 20f);
					tileObject.localPosition = tilePosition;
					userData.TileSceneObject = tileObject;
					tileObject.GetComponent<BorderTileRender>().RenderBorder(userData, surroundingTiles);

					if ((userData.PositionInBoard.x + (double)userData.PositionInBoard.y) % 2.0 == 0.0)
						tileObject.GetComponent<SpriteRenderer>().color = new Color(0.0f, 0.0f, 0.0f, 0.5f);
					else
						tileObject.GetComponent<SpriteRenderer>().color = new Color(0.0f, 0.0f, 0.0f, 0.7f);
				}

				if (userData.PortalData != null)
				{
					tilePosition = new Vector3(userData.PositionInScene.x, userData.PositionInScene.y, -55f);
					// PortalIn data gets PortalPrefab[0], and any other portal type gets
					// PortalPrefab[1].
					Transform tileObject = !(userData.PortalData is PortalIn) ? tilePool.Spawn(PortalPrefab[1], tilePosition, Quaternion.identity).transform : tilePool.Spawn(PortalPrefab[0], tilePosition, Quaternion.identity).transform;
					tileObject.localScale = tileScale;
					tileObject.localPosition = tilePosition;
					userData.PortalData.SceneObject = tileObject;
				}
			}

			// CenterBoard runs only after the loop, once every boundary has been scanned. The tile
			// layer then takes shareScale and the offsets.
			CenterBoard(topBoundary, bottomBoundary, leftBoundary, rightBoundary);
			isInitTile = true;
			boardTileLayer.localScale = new Vector3(shareScale, shareScale, 1f);
			boardTileLayer.localPosition = new Vector3(offsetX, offsetY, 20f);
			// The world z is set last and overrides the local z of 20 set just before it, so the
			// layer ends at boardTileZPos.
			boardTileLayer.position = new Vector3(boardTileLayer.position.x, boardTileLayer.position.y, boardTileZPos);
		}

		private bool hasPortalOut(NormalBoardTile tile)
		{
			return tile.PortalData is PortalOut;
		}

		private bool hasPortalIn(NormalBoardTile tile)
		{
			return tile.PortalData is PortalIn;
		}

		/// <summary>
		/// True only when the tile has cube data and its Top layer holds a StandardCage.
		/// </summary>
		private bool hasCage(GenericBoardTileData tile)
		{
			return tile.HasCubeData() && tile.GetCubeData(TileLayer.Top) != null && tile.GetCubeData(TileLayer.Top).Type == CubeType.StandardCage;
		}

		/// <summary>
		/// Applies shareScale to the cube, bomb and consequence layers. Only the cube and
		/// consequence layers are repositioned by offsetX and offsetY, and then pinned to their
		/// world z values.
		/// </summary>
		private void GenerateAllCubeTranformInScene()
		{
			Debug.Log("GenerateAllCubeTranformInScene");
			UnityEngine.Random.seed = DateTime.Now.Second;
			Transform cubeLayer = UnityEngine.GameObject.Find("3_Cubes").transform;
			Transform bombLayer = UnityEngine.GameObject.Find("4_Bombs").transform;
			Transform consequenceLayer = UnityEngine.GameObject.Find("6_Consequence").transform;
			isInitCube = true;
			bombLayer.localScale = new Vector3(shareScale, shareScale, 1f);
			cubeLayer.localScale = new Vector3(shareScale, shareScale, 1f);
			cubeLayer.localPosition = new Vector3(offsetX, offsetY, 20f);
			cubeLayer.position = new Vector3(cubeLayer.position.x, cubeLayer.position.y, cubeZPos);
			consequenceLayer.localScale = new Vector3(shareScale, shareScale, 1f);
			consequenceLayer.localPosition = new Vector3(offsetX, offsetY, -10f);
			consequenceLayer.position = new Vector3(consequenceLayer.position.x, consequenceLayer.position.y, consequenceZPos);
		}

		/// <summary>
		/// Waits 0.5 seconds, matching the slide in UpdateObjectiveGem, then despawns the cube. It
		/// then adds one to every GameTarget slot whose TARGET_TYPE name, lowercased, equals
		/// typeName. The slot is the target's index in the level's targetType list.
		/// </summary>
		private IEnumerator ReachButtomObject(GenericCube cube, string typeName)
		{
			yield return new WaitForSeconds(0.5f);
			CubeManager.inst.DeSpawnCube(cube);
			DropControlUtil.DestroyControlCube(cube.Type);

			foreach (object obj in Enum.GetValues(typeof(TALRORALevelData.TARGET_TYPE)))
			{
				if (obj.ToString().ToLower() != typeName)
					continue;

				GameTarget[GameSceneManager.inst.CurrentLevelData.targetType.IndexOf((TALRORALevelData.TARGET_TYPE)obj)]++;
			}
		}

		/// <summary>
		/// Charge cubes count as their normal colour. Normal cubes and beacons are parsed by name
		/// into TARGET_TYPE, so each of their names must exist there, or Enum.Parse throws. Both
		/// line bombs map to VHBomb, and both blocker levels map to StandardBlocker1. Any other
		/// type counts toward nothing and returns false.
		/// </summary>
		private bool ProcessTargetCube(CubeType type, int value = 1)
		{
			if (CubeManager.IsChargeCube(type))
				type = CubeManager.ConvertChargeCubeToNormal(type);

			if (CubeManager.IsNormalCube(type) || CubeManager.IsBeacon(type))
			{
				TALRORALevelData.TARGET_TYPE target = (TALRORALevelData.TARGET_TYPE)Enum.Parse(typeof(TALRORALevelData.TARGET_TYPE), type.ToString());
				return ProcessTargetCube(target, value);
			}

			switch (type)
			{
				case CubeType.SuperTileBomb:
					return ProcessTargetCube(TALRORALevelData.TARGET_TYPE.ColorBomb, value);
				case CubeType.SurroundTileBomb:
					return ProcessTargetCube(TALRORALevelData.TARGET_TYPE.SurroundBomb, value);
				case CubeType.CrossTilebomb:
					return ProcessTargetCube(TALRORALevelData.TARGET_TYPE.CrossBomb, value);
				case CubeType.HorizontalTilebomb:
				case CubeType.VerticalTilebomb:
					return ProcessTargetCube(TALRORALevelData.TARGET_TYPE.VHBomb, value);
				case CubeType.StandardBlocker1:
				case CubeType.StandardBlocker0:
					return ProcessTargetCube(TALRORALevelData.TARGET_TYPE.StandardBlocker1, value);
				case CubeType.StandardCage:
					return ProcessTargetCube(TALRORALevelData.TARGET_TYPE.StandardCage, value);
				case CubeType.BlastBlocker:
					return ProcessTargetCube(TALRORALevelData.TARGET_TYPE.BlastBlocker, value);
				default:
					return false;
			}
		}

		/// <summary>
		/// Counts only on DestroyCube, DefeatBoss and Multiple levels. Only the first slot in
		/// targetType that matches gets the value, and the method then returns true. The slot is
		/// capped at its targetNumber, and the matching cube type is marked as met.
		/// </summary>
		private bool ProcessTargetCube(TALRORALevelData.TARGET_TYPE target, int value)
		{
			if (GameSceneManager.inst.CurrentLevelData.objective != TALRORALevelData.OBJECTIVE.DestroyCube && GameSceneManager.inst.CurrentLevelData.objective != TALRORALevelData.OBJECTIVE.DefeatBoss && GameSceneManager.inst.CurrentLevelData.objective != TALRORALevelData.OBJECTIVE.Multiple)
				return false;

			for (int n = 0; n < GameSceneManager.inst.CurrentLevelData.targetNumber.Count; n ++)
			{
                if (GameSceneManager.inst.CurrentLevelData.targetType[n] != target)
					continue;

				CubeType key = convertTargetTypeToCubeType(target);

				if (!targetCubeIsMetRequirement.ContainsKey(key))
					targetCubeIsMetRequirement.Add(key, false);

				// For example, with a target of 20 at 19 and double collect active, 19 + 2 = 21 is
				// clamped to 20. The requirement is met, so no collect sound plays.
				var targetValue = TurnsForDoubleCollect > 0 ? value * 2 : value;
				GameTarget[n] += targetValue;
				if (GameTarget[n] >= GameSceneManager.inst.CurrentLevelData.targetNumber[n])
				{
					GameTarget[n] = GameSceneManager.inst.CurrentLevelData.targetNumber[n];
					targetCubeIsMetRequirement[key] = true;
				}
				else
					playTargetCubeSound(target);

				return true;
			}

			return false;
		}

		/// <summary>
		/// StandardBlocker1 plays the obstacle sound, and each of the seven listed gem targets
		/// plays the cube-collected sound. Every other target plays nothing.
		/// </summary>
		private void playTargetCubeSound(TALRORALevelData.TARGET_TYPE target)
		{
			switch (target)
			{
				case TALRORALevelData.TARGET_TYPE.StandardBlocker1:
					AudioManager.inst.PlaySound((int)GAMEPLAY_SOUNDS.ObstacleCollected);
					break;
				default:
					if (target == TALRORALevelData.TARGET_TYPE.Emerald)
					{
						AudioManager.inst.PlaySound((int)GAMEPLAY_SOUNDS.CubeCollected);
						break;
					}

					if (target == TALRORALevelData.TARGET_TYPE.Amethyst)
					{
						AudioManager.inst.PlaySound((int)GAMEPLAY_SOUNDS.CubeCollected);
						break;
					}

					if (target == TALRORALevelData.TARGET_TYPE.Heart)
					{
						AudioManager.inst.PlaySound((int)GAMEPLAY_SOUNDS.CubeCollected);
						break;
					}

					if (target == TALRORALevelData.TARGET_TYPE.Ruby)
					{
						AudioManager.inst.PlaySound((int)GAMEPLAY_SOUNDS.CubeCollected);
						break;
					}

					if (target == TALRORALevelData.TARGET_TYPE.Sapphire)
					{
						AudioManager.inst.PlaySound((int)GAMEPLAY_SOUNDS.CubeCollected);
						break;
					}

					if (target == TALRORALevelData.TARGET_TYPE.Star)
					{
						AudioManager.inst.PlaySound((int)GAMEPLAY_SOUNDS.CubeCollected);
						break;
					}

					if (target == TALRORALevelData.TARGET_TYPE.Topaz)
					{
						AudioManager.inst.PlaySound((int)GAMEPLAY_SOUNDS.CubeCollected);
						break;
					}

					break;
			}
		}

		/// <summary>
		/// Spawns the warped cube in the tile at row posY and column posX. It then glides the
		/// sprite over 0.1 seconds to the Mid cube position of the tile passed in. If the new cube
		/// has no scene object or is already moving, it is left where it spawned.
		/// </summary>
		private void SpawnCubeAtPortalOut(CubeType type, NormalBoardTile tile, int posX, int posY)
		{
			var tileAtPosition = (NormalBoardTile)boardData.TileList[posY][posX];
			CubeManager.inst.SpawnCubeInTileForPortal(type, tileAtPosition, 40f);
			GenericCube cubeData = tileAtPosition.GetCubeData(TileLayer.Mid);

			if (cubeData.SceneObject == null)
				return;

			Vector3 positionInScene = tile.GetCubeData(TileLayer.Mid).PositionInScene;
			Transition transition = cubeData.transition;

			if (AnimationDriver.IsMoving(transition))
				return;

			AnimationDriver.SetupMovingSprite(transition, positionInScene, 0.1f, Mathf.Lerp);

			if (cubeData.IsNormalCube() || cubeData.Type == CubeType.BlastBlocker)
				cubeData.TriggerAnimationTransition("idle-portalExit");
		}

		/// <summary>
		/// Returning true marks the WarpIn message as done, and false keeps it for the next pass.
		/// In the message, Data[0] is the exit position, Data[1] the cube type and Data[2] the
		/// portal id. The message is dropped without a warp if the exit is occupied, the portal-in
		/// position is unknown, or the entry cube is gone.
		/// </summary>
		private bool handlePortalWarpInMessage(MessageData message)
		{
			var exitPosition = (Vector2)message.Data[0];
			var portalId = Convert.ToInt32(message.Data[2]);
			var x = (int)exitPosition.x;
			var y = (int)exitPosition.y;
			var exitTile = (NormalBoardTile)boardData.TileList[y][x];
			var cubeData = exitTile.GetCubeData(TileLayer.Mid);

			if (cubeData != null || !PortalManager.GetPortalInPosition(portalId).HasValue)
				return true;

			Vector2 entryPosition = PortalManager.GetPortalInPosition(portalId).Value;
			var entryTile = (NormalBoardTile)boardData.TileList[(int)entryPosition.y][(int)entryPosition.x];
			GenericCube entryCube = entryTile.GetCubeData(TileLayer.Mid);

			if (entryCube == null)
				return true;

			// The message waits while the entry cube has just started a transition, so the warp
			// does not cut it short.
			if (entryCube.JustTriggeredAnimationTransition)
				return false;

		    Animator animator = entryCube.animator;

			// A cube with an animator goes through only if it is a normal cube or a BlastBlocker
			// in its idle or reset state; any other animated cube keeps the message pending. A
			// cube with no animator goes through at once.
			if (animator != null && !((entryCube.IsNormalCube() || entryCube.Type == CubeType.BlastBlocker) && (entryCube.IsInIdleState() || entryCube.IsInResetState())))
				return false;

			var timeCount = -1;

			((PortalOut)exitTile.PortalData).PlayExitAnimation();
			// A time bomb's countdown is read before the cube is despawned and put back on the new
			// cube. For example, a countdown of 3 at the entry is still 3 at the exit.
			if (CubeManager.IsTimeBomb(entryCube.Type))
				timeCount = CubeManager.inst.GetTimeBombCountDown(entryCube);

			var type = (CubeType)(int)message.Data[1];
			CubeManager.inst.DeSpawnCube(entryCube);
			entryTile.SetCubeData(TileLayer.Mid, null);
			SpawnCubeAtPortalOut(type, exitTile, x, y);

			if (timeCount != -1)
				CubeManager.inst.SetTimeBomb(exitTile.GetCubeData(TileLayer.Mid), timeCount);

			return true;
		}

		/// <summary>
		/// Does nothing during the bomb sequence delay. EventType 0 messages spawn the given cube
		/// type at the position in Data[0]. Finished warps are removed after the loop, because
		/// removing from a List during foreach throws InvalidOperationException.
		/// </summary>
		private void ProcessBoardManagerMessage()
		{
			if (isDelayForBombSequence)
				return;

			var finished = new List<MessageData>();

			foreach (MessageData boardMessageDatum in boardMessageData)
			{
				if (boardMessageDatum.EventType == 0)
				{
					var tile = (NormalBoardTile)boardData.TileList[(int)((Vector2)boardMessageDatum.Data[0]).y][(int)((Vector2)boardMessageDatum.Data[0]).x];
					CubeManager.inst.SpawnCubeInTile((CubeType)(int)boardMessageDatum.Data[1], tile);
				}

				if (boardMessageDatum.From == MessageDefinition.PORTAL_MANAGER && boardMessageDatum.EventType == (int)GenericPortal.PortalEventType.WarpIn && handlePortalWarpInMessage(boardMessageDatum))
					finished.Add(boardMessageDatum);
			}

			foreach (MessageData messageData in finished)
				boardMessageData.Remove(messageData);
		}

		/// <summary>
		/// The delay is computed once, while it is negative. With more than about 14 moves (moves ×
		/// 0.35 &gt; 5), each step takes moves / 300 seconds; otherwise it takes 0.35. So 30 moves
		/// give 0.1 seconds and 10 moves give 0.35. StartCoroutine runs the coroutine up to its
		/// first yield, so with moves left the flag is already true when it is returned.
		/// </summary>
		public bool ProcessMoveCompensation()
		{
			if (moveCompensationDelayTime < 0f)
			{
				if (GameConstraint * 0.35f > 5f)
					moveCompensationDelayTime = GameConstraint / 300f;
				else
					moveCompensationDelayTime = 0.35f;
			}

			if (!isProcessMoveConsation)
				StartCoroutine(CreateBombMoveCompensation());

			return isProcessMoveConsation;
		}

		public bool IsProcessMoveConsation()
		{
			return isProcessMoveConsation;
		}

		/// <summary>
		/// Each pass of the loop turns one remaining move into a bomb. It picks a new qualifying
		/// tile, waits the delay, adds score, chooses a bomb type and decrements GameConstraint.
		/// All picks are handed to the character together after the loop ends.
		/// </summary>
		private IEnumerator CreateBombMoveCompensation()
		{
			List<Vector2> spawnPosTargetInBoard = new List<Vector2>();
			List<Vector3> spawnTargetGlobPos = new List<Vector3>();
			List<CubeType> spawnCubeTypes = new List<CubeType>();
			Vector3 moveText = GUIManager.inst.GetMoveTextWorldPos();
			int posX;
			int posY;

			while (GameConstraint > 0)
			{
				hasMoveCompensationStarted = true;
				isProcessMoveConsation = true;
				currentBombSequenceCount = 0.0f;
				currentDelayCount = 0.0f;

				// Waits in 0.2 second steps while the win animation plays, so picks do not start
				// during it.
				while (character.IsPlayingWinAnimation())
					yield return new WaitForSeconds(0.2f);

				// Columns are drawn from the length of row 0 and rows from the row count, which
				// expects every row to have the same length.
				posX = rand.Next(0, boardData.TileList[0].Count);
				posY = rand.Next(0, boardData.TileList.Count);

				// Tile coordinates are drawn within the board's columns and rows. A tile qualifies
				// only if it is a normal tile with a Mid cube, no Top cube, no TileBomb, a Mid type not
				// above Topaz, and it was not already picked in this run, so no tile gets two bombs.
				var tryingCount = 0;
				while (!(boardData.TileList[posY][posX] is NormalBoardTile) || boardData.TileList[posY][posX].GetCubeData(TileLayer.Mid) == null ||
				       boardData.TileList[posY][posX].GetCubeData(TileLayer.Top) != null || (boardData.TileList[posY][posX].GetCubeData(TileLayer.Mid).Type > CubeType.Topaz ||
				                                                                             boardData.TileList[posY][posX].GetCubeData(TileLayer.TileBomb) != null ||
				                                                                             spawnPosTargetInBoard.Exists(pos => pos.x == posX && pos.y == posY)))
				{
					posX = rand.Next(0, boardData.TileList[0].Count);
					posY = rand.Next(0, boardData.TileList.Count);
					tryingCount++;
					// After more than 500 failed draws, GameConstraint is set to 0, which ends the
					// outer loop. The check below then skips recording the last draw.
					if (tryingCount <= 500)
						continue;

					GameConstraint = 0;
					break;
				}

				if (tryingCount >= 500)
					continue;

				spawnPosTargetInBoard.Add(new Vector2(posX, posY));
				spawnTargetGlobPos.Add(boardData.TileList[posY][posX].GlobalPositionInScene);
				yield return new WaitForSeconds(moveCompensationDelayTime);
				AddScore(MOVE_COMPENSATION_SCORE);
				// The upper bound of Next is exclusive, so the bomb type is one of the four
				// CubeType values 14 to 17.
				int bomb = rand.Next(14, 18);
				CubeType newType = (CubeType)bomb;
				spawnCubeTypes.Add(newType);
				// The move counter shows the value before the decrement, and
				// StopMoveCompensateAnimation sets it to zero once the last move is used.
				character.SetMoveLeft((int)GameConstraint);
				GameConstraint--;

				if (GameConstraint == 0)
					StartCoroutine(StopMoveCompensateAnimation());

				// Two random CubeType values from 0 to 5 choose the colours of the two collect
				// effects. These fly from the move text to the character's staff target.
				int rndColor = rand.Next(0, 6);
				int rndColor2 = rand.Next(0, 6);
				SFXManager.inst.PlayCollectCubeFX((CubeType)rndColor, moveText, new Vector2(0, 0), character.GetStaffFlyTargetPos());
				SFXManager.inst.PlayCollectCubeFX((CubeType)rndColor2, moveText, new Vector2(0, 0), character.GetStaffFlyTargetPos());
			}

			character.PlayCreateBombTileSFXForMoveCompensation(spawnPosTargetInBoard, spawnTargetGlobPos, spawnCubeTypes, 0.3f);
		}

		/// <summary>
		/// Waits 0.7 seconds after the last move is converted, then sets the displayed moves to 0.
		/// </summary>
		private IEnumerator StopMoveCompensateAnimation()
		{
			yield return new WaitForSeconds(0.7f);
			character.SetMoveLeft(0);
		}

		/// <summary>
		/// Sets the same flags and counters that each pass of CreateBombMoveCompensation sets at
		/// its start.
		/// </summary>
		private void resetTimeCountForMoveCompensation()
		{
			hasMoveCompensationStarted = true;
			isProcessMoveConsation = true;
			currentBombSequenceCount = 0;
			currentDelayCount = 0;
		}
	}
}
