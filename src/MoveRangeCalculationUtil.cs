/*
 * Decides whether board tiles block movement or let it through, and returns a move range's
 * available tiles. IsObstacle blocks any tile other than a normal or objective tile. It treats an
 * empty mid layer as open and an immovable mid cube as blocking. A movable mid cube blocks only
 * when something sits on the top layer. IsObstacleOrEmptyNormalTile, which the path finder uses,
 * follows the same rules but also blocks empty tiles and tiles the tutorial rejects as input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GameScenes.Data.Board;

public class MoveRangeCalculationUtil
{
    /// <summary>
    /// The result is the AvaliableMoveTileList of originalMoveRangePath, for every kind of
    /// originalTile.
    /// </summary>
    public static List<GenericBoardTileData> GetTrimMoveRange(GenericBoardTileData originalTile, int range, MoveRangeData originalMoveRangePath)
    {
        List<GenericBoardTileData> returnList = new List<GenericBoardTileData>();
        returnList = originalMoveRangePath.AvaliableMoveTileList;

        if (originalTile is NormalBoardTile)
        {
            int currentXPosition = (int)originalTile.PositionInBoard.x;
            int currentYPosition = (int)originalTile.PositionInBoard.y;

            List<GenericBoardTileData> topMostTile = new List<GenericBoardTileData>();
            List<GenericBoardTileData> bottomMostTile = new List<GenericBoardTileData>();
            GenericBoardTileData topMostObstacle = null;
            GenericBoardTileData bottomMostObstacle = null;
            GenericBoardTileData rightMostObstacle = null;
            GenericBoardTileData leftMostObstacle = null;

            for (int i = 1; i <= range; i++)
            {
                if (currentYPosition - i >= 0)
                {
                    Vector2 checkPos = new Vector2(currentXPosition, currentYPosition - i);
                    GenericBoardTileData obstacleTile = originalMoveRangePath.UnavaliableMoveTileList.FirstOrDefault(t => t.PositionInBoard == checkPos);
                    if (obstacleTile != null)
                    {
                        if (IsObstacle(obstacleTile))
                        {
                            topMostObstacle = obstacleTile;
                        }
                    }
                }
            }
            for (int i = 1; i <= range; i++)
            {
                if (currentYPosition + i <= 8)
                {
                    Vector2 checkPos = new Vector2(currentXPosition, currentYPosition + i);
                    GenericBoardTileData obstacleTile = originalMoveRangePath.UnavaliableMoveTileList.FirstOrDefault(t => t.PositionInBoard == checkPos);
                    if (obstacleTile != null)
                    {
                        if (IsObstacle(obstacleTile))
                        {
                            bottomMostObstacle = obstacleTile;
                        }
                    }
                }
            }
            for (int i = 1; i <= range; i++)
            {
                if (currentXPosition - i >= 0)
                {
                    Vector2 checkPos = new Vector2(currentXPosition - i, currentYPosition);
                    GenericBoardTileData obstacleTile = originalMoveRangePath.UnavaliableMoveTileList.FirstOrDefault(t => t.PositionInBoard == checkPos);
                    if (obstacleTile != null)
                    {
                        if (IsObstacle(obstacleTile))
                        {
                            rightMostObstacle = obstacleTile;
                        }
                    }
                    

                }
            }
            for (int i = 1; i <= range; i++)
            {
                if (currentXPosition + i <= 8)
                {
                    Vector2 checkPos = new Vector2(currentXPosition + i, currentYPosition);
                    GenericBoardTileData obstacleTile = originalMoveRangePath.UnavaliableMoveTileList.FirstOrDefault(t => t.PositionInBoard == checkPos);
                    if (obstacleTile != null)
                    {
                        if (IsObstacle(obstacleTile))
                        {
                            leftMostObstacle = obstacleTile;
                        }
                    }
                    

                }
            }


        }
        return returnList;
    }

    /// <summary>
    /// The checks run in this order: tile kind, then mid-layer cube, then that cube's movability
    /// from CubeManager's config, then the top layer. Example: a normal tile holding a movable mid
    /// cube with nothing on top returns false; put any cube on its top layer and it returns true.
    /// </summary>
    public static bool IsObstacle(GenericBoardTileData tile)
    {
        if (tile is NormalBoardTile || tile is ObjectiveBoardTile)
        {
            NormalBoardTile normalTile = (NormalBoardTile)tile;
            // An empty mid layer counts as open ground here, unlike in
            // IsObstacleOrEmptyNormalTile.
            if (normalTile.GetCubeData(TileLayer.Mid) != null)
            {
                // The config is looked up by the mid cube's type; a movable cube blocks only when
                // covered.
                CubeConfig cubeConfig = CubeManager.inst.cubeConfigList[normalTile.GetCubeData(TileLayer.Mid).Type];
                if (cubeConfig.IsMovable)
                {
                    if (tile.GetCubeData(TileLayer.Top) != null)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return true;
                }
            }
            else
            {
                return false;
            }
        }
        else
        {
            // Any other tile kind blocks.
            return true;
        }
    }

    //this method will manual check from active tutorial corutine
    //to see if the tile who has the condition of IsObstacle can be treated as obstacle or not
    public static bool IsObstacleOrEmptyNormalTile(GenericBoardTileData tile)
    {
        // Same decision tree as IsObstacle with two differences: an empty mid layer blocks, and
        // when a mid cube is present the tutorial check runs first.
        if (tile is NormalBoardTile || tile is ObjectiveBoardTile)
        {
            NormalBoardTile normalTile = (NormalBoardTile)tile;
            if (normalTile.GetCubeData(TileLayer.Mid) != null)
            {
                // The key is built from the selected level's id, so level 12 gives
                // Level12GamePlay, and the tile is identified by its TileName. An input the
                // tutorial rejects makes the tile block, whatever its cube.
                if (!TutorialManager.inst.IsInputValid("Level" + LevelDataManager.GetSelectedLevelData().id + "GamePlay", tile.TileName))
                {
                    return true;
                }
                CubeConfig cubeConfig = CubeManager.inst.cubeConfigList[normalTile.GetCubeData(TileLayer.Mid).Type];
                if (cubeConfig.IsMovable)
                {
                    if (tile.GetCubeData(TileLayer.Top) != null)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return true;
                }
            }
            else
            {
                // Empty tiles block, so a path can only run over tiles that hold a mid cube.
                return true;
            }
        }
        else
        {
            return true;
        }
    }

}
