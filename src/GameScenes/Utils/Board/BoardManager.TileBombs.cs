/*
 * Finds and resolves tile bombs and blast lines on the board, using the shared gameBoard,
 * boardData, PathList, rand and AllBlastListForCheck state. Bomb checks read each normal tile's
 * TileBomb layer and test its type with CubeManager.IsTileBomb. Cube-type pickers take a normal
 * Mid cube's type from neighbours or PathList. ExplodeTile adds a tile to the caller's list and
 * reports whether a blast may continue past it.
 */
using System;
using System.Collections.Generic;

using GameScenes.Data.Board;
using UnityEngine;

namespace GameScenes.Utils.Board
{
	public partial class BoardManager : MonoBehaviour
	{
		public bool HasUnprocessedTileBombs ()
		{
			foreach (GameTile<GenericBoardTileData> tile in this.gameBoard.AllTilesByRow()) {
				GenericBoardTileData tileData = tile.UserData;

				if (!(tileData is NormalBoardTile)) {
					continue;
				}

				var tileBomb = tileData.GetCubeData (TileLayer.TileBomb);

				if (tileBomb != null && CubeManager.IsTileBomb (tileBomb.Type)) {
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Returns the type of the first adjacent normal tile whose Mid cube is a normal cube. With
		/// none found it picks a random value; Next(0, 7) excludes 7, giving 0 to 6.
		/// </summary>
		int GetSurroundCubeType (Vector2 position)
		{
			foreach (GameTile<GenericBoardTileData> tile in this.gameBoard.AdjacentTiles((int)position.x, (int)position.y)) {
				GenericBoardTileData tileData = tile.UserData;

				if (!(tileData is NormalBoardTile)) {
					continue;
				}

				var cubeData = tileData.GetCubeData (TileLayer.Mid);
				if (cubeData != null && cubeData.IsNormalCube ()) {
					return (int)cubeData.Type;
				}
			}

			// gen random 
			var cubeTypeInt = this.rand.Next (0, 7);
			return cubeTypeInt;
		}

		int CheckCubeTypeInPathList ()
		{
			foreach (var tileData in PathList) {
				var cubeData = tileData.GetCubeData (TileLayer.Mid);
				if (cubeData == null) {
					continue;
				} else if (cubeData.IsNormalCube ()) {
					return (int)cubeData.Type;
				}
			}
			// -1 means PathList is empty or holds no normal Mid cube.
			return -1;
		}

		bool CheckIsTileBombInside (NormalBoardTile tile)
		{
			if (tile.GetCubeData (TileLayer.TileBomb) == null) {
				return false;
			}

			var cubeData = tile.GetCubeData (TileLayer.TileBomb);
			return CubeManager.IsTileBomb (cubeData.Type);
		}

		/// <summary>
		/// Row-first indexing: TileList[y][x]. A true return lets the caller keep scanning; false
		/// stops the blast at this tile.
		/// </summary>
		bool ExplodeTile (int x, int y, List<GenericBoardTileData> explodedTiles)
		{
			GenericBoardTileData data = this.boardData.TileList [y][x];

			if (!(data is NormalBoardTile)) {
				return true; //check all next cube
			}

			// Tiles already in AllBlastListForCheck are not added again, but the blast still
			// passes through them.
			if (AllBlastListForCheck.Contains (data)) {
				return true; //check all next cube
			}

			if (data.GetCubeData (TileLayer.Mid) == null) {

				if (data.GetCubeData (TileLayer.Bottom) != null) {
					// get config
					var config = CubeManager.inst.cubeConfigList [data.GetCubeData (TileLayer.Bottom).Type];
					if (config.IsDesBlast && !AllBlastListForCheck.Contains (data)) {
						explodedTiles.Add (data);
					}
				} else if (data.GetCubeData (TileLayer.TileBomb) != null && !AllBlastListForCheck.Contains (data)) {
					explodedTiles.Add (data);
				} else if (!AllBlastListForCheck.Contains (data)) {
					// The loop only tests whether any wall surrounds the tile, adding it once and
					// then breaking.
					foreach (var wall in WallManager.GetSurroundWallsAtBoardPosition(data.PositionInBoard)) {
						explodedTiles.Add (data);
						break;
					}
				}
			} else {
				// get cube config
				var config = CubeManager.inst.cubeConfigList [data.GetCubeData (TileLayer.Mid).Type];

				if (config.IsDesBlast && !AllBlastListForCheck.Contains (data)) {
					explodedTiles.Add (data);
					// A destroyable cube that also blocks is added and still ends the line.
					return config.IsBlockBlast == false;
				} else if (config.IsBlockBlast) {
					explodedTiles.Add (data);
					return false; // break the loop by false
				}
			}

			return true; //check all next cube
		}
	}
}
