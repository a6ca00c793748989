/*
 * Builds the blast plan for a tile that holds a tile-bomb cube, a charge cube in its Mid layer, or
 * both, and hands that plan to checkForTileBombChains. The plan is an IBombSequence whose
 * TileList, TileRaduisList and WallList are filled together, one entry per blast step, with null
 * entries used as padding or as wall-only steps. gameBoard supplies the direction walks,
 * ExplodeTile collects the hit tiles into local lists, and WallManager supplies the walls beside a
 * tile or between a tile and the origin. Each bomb that goes off first adds its own tile to the
 * shared AllBlastListForCheck.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using JsonFx.Json;
using System;

namespace GameScenes.Utils.Board
{
    public partial class BoardManager : MonoBehaviour
    {
        /// <summary>
        /// The bomb shape depends on the TileBomb cube type and on whether the Mid cube is a charge
        /// cube. A plain bomb uses the first switch. A bomb under a charge cube uses the second
        /// switch, which reaches further and stores a Charge type. A charge cube with no tile bomb
        /// gets its own 12-step blast. A currentCubeType of -1 makes SuperTileBomb look up its
        /// colour with GetSurroundCubeType. currentCombine lists matched runs whose cells the super
        /// bomb leaves out. With neither a tile bomb nor a charge Mid cube, nothing is built and
        /// nothing is called.
        /// </summary>
        private void CheckTileBombSequence(GameScenes.Data.Board.NormalBoardTile tile, int currentCubeType, List<CombinationData> currentCombine = null)
        {
            // Both layers are read once up front. The TileBomb cube selects the shape, and the Mid
            // cube chooses between the plain and charged branches and supplies the colour for the
            // super bombs.
            GameScenes.Data.GameObject.Cubes.GenericCube tileBombCube = tile.GetCubeData(TileLayer.TileBomb);
            GameScenes.Data.GameObject.Cubes.GenericCube midCube = tile.GetCubeData(TileLayer.Mid);

            // Stays null unless a branch below matches. Each branch that builds a sequence passes
            // it to checkForTileBombChains at its end, and the local is not read after the switch.
            GameScenes.Data.Board.Interface.IBombSequence bombSequence = null;
            if (tileBombCube != null)
            {
                // Plain branch: the tile has no Mid cube, or its Mid cube is not a charge cube. A
                // tile-bomb type with no case in this switch leaves bombSequence null and calls
                // nothing.
                if (midCube == null || !CubeManager.IsChargeCube(midCube.Type))
                {
                    switch (tileBombCube.Type)
                    {
                        // The two surround types share one body. The child type differs only by
                        // the leading null steps added near the end of the case.
                        case CubeType.SurroundTileBomb:

                        case CubeType.SurroundTileBombChild:
                            bombSequence = new GameScenes.Data.Board.BombSequenceData();
                            // BombStep is fixed at 9 for both surround types. The child type also
                            // uses it below as a multiplier: 9 × 6 = 54 delay steps.
                            bombSequence.BombStep = 9;
                            bombSequence.OriginateTile = tile;
                            bombSequence.Type = tileBombCube.Type;
                            // IsDelayForOriginalTile is set on the surround and super bombs, plain
                            // or charged, and on the lone charge cube. It is never set on the line
                            // or cross bombs.
                            bombSequence.IsDelayForOriginalTile = true;

                            // Every branch that starts a blast adds the origin to the shared
                            // AllBlastListForCheck before it collects any other tile.
                            AllBlastListForCheck.Add(tile);

                            List<GameScenes.Data.Board.GenericBoardTileData> surroundTile = new List<GameScenes.Data.Board.GenericBoardTileData>();
                            // Every neighbour returned by SurroundingTiles is offered to
                            // ExplodeTile. The line bombs stop a ray on a false result, but here
                            // the result is ignored, so one rejected neighbour does not keep the
                            // others out.
                            foreach (GameTile<GameScenes.Data.Board.GenericBoardTileData> tileInfo in
                                gameBoard.SurroundingTiles((int)tile.PositionInBoard.x, (int)tile.PositionInBoard.y))
                            {
                                ExplodeTile((int)tileInfo.X, (int)tileInfo.Y, surroundTile);
                            }

                            // Steps follow the order in which ExplodeTile appended the tiles,
                            // which is the order SurroundingTiles yielded them.
                            foreach (GameScenes.Data.Board.GenericBoardTileData genericTile in surroundTile)
                            {
                                // Each collected tile adds one entry to each of the three parallel
                                // lists, so index i means the same step in TileList,
                                // TileRaduisList and WallList. GetRadianceBlast gets the tile cast
                                // with as, which yields null for any tile that is not a
                                // NormalBoardTile.
                                bombSequence.TileList.Add(genericTile);
                                bombSequence.TileRaduisList.Add(GetRadianceBlast(genericTile as GameScenes.Data.Board.NormalBoardTile));
                                List<GenericWall> wallInTheWay = new List<GenericWall>();
                                // The walls are those on the path from this neighbour to the
                                // origin.
                                foreach (GenericWall wall in WallManager.GetWallFromStartPositionTowardEndPosition(genericTile.PositionInBoard, tile.PositionInBoard))
                                {
                                    wallInTheWay.Add(wall);
                                }

                                // An empty wall result is stored as null, not as an empty list.
                                // The origin-wall check below skips null slots.
                                bombSequence.WallList.Add(wallInTheWay.Count > 0 ? wallInTheWay : null);
                            }

                            // Any wall around the origin that no path list holds yet gets a step
                            // of its own, with a null tile and null radius, so it is still part of
                            // the blast. These wall-only steps come after all the tile steps.
                            foreach (GenericWall wall in WallManager.GetSurroundWallsAtBoardPosition(tile.PositionInBoard))
                            {
                                bool isContainInList = false;
                                // The whole WallList is scanned for each origin wall, and the flag
                                // only ever turns true. One match in any step is enough to
                                // suppress the extra step.
                                foreach (List<GenericWall> wallCheck in bombSequence.WallList)
                                {
                                    if (wallCheck != null)
                                    {
                                        if (wallCheck.Contains(wall))
                                        {
                                            isContainInList = true;
                                        }
                                    }
                                }

                                if (!isContainInList)
                                {
                                    // Three parallel adds keep the lists the same length. The
                                    // wall-only step holds a one-element list with just that wall.
                                    bombSequence.TileList.Add(null);
                                    bombSequence.TileRaduisList.Add(null);
                                    bombSequence.WallList.Add(new List<GenericWall>() { wall });
                                }
                            }

                            // Only the child type is delayed. 54 null steps are inserted at the
                            // front of all three lists, so its first real step sits at index 54,
                            // and the origin-wall steps shift along with the rest.
                            if (tileBombCube.Type == CubeType.SurroundTileBombChild)
                            {
                                for (int i = 0; i < bombSequence.BombStep * 6; i++)
                                {
                                    // Insert(0, …) runs the same number of times on each list, so
                                    // the alignment between the three lists holds after the shift.
                                    bombSequence.TileList.Insert(0, null);
                                    bombSequence.TileRaduisList.Insert(0, null);
                                    bombSequence.WallList.Insert(0, null);
                                }
                            }

                            // The sequence is handed on together with the origin tile and the
                            // current combination, and only after all its lists are filled.
                            checkForTileBombChains(tile, bombSequence, currentCombine);
                            break;
                        case CubeType.HorizontalTilebomb:

                            bombSequence = new GameScenes.Data.Board.BombSequenceData();
                            // The line bombs start with BombStep 2. The origin's own walls toward
                            // the two ends of the row go into WallAtOriginalTile, not into the
                            // step lists.
                            bombSequence.BombStep = 2;
                            bombSequence.OriginateTile = tile;
                            bombSequence.WallAtOriginalTile.Add(WallManager.GetWallAtDirection(bombSequence.OriginateTile.PositionInBoard, WallManager.DirectionFromBoardPosition.Left));
                            bombSequence.WallAtOriginalTile.Add(WallManager.GetWallAtDirection(bombSequence.OriginateTile.PositionInBoard, WallManager.DirectionFromBoardPosition.Right));
                            bombSequence.Type = tileBombCube.Type;

                            // The right and left tiles are gathered into separate lists so that
                            // they can be interleaved below.
                            List<GameScenes.Data.Board.GenericBoardTileData> tileRightList = new List<GameScenes.Data.Board.GenericBoardTileData>();
                            List<GameScenes.Data.Board.GenericBoardTileData> tileLeftList = new List<GameScenes.Data.Board.GenericBoardTileData>();

                            AllBlastListForCheck.Add(tile);

                            foreach (GameTile<GameScenes.Data.Board.GenericBoardTileData> tileInfo in
                                gameBoard.TilesToRight((int)tile.PositionInBoard.x, (int)tile.PositionInBoard.y))
                            {
                                // Stops the right ray at the first position where ExplodeTile
                                // returns false, so nothing past that point is collected. The left
                                // ray then runs on its own from the origin.
                                if (!ExplodeTile((int)tileInfo.X, (int)tileInfo.Y, tileRightList))
                                {
                                    break;
                                }
                            }

                            foreach (GameTile<GameScenes.Data.Board.GenericBoardTileData> tileInfo in
                                gameBoard.TilesToLeft((int)tile.PositionInBoard.x, (int)tile.PositionInBoard.y))
                            {
                                if (!ExplodeTile((int)tileInfo.X, (int)tileInfo.Y, tileLeftList))
                                {
                                    break;
                                }
                            }


                            // Both sides are walked up to the longer length. The shorter side is
                            // padded with null steps, so left and right entries keep alternating.
                            int maxListCount = 0;

                            if (tileLeftList.Count > tileRightList.Count)
                            {
                                maxListCount = tileLeftList.Count;
                            }
                            else
                            {
                                maxListCount = tileRightList.Count;
                            }

                            // Each round adds exactly two steps, left then right. Example: 2 left
                            // tiles and 3 right tiles give 3 rounds and the order L0, R0, L1, R1,
                            // null, R2, six steps in all.
                            for (int i = 0; i < maxListCount; i++)
                            {
                                if (i < tileLeftList.Count)
                                {
                                    bombSequence.TileList.Add(tileLeftList[i]);
                                    bombSequence.TileRaduisList.Add(GetRadianceBlast(tileLeftList[i] as GameScenes.Data.Board.NormalBoardTile));
                                    Vector2 posLeft = tileLeftList[i].PositionInBoard;
                                    //wall
                                    List<GenericWall> wall2EdgeLeft = new List<GenericWall>();
                                    // Both side walls of the left-hand tile are listed, the Right
                                    // wall first because it faces the origin. With a tile, the
                                    // wall entry goes through CheckWallExistenseAndAddWallToList.
                                    // The null branch adds to WallList directly.
                                    wall2EdgeLeft.Add(WallManager.GetWallAtDirection(posLeft, WallManager.DirectionFromBoardPosition.Right));
                                    wall2EdgeLeft.Add(WallManager.GetWallAtDirection(posLeft, WallManager.DirectionFromBoardPosition.Left));

                                    bombSequence.CheckWallExistenseAndAddWallToList(wall2EdgeLeft);
                                }
                                else
                                {
                                    // A left side that has run out still takes a step with null in
                                    // every list. The step count therefore stays at twice the
                                    // longer side.
                                    bombSequence.TileList.Add(null);
                                    bombSequence.TileRaduisList.Add(null);
                                    bombSequence.WallList.Add(null);

                                }
                                if (i < tileRightList.Count)
                                {
                                    bombSequence.TileList.Add(tileRightList[i]);
                                    bombSequence.TileRaduisList.Add(GetRadianceBlast(tileRightList[i] as GameScenes.Data.Board.NormalBoardTile));
                                    ///wall
                                    Vector2 posRight = tileRightList[i].PositionInBoard;
                                    List<GenericWall> wall2EdgRight = new List<GenericWall>();
                                    // For a right-hand tile the Left wall, which faces the origin,
                                    // is listed first, mirroring the left side.
                                    wall2EdgRight.Add(WallManager.GetWallAtDirection(posRight, WallManager.DirectionFromBoardPosition.Left));
                                    wall2EdgRight.Add(WallManager.GetWallAtDirection(posRight, WallManager.DirectionFromBoardPosition.Right));

                                    bombSequence.CheckWallExistenseAndAddWallToList(wall2EdgRight);
                                }
                                else
                                {
                                    bombSequence.TileList.Add(null);
                                    bombSequence.TileRaduisList.Add(null);
                                    bombSequence.WallList.Add(null);
                                }
                            }


                            // The sequence is handed on only after the interleaving has finished.
                            checkForTileBombChains(tile, bombSequence, currentCombine);
                            break;
                        // Same as the horizontal case turned upright. BombStep is 2, the origin's
                        // Buttom and Top walls go into WallAtOriginalTile, and the rays below and
                        // above each stop at the first false result from ExplodeTile.
                        case CubeType.VerticalTilebomb:

                            bombSequence = new GameScenes.Data.Board.BombSequenceData();
                            bombSequence.BombStep = 2;
                            bombSequence.OriginateTile = tile;
                            bombSequence.WallAtOriginalTile.Add(WallManager.GetWallAtDirection(bombSequence.OriginateTile.PositionInBoard, WallManager.DirectionFromBoardPosition.Buttom));
                            bombSequence.WallAtOriginalTile.Add(WallManager.GetWallAtDirection(bombSequence.OriginateTile.PositionInBoard, WallManager.DirectionFromBoardPosition.Top));
                            bombSequence.Type = tileBombCube.Type;

                            List<GameScenes.Data.Board.GenericBoardTileData> tileTopList = new List<GameScenes.Data.Board.GenericBoardTileData>();
                            List<GameScenes.Data.Board.GenericBoardTileData> tileBottomList = new List<GameScenes.Data.Board.GenericBoardTileData>();

                            AllBlastListForCheck.Add(tile);

                            foreach (GameTile<GameScenes.Data.Board.GenericBoardTileData> tileInfo in
                                gameBoard.TilesBelow((int)tile.PositionInBoard.x, (int)tile.PositionInBoard.y))
                            {
                                // The bottom ray is walked first. It stops at its first rejected
                                // position and is independent of the top ray.
                                if (!ExplodeTile((int)tileInfo.X, (int)tileInfo.Y, tileBottomList))
                                {
                                    break;
                                }
                            }

                            foreach (GameTile<GameScenes.Data.Board.GenericBoardTileData> tileInfo in
                                gameBoard.TilesAbove((int)tile.PositionInBoard.x, (int)tile.PositionInBoard.y))
                            {
                                if (!ExplodeTile((int)tileInfo.X, (int)tileInfo.Y, tileTopList))
                                {
                                    break;
                                }
                            }


                            int maxListCountVertical = 0;

                            // The longer of the two rays sets the round count. The bottom ray is
                            // walked first, but the interleaving puts top before bottom.
                            if (tileTopList.Count > tileBottomList.Count)
                            {
                                maxListCountVertical = tileTopList.Count;
                            }
                            else
                            {
                                maxListCountVertical = tileBottomList.Count;
                            }
                            // Each round adds a top step and then a bottom step. Example: 3 top
                            // tiles and 1 bottom tile give T0, B0, T1, null, T2, null.
                            for (int i = 0; i < maxListCountVertical; i++)
                            {
                                if (i < tileTopList.Count)
                                {
                                    bombSequence.TileList.Add(tileTopList[i]);
                                    bombSequence.TileRaduisList.Add(GetRadianceBlast(tileTopList[i] as GameScenes.Data.Board.NormalBoardTile));
                                    Vector2 pos = tileTopList[i].PositionInBoard;
                                    List<GenericWall> wallInTheWay = new List<GenericWall>();
                                    // The wall facing the origin comes first: Buttom for a tile
                                    // above, and Top, in the next block, for a tile below.
                                    wallInTheWay.Add(WallManager.GetWallAtDirection(pos, WallManager.DirectionFromBoardPosition.Buttom));
                                    wallInTheWay.Add(WallManager.GetWallAtDirection(pos, WallManager.DirectionFromBoardPosition.Top));

                                    bombSequence.CheckWallExistenseAndAddWallToList(wallInTheWay);
                                }
                                else
                                {
                                    bombSequence.TileList.Add(null);
                                    bombSequence.TileRaduisList.Add(null);
                                    bombSequence.WallList.Add(null);
                                }
                                if (i < tileBottomList.Count)
                                {
                                    bombSequence.TileList.Add(tileBottomList[i]);
                                    bombSequence.TileRaduisList.Add(GetRadianceBlast(tileBottomList[i] as GameScenes.Data.Board.NormalBoardTile));
                                    Vector2 pos = tileBottomList[i].PositionInBoard;
                                    List<GenericWall> wallInTheWay = new List<GenericWall>();
                                    wallInTheWay.Add(WallManager.GetWallAtDirection(pos, WallManager.DirectionFromBoardPosition.Top));
                                    wallInTheWay.Add(WallManager.GetWallAtDirection(pos, WallManager.DirectionFromBoardPosition.Buttom));

                                    bombSequence.CheckWallExistenseAndAddWallToList(wallInTheWay);
                                }
                                else
                                {
                                    bombSequence.TileList.Add(null);
                                    bombSequence.TileRaduisList.Add(null);
                                    bombSequence.WallList.Add(null);
                                }
                            }


                            // The finished vertical sequence is handed on the same way as the
                            // horizontal one.
                            checkForTileBombChains(tile, bombSequence, currentCombine);
                            break;
                        // The plain super bomb hits every board tile whose Mid cube matches one
                        // colour, and it sizes its own delay from how many tiles it keeps.
                        case CubeType.SuperTileBomb:
                            // A currentCubeType of -1 means no colour was given, so
                            // GetSurroundCubeType picks one from the origin's position. If that
                            // also gives -1, the block below is skipped: nothing is collected and
                            // checkForTileBombChains is not called, although the origin is already
                            // in AllBlastListForCheck.
                            int mainCubeType = currentCubeType == -1 ? GetSurroundCubeType(tile.PositionInBoard) : currentCubeType;
                            bombSequence = new GameScenes.Data.Board.BombSequenceData();
                            bombSequence.OriginateTile = tile;
                            bombSequence.Type = tileBombCube.Type;
                            bombSequence.IsDelayForOriginalTile = true;
                            AllBlastListForCheck.Add(tile);
                            // Gets every colour match on the board, before the combination and
                            // pool filters below thin it out.
                            List<GameScenes.Data.Board.GenericBoardTileData> allTilesInColor = new List<GameScenes.Data.Board.GenericBoardTileData>();
                            // check tile of same color

                            if (mainCubeType != -1)
                            {
                                // The matched colour is the Mid cube type of the bomb tile itself,
                                // or mainCubeType when the tile has no Mid cube. mainCubeType also
                                // decides whether the bomb goes off.
                                int currentType = midCube != null ? (int)midCube.Type : mainCubeType;
                                // Walks every board tile row by row. Only NormalBoardTile tiles
                                // that have a Mid cube are compared, and each match goes to
                                // ExplodeTile without its result being checked.
                                foreach (GameTile<GameScenes.Data.Board.GenericBoardTileData> tileInfo in gameBoard.AllTilesByRow())
                                {
                                    GameScenes.Data.Board.GenericBoardTileData Tile = tileInfo.UserData;
                                    if (Tile is GameScenes.Data.Board.NormalBoardTile && Tile.GetCubeData(TileLayer.Mid) != null)
                                    {
                                        int checkType = (int)Tile.GetCubeData(TileLayer.Mid).Type;
                                        if (checkType == currentType)
                                        {
                                            ExplodeTile((int)tileInfo.X, (int)tileInfo.Y, allTilesInColor);
                                        }
                                    }
                                }

                                // Collects the cells covered by the current matched runs, so that
                                // those tiles can be left out of this bomb's steps.
                                List<Vector2> combinationPosition = new List<Vector2>();
                                if (currentCombine != null)
                                {
                                    foreach (CombinationData cObject in currentCombine)
                                    {
                                        int index = 0;
                                        int xPos = cObject.x;
                                        int yPos = cObject.y;

                                        // Each run is expanded from its start cell by count steps
                                        // of (xDir, yDir). Example: x 2, y 3, count 3, xDir 1,
                                        // yDir 0 gives (2,3), (3,3) and (4,3). A count of 0 adds
                                        // nothing.
                                        while (index < cObject.count)
                                        {
                                            Vector2 position = new Vector2(xPos, yPos);
                                            combinationPosition.Add(position);
                                            index += 1;
                                            xPos = xPos + cObject.xDir;
                                            yPos = yPos + cObject.yDir;
                                        }
                                    }
                                }

                                {
                                    // Tiles are considered in the order that ExplodeTile appended
                                    // them during the row-by-row walk.
                                    foreach (GameScenes.Data.Board.GenericBoardTileData explodingTile in allTilesInColor)
                                    {

                                        //Check if tile ext is exist
                                        if (TempBombSequencePool != null)
                                        {
                                            bool isSkip = false;
                                            // A tile already listed in any sequence in
                                            // TempBombSequencePool is skipped, so one tile is not
                                            // scheduled by two pooled sequences. When the pool is
                                            // null, this check does not run at all.
                                            foreach (KeyValuePair<Vector2, GameScenes.Data.Board.Interface.IBombSequence> pair in TempBombSequencePool)
                                            {
                                                if (pair.Value.TileList.FindIndex(t => t == explodingTile) != -1)
                                                {
                                                    isSkip = true;
                                                }
                                            }

                                            if (isSkip)
                                            {
                                                continue;
                                            }
                                        }
                                        // Positions are compared by x and y. A tile inside a
                                        // matched run is dropped here even though ExplodeTile was
                                        // already called for it in the walk above.
                                        if (!combinationPosition.Exists(c => c.x == explodingTile.PositionInBoard.x && c.y == explodingTile.PositionInBoard.y))
                                        {
                                            bombSequence.TileList.Add(explodingTile);
                                            {
                                                bombSequence.TileRaduisList.Add(GetRadianceBlast(explodingTile as GameScenes.Data.Board.NormalBoardTile));

                                                // Colour-matched tiles carry no walls, so every wall
                                                // entry in this sequence is null.
                                                bombSequence.WallList.Add(null);
                                            }
                                        }
                                    }
                                }

                                // BombStep becomes the number of kept tiles. Example: 5 kept tiles
                                // give BombStep 5, and then 45 null steps go in front, for 50
                                // entries in all. With no kept tiles BombStep is 0 and nothing is
                                // inserted.
                                bombSequence.BombStep = bombSequence.TileList.Count;

                                for (int i = 0; i < bombSequence.BombStep * 9; i++)
                                {
                                    bombSequence.TileList.Insert(0, null);
                                    bombSequence.TileRaduisList.Insert(0, null);
                                    bombSequence.WallList.Insert(0, null);
                                }

                                // Called only inside the colour block, so a super bomb without a
                                // colour never reaches checkForTileBombChains.
                                checkForTileBombChains(tile, bombSequence, currentCombine);
                            }

                            break;
                        // The cross bomb combines both line bombs. BombStep is 4, every wall
                        // around the origin is copied into WallAtOriginalTile, and four rays each
                        // stop at the first false result from ExplodeTile.
                        case CubeType.CrossTilebomb:

                            bombSequence = new GameScenes.Data.Board.BombSequenceData();
                            bombSequence.BombStep = 4;
                            bombSequence.OriginateTile = tile;
                            foreach (GenericWall wall in WallManager.GetSurroundWallsAtBoardPosition(bombSequence.OriginateTile.PositionInBoard))
                            {
                                bombSequence.WallAtOriginalTile.Add(wall);
                            }

                            bombSequence.Type = tileBombCube.Type;

                            // One list per arm, so that the arms can be interleaved step by step
                            // after all four rays are walked.
                            List<GameScenes.Data.Board.GenericBoardTileData> tilesOutRight = new List<GameScenes.Data.Board.GenericBoardTileData>();
                            List<GameScenes.Data.Board.GenericBoardTileData> tilesOutLeft = new List<GameScenes.Data.Board.GenericBoardTileData>();
                            List<GameScenes.Data.Board.GenericBoardTileData> tilesOutBottom = new List<GameScenes.Data.Board.GenericBoardTileData>();
                            List<GameScenes.Data.Board.GenericBoardTileData> tilesOutAbove = new List<GameScenes.Data.Board.GenericBoardTileData>();

                            AllBlastListForCheck.Add(tile);

                            foreach (GameTile<GameScenes.Data.Board.GenericBoardTileData> tileInfo in gameBoard.TilesToRight((int)tile.PositionInBoard.x, (int)tile.PositionInBoard.y))
                            {
                                if (!ExplodeTile((int)tileInfo.X, (int)tileInfo.Y, tilesOutRight))
                                {
                                    break;
                                }
                            }

                            foreach (GameTile<GameScenes.Data.Board.GenericBoardTileData> tileInfo in gameBoard.TilesToLeft((int)tile.PositionInBoard.x, (int)tile.PositionInBoard.y))
                            {
                                if (!ExplodeTile((int)tileInfo.X, (int)tileInfo.Y, tilesOutLeft))
                                {
                                    break;
                                }
                            }

                            foreach (GameTile<GameScenes.Data.Board.GenericBoardTileData> tileInfo in gameBoard.TilesBelow((int)tile.PositionInBoard.x, (int)tile.PositionInBoard.y))
                            {
                                if (!ExplodeTile((int)tileInfo.X, (int)tileInfo.Y, tilesOutBottom))
                                {
                                    break;
                                }
                            }

                            foreach (GameTile<GameScenes.Data.Board.GenericBoardTileData> tileInfo in gameBoard.TilesAbove((int)tile.PositionInBoard.x, (int)tile.PositionInBoard.y))
                            {
                                if (!ExplodeTile((int)tileInfo.X, (int)tileInfo.Y, tilesOutAbove))
                                {
                                    break;
                                }
                            }

                            // The longest of the four arms sets the round count. Each round adds
                            // four steps in the order left, right, above, below, with null steps
                            // for arms that have run out. Example: left 1, right 2, above 0, below
                            // 3 give 3 rounds and 12 steps.
                            int max = (new List<int>() { tilesOutRight.Count, tilesOutLeft.Count, tilesOutAbove.Count, tilesOutBottom.Count }).Max();
                            for (int i = 0; i < max; i++)
                            {
                                if (i < tilesOutLeft.Count)
                                {
                                    bombSequence.TileList.Add(tilesOutLeft[i]);
                                    bombSequence.TileRaduisList.Add(GetRadianceBlast(tilesOutLeft[i] as GameScenes.Data.Board.NormalBoardTile));
                                    Vector2 pos = tilesOutLeft[i].PositionInBoard;
                                    List<GenericWall> wall2EdgeHorizontal = new List<GenericWall>();
                                    // As in the horizontal bomb, the wall facing the origin is
                                    // listed first and passed to
                                    // CheckWallExistenseAndAddWallToList.
                                    wall2EdgeHorizontal.Add(WallManager.GetWallAtDirection(pos, WallManager.DirectionFromBoardPosition.Right));
                                    wall2EdgeHorizontal.Add(WallManager.GetWallAtDirection(pos, WallManager.DirectionFromBoardPosition.Left));

                                    bombSequence.CheckWallExistenseAndAddWallToList(wall2EdgeHorizontal);
                                }
                                else
                                {
                                    bombSequence.TileList.Add(null);
                                    bombSequence.TileRaduisList.Add(null);
                                    //wall
                                    bombSequence.WallList.Add(null);
                                }

                                if (i < tilesOutRight.Count)
                                {
                                    bombSequence.TileList.Add(tilesOutRight[i]);
                                    bombSequence.TileRaduisList.Add(GetRadianceBlast(tilesOutRight[i] as GameScenes.Data.Board.NormalBoardTile));
                                    Vector2 pos = tilesOutRight[i].PositionInBoard;
                                    List<GenericWall> wall2EdgeHorizontal = new List<GenericWall>();
                                    wall2EdgeHorizontal.Add(WallManager.GetWallAtDirection(pos, WallManager.DirectionFromBoardPosition.Left));
                                    wall2EdgeHorizontal.Add(WallManager.GetWallAtDirection(pos, WallManager.DirectionFromBoardPosition.Right));

                                    bombSequence.CheckWallExistenseAndAddWallToList(wall2EdgeHorizontal);
                                }
                                else
                                {
                                    bombSequence.TileList.Add(null);
                                    bombSequence.TileRaduisList.Add(null);

                                    //wall
                                    bombSequence.WallList.Add(null);
                                }

                                // The vertical arms follow the horizontal ones within each round.
                                // Their wall order matches the vertical bomb: Buttom first above
                                // the origin, Top first below it.
                                if (i < tilesOutAbove.Count)
                                {
                                    bombSequence.TileList.Add(tilesOutAbove[i]);
                                    bombSequence.TileRaduisList.Add(GetRadianceBlast(tilesOutAbove[i] as GameScenes.Data.Board.NormalBoardTile));
                                    Vector2 pos = tilesOutAbove[i].PositionInBoard;
                                    List<GenericWall> wallInTheWay = new List<GenericWall>();
                                    wallInTheWay.Add(WallManager.GetWallAtDirection(pos, WallManager.DirectionFromBoardPosition.Buttom));
                                    wallInTheWay.Add(WallManager.GetWallAtDirection(pos, WallManager.DirectionFromBoardPosition.Top));

                                    bombSequence.CheckWallExistenseAndAddWallToList(wallInTheWay);
                                }
                                else
                                {
                                    bombSequence.TileList.Add(null);
                                    bombSequence.TileRaduisList.Add(null);

                                    //wall
                                    bombSequence.WallList.Add(null);
                                }

                                if (i < tilesOutBottom.Count)
                                {
                                    bombSequence.TileList.Add(tilesOutBottom[i]);
                                    bombSequence.TileRaduisList.Add(GetRadianceBlast(tilesOutBottom[i] as GameScenes.Data.Board.NormalBoardTile));
                                    Vector2 pos = tilesOutBottom[i].PositionInBoard;
                                    List<GenericWall> wallInTheWay = new List<GenericWall>();
                                    wallInTheWay.Add(WallManager.GetWallAtDirection(pos, WallManager.DirectionFromBoardPosition.Top));
                                    wallInTheWay.Add(WallManager.GetWallAtDirection(pos, WallManager.DirectionFromBoardPosition.Buttom));

                                    bombSequence.CheckWallExistenseAndAddWallToList(wallInTheWay);
                                }
                                else
                                {
                                    bombSequence.TileList.Add(null);
                                    bombSequence.TileRaduisList.Add(null);

                                    //wall
                                    bombSequence.WallList.Add(null);
                                }
                            }
                            // The sequence is handed on after all rounds are written.
                            checkForTileBombChains(tile, bombSequence, currentCombine);
                            break;
                    }
                }

                else if (midCube != null && CubeManager.IsChargeCube(midCube.Type))
                {
                    // Charged branch: the tile bomb sits under a charge cube in its Mid layer.
                    // Each case keeps the shape of its plain twin but reaches further and stores a
                    // Charge type in the sequence instead of the tile-bomb type. Types with no
                    // case here build nothing.
                    switch (tileBombCube.Type)
                    {
                        case CubeType.SurroundTileBomb:

                        case CubeType.SurroundTileBombChild:
                            bombSequence = new GameScenes.Data.Board.BombSequenceData();
                            // BombStep is 49 here. Unlike the plain child type, no leading delay
                            // is added, so both surround types behave the same when charged.
                            bombSequence.BombStep = 49;
                            bombSequence.OriginateTile = tile;

                            // The sequence records the Charge type rather than the tile-bomb
                            // cube's own type.
                            bombSequence.Type = CubeType.ChargeSurroundTileBomb;
                            bombSequence.IsDelayForOriginalTile = true;

                            AllBlastListForCheck.Add(tile);

                            List<GameScenes.Data.Board.GenericBoardTileData> surroundTile = new List<GameScenes.Data.Board.GenericBoardTileData>();

                            int XOrigin = (int)tile.PositionInBoard.x;
                            int YOrigin = (int)tile.PositionInBoard.y;
                            foreach (GameTile<GameScenes.Data.Board.GenericBoardTileData> tileInfo in
                                gameBoard.SurroundingTiles(XOrigin, YOrigin))
                            {
                                ExplodeTile((int)tileInfo.X, (int)tileInfo.Y, surroundTile);
                            }

                            List<Vector2> currentSurroundTilePositionAtRaudis = new List<Vector2>();
                            // Adds the rings at radius 1, 2 and 3 around the origin on top of
                            // SurroundingTiles. boardData returns these positions without an
                            // empty-tile check, and each one is still passed through ExplodeTile.
                            for (int i = 1; i <= 3; i++)
                            {
                                currentSurroundTilePositionAtRaudis = boardData.GetSurroundPositionAtRadiusWithOutCheckEmptyTile(new UnityEngine.Vector2(XOrigin, YOrigin), i);
                                foreach (UnityEngine.Vector2 p in currentSurroundTilePositionAtRaudis)
                                {
                                    ExplodeTile((int)p.x, (int)p.y, surroundTile);
                                }
                            }

                            // Steps follow collection order: SurroundingTiles first, then rings 1,
                            // 2 and 3. Each step's walls are those on the path back to the origin,
                            // or null when there are none.
                            foreach (GameScenes.Data.Board.GenericBoardTileData genericTile in surroundTile)
                            {
                                bombSequence.TileList.Add(genericTile);
                                bombSequence.TileRaduisList.Add(GetRadianceBlast(genericTile as GameScenes.Data.Board.NormalBoardTile));
                                List<GenericWall> wallInTheWay = new List<GenericWall>();
                                foreach (GenericWall wall in WallManager.GetWallFromStartPositionTowardEndPosition(genericTile.PositionInBoard, tile.PositionInBoard))
                                {
                                    wallInTheWay.Add(wall);
                                }
                                bombSequence.WallList.Add(wallInTheWay.Count > 0 ? wallInTheWay : null);
                            }

                            // Same rule as the plain surround bomb: any origin wall not reached by
                            // a tile's path gets a wall-only step at the end.
                            foreach (GenericWall wall in WallManager.GetSurroundWallsAtBoardPosition(tile.PositionInBoard))
                            {
                                bool isContainInList = false;
                                foreach (List<GenericWall> wallCheck in bombSequence.WallList)
                                {
                                    if (wallCheck != null)
                                    {
                                        if (wallCheck.Contains(wall))
                                        {
                                            isContainInList = true;
                                        }
                                    }
                                }
                                if (!isContainInList)
                                {
                                    bombSequence.TileList.Add(null);
                                    bombSequence.TileRaduisList.Add(null);
                                    bombSequence.WallList.Add(new List<GenericWall>() { wall });
                                }
                            }

                            // Handed on without any leading delay, unlike the plain child surround
                            // bomb.
                            checkForTileBombChains(tile, bombSequence, currentCombine);
                            break;
                        // Charged horizontal bomb: a 12-step opening around the origin, followed
                        // by left and right rays along three rows.
                        case CubeType.HorizontalTilebomb:
                            bombSequence = new GameScenes.Data.Board.BombSequenceData();
                            // BombStep 12 is the length the opening area is padded to. It is not a
                            // total count of steps.
                            bombSequence.BombStep = 12;
                            bombSequence.OriginateTile = tile;

                            bombSequence.WallAtOriginalTile.Add(WallManager.GetWallAtDirection(bombSequence.OriginateTile.PositionInBoard, WallManager.DirectionFromBoardPosition.Left));
                            bombSequence.WallAtOriginalTile.Add(WallManager.GetWallAtDirection(bombSequence.OriginateTile.PositionInBoard, WallManager.DirectionFromBoardPosition.Right));
                            // The sequence type is ChargeHorizontalTilebomb. The origin's Left and
                            // Right walls go into WallAtOriginalTile as in the plain case.
                            bombSequence.Type = CubeType.ChargeHorizontalTilebomb;

                            List<GameScenes.Data.Board.GenericBoardTileData> surroundTileRadius1 = new List<GameScenes.Data.Board.GenericBoardTileData>();
                            List<GameScenes.Data.Board.GenericBoardTileData> tileRadiusRightList = new List<GameScenes.Data.Board.GenericBoardTileData>();
                            List<GameScenes.Data.Board.GenericBoardTileData> tileRadiusLeftList = new List<GameScenes.Data.Board.GenericBoardTileData>();

                            AllBlastListForCheck.Add(tile);
                            int XOriginH = (int)tile.PositionInBoard.x;
                            int YOriginH = (int)tile.PositionInBoard.y;

                            foreach (GameTile<GameScenes.Data.Board.GenericBoardTileData> tileInfo in
                                gameBoard.SurroundingTiles(XOriginH, YOriginH))
                            {
                                ExplodeTile((int)tileInfo.X, (int)tileInfo.Y, surroundTileRadius1);
                            }

                            List<Vector2> currentSurroundTilePositionAtRaudisH = new List<Vector2>();
                            // The opening area is SurroundingTiles plus the positions
                            // GetSurroundPositionAtDistance returns for distance 2, all collected
                            // into one list.
                            currentSurroundTilePositionAtRaudisH = boardData.GetSurroundPositionAtDistance(new UnityEngine.Vector2(XOriginH, YOriginH), 2);
                            foreach (UnityEngine.Vector2 p in currentSurroundTilePositionAtRaudisH)
                            {
                                ExplodeTile((int)p.x, (int)p.y, surroundTileRadius1);
                            }

                            // The rays run along the origin's row and the rows just above and
                            // below it, all starting from the origin's column. Row indices below 0
                            // or above 9 are skipped. All three rows feed the same right and left
                            // lists.
                            for (int i = YOriginH - 1; i <= YOriginH + 1; i++)
                            {
                                if (i < 0 || i > 9) continue;
                                // Each row's ray still stops at its own first false result from
                                // ExplodeTile, and the other rows are unaffected.
                                foreach (GameTile<GameScenes.Data.Board.GenericBoardTileData> tileInfo in gameBoard.TilesToRight(XOriginH, i))
                                {
                                    if (!ExplodeTile((int)tileInfo.X, (int)tileInfo.Y, tileRadiusRightList))
                                    {
                                        break;
                                    }
                                }

                                foreach (GameTile<GameScenes.Data.Board.GenericBoardTileData> tileInfo in gameBoard.TilesToLeft(XOriginH, i))
                                {
                                    if (!ExplodeTile((int)tileInfo.X, (int)tileInfo.Y, tileRadiusLeftList))
                                    {
                                        break;
                                    }
                                }
                            }
                            // Because three rows were appended one after another, both lists are
                            // re-sorted with boardData's SortTileByRight and SortTileByLeft
                            // comparers before interleaving.
                            tileRadiusRightList.Sort(boardData.SortTileByRight);
                            tileRadiusLeftList.Sort(boardData.SortTileByLeft);
                            // The opening steps come first in the sequence, each with its walls on
                            // the path back to the origin.
                            foreach (GameScenes.Data.Board.GenericBoardTileData surroundTileObj in surroundTileRadius1)
                            {
                                bombSequence.TileList.Add(surroundTileObj);
                                bombSequence.TileRaduisList.Add(GetRadianceBlast(surroundTileObj as GameScenes.Data.Board.NormalBoardTile));
                                List<GenericWall> wallInTheWay = new List<GenericWall>();
                                foreach (GenericWall wall in WallManager.GetWallFromStartPositionTowardEndPosition(surroundTileObj.PositionInBoard, tile.PositionInBoard))
                                {
                                    wallInTheWay.Add(wall);
                                }
                                bombSequence.WallList.Add(wallInTheWay.Count > 0 ? wallInTheWay : null);
                            }
                            // Pads the opening up to BombStep, so the ray steps start at index 12
                            // at the earliest. Example: 8 opening tiles get 4 null steps. 12 or
                            // more get none, and the rays then start right after them.
                            for (int i = bombSequence.TileList.Count; i < bombSequence.BombStep; i++)
                            {
                                bombSequence.TileList.Add(null);
                                bombSequence.TileRaduisList.Add(null);
                                bombSequence.WallList.Add(null);
                            }
                            int maxListCount = 0;

                            if (tileRadiusLeftList.Count > tileRadiusRightList.Count)
                            {
                                maxListCount = tileRadiusLeftList.Count;
                            }
                            else
                            {
                                maxListCount = tileRadiusRightList.Count;
                            }

                            // Each round adds four steps: left, right, and two null steps.
                            // Example: 3 left tiles and 2 right tiles give L0, R0, null, null, L1,
                            // R1, null, null, L2, null, null, null.
                            for (int i = 0; i < maxListCount; i++)
                            {
                                if (i < tileRadiusLeftList.Count)
                                {
                                    bombSequence.TileList.Add(tileRadiusLeftList[i]);
                                    bombSequence.TileRaduisList.Add(GetRadianceBlast(tileRadiusLeftList[i] as GameScenes.Data.Board.NormalBoardTile));
                                    Vector2 posLeft = tileRadiusLeftList[i].PositionInBoard;
                                    //wall
                                    List<GenericWall> wall2EdgeLeft = new List<GenericWall>();
                                    wall2EdgeLeft.Add(WallManager.GetWallAtDirection(posLeft, WallManager.DirectionFromBoardPosition.Right));
                                    wall2EdgeLeft.Add(WallManager.GetWallAtDirection(posLeft, WallManager.DirectionFromBoardPosition.Left));

                                    bombSequence.CheckWallExistenseAndAddWallToList(wall2EdgeLeft);
                                }
                                else
                                {
                                    bombSequence.TileList.Add(null);
                                    bombSequence.TileRaduisList.Add(null);
                                    bombSequence.WallList.Add(null);

                                }
                                if (i < tileRadiusRightList.Count)
                                {
                                    bombSequence.TileList.Add(tileRadiusRightList[i]);
                                    bombSequence.TileRaduisList.Add(GetRadianceBlast(tileRadiusRightList[i] as GameScenes.Data.Board.NormalBoardTile));
                                    ///wall
                                    Vector2 posRight = tileRadiusRightList[i].PositionInBoard;
                                    List<GenericWall> wall2EdgRight = new List<GenericWall>();
                                    wall2EdgRight.Add(WallManager.GetWallAtDirection(posRight, WallManager.DirectionFromBoardPosition.Left));
                                    wall2EdgRight.Add(WallManager.GetWallAtDirection(posRight, WallManager.DirectionFromBoardPosition.Right));

                                    bombSequence.CheckWallExistenseAndAddWallToList(wall2EdgRight);
                                }
                                else
                                {
                                    bombSequence.TileList.Add(null);
                                    bombSequence.TileRaduisList.Add(null);
                                    bombSequence.WallList.Add(null);
                                }
                                // The two trailing null steps make every round four entries long,
                                // and they go into all three lists.
                                for (int j = 0; j < 2; j++)
                                {
                                    bombSequence.TileList.Add(null);
                                    bombSequence.TileRaduisList.Add(null);
                                    bombSequence.WallList.Add(null);
                                }
                            }


                            // The charged horizontal sequence is handed on once the opening and
                            // all rounds are written.
                            checkForTileBombChains(tile, bombSequence, currentCombine);
                            break;
                        // Charged vertical bomb: the same 12-step opening as the charged
                        // horizontal one, followed by rays below and above through the origin's
                        // column and the two columns beside it.
                        case CubeType.VerticalTilebomb:
                            bombSequence = new GameScenes.Data.Board.BombSequenceData();
                            bombSequence.BombStep = 12;
                            bombSequence.OriginateTile = tile;
                            bombSequence.WallAtOriginalTile.Add(WallManager.GetWallAtDirection(bombSequence.OriginateTile.PositionInBoard, WallManager.DirectionFromBoardPosition.Left));
                            bombSequence.WallAtOriginalTile.Add(WallManager.GetWallAtDirection(bombSequence.OriginateTile.PositionInBoard, WallManager.DirectionFromBoardPosition.Right));
                            // WallAtOriginalTile receives the origin's Left and Right walls here,
                            // and the type stored is ChargeVerticalTilebomb.
                            bombSequence.Type = CubeType.ChargeVerticalTilebomb;

                            List<GameScenes.Data.Board.GenericBoardTileData> surroundTileRadiusV1 = new List<GameScenes.Data.Board.GenericBoardTileData>();
                            List<GameScenes.Data.Board.GenericBoardTileData> tileRadiustopList = new List<GameScenes.Data.Board.GenericBoardTileData>();
                            List<GameScenes.Data.Board.GenericBoardTileData> tileRadiusbottomList = new List<GameScenes.Data.Board.GenericBoardTileData>();

                            AllBlastListForCheck.Add(tile);
                            int XOriginV = (int)tile.PositionInBoard.x;
                            int YOriginV = (int)tile.PositionInBoard.y;

                            foreach (GameTile<GameScenes.Data.Board.GenericBoardTileData> tileInfo in
                            gameBoard.SurroundingTiles(XOriginV, YOriginV))
                            {
                                ExplodeTile((int)tileInfo.X, (int)tileInfo.Y, surroundTileRadiusV1);
                            }

                            List<Vector2> currentSurroundTilePositionAtRaudisV = new List<Vector2>();
                            // The opening is built exactly as in the charged horizontal bomb:
                            // SurroundingTiles plus the distance-2 positions.
                            currentSurroundTilePositionAtRaudisV = boardData.GetSurroundPositionAtDistance(new UnityEngine.Vector2(XOriginV, YOriginV), 2);
                            foreach (UnityEngine.Vector2 p in currentSurroundTilePositionAtRaudisV)
                            {
                                ExplodeTile((int)p.x, (int)p.y, surroundTileRadiusV1);
                            }

                            // Column indices below 0 or above 9 are skipped. Every ray starts from
                            // the origin's row, YOriginV, and the three columns share the bottom
                            // and top lists.
                            for (int i = XOriginV - 1; i <= XOriginV + 1; i++)
                            {
                                if (i < 0 || i > 9) continue;
                                foreach (GameTile<GameScenes.Data.Board.GenericBoardTileData> tileInfo in
                                    gameBoard.TilesBelow(i, YOriginV))
                                {
                                    if (!ExplodeTile((int)tileInfo.X, (int)tileInfo.Y, tileRadiusbottomList))
                                    {
                                        break;
                                    }
                                }

                                foreach (GameTile<GameScenes.Data.Board.GenericBoardTileData> tileInfo in
                                    gameBoard.TilesAbove(i, YOriginV))
                                {
                                    if (!ExplodeTile((int)tileInfo.X, (int)tileInfo.Y, tileRadiustopList))
                                    {
                                        break;
                                    }
                                }
                            }


                            // The three columns were appended in turn, so both lists are re-sorted
                            // with SortTileByLower and SortTileByUpper before interleaving.
                            tileRadiusbottomList.Sort(boardData.SortTileByLower);
                            tileRadiustopList.Sort(boardData.SortTileByUpper);
                            foreach (GameScenes.Data.Board.GenericBoardTileData surroundTileObj in surroundTileRadiusV1)
                            {
                                bombSequence.TileList.Add(surroundTileObj);
                                bombSequence.TileRaduisList.Add(GetRadianceBlast(surroundTileObj as GameScenes.Data.Board.NormalBoardTile));

                                List<GenericWall> wallInTheWay = new List<GenericWall>();
                                foreach (GenericWall wall in WallManager.GetWallFromStartPositionTowardEndPosition(surroundTileObj.PositionInBoard, tile.PositionInBoard))
                                {
                                    wallInTheWay.Add(wall);
                                }
                                bombSequence.WallList.Add(wallInTheWay.Count > 0 ? wallInTheWay : null);
                            }
                            // Pads the opening to BombStep 12, the same as in the horizontal case.
                            for (int i = bombSequence.TileList.Count; i < bombSequence.BombStep; i++)
                            {
                                bombSequence.TileList.Add(null);
                                bombSequence.TileRaduisList.Add(null);
                                bombSequence.WallList.Add(null);
                            }
                            int maxListCountVertical = 0;

                            if (tileRadiustopList.Count > tileRadiusbottomList.Count)
                            {
                                maxListCountVertical = tileRadiustopList.Count;
                            }
                            else
                            {
                                maxListCountVertical = tileRadiusbottomList.Count;
                            }
                            // Each round adds top, bottom and then two null steps, four entries
                            // per round as in the horizontal case.
                            for (int i = 0; i < maxListCountVertical; i++)
                            {
                                if (i < tileRadiustopList.Count)
                                {
                                    bombSequence.TileList.Add(tileRadiustopList[i]);
                                    bombSequence.TileRaduisList.Add(GetRadianceBlast(tileRadiustopList[i] as GameScenes.Data.Board.NormalBoardTile));
                                    Vector2 pos = tileRadiustopList[i].PositionInBoard;
                                    List<GenericWall> wallInTheWay = new List<GenericWall>();
                                    wallInTheWay.Add(WallManager.GetWallAtDirection(pos, WallManager.DirectionFromBoardPosition.Buttom));
                                    wallInTheWay.Add(WallManager.GetWallAtDirection(pos, WallManager.DirectionFromBoardPosition.Top));

                                    bombSequence.CheckWallExistenseAndAddWallToList(wallInTheWay);
                                }
                                else
                                {
                                    bombSequence.TileList.Add(null);
                                    bombSequence.TileRaduisList.Add(null);
                                    bombSequence.WallList.Add(null);
                                }
                                if (i < tileRadiusbottomList.Count)
                                {
                                    bombSequence.TileList.Add(tileRadiusbottomList[i]);
                                    bombSequence.TileRaduisList.Add(GetRadianceBlast(tileRadiusbottomList[i] as GameScenes.Data.Board.NormalBoardTile));
                                    Vector2 pos = tileRadiusbottomList[i].PositionInBoard;
                                    List<GenericWall> wallInTheWay = new List<GenericWall>();
                                    wallInTheWay.Add(WallManager.GetWallAtDirection(pos, WallManager.DirectionFromBoardPosition.Top));
                                    wallInTheWay.Add(WallManager.GetWallAtDirection(pos, WallManager.DirectionFromBoardPosition.Buttom));

                                    bombSequence.CheckWallExistenseAndAddWallToList(wallInTheWay);
                                }
                                else
                                {
                                    bombSequence.TileList.Add(null);
                                    bombSequence.TileRaduisList.Add(null);
                                    bombSequence.WallList.Add(null);
                                }
                                // The two null steps keep every round four entries long.
                                for (int j = 0; j < 2; j++)
                                {
                                    bombSequence.TileList.Add(null);
                                    bombSequence.TileRaduisList.Add(null);
                                    bombSequence.WallList.Add(null);
                                }
                            }


                            // The charged vertical sequence is handed on once all rounds are
                            // written.
                            checkForTileBombChains(tile, bombSequence, currentCombine);
                            break;
                        // Charged super bomb: hits every tile of the origin's colour and, for the
                        // duration of the hand-off, gives each of them the origin's charge cube
                        // type.
                        case CubeType.SuperTileBomb:
                            // mainCubeTypeSuperBomb only decides whether the colour block runs. As
                            // in the plain case, a -1 result skips collection and the hand-off.
                            int mainCubeTypeSuperBomb = currentCubeType == -1 ? GetSurroundCubeType(tile.PositionInBoard) : currentCubeType;
                            bombSequence = new GameScenes.Data.Board.BombSequenceData();
                            bombSequence.OriginateTile = tile;
                            bombSequence.Type = CubeType.ChargeSuperTileBomb;
                            bombSequence.IsDelayForOriginalTile = true;

                            AllBlastListForCheck.Add(tile);

                            // Grided holds every match so that each can be recoloured back later.
                            // Seq receives what ExplodeTile appends and feeds the step list.
                            List<GameScenes.Data.Board.GenericBoardTileData> allTilesInColorGrided = new List<GameScenes.Data.Board.GenericBoardTileData>();
                            List<GameScenes.Data.Board.GenericBoardTileData> allTilesInColorSeq = new List<GameScenes.Data.Board.GenericBoardTileData>();

                            if (mainCubeTypeSuperBomb != -1)
                            {
                                // The target colour is the normal form of the origin's own charge
                                // Mid cube, from ConvertChargeCubeToNormal. It is not
                                // mainCubeTypeSuperBomb.
                                int colorValue = (int)CubeManager.ConvertChargeCubeToNormal(tile.GetCubeData(TileLayer.Mid).Type);
                                foreach (GameTile<GameScenes.Data.Board.GenericBoardTileData> tileInfo in gameBoard.AllTilesByRow())
                                {
                                    GameScenes.Data.Board.GenericBoardTileData Tile = tileInfo.UserData;
                                    if (Tile is GameScenes.Data.Board.NormalBoardTile && Tile.GetCubeData(TileLayer.Mid) != null)
                                    {
                                        int checkType = (int)Tile.GetCubeData(TileLayer.Mid).Type;
                                        if(checkType == colorValue)
                                        {
                                            // Each match's Mid cube is switched to the origin's
                                            // charge type before ExplodeTile is called, and the
                                            // tile is remembered in allTilesInColorGrided so it
                                            // can be switched back after the hand-off.
                                            Tile.GetCubeData(TileLayer.Mid).Type = tile.GetCubeData(TileLayer.Mid).Type;
                                            ExplodeTile((int)tileInfo.X, (int)tileInfo.Y, allTilesInColorSeq);
                                            allTilesInColorGrided.Add(Tile);
                                        }
                                    }
                                }
                                // The matched-run cells are expanded the same way as in the plain
                                // super bomb.
                                List<Vector2> combinationPosition = new List<Vector2>();
                                if (currentCombine != null)
                                {
                                    foreach (CombinationData cObject in currentCombine)
                                    {
                                        int index = 0;
                                        int xPos = cObject.x;
                                        int yPos = cObject.y;

                                        while (index < cObject.count)
                                        {
                                            Vector2 position = new Vector2(xPos, yPos);
                                            combinationPosition.Add(position);
                                            index++;
                                            xPos = xPos + cObject.xDir;
                                            yPos = yPos + cObject.yDir;
                                        }
                                    }
                                }

                                {
                                    // The pool and combination filters work as in the plain super
                                    // bomb. Each kept tile gets a null wall entry.
                                    foreach (GameScenes.Data.Board.GenericBoardTileData explodingTile in allTilesInColorSeq)
                                    {

                                        //Check if tile ext is exist
                                        if (TempBombSequencePool != null)
                                        {
                                            bool isSkip = false;
                                            foreach (KeyValuePair<Vector2, GameScenes.Data.Board.Interface.IBombSequence> pair in TempBombSequencePool)
                                            {
                                                if (pair.Value.TileList.FindIndex(t => t == explodingTile) != -1)
                                                {
                                                    isSkip = true;
                                                }
                                            }

                                            if (isSkip)
                                            {
                                                continue;
                                            }
                                        }
                                        if (!combinationPosition.Exists(c => c.x == explodingTile.PositionInBoard.x && c.y == explodingTile.PositionInBoard.y))
                                        {
                                            bombSequence.TileList.Add(explodingTile);
                                            {
                                                bombSequence.TileRaduisList.Add(GetRadianceBlast(explodingTile as GameScenes.Data.Board.NormalBoardTile));
                                                bombSequence.WallList.Add(null);
                                            }
                                        }
                                    }
                                }


                                // BombStep is the kept-tile count, and BombStep × 9 null steps are
                                // inserted in front. Example: 4 kept tiles give 36 leading nulls
                                // and 40 entries.
                                bombSequence.BombStep = bombSequence.TileList.Count;

                                for (int i = 0; i < bombSequence.BombStep * 9; i++)
                                {
                                    bombSequence.TileList.Insert(0, null);
                                    bombSequence.TileRaduisList.Insert(0, null);
                                    bombSequence.WallList.Insert(0, null);
                                }
                                // The recolour stays in effect during checkForTileBombChains. The
                                // remembered tiles are set back only after that call returns.
                                checkForTileBombChains(tile, bombSequence, currentCombine);
                                //Set color back
                                CubeType originalCubeType = CubeManager.ConvertChargeCubeToNormal(tile.GetCubeData(TileLayer.Mid).Type);

                                // Every remembered match gets the normal colour back, including
                                // tiles that the pool or combination filters kept out of the
                                // steps, because allTilesInColorGrided holds all matches.
                                foreach(GameScenes.Data.Board.NormalBoardTile t in allTilesInColorGrided)
                                {
                                    t.GetCubeData(TileLayer.Mid).Type = originalCubeType;
                                }
                            }
                            break;
                        // Charged cross bomb: BombStep 12, all the origin's surrounding walls in
                        // WallAtOriginalTile, and arms three tiles wide.
                        case CubeType.CrossTilebomb:

                            bombSequence = new GameScenes.Data.Board.BombSequenceData();
                            bombSequence.BombStep = 12;
                            bombSequence.OriginateTile = tile;
                            foreach (GenericWall wall in WallManager.GetSurroundWallsAtBoardPosition(bombSequence.OriginateTile.PositionInBoard))
                            {
                                bombSequence.WallAtOriginalTile.Add(wall);
                            }
                            bombSequence.Type = CubeType.ChargeCrossTilebomb;

                            List<GameScenes.Data.Board.GenericBoardTileData> tilesOutRight = new List<GameScenes.Data.Board.GenericBoardTileData>();
                            List<GameScenes.Data.Board.GenericBoardTileData> tilesOutLeft = new List<GameScenes.Data.Board.GenericBoardTileData>();
                            List<GameScenes.Data.Board.GenericBoardTileData> tilesOutBottom = new List<GameScenes.Data.Board.GenericBoardTileData>();
                            List<GameScenes.Data.Board.GenericBoardTileData> tilesOutAbove = new List<GameScenes.Data.Board.GenericBoardTileData>();

                            AllBlastListForCheck.Add(tile);
                            int XOriginC = (int)tile.PositionInBoard.x;
                            int YOriginC = (int)tile.PositionInBoard.y;

                            // The horizontal arms cover the origin's row and the rows either side,
                            // all starting from the origin's column. Row indices below 0 or above
                            // 9 are skipped, and each ray stops at its first false result.
                            for (int i = YOriginC - 1; i <= YOriginC + 1; i++)
                            {
                                if (i < 0 || i > 9) continue;
                                foreach (GameTile<GameScenes.Data.Board.GenericBoardTileData> tileInfo in gameBoard.TilesToRight(XOriginC, i))
                                {
                                    if (!ExplodeTile((int)tileInfo.X, (int)tileInfo.Y, tilesOutRight))
                                    {
                                        break;
                                    }
                                }

                                foreach (GameTile<GameScenes.Data.Board.GenericBoardTileData> tileInfo in gameBoard.TilesToLeft(XOriginC, i))
                                {
                                    if (!ExplodeTile((int)tileInfo.X, (int)tileInfo.Y, tilesOutLeft))
                                    {
                                        break;
                                    }
                                }
                            }

                            // The vertical arms cover the origin's column and the columns either
                            // side, all starting from the origin's row, with the same 0 to 9
                            // bound.
                            for (int i = XOriginC - 1; i <= XOriginC + 1; i++)
                            {
                                if (i < 0 || i > 9) continue;
                                foreach (GameTile<GameScenes.Data.Board.GenericBoardTileData> tileInfo in gameBoard.TilesBelow(i, YOriginC))
                                {
                                    if (!ExplodeTile((int)tileInfo.X, (int)tileInfo.Y, tilesOutBottom))
                                    {
                                        break;
                                    }
                                }

                                foreach (GameTile<GameScenes.Data.Board.GenericBoardTileData> tileInfo in gameBoard.TilesAbove(i, YOriginC))
                                {
                                    if (!ExplodeTile((int)tileInfo.X, (int)tileInfo.Y, tilesOutAbove))
                                    {
                                        break;
                                    }
                                }
                            }
                            // Each arm gathered three parallel rays one after another, so the arms
                            // are re-sorted with boardData's comparers before interleaving.
                            tilesOutRight.Sort(boardData.SortTileByRight);
                            tilesOutLeft.Sort(boardData.SortTileByLeft);
                            tilesOutBottom.Sort(boardData.SortTileByLower);
                            tilesOutAbove.Sort(boardData.SortTileByUpper);
                            // The longest arm sets the round count. Each round adds left, right,
                            // above and below, with no extra null steps, unlike the charged line
                            // bombs.
                            int max = (new List<int>() { tilesOutRight.Count, tilesOutLeft.Count, tilesOutAbove.Count, tilesOutBottom.Count }).Max();
                            for (int i = 0; i < max; i++)
                            {
                                if (i < tilesOutLeft.Count)
                                {
                                    bombSequence.TileList.Add(tilesOutLeft[i]);
                                    bombSequence.TileRaduisList.Add(GetRadianceBlast(tilesOutLeft[i] as GameScenes.Data.Board.NormalBoardTile));

                                    Vector2 pos = tilesOutLeft[i].PositionInBoard;

                                    List<GenericWall> wallInTheWay = new List<GenericWall>();
                                    // Walls are listed origin-facing first, the same as in the
                                    // plain cross bomb.
                                    wallInTheWay.Add(WallManager.GetWallAtDirection(pos, WallManager.DirectionFromBoardPosition.Right));
                                    wallInTheWay.Add(WallManager.GetWallAtDirection(pos, WallManager.DirectionFromBoardPosition.Left));

                                    bombSequence.CheckWallExistenseAndAddWallToList(wallInTheWay);


                                }
                                else
                                {
                                    bombSequence.TileList.Add(null);
                                    bombSequence.TileRaduisList.Add(null);

                                    //wall
                                    bombSequence.WallList.Add(null);
                                }

                                if (i < tilesOutRight.Count)
                                {
                                    bombSequence.TileList.Add(tilesOutRight[i]);
                                    bombSequence.TileRaduisList.Add(GetRadianceBlast(tilesOutRight[i] as GameScenes.Data.Board.NormalBoardTile));
                                    Vector2 pos = tilesOutRight[i].PositionInBoard;
                                    List<GenericWall> wallInTheWay = new List<GenericWall>();
                                    wallInTheWay.Add(WallManager.GetWallAtDirection(pos, WallManager.DirectionFromBoardPosition.Left));
                                    wallInTheWay.Add(WallManager.GetWallAtDirection(pos, WallManager.DirectionFromBoardPosition.Right));

                                    bombSequence.CheckWallExistenseAndAddWallToList(wallInTheWay);

                                }
                                else
                                {
                                    bombSequence.TileList.Add(null);
                                    bombSequence.TileRaduisList.Add(null);
                                    //wall
                                    bombSequence.WallList.Add(null);
                                }

                                if (i < tilesOutAbove.Count)
                                {
                                    bombSequence.TileList.Add(tilesOutAbove[i]);
                                    bombSequence.TileRaduisList.Add(GetRadianceBlast(tilesOutAbove[i] as GameScenes.Data.Board.NormalBoardTile));
                                    Vector2 pos = tilesOutAbove[i].PositionInBoard;
                                    List<GenericWall> wallInTheWay = new List<GenericWall>();
                                    wallInTheWay.Add(WallManager.GetWallAtDirection(pos, WallManager.DirectionFromBoardPosition.Buttom));
                                    wallInTheWay.Add(WallManager.GetWallAtDirection(pos, WallManager.DirectionFromBoardPosition.Top));

                                    bombSequence.CheckWallExistenseAndAddWallToList(wallInTheWay);

                                }
                                else
                                {
                                    bombSequence.TileList.Add(null);
                                    bombSequence.TileRaduisList.Add(null);
                                    bombSequence.WallList.Add(null);
                                }

                                if (i < tilesOutBottom.Count)
                                {
                                    bombSequence.TileList.Add(tilesOutBottom[i]);
                                    bombSequence.TileRaduisList.Add(GetRadianceBlast(tilesOutBottom[i] as GameScenes.Data.Board.NormalBoardTile));
                                    Vector2 pos = tilesOutBottom[i].PositionInBoard;
                                    List<GenericWall> wallInTheWay = new List<GenericWall>();
                                    wallInTheWay.Add(WallManager.GetWallAtDirection(pos, WallManager.DirectionFromBoardPosition.Top));
                                    wallInTheWay.Add(WallManager.GetWallAtDirection(pos, WallManager.DirectionFromBoardPosition.Buttom));

                                    bombSequence.CheckWallExistenseAndAddWallToList(wallInTheWay);

                                }
                                else
                                {
                                    bombSequence.TileList.Add(null);
                                    bombSequence.TileRaduisList.Add(null);
                                    bombSequence.WallList.Add(null);
                                }
                            }
                            // The charged cross sequence is handed on after the four-way
                            // interleave.
                            checkForTileBombChains(tile, bombSequence, currentCombine);
                            break;
                    }

                }
            }
            else if (midCube != null && CubeManager.IsChargeCube(midCube.Type))
            {
                // A charge cube with no tile bomb blasts on its own. It uses 12 steps, and the Mid
                // cube's own type becomes the sequence type.
                bombSequence = new GameScenes.Data.Board.BombSequenceData();
                bombSequence.BombStep = 12;
                bombSequence.OriginateTile = tile;
                bombSequence.Type = midCube.Type;
                bombSequence.IsDelayForOriginalTile = true;

                AllBlastListForCheck.Add(tile);

                List<GameScenes.Data.Board.GenericBoardTileData> chargeBlastTiles = new List<GameScenes.Data.Board.GenericBoardTileData>();
                // The blast area is SurroundingTiles plus the distance-2 positions, the same
                // opening the charged line bombs use.
                int XOriginCharge = (int)tile.PositionInBoard.x;
                int YOriginCharge = (int)tile.PositionInBoard.y;

                foreach (GameTile<GameScenes.Data.Board.GenericBoardTileData> tileInfo in
                    gameBoard.SurroundingTiles(XOriginCharge, YOriginCharge))
                {
                    ExplodeTile((int)tileInfo.X, (int)tileInfo.Y, chargeBlastTiles);
                }

                List<Vector2> chargeSurroundPositions = boardData.GetSurroundPositionAtDistance(new UnityEngine.Vector2(XOriginCharge, YOriginCharge), 2);
                foreach (UnityEngine.Vector2 p in chargeSurroundPositions)
                {
                    ExplodeTile((int)p.x, (int)p.y, chargeBlastTiles);
                }

                // Each tile step carries the walls on its path back to the origin, or null when
                // there are none.
                foreach (GameScenes.Data.Board.GenericBoardTileData genericTile in chargeBlastTiles)
                {
                    bombSequence.TileList.Add(genericTile);
                    bombSequence.TileRaduisList.Add(GetRadianceBlast(genericTile as GameScenes.Data.Board.NormalBoardTile));
                    List<GenericWall> wallInTheWay = new List<GenericWall>();
                    foreach (GenericWall wall in WallManager.GetWallFromStartPositionTowardEndPosition(genericTile.PositionInBoard, tile.PositionInBoard))
                    {
                        wallInTheWay.Add(wall);
                    }
                    bombSequence.WallList.Add(wallInTheWay.Count > 0 ? wallInTheWay : null);
                }

                // Pads with the literal 12, which equals BombStep here. More than 12 collected
                // tiles means no padding at all.
                for (int i = bombSequence.TileList.Count; i < 12; i++)
                {
                    bombSequence.TileList.Add(null);
                    bombSequence.TileRaduisList.Add(null);
                    bombSequence.WallList.Add(null);
                }

                // Origin walls not reached by any path get wall-only steps after the padding, so
                // they sit at index 12 or later.
                foreach (GenericWall wall in WallManager.GetSurroundWallsAtBoardPosition(tile.PositionInBoard))
                {
                    bool isContainInList = false;
                    foreach (List<GenericWall> wallCheck in bombSequence.WallList)
                    {
                        if (wallCheck != null)
                        {
                            if (wallCheck.Contains(wall))
                            {
                                isContainInList = true;
                            }
                        }
                    }
                    if (!isContainInList)
                    {
                        bombSequence.TileList.Add(null);
                        bombSequence.TileRaduisList.Add(null);
                        bombSequence.WallList.Add(new List<GenericWall>() { wall });
                    }
                }

                // This is the only hand-off for a charge cube without a tile bomb.
                checkForTileBombChains(tile, bombSequence, currentCombine);
            }
        }
    }
}
