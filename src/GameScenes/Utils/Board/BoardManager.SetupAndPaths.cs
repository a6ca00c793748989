/*
 * Runs the board-level flows of a tile puzzle board. It spawns compensation and start-booster
 * bombs after a short effect delay, and sweeps a time bomb outward ring by ring from a bomb whose
 * count is zero. It also reverts or auto-extends the dragged cube's path, resets and rerolls the
 * board, and destroys cubes with their goal, effect and sound side effects. Cubes are reached
 * through boardData.TileList indexed [y][x] and are spawned and despawned through CubeManager.
 * Path handling shares PathList, _currentHoldTileData and _currentHoldCubeData, and
 * EnableRecieveTouchInput is turned off during scripted movement and back on when it ends. Bomb
 * and bonus flows coordinate through ProcessBombList, isProcessMoveConsation and the character's
 * count of unfinished compensation bombs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GameScenes;
using GameScenes.Data;
using GameScenes.Data.Board;
using GameScenes.Data.Board.Interface;
using GameScenes.Data.GameObject.Cubes;

namespace GameScenes.Utils.Board
{
	public partial class BoardManager : MonoBehaviour 
	{
		/// <summary>
		/// Plays the bomb creation effect at the tile's scene position, then hands the spawn to a
		/// coroutine so the cube appears after the effect; positionInBoard is (column, row), so it
		/// is read as TileList[y][x].
		/// </summary>
		private void spawnMoveCompensationBombCallback(Vector2 positionInBoard, CubeType type)
		{
			SFXManager.inst.PlayCreateBombExlpode(boardData.TileList[(int) positionInBoard.y][ (int) positionInBoard.x].GlobalPositionInScene, type);
			StartCoroutine(spawnTileBombCompensateAfterExplodeFx(type, (int) positionInBoard.x, (int) positionInBoard.y));
		}
		
		private IEnumerator spawnTileBombCompensateAfterExplodeFx(CubeType bombType, int x, int y)
		{
			// The 0.3 second wait lets the explode effect play before the bomb cube appears.
			yield return new WaitForSeconds(0.300f);
			CubeManager.inst.SpawnCubeInTile(bombType, boardData.TileList[y][x]);
			// Each finished spawn is reported to the character, and only when its outstanding
			// count reaches zero is the compensation phase marked over, which stops
			// ProcessBonusSequence from returning false early.
			character.FinishCreateAnotherCompensationBomb();
			if (character.TotalUnFinishCreateCompensationBomb == 0)
			{
				isProcessMoveConsation = false;
			}
		}
		
		/// <summary>
		/// Places one bomb per requested type on spawnable positions in shuffled order, waiting
		/// moveCompensationDelayTime before each spawn so they appear one after another. Each bomb
		/// takes the head of the shuffled index list, which is then removed so the next bomb takes
		/// the following entry.
		/// </summary>
		public IEnumerator CreateBombForStartBooster(List<CubeType> bombTypes)
		{
			// Reseeds Unity's random generator from the current second of the clock before
			// positions are picked.
			UnityEngine.Random.seed = (DateTime.Now.Second);
			List<Vector2> avaliablePos = boardData.GetAllBoardPositionThatCanSpawnTileBomb();	
			List<int> randdomIndex = RandomUtil.GenerateRandomIndexList(avaliablePos.Count);
			foreach (CubeType bombType in bombTypes)
			{
				// avaliablePos is never shrunk in this loop, so the guard only skips every bomb
				// type when the board had no spawnable position to begin with.
				if (avaliablePos.Count >= 1)
				{
					int index = rand.Next(0 , avaliablePos.Count);
					Vector2 boardPos = avaliablePos[randdomIndex[0]];
					int x = (int)boardPos.x;
					int y = (int) boardPos.y;
					GameScenes.Data.Board.GenericBoardTileData tmpTile = boardData.TileList[y][x];
					// The spawn sound plays before the wait, so it is heard ahead of the cube
					// appearing.
					AudioManager.inst.PlaySound((int)GAMEPLAY_SOUNDS.TilebombCompensationSpawn, 0);
					yield return new WaitForSeconds(moveCompensationDelayTime);
					CubeManager.inst.SpawnCubeInTile(bombType, tmpTile);
					randdomIndex.RemoveAt(0);
				}
			}
		}
		
		
		/// <summary>
		/// Despawns each cube in cubePlayingList whose Sprite animation has stopped, and plays a
		/// streak effect when that cube sits on the start tile. Removals are staged in
		/// desCubePlaying because cubePlayingList can't be changed while it is enumerated, and the
		/// staging list is cleared at the end so the caller can pass it again.
		/// </summary>
		private void updatePlayTimeBombEffect(Vector2 startFrom, List<GenericCube> cubePlayingList, List<GenericCube> desCubePlaying)
		{
			foreach (GenericCube cube in cubePlayingList)
			{
				UnityEngine.GameObject spriteGameObject = cube.SceneObject.FindChild("Sprite").gameObject;
				// Cubes whose Sprite animation is missing or still playing stay in the list for a
				// later pass.
				if (spriteGameObject == null || spriteGameObject.animation == null || spriteGameObject.animation.isPlaying)
				{
					continue;
				}
				// The cast assumes the cube lies on a NormalBoardTile.
				NormalBoardTile tile = (NormalBoardTile)boardData.TileList[(int)cube.PositionInBoard.y][ (int) cube.PositionInBoard.x];
				if (startFrom == tile.PositionInBoard)
				{
					SFXManager.inst.PlayStreakFX(STREAK_FX_TYPE.TIMESURROUNDBOMB, tile.TileSceneObject.transform.position.x, tile.TileSceneObject.transform.position.y, 1.0f);
				}
				CubeManager.inst.DeSpawnCube(cube);
				desCubePlaying.Add(cube);
			}
			
			foreach (GenericCube cube in desCubePlaying)
			{
				cubePlayingList.Remove(cube);
			}
			desCubePlaying.Clear();
		}
		
		
		/// <summary>
		/// Finds the first time bomb with a count of 0 and sweeps outward from it in rings of
		/// growing Manhattan distance. On each ring it turns off the particle system of bomb-like
		/// mid-layer cubes, then pushes a GotoInGameDailyChallenge message from the ingame to the
		/// outgame engine.
		/// </summary>
		public IEnumerator PlayTimeBombSequence()
		{
			// If no bomb has a count of 0, the sweep starts from board cell (0, 0).
			Vector2 startFrom = new Vector2();
			
			foreach (KeyValuePair<GenericCube, int> pair in CubeManager.inst.timeBombList)
			{
				if (pair.Value == 0)
				{
					startFrom = pair.Key.PositionInBoard;
					break;
				}
			}
			yield return new WaitForSeconds(0.3f);
			
			List<GenericCube> cubePlayingList = new List<GenericCube> ();
			List<GenericCube> desCubePlaying = new List<GenericCube> ();
			
			// Rings run from distance 0 to 18, which reaches every cell of the 9x9 board from any
			// start, since the largest Manhattan distance on it is 16.
			for (int i = 0; i <= 18; i++)
			{
				int tileCount = 0;
				for (int x = -1 * i; x <= i; x++)
				{
					for (int y = -1 * i; y <= i; y++)
					{
						// The sum of absolute offsets is the Manhattan distance, and the test
						// keeps only cells with i - 1 < distance <= i, the ring exactly i steps
						// away. Example: for i = 2, offset (1, -1) gives 2 and is kept, while (1,
						// 0) gives 1 and is skipped.
						float distance = Mathf.Sqrt(Mathf.Pow(y,2)) + Mathf.Sqrt(Mathf.Pow(x,2));
						if (distance > i || distance <= (i- 1))
						{
							continue;
						}
						Vector2 checkPos = new Vector2((int) startFrom.x + x,(int) startFrom.y + y);
						int cx = (int) checkPos.x;
						int cy = (int) checkPos.y;
						// Board bounds are fixed at 9 by 9 here.
						if (cx < 0 || cx >= 9 || cy < 0 || cy >= 9)
						{
							continue;
						}
						if (!(boardData.TileList[cy][cx] is NormalBoardTile))
						{
							continue;
						}
						NormalBoardTile tile = (NormalBoardTile) boardData.TileList[cy][cx];
						
						// tileCount counts every normal tile in the ring, even ones with nothing
						// to disable, so the 0.1 second pause happens whenever the ring touches a
						// normal tile.
						++tileCount;
						// Tiles covered by a top-layer cube are left alone.
						if (tile.GetCubeData(TileLayer.Top) != null)
						{
							continue;
						}
						GenericCube midLayerCube = tile.GetCubeData(TileLayer.Mid);
						if (midLayerCube == null)
						{
							continue;
						}
						// Bomb cubes are recognised only by their scene object name containing
						// Bomb, H, V or 3x3.
						if (!midLayerCube.SceneObject.name.Contains("Bomb") && !midLayerCube.SceneObject.name.Contains("H")
							&& !midLayerCube.SceneObject.name.Contains("V") && !midLayerCube.SceneObject.name.Contains("3x3"))
						{
							continue;
						}
						Transform particleSystem = midLayerCube.SceneObject.FindChild("Particle System");
						if (particleSystem != null)
						{
							particleSystem.gameObject.SetActive(false);
						}
					}
				}
				// Rings that fall wholly off the board or on non-normal tiles add no delay.
				if (tileCount > 0)
				{
					yield return new WaitForSeconds(0.1f);
				}
				
				updatePlayTimeBombEffect(startFrom, cubePlayingList, desCubePlaying);
			}
			
			// Keeps polling every 0.1 seconds until every tracked cube has been despawned.
			while (cubePlayingList.Count > 0)
			{
				updatePlayTimeBombEffect(startFrom, cubePlayingList, desCubePlaying);
				yield return new WaitForSeconds(0.1f);
			}
			MessageData msg = new MessageData();
			msg.To = (int) EngineType.Outgame;
			msg.From = (int) EngineType.Ingame;
			msg.EventType = (int) MessageDefinition.EventType.GotoInGameDailyChallenge;
			SceneManager.inst.PushMessageData(msg);
		}
		
		/// <summary>
		/// Returns the normal tiles on row y to the left and right of column x, up to limit steps
		/// each way, adding left before right at each step. Non-normal tiles are skipped without
		/// ending the scan, so tiles beyond them are still returned. A limit of zero or less gives
		/// an empty list.
		/// </summary>
		private List<GenericBoardTileData> GetHorizontalMoveRange(int x, int y, int currentRange)
		{
			// Tile limitation allows the moves left after the current path plus one, while area
			// limitation allows the full currentMoveLimitation; both then subtract currentRange.
			// Example: limitation 5 and a 2-tile path under tile limitation give 4, and
			// currentRange 1 leaves 3 steps. The default matches the tile case for any other
			// limitation value.
			int moveLimitForHorizontalRange = (currentMoveLimitation - PathList.Count) + 1;		
		
			switch(GameSceneManager.inst.CurrentLevelData.moveLimitation)
			{
			case TALRORALevelData.LIMITATION_CONSTRAINT.TileLimitation:
				moveLimitForHorizontalRange = (currentMoveLimitation - PathList.Count) + 1;
				break;
			case TALRORALevelData.LIMITATION_CONSTRAINT.AreaLimitation:
				moveLimitForHorizontalRange = currentMoveLimitation;
				break;
			}
			
			List<GenericBoardTileData> horizontalMoveRange = new List<GenericBoardTileData>();
			int limit = moveLimitForHorizontalRange - currentRange;
			
			for (int i=1; i<= limit; i++)
			{
				if ((x - i) >= 0)
				{
					if( boardData.TileList[y][x - i] is NormalBoardTile )
					{
						NormalBoardTile normalTile = (NormalBoardTile) boardData.TileList[y][x - i];
						horizontalMoveRange.Add(normalTile);
					}
				}
				// Column 8 is the last column of the 9-wide board.
				if ((x + i) <= 8)
				{
					if( boardData.TileList[y][x + i] is NormalBoardTile )
					{
						NormalBoardTile normalTile = (NormalBoardTile) boardData.TileList[y][x + i];
						horizontalMoveRange.Add(normalTile);
					}
				}
			}
			
			return horizontalMoveRange;
		}
		
		/// <summary>
		/// Resets move and blast counters even when no board is loaded. With a board, it despawns
		/// every cube on every layer of normal tiles, returns all tiles to the pool and removes all
		/// walls.
		/// </summary>
		public void ClearAllBoardData()
		{
			hasMoveCompensationStarted = false;
			highestAmountBlastBeforeBonus = 0;
			highestAmountBlastDuringBonus = 0;
			MoveUsed = 0;
			
			if (boardData == null)
			{
				return;
			}
			
			foreach (GameTile<GenericBoardTileData> tileTest in gameBoard.AllTilesByRow())
			{
				GenericBoardTileData tileData = tileTest.UserData;
				if (!(tileData is NormalBoardTile))
				{
					continue;
				}
				foreach (TileLayer layer in allTileLayers)
				{
					if (tileData.GetCubeData(layer) == null)
					{
						continue;
					}
					
					GenericCube tempCubeData = tileData.GetCubeData(layer);
					CubeManager.inst.DeSpawnCube(tempCubeData);
					// Clearing the layer after despawning keeps the tile from pointing at a pooled
					// cube.
					tileData.SetCubeData(layer, null);
				}
			}
			
			tilePool.DespawnAll();
			foreach (GenericWall wall in WallManager.GetAllWallDataInGrid())
			{
				CubeManager.inst.ForceDeSpawnWall(wall);
			}
			WallManager.DestroyAllWallInGridData();
		}



		/// <summary>
		/// Rerolls the random-cube tiles until the starting board holds no combination. Up to 20
		/// rerolls of all tiles marked in randomCubeTiles are tried, each followed by a fresh
		/// combine check. Any combinations still left are then broken by rerolling all but the last
		/// two tiles of each. The fall timers are set high during setup and zeroed afterwards.
		/// </summary>
		private void SetupStartBoard()
		{
			this.timeSinceLastCubeFell = 5;
			this.framesSinceLastCubeFell = 100;
			for (int i = 0; i < 20; i++)
			{
				// The loop reads _combineListForDestroy as filled by the latest
				// CheckIsCubeCombineInBoardExist call, and rerolling stops as soon as it is empty.
				if (this._combineListForDestroy.Count == 0)
				{
					break;
				}
				Debug.Log("Randomizing Board: " + i);
				foreach (GameTile<GenericBoardTileData> tile in this.gameBoard.AllTilesByRow())
				{
					int x = (int)tile.X;
					int y = (int)tile.Y;
					if (!this.randomCubeTiles[y, x])
					{
						continue;
					}
					CubeType cubeType = BoardTileFactory.GenerateRandomCubeType(this.boardData.RandomCubeChanceList);
					CubeManager.inst.DeSpawnCube(tile.UserData.GetCubeData(TileLayer.Mid));
					CubeManager.inst.SpawnCubeInTile(cubeType, tile.UserData);
				}
				this.CheckIsCubeCombineInBoardExist(true);
			}
			while (this._combineListForDestroy.Count > 0)
			{
				foreach (CombineCubeData combineData in this._combineListForDestroy)
				{
					// Count - i > 2 rerolls every tile except the last two; for example, a 4-tile
					// combination rerolls indices 0 and 1.
					for (int i = 0; combineData.TileList.Count - i > 2; i++)
					{
						CubeType cubeType = BoardTileFactory.GenerateRandomCubeType(this.boardData.RandomCubeChanceList);
						CubeManager.inst.DeSpawnCube(combineData.TileList[i].GetCubeData(TileLayer.Mid));
						CubeManager.inst.SpawnCubeInTile(cubeType, combineData.TileList[i]);
					}
				}
				this.CheckIsCubeCombineInBoardExist(true);
			}
			this.timeSinceLastCubeFell = 0;
			this.framesSinceLastCubeFell = 0;
		}
		
		/// <summary>
		/// Ends a drag. The move limit counts as reached when TimeLimitationCount is at or above
		/// currentMoveLimitation, and a limitation of -1 is treated as never reached. If the drag
		/// made a combination within the limit, a move is spent and its range recorded; otherwise
		/// the path is reversed and replayed back with touch input off. In every case the time
		/// limitation counter is stopped and reset.
		/// </summary>
		private void GenerateRevertPathLineToPreviousState()
		{
			bool hasReachedMoveLimitation = ((TimeLimitationCount >= currentMoveLimitation));
			if (currentMoveLimitation == -1)
			{
				hasReachedMoveLimitation = false;
			}
			if (_combineListForDestroy.Count > 0)
			{
				this._revertPathLine = new List<GenericBoardTileData>();
				if (hasReachedMoveLimitation)
				{
					AudioManager.inst.PlaySound((int)GAMEPLAY_SOUNDS.CubePlaceInvalid, 0);
					// _revertPathLine refers to the same list as PathList, so reversing it
					// reverses PathList too.
					this._revertPathLine = this.PathList;
					this._revertPathLine.Reverse(0, this._revertPathLine.Count);
					this.EnableRecieveTouchInput = false;
					StartCoroutine(this.ProcessRevertCubeInPathLine());
				}
				else
				{
					this.SpendMove();
					AudioManager.inst.PlaySound((int)GAMEPLAY_SOUNDS.CubePlaceValid, 0);
					LevelStatUtil.AddMoveRangeStat(this.PathList.Count);
				}
			}
			else
			{
                // Without a combination, the drop-invalid sound plays when the limit is reached
                // and the place-invalid sound plays otherwise.
                if (hasReachedMoveLimitation)
                {
                    AudioManager.inst.PlaySound((int)GAMEPLAY_SOUNDS.CubeDropInvalid, 0);
                }
                else
                {
                    AudioManager.inst.PlaySound((int)GAMEPLAY_SOUNDS.CubePlaceInvalid, 0);
                }
				this._revertPathLine = this.PathList;
				this._revertPathLine.Reverse(0, this._revertPathLine.Count);
				this.EnableRecieveTouchInput = false;
				StartCoroutine(this.ProcessRevertCubeInPathLine());
			}
			
			EnableCountTimeForTimeLimitation = false;
			TimeLimitationCount = 0;
			UnityEngine.Random.seed = (DateTime.Now.Second);
		}
		
		/// <summary>
		/// Walks the held cube along any queued auto-path after resetting currentDelayCount; an
		/// empty queue does nothing.
		/// </summary>
		private void ProcessAutoPath()
		{
			if (_newAutoPathLine.Count <= 0)
			{
				return;
			}
			this.currentDelayCount = 0f;
			ProcessMovingCubeForAutoPathLine(_newAutoPathLine);
		}
		/// <summary>
		/// Walks the held cube tile by tile along newAutoPathLine, swapping it with each tile's
		/// cube and appending each tile to PathList. The walk stops at the first tile the tutorial
		/// rejects or at a wall between consecutive tiles. Under area limitation it also stops once
		/// PathList is longer than currentMoveLimitation. Touch input stays off during the walk and
		/// is turned back on afterwards, and the queued auto-path is replaced by an empty list.
		/// </summary>
		private void ProcessMovingCubeForAutoPathLine(List<GenericBoardTileData> newAutoPathLine)
		{
			if (newAutoPathLine.Count <= 0)
			{
				return;
			}
			
			GenericBoardTileData oldTile =  _currentHoldTileData;
		
			for (int i = 0; i < newAutoPathLine.Count; i ++)
			{
				this.EnableRecieveTouchInput = false; 
				GenericBoardTileData newTile = newAutoPathLine[i];  

				if (!TutorialManager.inst.IsInputValid("Level" + GameSceneManager.inst.CurrentLevelData.id + "GamePlay", newTile.TileName))
				{
					break;
				}
				
				GenericWall wall = WallManager.GetWallInBetweenPosition(oldTile.PositionInBoard, newTile.PositionInBoard);
				if (wall == null)
				{
					this.MoveSwapTileForReverse(oldTile, newTile);
					
					// The swap above runs before this check, so a tile that triggers the stop has
					// been swapped into but is not added to PathList.
					if(GameSceneManager.inst.CurrentLevelData.moveLimitation  == TALRORALevelData.LIMITATION_CONSTRAINT.AreaLimitation)
					{
						if(currentMoveLimitation < PathList.Count)
						{
							break;
						}
						PathList.Add(newTile);
					}
					else
					{
						PathList.Add(newTile);
					}
					
					_previousSwaptileData = this._currentHoldTileData;
					this._currentHoldTileData = newTile;
					// The held cube is written into the new tile's mid layer so the board model
					// keeps pointing at it as the path advances.
					this._currentHoldTileData.SetCubeData(TileLayer.Mid, this._currentHoldCubeData);
					oldTile = newTile;
				}
				else
				{
					// Setting i to the count ends the loop, like a break.
					i = newAutoPathLine.Count;
				}
			
			}
			
			this.EnableRecieveTouchInput = true; 
			
			this._newAutoPathLine = new List<GenericBoardTileData>();
		}
		
		/// <summary>
		/// Replays _revertPathLine by swapping the cube from its first tile into each next one, one
		/// frame per step. After a 0.3 second pause it plays the idle-invalid animation on the cube
		/// at the last tile. Paths of one tile or none end at once.
		/// </summary>
		private IEnumerator ProcessRevertCubeInPathLine()
		{
			if (this._revertPathLine.Count <= 1)
			{
				yield break;
			}
			
			GenericBoardTileData fromTile =  this._revertPathLine[0];
			for (int i = 1; i < this._revertPathLine.Count; i++)
			{
				GenericBoardTileData toTile = this._revertPathLine[i];
				this.MoveSwapTileForReverse(fromTile, toTile);
				fromTile = toTile; 
				yield return 0;
				if (i == this._revertPathLine.Count - 1 )
				{
					yield return new WaitForSeconds(0.3f);
					// fromTile already equals toTile at this point, so both the check and the
					// animation concern the last tile.
					if(toTile.GetCubeData(TileLayer.Mid) != null)
					{
						fromTile.GetCubeData(TileLayer.Mid).TriggerAnimationTransition("idle-invalid");
					}
				}
			}
			this._revertPathLine = new List<GenericBoardTileData>();
			this.EnableRecieveTouchInput = true;
		}
		
		
		/// <summary>
		/// Swaps the mid-layer cubes of two tiles in both the board model and the scene, and
		/// rewrites each cube's board position. Each cube's transition slides it to the other tile
		/// over a time that PhysicsUtil derives from the straight-line board distance. Nothing
		/// happens if the target tile has no cube, no scene object or pending output messages, and
		/// newTile must be a NormalBoardTile.
		/// </summary>
		private void MoveSwapTileForReverse(GenericBoardTileData currentTile, GenericBoardTileData newTile)
		{
			Vector3 currentPositionInScene = currentTile.PositionInScene;
			Vector3 newPositionInScene = newTile.PositionInScene;
			
			GenericCube tmpCubeData = currentTile.GetCubeData(TileLayer.Mid);
			int oldTileX = (int) currentTile.PositionInBoard.x;
			int oldTileY = (int) currentTile.PositionInBoard.y;
			
			NormalBoardTile normalNewTile = (NormalBoardTile) newTile;
			int newTileX = (int) normalNewTile.PositionInBoard.x;
			int newTileY = (int) normalNewTile.PositionInBoard.y;
			
			// Example: tiles (2, 3) and (3, 4) are sqrt(2), about 1.41, apart, while side-by-side
			// tiles are 1 apart.
			float xDiff = Mathf.Pow(currentTile.PositionInBoard.x - normalNewTile.PositionInBoard.x, 2);
			float yDiff = Mathf.Pow(currentTile.PositionInBoard.y - normalNewTile.PositionInBoard.y, 2);
			
			float distance = Mathf.Sqrt(xDiff + yDiff);
			float timeToTarget = PhysicsUtil.GetTimeFromDistanceForSwap(distance);

			if (normalNewTile.GetCubeData(TileLayer.Mid) == null || normalNewTile.GetCubeData(TileLayer.Mid).SceneObject == null)
			{
				return;
			}
			if (normalNewTile.GetCubeData(TileLayer.Mid).OutputMessageList.Count > 0)
			{
				return;
			}
			
			Transition tmpNewMovement = normalNewTile.GetCubeData(TileLayer.Mid).transition;
			Transition tmpCurrentMovement = currentTile.GetCubeData(TileLayer.Mid).transition;
			normalNewTile.SetMainStateToAllObjectInTile(ObjectState.Switch, this);
			
			// Both destinations are shifted down by halfHeightOffset and by 100 along z before
			// being used as sprite targets.
			currentPositionInScene = currentPositionInScene + new Vector3(0,-halfHeightOffset, 100);
			newPositionInScene = newPositionInScene + new Vector3(0,-halfHeightOffset, 100);
			
			AnimationDriver.SetupMovingSprite(tmpNewMovement, currentPositionInScene, timeToTarget, Mathf.Lerp);
			AnimationDriver.SetupMovingSprite(tmpCurrentMovement, newPositionInScene, timeToTarget, Mathf.Lerp);
			
			// The model is updated right after the slides start, so later logic sees the swap
			// before the sprites arrive.
			this.boardData.TileList[oldTileY][oldTileX].SetCubeData(TileLayer.Mid, normalNewTile.GetCubeData(TileLayer.Mid));
			this.boardData.TileList[oldTileY][oldTileX].GetCubeData(TileLayer.Mid).SetBoardPosition(oldTileX, oldTileY);
			
			normalNewTile.SetCubeData(TileLayer.Mid, tmpCubeData);
			normalNewTile.GetCubeData(TileLayer.Mid).SetBoardPosition(newTileX, newTileY);
			
			Vector2 tmpNewPositionInScene = new Vector2(newPositionInScene.x, newPositionInScene.y);
			SetDirectionForSurroundCube(tmpNewPositionInScene, normalNewTile.PositionInBoard);
		}
		
		/// <summary>
		/// Slides the held cube toward newTile and writes it into that tile's mid layer with its
		/// new board position, setting its moving state from the single direction between the
		/// tiles. Unlike MoveSwapTileForReverse, it doesn't change currentTile or move any cube out
		/// of newTile.
		/// </summary>
		private void MoveSwapTileForHoldingCube(GenericBoardTileData currentTile, GenericBoardTileData newTile)
		{
			Vector3 newPositionInScene = newTile.PositionInScene;
			int newTileX = (int) newTile.PositionInBoard.x;
			int newTileY = (int) newTile.PositionInBoard.y;
		
			NormalBoardTile normalNewTile = (NormalBoardTile) newTile;
		
			float xDiff = Mathf.Pow(currentTile.PositionInBoard.x - normalNewTile.PositionInBoard.x, 2);
			float yDiff = Mathf.Pow(currentTile.PositionInBoard.y - normalNewTile.PositionInBoard.y, 2);
		
			float distance = Mathf.Sqrt(xDiff + yDiff);
			float timeToTarget = PhysicsUtil.GetTimeFromDistanceForSwap(distance);
			
			Transition tmpCurrentMovement = _currentHoldCubeData.transition;
			MoveDirection direction = PathFindingUtil.GetSingleDirectionFromCheckTileToTargetTile(currentTile, newTile);

			_currentHoldCubeData.SetMovingStateFromDirection(direction, this);

			newPositionInScene = newPositionInScene + new Vector3(0,-halfHeightOffset, 100);
		
			AnimationDriver.SetupMovingSprite(tmpCurrentMovement, newPositionInScene, timeToTarget, Mathf.Lerp);
			this.boardData.TileList[newTileY][newTileX].SetCubeData(TileLayer.Mid, _currentHoldCubeData);
			this.boardData.TileList[newTileY][newTileX].GetCubeData(TileLayer.Mid).SetBoardPosition(newTileX, newTileY);
		}
		

		

		
		public BoardData GetCurrentBoardData()
		{
			return boardData;
		}
		
		/// <summary>
		/// Shows a reminder once the idle time reaches 4 seconds: a goal reminder when moves are
		/// low, otherwise highlights on the hint tiles if there are any. _currentTimeCount is reset
		/// whenever the 4 second check passes, even if nothing is shown.
		/// </summary>
		public void TriggerCallToAction(float time)
		{
			if(boardData == null) return;
			
			if(time < 4)
				return; 

			if(IsLowOnMoves())
			{
				GameSceneManager.inst.SetShowGoalReminder();
			}
			else if(hintList.Count > 0)
			{
				List<GenericBoardTileData> tileList = new List<GenericBoardTileData>();
				foreach (GameTile<GenericBoardTileData> currTest in hintList)
				{
					tileList.Add(currTest.UserData);
				}
				boardData.ShowReminderForTiles(tileList, true);
			}
			
			_currentTimeCount = 0;
		}
		
		public void StartPlayRandomActiveIdleSubState()
		{
			if(boardData != null)
			{
				boardData.StartPlayRandomActiveIdleSubState();
			}
		}
		
		public void StopRandomActiveIdleSubState()
		{
			if(boardData != null)
			{
				boardData.StopRandomActiveIdleSubState();
			}
		}
		
		/// <summary>
		/// Returns an empty list rather than null when no board is loaded.
		/// </summary>
		public List<GenericBoardTileData> GetTileBombsInBoard()
		{
			if(boardData != null)
			{
				return boardData.GetAllTileBombInBoard();
			}
			return new List<GenericBoardTileData>();
		}
		
		/// <summary>
		/// Starts or continues the bonus sequence and returns true only when nothing is left to do:
		/// no tile bombs on the board, or reachedMaxResolveAfterMoveCompensation is true. It
		/// returns false while compensation bombs are still being made. Otherwise each tile bomb is
		/// checked with CheckTileBombSequence and queued in ProcessBombList as a
		/// BombNoneSequenceData holding just that tile. Until move compensation has started, only
		/// one bomb is queued per call.
		/// </summary>
		public bool ProcessBonusSequence()
		{
			// The flag is set before any early return, so the bonus sequence counts as active even
			// when false is returned.
			this.isProcessBonusSequence = true;
			if (isProcessMoveConsation)
			{
				return false;
			}
			ResetPathTileList();
			
			if (reachedMaxResolveAfterMoveCompensation() == true)
			{
				return true;
			}
			
			List<GenericBoardTileData> tileBombList = GetTileBombsInBoard();
			if (tileBombList.Count <= 0)
			{
				return true;
			}
			
			foreach (GenericBoardTileData tileData in tileBombList)
			{
				if (tileData.GetCubeData(TileLayer.Mid) == null)
				{
					// An empty mid layer is passed as type -1.
					CheckTileBombSequence((NormalBoardTile)tileData, -1, null);
				}
				else
				{
					CheckTileBombSequence( (NormalBoardTile) tileData, (int) tileData.GetCubeData(TileLayer.Mid).Type, null);
				}
				
				BombSequencePool = TempBombSequencePool;
				
				//deploy and play bomb
				IBombSequence newDataForProcess = new BombNoneSequenceData();
				newDataForProcess.OriginateTile = tileData;
				newDataForProcess.TileList.Add(tileData);
				// Null entries keep TileRaduisList and WallList the same length as TileList.
				newDataForProcess.TileRaduisList.Add(null);
				newDataForProcess.WallList.Add(null);
				ProcessBombList.Add(newDataForProcess);	
				
				if (!hasMoveCompensationStarted)
				{
					return false;
				}
			}
			
			return false;
		}
		
		/// <summary>
		/// True while bombs are queued or a bomb delay is running, but forced false once
		/// reachedMaxResolveAfterMoveCompensation reports true.
		/// </summary>
		public bool IsProcessingBombList()
		{
			bool willInvokeMoveCompensation = reachedMaxResolveAfterMoveCompensation();
			
			bool result = ((ProcessBombList.Count > 0 || isDelayForBombSequence)) && (!willInvokeMoveCompensation);
			
			return result;
		}
		
		//Group of Function, for enhance FPS
		public void SetparentGlobalPositionToBoardData()
		{
			// Passes the world position and lossy x scale of the 1_BoardTile object to boardData
			// for its tile data; nothing happens without a board.
			if (boardData == null)
			{
				return;
			}
			Transform parent = UnityEngine.GameObject.Find("1_BoardTile").transform;
			if (parent != null)
			{
				boardData.SetParentGlobalPositionAndScaleToTileData(parent.position.x, parent.position.y , parent.transform.lossyScale.x);
			}
		}
		
		/// <summary>
		/// Converts a position into world space by scaling every axis by this object's lossy x
		/// scale and adding the GUIManager object's position. Example: (2, 1, 0), scale 0.5 and
		/// parent at (10, 20, 0) give (11, 20.5, 0).
		/// </summary>
		private Vector3 convertLocalPositionToGlobalPosition(Vector3 position)
		{
			Vector3 globalPosition = position;
			
			Transform parent = UnityEngine.GameObject.Find("GUIManager").transform;
			if (parent == null)
			{
				return globalPosition;
			}
			
			float scale = this.transform.lossyScale.x;
			float parentPosX = parent.position.x;
			float parentPosY = parent.position.y;
			float parentPosZ = parent.position.z;
			
			globalPosition = new Vector3( position.x * scale + parentPosX,  position.y * scale + parentPosY ,position.z * scale + parentPosZ);
			
			return globalPosition;
		}

		/// <summary>
		/// Sends a collected cube to its goal display. If the goal is already met, only the break
		/// effect plays. Otherwise one collect effect per unit of the cube's Value flies to the
		/// staff target in boss levels or to the goal slot in the panel, and collectCubeFXCount
		/// grows by the same amount. With no target position, nothing flies and no fruit effect
		/// plays.
		/// </summary>
		private void setupMovingCubeFromBoardToObjectivePanel(GenericBoardTileData currentTile, GenericCube moveCube, int goalIndex)
		{
			// && binds tighter than ||, so this reads as (boss level and boss fully defeated) or
			// (other level and the requirement for this type is met).
			if(GameSceneManager.inst.CurrentLevelData.objective == TALRORALevelData.OBJECTIVE.DefeatBoss && boss.PercentComplete >= 1.0f || GameSceneManager.inst.CurrentLevelData.objective != TALRORALevelData.OBJECTIVE.DefeatBoss && this.targetCubeIsMetRequirement.ContainsKey(moveCube.Type) && this.targetCubeIsMetRequirement[moveCube.Type])
			{
				//process fx here
				this.playCubeBreakEffectWithNoFlyingCheck(currentTile);
				return;
			}
			
			Vector3? goalPositionInPanel;
			if(GameSceneManager.inst.CurrentLevelData.objective == TALRORALevelData.OBJECTIVE.DefeatBoss)
			{
				goalPositionInPanel = character.GetStaffFlyTargetPos() as Vector3?;
			}
			else
			{
				goalPositionInPanel = GUIManager.inst.GetObjectCubePositionInPanel(goalIndex);
			}
		
			if (!goalPositionInPanel.HasValue)
			{
				return;
			}
			
			for (int i = 0; i < moveCube.Value; i++)
			{
				// BlastBlocker uses the minion collect effect; every other type uses the cube
				// collect effect.
				if(moveCube.Type == CubeType.BlastBlocker)
				{
					SFXManager.inst.PlayCollectMinionFX(moveCube.Type, currentTile.GlobalPositionInScene, moveCube.PositionInBoard, goalPositionInPanel.Value, 1);
				}
				else
				{
					SFXManager.inst.PlayCollectCubeFX(moveCube.Type, currentTile.GlobalPositionInScene, moveCube.PositionInBoard, goalPositionInPanel.Value, 1);
				}
				collectCubeFXCount++;
			}
			if (!CubeManager.IsStandardBlocker(moveCube.Type) && moveCube.Type != CubeType.StandardBlocker0)
			{
				int fruitType = (int)moveCube.Type;
				Transform tmpTransform = currentTile.TileSceneObject.transform;
				SFXManager.inst.PlayFruitFX(fruitType, tmpTransform.position.x, tmpTransform.position.y);
			}
		}
		
		/// <summary>
		/// When StandardBlocker1 is among the level targets, a temporary StandardBlocker0 is
		/// spawned in the tile, the fly-to-panel setup runs with the original cube, and the
		/// temporary cube is then destroyed indirectly. In every other case moveCube itself is
		/// destroyed indirectly.
		/// </summary>
		private void setupFlyingGoldNuggetToObjectivePanel(GenericBoardTileData currentTile, GenericCube moveCube, int goalIndex, TileLayer layer)
		{
			if(moveCube.Type == CubeType.StandardBlocker1)
			{
				foreach (TALRORALevelData.TARGET_TYPE data in GameSceneManager.inst.CurrentLevelData.targetType)
				{
					CubeType type = convertTargetTypeToCubeType(data);
					if(type == CubeType.StandardBlocker1)
					{
						GenericCube specialBlocker = CubeManager.inst.SpawnCubeInTile( CubeType.StandardBlocker0,currentTile);
						setupMovingCubeFromBoardToObjectivePanel(currentTile, moveCube, goalIndex);
						
						specialBlocker.InDirectDestroy();
						return;
					}
				}
			}
					
			moveCube.InDirectDestroy();
		}
		
		
		/// <summary>
		/// Cubes under a StandardCage top cube don't fly; StandardBlocker1 goes through the gold
		/// nugget handling and every other type flies directly.
		/// </summary>
		private void SetupFlyingToObjectivePanel(GenericBoardTileData currentTile, GenericCube moveCube, int goalIndex, TileLayer layer = TileLayer.Mid)
		{
			GenericCube topCube = currentTile.GetCubeData(TileLayer.Top);
			if (topCube != null && topCube.Type == CubeType.StandardCage)
			{
				return;
			}
			
			if(moveCube.Type != CubeType.StandardBlocker1)
			{
				setupMovingCubeFromBoardToObjectivePanel(currentTile, moveCube, goalIndex);
			}
			else
			{	
				setupFlyingGoldNuggetToObjectivePanel(currentTile, moveCube, goalIndex, layer);
			}
			
		}
		
		/// <summary>
		/// Destroys a cube on a tile. It plays the break effect for its type, counts it for drops
		/// and collection events, and updates objectives in DestroyCube, DefeatBoss and Multiple
		/// levels. It then despawns the cube and clears the tile layer, and the ref parameters let
		/// it null the caller's cube variable. A goal cube still moving returns after effects and
		/// counts but before despawn.
		/// </summary>
		private void destroyCubeInBoardTile(ref GenericCube targetCube, ref NormalBoardTile tile, TileLayer layer)
		{
			// The config is read up front because DestroySwap is needed after the cube reference
			// has been cleared.
			CubeConfig targetCubeConfig = CubeManager.inst.cubeConfigList[targetCube.Type];
			
			int goalIndex = getObjectiveGoalIndexInLevel(targetCube.Type);
			targetCube.ResetGameObjectStateToIdle();
			Vector3 destinationPos = tile.TileSceneObject.transform.position;
			switch (targetCube.Type)
			{
			// Blocker types 0 and 1 share break effect 0, and types 2 to 5 map to effects 1 to 4.
			case CubeType.StandardBlocker1:
			case CubeType.StandardBlocker0:
				SFXManager.inst.PlayBlockerBreakFX(0, destinationPos.x, destinationPos.y);
				break;
			case CubeType.StandardBlocker2:
				SFXManager.inst.PlayBlockerBreakFX(1, destinationPos.x, destinationPos.y);
				break;
			case CubeType.StandardBlocker3:
				SFXManager.inst.PlayBlockerBreakFX(2, destinationPos.x, destinationPos.y);
				break;
			case CubeType.StandardBlocker4:
				SFXManager.inst.PlayBlockerBreakFX(3, destinationPos.x, destinationPos.y);
				break;
			case CubeType.StandardBlocker5:
				SFXManager.inst.PlayBlockerBreakFX(4, destinationPos.x, destinationPos.y);
				break;
			case CubeType.TargetTile1:
				SFXManager.inst.PlayMudFX(destinationPos.x, destinationPos.y);
				break;
			case CubeType.TargetTile2:
				SFXManager.inst.PlayTarFX(destinationPos.x, destinationPos.y);
				break;
			}
			
			// Each TargetTile1 destroyed while TurnsForDoubleCollect is positive adds one to
			// FreeJellyCount.
			if (targetCube.Type == CubeType.TargetTile1 && TurnsForDoubleCollect > 0)
			{
				FreeJellyCount++;
			}	
			
			DropControlUtil.AddDestroyCube( targetCube.Type );
			// StandardBlocker0 is reported to collection events as StandardBlocker1.
			if (targetCube.Type == CubeType.StandardBlocker0)
			{
                CollectiveManager.SendEventMessage(CollectiveEventDefinition.EventDataType.DestroyCubes, CubeType.StandardBlocker1.ToString(), 1);
			}
			else
			{
                CollectiveManager.SendEventMessage(CollectiveEventDefinition.EventDataType.DestroyCubes, targetCube.Type.ToString(), 1);
			}
			
			
			// goalIndex -1 takes the second branch, the only one that can spawn a replacement
			// cube.
			if (goalIndex != -1)
			{
				Transition transitionData = targetCube.transition;
				// A goal cube still sliding is left in place.
				if (AnimationDriver.IsMoving(transitionData))
				{
					return;
				}
					
				if (GameSceneManager.inst.CurrentLevelData.objective == TALRORALevelData.OBJECTIVE.DestroyCube 
				|| GameSceneManager.inst.CurrentLevelData.objective == TALRORALevelData.OBJECTIVE.DefeatBoss 
				|| GameSceneManager.inst.CurrentLevelData.objective == TALRORALevelData.OBJECTIVE.Multiple)
				{
					ProcessTargetCube(targetCube.Type, targetCube.Value);		
				}
				
				targetCube.ResetValue();
				targetCube.ResetGameObjectStateToIdle();
				CubeManager.inst.DeSpawnCube(targetCube);
				targetCube = null;
				tile.SetCubeData(layer, targetCube);
			}
			else
			{
				if (GameSceneManager.inst.CurrentLevelData.objective == TALRORALevelData.OBJECTIVE.DestroyCube 
				|| GameSceneManager.inst.CurrentLevelData.objective == TALRORALevelData.OBJECTIVE.DefeatBoss 
				|| GameSceneManager.inst.CurrentLevelData.objective == TALRORALevelData.OBJECTIVE.Multiple)
				{
					ProcessTargetCube(targetCube.Type, targetCube.Value);		
				}
				
				targetCube.ResetValue();
				CubeManager.inst.DeSpawnCube(targetCube);
				AudioManager.inst.PlaySound((int)GAMEPLAY_SOUNDS.CubeShatter, 0);
				targetCube = null;
				tile.SetCubeData(layer, targetCube);
					
				// An empty DestroySwap means nothing replaces the destroyed cube.
				if (targetCubeConfig.DestroySwap == string.Empty)
				{
					return;
				}
				
				// DestroySwap must match a CubeType member name, since Enum.Parse throws for any
				// other string.
				CubeType cubeType = (CubeType) System.Enum.Parse(typeof(CubeType), targetCubeConfig.DestroySwap);
				//SpawnCube in tile
				CubeManager.inst.SpawnCubeInTile(cubeType, tile);
				if (CubeManager.IsStandardBlocker(cubeType))
				{
					AudioManager.inst.PlaySound((int)GAMEPLAY_SOUNDS.StandardBlockerReduced, 0);
				}
				
				// Shakes whatever cube now sits in the mid layer, if any, to show the change.
				GenericCube tmpMidCube = tile.GetCubeData(TileLayer.Mid);
				if (tmpMidCube != null)
				{
					tmpMidCube.PlayCubeShakeAnimation();
				}
			}
		}
	}
}
