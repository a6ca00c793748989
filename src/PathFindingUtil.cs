/*
 * Extends a drag path toward a target tile or a touch point on a 9 by 9 board. The board is
 * indexed TileList[row][column], with rows 0 to 8 running from top to bottom. Both public entry
 * points start from the last tile of the existing path and list its closed neighbours with
 * GetSurroundObstaclesFromTile. They work out the axis directions that lead to the target and hand
 * them to GeneratePathFromCurrentData. That method walks at most two straight legs, one per axis,
 * and each leg stops at a blocking tile, the board edge or a wall. Blocking comes from
 * MoveRangeCalculationUtil.IsObstacleOrEmptyNormalTile and walls from
 * WallManager.GetWallInBetweenPosition.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GameScenes.Data.Board;

public class PathFindingUtil
{
    #region Interface as Utilities class
    /// <summary>
    /// Pairs a neighbour of a tile with the direction it lies in; Tile is null when that direction
    /// leads off the board.
    /// </summary>
    public class SurroundTileWithDirection
    {
        public MoveDirection Direction;
        public GenericBoardTileData Tile;
    }


    /// <summary>
    /// Only a target with a mid-layer cube gets a path; otherwise the result is empty.
    /// originPathLine must hold at least one tile, because its last entry is the start. The
    /// returned tiles do not include that start tile.
    /// </summary>
    public static List<GenericBoardTileData> GetCalculateNewPath(List<GenericBoardTileData> originPathLine, GenericBoardTileData targetTile, BoardData boardData)
    {
        List<GenericBoardTileData> returnList = new List<GenericBoardTileData>();
        if (targetTile.HasCubeData() && targetTile.GetCubeData(TileLayer.Mid) != null)
        {
            GenericBoardTileData lastTilePath = originPathLine[originPathLine.Count - 1];
            List<SurroundTileWithDirection> surroundObstacles = GetSurroundObstaclesFromTile(lastTilePath, boardData);
            List<MoveDirection> originDirections = GetDirectionCompareFromCheckTileToTargetTile(lastTilePath, targetTile);
            returnList = GeneratePathFromCurrentData(lastTilePath, targetTile, surroundObstacles, originDirections, boardData);
        }

        return returnList;
    }

    /// <summary>
    /// Runs only when the touch maps to a tile other than the path's end and lies off both axes of
    /// that end tile in scene space. A touch straight above, below or beside it gives an empty
    /// list. Directions come from scene positions, while the walk uses the board indices of the
    /// converted tile.
    /// </summary>
    public static List<GenericBoardTileData> GetCalculateNewPathFromInput (List<GenericBoardTileData> originPathLine, Vector2 positionOfInputTouch, BoardData boardData)
    {
        List<GenericBoardTileData> returnList = new List<GenericBoardTileData>();
        GenericBoardTileData convertedTile = ConvertInputPositionInToTileInBoardArea(positionOfInputTouch, boardData);
        GenericBoardTileData lastTilePath = originPathLine[originPathLine.Count - 1];
        // A null converted tile means the touch fell in a gap between tiles.
        if (convertedTile != lastTilePath && convertedTile != null)
        {
            List<SurroundTileWithDirection> surroundObstacles = GetSurroundObstaclesFromTile(lastTilePath, boardData);
            List<MoveDirection> originDirections = GetDirectionCompareFromCheckTileToInputPosition(lastTilePath, positionOfInputTouch);
            // A count above 1 means one horizontal and one vertical direction.
            if (originDirections.Count > 1)
            {
                returnList = GeneratePathFromCurrentData(lastTilePath, convertedTile, surroundObstacles, originDirections, boardData);
            }
        }

        return returnList;
    }
    #endregion

    #region Utilities
    /// <summary>
    /// Returns the directions that are closed from checkTile. A direction is closed if it leads off
    /// the board (Tile null), if the neighbour is one IsObstacleOrEmptyNormalTile flags, or if the
    /// neighbour is open but a wall stands between. Open directions are left out of the list, which
    /// is how GetAvaliableDirectionFromSurroundObstacle reads it.
    /// </summary>
    private static List<SurroundTileWithDirection> GetSurroundObstaclesFromTile(GenericBoardTileData checkTile, BoardData boardData)
    {
        List<SurroundTileWithDirection> returnList = new List<SurroundTileWithDirection>();
        // Board y grows downward, so Up is y minus 1 and Down is y plus 1.
        Vector2 topPosition = new Vector2(checkTile.PositionInBoard.x, checkTile.PositionInBoard.y - 1);
        Vector2 bottomPosition = new Vector2(checkTile.PositionInBoard.x, checkTile.PositionInBoard.y + 1);
        Vector2 leftPosition = new Vector2(checkTile.PositionInBoard.x - 1, checkTile.PositionInBoard.y);
        Vector2 rightPosition = new Vector2(checkTile.PositionInBoard.x + 1, checkTile.PositionInBoard.y);

        SurroundTileWithDirection topSurround = new SurroundTileWithDirection();
        topSurround.Direction = MoveDirection.Up;
        SurroundTileWithDirection bottomSurround = new SurroundTileWithDirection();
        bottomSurround.Direction = MoveDirection.Down;
        SurroundTileWithDirection leftSurround = new SurroundTileWithDirection();
        leftSurround.Direction = MoveDirection.Left;
        SurroundTileWithDirection rightSurround = new SurroundTileWithDirection();
        rightSurround.Direction = MoveDirection.Right;
        //Up Position Surround Check
        if (topPosition.y < 0)
        {
            // Row 0 is the top edge, so a tile there has no Up neighbour and Up is closed.
            topSurround.Tile = null;
            returnList.Add(topSurround);
        }
        else
        {
            GenericBoardTileData checkUpTile = boardData.TileList[(int)topPosition.y][(int)topPosition.x];
            if (MoveRangeCalculationUtil.IsObstacleOrEmptyNormalTile(checkUpTile))
            {
                topSurround.Tile = checkUpTile;
                returnList.Add(topSurround);
            }
            else
            {
                // Even a passable neighbour is closed when a wall stands on the shared edge.
                GenericWall found =
                    WallManager.GetWallInBetweenPosition(checkTile.PositionInBoard, checkUpTile.PositionInBoard);
                if (found != null)
                {
                    topSurround.Tile = checkUpTile;
                    returnList.Add(topSurround);
                }
            }

        }
        //Down Position Surround Check
        if (bottomPosition.y > 8)
        {
            // Row 8 is the last row, so a y of 9 is off the board.
            bottomSurround.Tile = null;
            returnList.Add(bottomSurround);
        }
        else
        {
            GenericBoardTileData checkDownTile = boardData.TileList[(int)bottomPosition.y][(int)bottomPosition.x];
            if (MoveRangeCalculationUtil.IsObstacleOrEmptyNormalTile(checkDownTile))
            {
                bottomSurround.Tile = checkDownTile;
                returnList.Add(bottomSurround);
            }
            else
            {
                GenericWall found =
                    WallManager.GetWallInBetweenPosition(checkTile.PositionInBoard, checkDownTile.PositionInBoard);
                if (found != null)
                {
                    bottomSurround.Tile = checkDownTile;
                    returnList.Add(bottomSurround);
                }
            }
        }
        //Left Position Surround Check
        if (leftPosition.x < 0)
        {
            leftSurround.Tile = null;
            returnList.Add(leftSurround);
        }
        else
        {
            GenericBoardTileData checkLeftTile = boardData.TileList[(int)leftPosition.y][(int)leftPosition.x];
            if (MoveRangeCalculationUtil.IsObstacleOrEmptyNormalTile(checkLeftTile))
            {
                leftSurround.Tile = checkLeftTile;
                returnList.Add(leftSurround);
            }
            else
            {
                GenericWall found =
                    WallManager.GetWallInBetweenPosition(checkTile.PositionInBoard, checkLeftTile.PositionInBoard);
                if (found != null)
                {
                    leftSurround.Tile = checkLeftTile;
                    returnList.Add(leftSurround);
                }

            }

        }
        //Right Position Surround Check
        if (rightPosition.x > 8)
        {
            rightSurround.Tile = null;
            returnList.Add(rightSurround);
        }
        else
        {
            GenericBoardTileData checkRightTile = boardData.TileList[(int)rightPosition.y][(int)rightPosition.x];
            if (MoveRangeCalculationUtil.IsObstacleOrEmptyNormalTile(checkRightTile))
            {
                rightSurround.Tile = checkRightTile;
                returnList.Add(rightSurround);
            }
            else
            {
                GenericWall found =
                    WallManager.GetWallInBetweenPosition(checkTile.PositionInBoard, checkRightTile.PositionInBoard);
                if (found != null)
                {
                    rightSurround.Tile = checkRightTile;
                    returnList.Add(rightSurround);
                }

            }

        }

        return returnList;
    }

    /// <summary>
    /// Returns the horizontal direction when the tiles differ on x, else the vertical one; equal
    /// positions fall back to Down.
    /// </summary>
    public static MoveDirection GetSingleDirectionFromCheckTileToTargetTile(GenericBoardTileData checkTile, GenericBoardTileData targetTile)
    {
        MoveDirection returnDirection = MoveDirection.Down;
        List<MoveDirection> directionList = GetDirectionCompareFromCheckTileToTargetTile(checkTile, targetTile);
        if (directionList.Count > 0)
        {
            returnDirection = directionList[0];
        }
        return returnDirection;
    }

    /// <summary>
    /// Example: base (3,4) and target (1,4) give Left; base (3,4) and target (3,4) give no
    /// directions, so Down is returned.
    /// </summary>
    public static MoveDirection GetDirectionFromPosition(Vector2 basePosition, Vector2 targetPosition)
    {
        MoveDirection returnDirection = MoveDirection.Down;

        List<MoveDirection> directionList = GetDirectionCompareFromBasePostionToTargetPosition(basePosition, targetPosition);
        if (directionList.Count > 0)
        {
            returnDirection = directionList[0];
        }

        return returnDirection;
    }

    /// <summary>
    /// Returns zero, one or two directions, horizontal first.
    /// </summary>
    public static List<MoveDirection> GetDirectionsFromPosition(Vector2 basePosition, Vector2 targetPosition)
    {
        return GetDirectionCompareFromBasePostionToTargetPosition(basePosition, targetPosition);
    }

    /// <summary>
    /// The horizontal direction comes first, so GeneratePathFromCurrentData tries the horizontal
    /// leg first. Example: from (2,2) to (4,5) gives Right, then Down.
    /// </summary>
    private static List<MoveDirection> GetDirectionCompareFromCheckTileToTargetTile(GenericBoardTileData checkTile, GenericBoardTileData targetTile)
    {
        List<MoveDirection> returnList = new List<MoveDirection>();
        if (checkTile.PositionInBoard.x > targetTile.PositionInBoard.x)
        {
            returnList.Add(MoveDirection.Left);
        }
        else if (checkTile.PositionInBoard.x < targetTile.PositionInBoard.x)
        {
            returnList.Add(MoveDirection.Right);
        }
        if (checkTile.PositionInBoard.y > targetTile.PositionInBoard.y)
        {
            returnList.Add(MoveDirection.Up);
        }
        else if (checkTile.PositionInBoard.y < targetTile.PositionInBoard.y)
        {
            returnList.Add(MoveDirection.Down);
        }
        return returnList;
    }

    private static List<MoveDirection> GetDirectionCompareFromBasePostionToTargetPosition(Vector2 basePos, Vector2 targetPos)
    {
        List<MoveDirection> returnList = new List<MoveDirection>();
        if (basePos.x > targetPos.x)
        {
            returnList.Add(MoveDirection.Left);
        }
        else if (basePos.x < targetPos.x)
        {
            returnList.Add(MoveDirection.Right);
        }
        if (basePos.y > targetPos.y)
        {
            returnList.Add(MoveDirection.Up);
        }
        else if (basePos.y < targetPos.y)
        {
            returnList.Add(MoveDirection.Down);
        }
        return returnList;
    }

    /// <summary>
    /// Scene y grows upward, opposite to board rows, so a touch above the tile gives Up. This keeps
    /// the result in the same direction terms as the board-based methods.
    /// </summary>
    private static List<MoveDirection> GetDirectionCompareFromCheckTileToInputPosition(GenericBoardTileData checkTile, Vector2 inputData)
    {
        List<MoveDirection> returnList = new List<MoveDirection>();
        if (checkTile.GlobalPositionInScene.x > inputData.x)
        {
            returnList.Add(MoveDirection.Left);
        }
        else if (checkTile.GlobalPositionInScene.x < inputData.x)
        {
            returnList.Add(MoveDirection.Right);
        }
        if (checkTile.GlobalPositionInScene.y > inputData.y)
        {
            returnList.Add(MoveDirection.Down);
        }
        else if (checkTile.GlobalPositionInScene.y < inputData.y)
        {
            returnList.Add(MoveDirection.Up);
        }
        return returnList;
    }

    /// <summary>
    /// Walks the first direction that is not closed at lastTile toward the target. If that leg adds
    /// a tile, it removes the direction from directionToTargetTile, the caller's list, and walks
    /// the remaining direction from the leg's end. Example: from (2,2) to (4,5) with Right open,
    /// the first leg adds (3,2) and (4,2), and the second adds (4,3), (4,4) and (4,5). With Right
    /// closed, Down goes first to (2,5), then Right to (4,5).
    /// </summary>
    private static List<GenericBoardTileData> GeneratePathFromCurrentData(GenericBoardTileData lastTile, GenericBoardTileData targetTile, List<SurroundTileWithDirection> surroundObstaclesInLastTile, List<MoveDirection> directionToTargetTile, BoardData boardData)
    {
        List<GenericBoardTileData> returnList = new List<GenericBoardTileData>();
        int moveStepCount = 0;
        List<MoveDirection> directionListToMove = GetAvaliableDirectionFromSurroundObstacle(surroundObstaclesInLastTile, directionToTargetTile);
        if (directionListToMove.Count >= 1)
        {
            MoveDirection firstOriginDirection = directionListToMove[0];

            string firstDir = firstOriginDirection.ToString();
            List<GenericBoardTileData> firstMove = GenerateTilePathFromCurrentTileToTargetTileBaseWithDirection(lastTile, targetTile, firstOriginDirection, boardData);
            // An empty first leg ends the attempt; no other direction is tried.
            if (firstMove.Count > 0)
            {
                returnList.AddRange(firstMove);
                directionToTargetTile.Remove(firstOriginDirection);
                if (directionToTargetTile.Count > 0)
                {
                    // After the removal the list holds only the other axis, so index 0 is the
                    // second direction. That leg is not checked against the neighbour list; its
                    // own walk stops at blockers.
                    MoveDirection secondOriginDirection = directionToTargetTile[0];
                    GenericBoardTileData newTilePath = firstMove.Last();
                    List<GenericBoardTileData> secondMove = GenerateTilePathFromCurrentTileToTargetTileBaseWithDirection(newTilePath, targetTile, secondOriginDirection, boardData);
                    returnList.AddRange(secondMove);
                }
            }
        }

        return returnList;
    }

    /// <summary>
    /// Keeps the directions toward the target that have no entry in the closed list, in their
    /// original order.
    /// </summary>
    private static List<MoveDirection> GetAvaliableDirectionFromSurroundObstacle(List<SurroundTileWithDirection> surroundObstaclesInLastTile, List<MoveDirection> directionToTargetTile)
    {
        List<MoveDirection> returnList = new List<MoveDirection>();
        foreach (MoveDirection direction in directionToTargetTile)
        {
            SurroundTileWithDirection tileFound = surroundObstaclesInLastTile.FirstOrDefault(s => s.Direction == direction);
            if (tileFound == null)
            {
                string dir = direction.ToString();
                returnList.Add(direction);
            }

        }
        return returnList;
    }
    /// <summary>
    /// Walks one axis from originTile up to the target's coordinate on that axis, keeping the other
    /// coordinate fixed. It stops before the first tile that blocks, lies past the edge, or sits
    /// behind a wall from the previous tile. Only the direction's axis of targetTile is read.
    /// </summary>
    private static List<GenericBoardTileData> GenerateTilePathFromCurrentTileToTargetTileBaseWithDirection(GenericBoardTileData originTile, GenericBoardTileData targetTile, MoveDirection direction, BoardData boardData)
    {
        List<GenericBoardTileData> returnList = new List<GenericBoardTileData>();
        int currentXPosition = (int)originTile.PositionInBoard.x;
        int currentYPosition = (int)originTile.PositionInBoard.y;
        if (originTile != null)
        {
            switch (direction)
            {
                case MoveDirection.Up:
                    // The loop starts at the origin, so the origin is checked too: if
                    // IsObstacleOrEmptyNormalTile flags it, the leg is empty. Otherwise the origin
                    // is skipped and not added.
                    for (int pointerYPosition = currentYPosition; pointerYPosition >= targetTile.PositionInBoard.y; pointerYPosition--)
                    {
                        if (pointerYPosition >= 0)
                        {
                            GenericBoardTileData checkTile = boardData.TileList[pointerYPosition][currentXPosition];
                            if (!(MoveRangeCalculationUtil.IsObstacleOrEmptyNormalTile(checkTile)))
                            {
                                if (checkTile != originTile)
                                {
                                    GenericBoardTileData previousTile = returnList.Count > 0 ? returnList[returnList.Count - 1] : originTile;
                                    // Walls are checked between consecutive tiles, starting from
                                    // the origin for the first step.
                                    if (WallManager.GetWallInBetweenPosition(previousTile.PositionInBoard, checkTile.PositionInBoard) != null)
                                    {
                                        return returnList;
                                    }
                                    returnList.Add(checkTile);
                                }
                            }
                            else
                            {
                                return returnList;
                            }
                        }
                        else
                        {
                            return returnList;
                        }
                    }
                    break;
                case MoveDirection.Down:
                    // When the target row is above the origin, this loop does not run and the leg
                    // is empty.
                    for (int pointerYPosition = currentYPosition; pointerYPosition <= targetTile.PositionInBoard.y; pointerYPosition++)
                    {
                        if (pointerYPosition <= 8)
                        {
                            GenericBoardTileData checkTile = boardData.TileList[pointerYPosition][currentXPosition];
                            if (!(MoveRangeCalculationUtil.IsObstacleOrEmptyNormalTile(checkTile)))
                            {
                                if (checkTile != originTile)
                                {
                                    GenericBoardTileData previousTile = returnList.Count > 0 ? returnList[returnList.Count - 1] : originTile;
                                    if (WallManager.GetWallInBetweenPosition(previousTile.PositionInBoard, checkTile.PositionInBoard) != null)
                                    {
                                        return returnList;
                                    }
                                    returnList.Add(checkTile);
                                }
                            }
                            else
                            {
                                return returnList;
                            }
                        }
                        else
                        {
                            return returnList;
                        }
                    }
                    break;
                case MoveDirection.Left:
                    // Left and Right mirror Up and Down on the column index, with the row fixed at
                    // the origin's.
                    for (int pointerXPosition = currentXPosition; pointerXPosition >= targetTile.PositionInBoard.x; pointerXPosition--)
                    {
                        if (pointerXPosition >= 0)
                        {
                            GenericBoardTileData checkTile = boardData.TileList[currentYPosition][pointerXPosition];
                            if (!(MoveRangeCalculationUtil.IsObstacleOrEmptyNormalTile(checkTile)))
                            {
                                if (checkTile != originTile)
                                {
                                    GenericBoardTileData previousTile = returnList.Count > 0 ? returnList[returnList.Count - 1] : originTile;
                                    if (WallManager.GetWallInBetweenPosition(previousTile.PositionInBoard, checkTile.PositionInBoard) != null)
                                    {
                                        return returnList;
                                    }
                                    returnList.Add(checkTile);
                                }
                            }
                            else
                            {
                                return returnList;
                            }
                        }
                        else
                        {
                            return returnList;
                        }
                    }
                    break;
                case MoveDirection.Right:
                    for (int pointerXPosition = currentXPosition; pointerXPosition <= targetTile.PositionInBoard.x; pointerXPosition++)
                    {
                        if (pointerXPosition <= 8)
                        {
                            GenericBoardTileData checkTile = boardData.TileList[currentYPosition][pointerXPosition];
                            if (!(MoveRangeCalculationUtil.IsObstacleOrEmptyNormalTile(checkTile)))
                            {
                                if (checkTile != originTile)
                                {
                                    GenericBoardTileData previousTile = returnList.Count > 0 ? returnList[returnList.Count - 1] : originTile;
                                    if (WallManager.GetWallInBetweenPosition(previousTile.PositionInBoard, checkTile.PositionInBoard) != null)
                                    {
                                        return returnList;
                                    }
                                    returnList.Add(checkTile);
                                }
                            }
                            else
                            {
                                return returnList;
                            }
                        }
                        else
                        {
                            return returnList;
                        }
                    }
                    break;

            }
        }
        return returnList;
    }

    /// <summary>
    /// Maps a scene position to a tile by finding its row and column separately; if either index
    /// stays at -1, null is returned. Rows are matched against the tiles of column 0 and columns
    /// against the tiles of row 0, so every row and column is taken to line up.
    /// </summary>
    public static GenericBoardTileData ConvertInputPositionInToTileInBoardArea(Vector2 positionOfInputTouch, BoardData boardData)
    {
        GenericBoardTileData returnTile = null;
        int maxYPosition = 8;
        int maxXPosition = 8;
        // These outer bounds come from tiles (0,0) and (8,8) and are only used to clamp touches
        // beyond the board's edges.
        float topMostYPositionInBoard = boardData.TileList[0][0].GlobalPositionInScene.y + (GenericBoardTileData.TILE_HEIGHT / 2);
        float leftMostXPositionInBoard = boardData.TileList[0][0].GlobalPositionInScene.x - (GenericBoardTileData.TILE_WIDTH / 2);
        float buttomMostYPositionInBoard = boardData.TileList[maxXPosition][maxYPosition].GlobalPositionInScene.y;
        float rightMostXPositionInBoard = boardData.TileList[maxXPosition][maxYPosition].GlobalPositionInScene.x + (GenericBoardTileData.TILE_WIDTH / 2);
        int xPositionIndex = -1;
        int yPositionIndex = -1;
        yPositionIndex = ConvertInputYPositionToBoardPosition(positionOfInputTouch.y, topMostYPositionInBoard, buttomMostYPositionInBoard, boardData);

        xPositionIndex = ConvertInputXPositionToBoardPosition(positionOfInputTouch.x, leftMostXPositionInBoard, rightMostXPositionInBoard, boardData);

        if (xPositionIndex != -1 && yPositionIndex != -1)
        {
            // TileList is indexed row first.
            returnTile = boardData.TileList[yPositionIndex][xPositionIndex];
        }

        return returnTile;
    }

    /// <summary>
    /// Returns the first row whose column-0 tile holds the y within half a tile height. The bounds
    /// are strict, so a point exactly on a border matches neither row. Outside every row it clamps
    /// to 0 above the top and 8 below the bottom; anything else, such as a gap between rows, gives
    /// -1.
    /// </summary>
    private static int ConvertInputYPositionToBoardPosition(float yPosition, float topMostYPositionInBoard, float buttomMostYPositionInBoard, BoardData boardData)
    {
        int returnPositionIndex = -1;
        for (int i = 0; i < boardData.TileList.Count; i++)
        {

            GenericBoardTileData tile = boardData.TileList[i][0];
            float plusTileYBoundYPosition = tile.GlobalPositionInScene.y + GenericBoardTileData.TILE_GLOBAL_HEIGHT / 2;
            float minusTileYBoundYPosition = tile.GlobalPositionInScene.y - GenericBoardTileData.TILE_GLOBAL_HEIGHT / 2;
            if (yPosition < plusTileYBoundYPosition && yPosition > minusTileYBoundYPosition)
            {
                returnPositionIndex = (int)tile.PositionInBoard.y;
                return returnPositionIndex;
            }
        }

        if (returnPositionIndex == -1)
        {
            if (yPosition > topMostYPositionInBoard)
            {
                returnPositionIndex = 0;//Top Position Id is equals to 0
            }
            else if (yPosition < buttomMostYPositionInBoard)
            {
                returnPositionIndex = 8;
            }
        }

        return returnPositionIndex;
    }

    /// <summary>
    /// Same search for columns over row 0, except that the loop does not stop at a match and the
    /// edge clamping runs inside the loop. Once the index is set, the clamp is skipped because it
    /// only runs while the index is -1. Example: a touch left of the left edge gets 0 on the first
    /// pass.
    /// </summary>
    private static int ConvertInputXPositionToBoardPosition(float xPosition, float leftMostXPositionInBoard, float rightMostXPositionInBoard, BoardData boardData)
    {
        int returnPositionIndex = -1;
        for (int i = 0; i < boardData.TileList[0].Count; i++)
        {
            GenericBoardTileData tile = boardData.TileList[0][i];
            float plusTileXBoundXPosition = tile.GlobalPositionInScene.x + GenericBoardTileData.TILE_GLOBAL_WIDTH / 2;
            float minusTileXBoundXPosition = tile.GlobalPositionInScene.x - GenericBoardTileData.TILE_GLOBAL_WIDTH / 2;
            if (xPosition < plusTileXBoundXPosition && xPosition > minusTileXBoundXPosition)
            {
                returnPositionIndex = (int)tile.PositionInBoard.x;
            }

            if (returnPositionIndex == -1)
            {
                if (xPosition < leftMostXPositionInBoard)
                {
                    returnPositionIndex = 0;//Left Position Id is equals to 0
                }
                else if (xPosition > rightMostXPositionInBoard)
                {
                    returnPositionIndex = 8;
                }
            }
        }
        return returnPositionIndex;
    }

    #endregion
}
