/*
 * Tracks the walls on a 9x9 board in a shared static WallGrid and answers which walls border a
 * cell or lie between two cells. Init must run first, since it creates both the grid and the
 * pending-destruction table that every other member reads. Walls are created through a
 * caller-supplied spawn delegate, which receives a grid position derived from the cell and side,
 * while the grid itself is keyed by cell coordinates plus a Wall.Dir. Queries turn a pair of cells
 * into a direction and then pick walls on the matching sides of the start cell. Bomb effects queue
 * walls per origin position, and DestroyAllWallInDestroyList later removes each queued wall once
 * and hands it to a despawn delegate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

 /// <summary>
 /// All members are static, so every caller shares one grid and one destroy table.
 /// </summary>
 public class WallManager
    {
        /// <summary>
        /// Side of a board cell that a wall sits on; Buttom maps to Wall.Dir.Bottom in
        /// ConvertToWallDir.
        /// </summary>
        public enum WallSide
        {
            Left,
            Right,
            Top,
            Buttom,
        }

        /// <summary>
        /// Where a target cell lies relative to an origin cell, as computed by
        /// GetDirecionFromPosition, with a smaller y counting as Top. The four diagonal values and
        /// None have no Wall.Dir of their own and are handled separately by the query methods.
        /// </summary>
        public  enum DirectionFromBoardPosition
        {
            Left,
            Right,
            Top,
            Buttom,
            TopLeft,
            TopRight,
            ButtomLeft,
            ButtomRight,
            None
        }

        /// <summary>
        /// Creates the wall object for one side; it is given the grid position produced by
        /// ConvertBoardPositionInToGridPosition, not the cell position, and its result is stored in
        /// wallGrid as returned.
        /// </summary>
        public delegate GenericWall SpawnWallDelegate(int cubeType, Vector2 positionInGrid, WallSide direction);


        /// <summary>
        /// Called once per queued wall by DestroyAllWallInDestroyList, after that wall has already
        /// been removed from wallGrid.
        /// </summary>
        public delegate void DespawnWallData(GenericWall wallData);

        /// <summary>
        /// Walls queued for destruction, grouped by the board position of the bomb that queued
        /// them; the same wall may appear under several origins.
        /// </summary>
        private static Dictionary<Vector2, List<GenericWall>> destroyWallList;

        /// <summary>
        /// Shared grid of walls, indexed by board cell and Wall.Dir; null until Init runs, and
        /// replaced by DestroyAllWallInGridData.
        /// </summary>
        public static WallGrid<GenericWall> wallGrid { get; private set; }

        /// <summary>
        /// Creates a fresh grid and an empty destroy table; calling it again drops all walls and
        /// queued entries without passing them to any despawn delegate.
        /// </summary>
        public static void Init()
        {
            // The board size is fixed at 9 by 9 here and again in DestroyAllWallInGridData, so
            // both calls must change together.
            wallGrid = new WallGrid<GenericWall>();
            wallGrid.CreateGrid(9, 9);
            destroyWallList = new Dictionary<Vector2, List<GenericWall>>();
        }


        /// <summary>
        /// Maps a side to Wall.Dir; any value outside the four sides throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static Wall.Dir ConvertToWallDir(WallSide side)
        {
            switch (side)
            {
                case WallSide.Left:
                    return Wall.Dir.Left;
                case WallSide.Right:
                    return Wall.Dir.Right;
                case WallSide.Top:
                    return Wall.Dir.Top;
                case WallSide.Buttom:
                    return Wall.Dir.Bottom;
                default:
                    throw new ArgumentOutOfRangeException("side");
            }
        }

        /// <summary>
        /// Only the four straight directions map; the diagonals and None throw, so
        /// GetWallAtDirection resolves those cases itself before calling this.
        /// </summary>
        public static Wall.Dir ConvertToWallDir(DirectionFromBoardPosition side)
        {
            switch (side)
            {
                case DirectionFromBoardPosition.Left:
                    return Wall.Dir.Left;
                case DirectionFromBoardPosition.Right:
                    return Wall.Dir.Right;
                case DirectionFromBoardPosition.Top:
                    return Wall.Dir.Top;
                case DirectionFromBoardPosition.Buttom:
                    return Wall.Dir.Bottom;
                default:
                    throw new ArgumentOutOfRangeException("side");
            }
        }

        /// <summary>
        /// Walls shared by neighbouring cells get one grid coordinate: the right wall of column x
        /// is stored at x+1 and the bottom wall of row y at y+1, while left and top walls keep the
        /// cell coordinate. For example, cell (3,4) with Right gives (4,4), and with Top gives
        /// (3,4).
        /// </summary>
        public static Vector2 ConvertBoardPositionInToGridPosition(Vector2 boardPosition, WallSide direction)
        {
            float x = boardPosition.x;
            float y = boardPosition.y;
            if (direction == WallSide.Buttom)
            {
                y++;
            }
            else if (direction == WallSide.Right)
            {
                x++;
            }


            Vector2 newPosition = new Vector2(x, y);
            return newPosition;
        }

        /// <summary>
        /// Inverse of ConvertBoardPositionInToGridPosition for the same side: grid (4,4) with Right
        /// gives cell (3,4), and Left and Top pass through unchanged.
        /// </summary>
        public static Vector2 ConvertGridPositionInToBoardPosition(Vector2 gridPosition, WallSide direction)
        {
            float x = gridPosition.x;
            float y = gridPosition.y;
            if (direction == WallSide.Buttom)
            {
                y--;
            }
            else if (direction == WallSide.Right)
            {
                x--;
            }


            Vector2 newPosition = new Vector2(x, y);
            return newPosition;
        }

        /// <summary>
        /// Spawns a wall on the given side of a cell and registers it in wallGrid under that cell
        /// and side.
        /// </summary>
        public static void SpawnWallInGrid(SpawnWallDelegate spawnWall, Vector2 positionInBoard, WallSide direction,
            int cubeType)
        {
            Wall.Dir dir = ConvertToWallDir(direction);
            // The grid key uses the cell truncated to integers, while the delegate receives the
            // converted grid position.
            int x = (int) positionInBoard.x;
            int y = (int) positionInBoard.y;
            Vector2 gridPosition = ConvertBoardPositionInToGridPosition(positionInBoard, direction);
            GenericWall newWall = spawnWall(cubeType, gridPosition, direction);
            wallGrid.AddWall(dir, x, y, newWall);
        }

        /// <summary>
        /// 按现有墙生成，在给个格子坐标的情况下生成墙
        /// </summary>
        public static GenericWall SpawnWallInGridPosition(SpawnWallDelegate spawnWall, Vector2 gridPosition,
            WallSide direction,
            int cubeType)
        {
            // When the side is already occupied the delegate is never called and null is returned,
            // so callers must read null as nothing spawned.
            Wall.Dir dir = ConvertToWallDir(direction);
            // The grid is keyed by cell, so the given grid position is first converted back: grid
            // (4,4) with Right becomes cell (3,4).
            Vector2 boardPosition = ConvertGridPositionInToBoardPosition(gridPosition, direction);
            int x = (int) boardPosition.x;
            int y = (int) boardPosition.y;
            if (wallGrid.HasWall(dir, x, y))
            {
                return null;
            }

            GenericWall newWall = spawnWall(cubeType, gridPosition, direction);
            wallGrid.AddWall(dir, x, y, newWall);
            return newWall;
        }

        /// <summary>
        /// 得到该board格子四周的所有墙的引用
        /// </summary>
        /// <param name="positionInBoard">在9x9格子中的坐标</param>
        public static IEnumerable<GenericWall> GetSurroundWallsAtBoardPosition(Vector2 positionInBoard)
        {
            int x = (int) positionInBoard.x;
            int y = (int) positionInBoard.y;
            // Yields in the fixed order Left, Right, Top, Bottom, skipping empty sides, so the
            // result holds zero to four walls; as an iterator it reads wallGrid only when
            // enumerated.
            if (wallGrid.HasWall(Wall.Dir.Left, x, y))
            {
                yield return wallGrid.GetUserData(Wall.Dir.Left, x, y);
            }

            if (wallGrid.HasWall(Wall.Dir.Right, x, y))
            {
                yield return wallGrid.GetUserData(Wall.Dir.Right, x, y);
            }

            if (wallGrid.HasWall(Wall.Dir.Top, x, y))
            {
                yield return wallGrid.GetUserData(Wall.Dir.Top, x, y);
            }

            if (wallGrid.HasWall(Wall.Dir.Bottom, x, y))
            {
                yield return wallGrid.GetUserData(Wall.Dir.Bottom, x, y);
            }
        }

        public static IEnumerable<GenericWall> GetAllWallDataInGrid()
        {
            // Deferred: the wallGrid property is read at the first MoveNext, so a reset by
            // DestroyAllWallInGridData before enumeration changes what is returned.
            foreach (GenericWall wall in wallGrid.AllWallObjects())
            {
                yield return wall;
            }
        }

        /// <summary>
        /// Returns at most one wall on the start cell's side facing the direction, or null when
        /// that side is empty or the direction is None.
        /// </summary>
        public static GenericWall GetWallAtDirection(Vector2 positionInBoard, DirectionFromBoardPosition direction)
        {
            Wall.Dir wallDir;
            int x = (int) positionInBoard.x;
            int y = (int) positionInBoard.y;
            switch (direction)
            {
                case DirectionFromBoardPosition.Left:
                case DirectionFromBoardPosition.Right:
                case DirectionFromBoardPosition.Top:
                case DirectionFromBoardPosition.Buttom:
                    wallDir = ConvertToWallDir(direction);
                    break;
                // Diagonals look only at the left or right side of the cell: TopRight and
                // ButtomRight both check Wall.Dir.Right, and the top or bottom side is not checked
                // here.
                case DirectionFromBoardPosition.TopLeft:
                    wallDir = Wall.Dir.Left;
                    break;
                case DirectionFromBoardPosition.TopRight:
                    wallDir = Wall.Dir.Right;
                    break;
                case DirectionFromBoardPosition.ButtomLeft:
                    wallDir = Wall.Dir.Left;
                    break;
                case DirectionFromBoardPosition.ButtomRight:
                    wallDir = Wall.Dir.Right;
                    break;
                case DirectionFromBoardPosition.None:
                    return null;
                default:
                    throw new ArgumentOutOfRangeException("direction");
            }
            if (wallGrid.HasWall(wallDir, x, y))
            {
                return wallGrid.GetUserData(wallDir, x, y);
            }
            return null;
        }

        /// <summary>
        /// Collects the walls on the cell's sides that face the direction: one for a straight
        /// direction, up to two for a diagonal with the top or bottom wall first and then the left
        /// or right one, and none for None. Because this is an iterator, an invalid value throws
        /// only when enumeration starts, not at the call.
        /// </summary>
        public static IEnumerable<GenericWall> GetWallsAtDirection(Vector2 positionInBoard, DirectionFromBoardPosition direction)
        {
            switch (direction)
            {
                case DirectionFromBoardPosition.Left:
                case DirectionFromBoardPosition.Right:
                case DirectionFromBoardPosition.Top:
                case DirectionFromBoardPosition.Buttom:
                    GenericWall wall = WallManager.GetWallAtDirection(positionInBoard, direction);
                    if (wall != null)
                    {
                        yield return wall;
                    }
                    break;
                case DirectionFromBoardPosition.TopLeft:
                    {
                        // Example: TopLeft from cell (2,2) yields the Top wall of (2,2) and then
                        // its Left wall, each only if present.
                        GenericWall topWall = WallManager.GetWallAtDirection(positionInBoard, WallManager.DirectionFromBoardPosition.Top);
                        if (topWall != null)
                        {
                            yield return topWall;
                        }
                    }
                    {
                        GenericWall leftWall = WallManager.GetWallAtDirection(positionInBoard, WallManager.DirectionFromBoardPosition.Left);
                        if (leftWall != null)
                        {
                            yield return leftWall;
                        }
                    }
                    break;
                case DirectionFromBoardPosition.TopRight:
                    {
                        GenericWall topWall = WallManager.GetWallAtDirection(positionInBoard, WallManager.DirectionFromBoardPosition.Top);
                        if (topWall != null)
                        {
                            yield return topWall;
                        }
                    }
                    {
                        GenericWall rightWall = WallManager.GetWallAtDirection(positionInBoard, WallManager.DirectionFromBoardPosition.Right);
                        if (rightWall != null)
                        {
                            yield return rightWall;
                        }
                    }
                    break;
                case DirectionFromBoardPosition.ButtomLeft:
                    {
                        GenericWall bottomWall = WallManager.GetWallAtDirection(positionInBoard, WallManager.DirectionFromBoardPosition.Buttom);
                        if (bottomWall != null)
                        {
                            yield return bottomWall;
                        }
                    }
                    {
                        GenericWall leftWall = WallManager.GetWallAtDirection(positionInBoard, WallManager.DirectionFromBoardPosition.Left);
                        if (leftWall != null)
                        {
                            yield return leftWall;
                        }
                    }
                    break;
                case DirectionFromBoardPosition.ButtomRight:
                    {
                        GenericWall bottomWall = WallManager.GetWallAtDirection(positionInBoard, WallManager.DirectionFromBoardPosition.Buttom);
                        if (bottomWall != null)
                        {
                            yield return bottomWall;
                        }
                    }
                    {
                        GenericWall rightWall = WallManager.GetWallAtDirection(positionInBoard, WallManager.DirectionFromBoardPosition.Right);
                        if (rightWall != null)
                        {
                            yield return rightWall;
                        }
                    }
                    break;
                case DirectionFromBoardPosition.None:
                    yield break;
                default:
                    throw new ArgumentOutOfRangeException("direction");
            }
        }

        /// <summary>
        /// Like GetWallsAtDirection, but a straight direction also includes the two sides
        /// perpendicular to it, giving up to three walls and never the opposite side; diagonals
        /// give the same walls as GetWallsAtDirection.
        /// </summary>
        public static IEnumerable<GenericWall> GetWallsTowardDirection(Vector2 positionInBoard, DirectionFromBoardPosition direction)
        {
            switch (direction)
            {
                case DirectionFromBoardPosition.Left:
                    {
                        // Left yields Top, Bottom, then Left; Right below follows the same order
                        // with Right last.
                        GenericWall topWall = WallManager.GetWallAtDirection(positionInBoard, WallManager.DirectionFromBoardPosition.Top);
                        if (topWall != null)
                        {
                            yield return topWall;
                        }
                    }
                    {
                        GenericWall bottomWall = WallManager.GetWallAtDirection(positionInBoard, WallManager.DirectionFromBoardPosition.Buttom);
                        if (bottomWall != null)
                        {
                            yield return bottomWall;
                        }
                    }
                    {
                        GenericWall leftWall = WallManager.GetWallAtDirection(positionInBoard, WallManager.DirectionFromBoardPosition.Left);
                        if (leftWall != null)
                        {
                            yield return leftWall;
                        }
                    }
                    break;
                case DirectionFromBoardPosition.Right:
                    {
                        GenericWall topWall = WallManager.GetWallAtDirection(positionInBoard, WallManager.DirectionFromBoardPosition.Top);
                        if (topWall != null)
                        {
                            yield return topWall;
                        }
                    }
                    {
                        GenericWall bottomWall = WallManager.GetWallAtDirection(positionInBoard, WallManager.DirectionFromBoardPosition.Buttom);
                        if (bottomWall != null)
                        {
                            yield return bottomWall;
                        }
                    }
                    {
                        GenericWall rightWall = WallManager.GetWallAtDirection(positionInBoard, WallManager.DirectionFromBoardPosition.Right);
                        if (rightWall != null)
                        {
                            yield return rightWall;
                        }
                    }
                    break;
                case DirectionFromBoardPosition.Top:
                    {
                        // Top yields Top, Left, Right, and Buttom yields Bottom, Left, Right.
                        GenericWall topWall = WallManager.GetWallAtDirection(positionInBoard, WallManager.DirectionFromBoardPosition.Top);
                        if (topWall != null)
                        {
                            yield return topWall;
                        }
                    }
                    {
                        GenericWall leftWall = WallManager.GetWallAtDirection(positionInBoard, WallManager.DirectionFromBoardPosition.Left);
                        if (leftWall != null)
                        {
                            yield return leftWall;
                        }
                    }
                    {
                        GenericWall rightWall = WallManager.GetWallAtDirection(positionInBoard, WallManager.DirectionFromBoardPosition.Right);
                        if (rightWall != null)
                        {
                            yield return rightWall;
                        }
                    }
                    break;
                case DirectionFromBoardPosition.Buttom:
                    {
                        GenericWall bottomWall = WallManager.GetWallAtDirection(positionInBoard, WallManager.DirectionFromBoardPosition.Buttom);
                        if (bottomWall != null)
                        {
                            yield return bottomWall;
                        }
                    }
                    {
                        GenericWall leftWall = WallManager.GetWallAtDirection(positionInBoard, WallManager.DirectionFromBoardPosition.Left);
                        if (leftWall != null)
                        {
                            yield return leftWall;
                        }
                    }
                    {
                        GenericWall rightWall = WallManager.GetWallAtDirection(positionInBoard, WallManager.DirectionFromBoardPosition.Right);
                        if (rightWall != null)
                        {
                            yield return rightWall;
                        }
                    }
                    break;
                case DirectionFromBoardPosition.TopLeft:
                case DirectionFromBoardPosition.TopRight:
                case DirectionFromBoardPosition.ButtomLeft:
                case DirectionFromBoardPosition.ButtomRight:
                    // Diagonals add no extra sides and reuse GetWallsAtDirection unchanged.
                    foreach (GenericWall wall in GetWallsAtDirection(positionInBoard, direction))
                    {
                        yield return wall;
                    }
                    break;
                case DirectionFromBoardPosition.None:
                    yield break;
                default:
                    throw new ArgumentOutOfRangeException("direction");
            }
        }
        /// <summary>
        /// Compares coordinates only and ignores distance: a smaller end x means Left and a smaller
        /// end y means Top. For example, origin (2,2) to end (1,1) gives TopLeft, (2,2) to (2,5)
        /// gives Buttom, (0,0) to (5,1) gives ButtomRight, and equal positions give None.
        /// </summary>
        public static DirectionFromBoardPosition GetDirecionFromPosition(Vector2 originPosition, Vector2 endPosition)
        {
            if (originPosition.x > endPosition.x)
            {
                if (originPosition.y > endPosition.y)
                {
                    return DirectionFromBoardPosition.TopLeft;
                }
                if (originPosition.y < endPosition.y)
                {
                    return DirectionFromBoardPosition.ButtomLeft;
                }
                return DirectionFromBoardPosition.Left;
            }
            if (originPosition.x < endPosition.x)
            {
                if (originPosition.y > endPosition.y)
                {
                    return DirectionFromBoardPosition.TopRight;
                }
                if (originPosition.y < endPosition.y)
                {
                    return DirectionFromBoardPosition.ButtomRight;
                }
                return DirectionFromBoardPosition.Right;
            }
            if (originPosition.y > endPosition.y)
            {
                return DirectionFromBoardPosition.Top;
            }
            if (originPosition.y < endPosition.y)
            {
                return DirectionFromBoardPosition.Buttom;
            }
            return DirectionFromBoardPosition.None;
        }

        /// <summary>
        /// Returns the single wall GetWallAtDirection picks on the start cell, so a diagonal end
        /// can only yield a left or right wall, and equal positions yield null.
        /// </summary>
        public static GenericWall GetWallInBetweenPosition(Vector2 startPosition, Vector2 endPosition)
        {

            GenericWall foundWall;
            DirectionFromBoardPosition direction = GetDirecionFromPosition(startPosition, endPosition);
            foundWall = GetWallAtDirection(startPosition, direction);
            return foundWall;
        }

        public static IEnumerable<GenericWall> GetWallsInBetweenPosition(Vector2 startPosition, Vector2 endPosition)
        {

            
            // Adjacency is not checked, so any end cell in the same direction gives the same up to
            // two walls of the start cell.
            DirectionFromBoardPosition direction = GetDirecionFromPosition(startPosition, endPosition);

            foreach (GenericWall wall in GetWallsAtDirection(startPosition, direction))
            {
                yield return wall;
            }
        }


        public static IEnumerable<GenericWall> GetWallFromStartPositionTowardEndPosition(Vector2 startPosition,
            Vector2 endPosition)
        {
            // The end cell only selects the direction; the up to three walls returned all belong
            // to the start cell, as in GetWallsTowardDirection.
            DirectionFromBoardPosition direction = GetDirecionFromPosition(startPosition, endPosition);

            foreach (GenericWall wall in GetWallsTowardDirection(startPosition, direction))
            {
                yield return wall;
            }
        }

        //效果建筑专用，一次引爆生成一个act
        public static bool AddWallDataToDestroyList(GenericWall wallData, Vector2 originateBombPos)
        {
            // Returns false when this origin already queued a wall with the same Type and
            // PositionInGrid, and true when the wall was added. Duplicates are matched by those
            // two values, not by reference, and only within one origin, so two bombs may each
            // queue the same wall.
            if (destroyWallList.ContainsKey(originateBombPos))
            {
                if (destroyWallList[originateBombPos].Exists(d => (d.Type == wallData.Type && d.PositionInGrid == wallData.PositionInGrid)))
                {
                    return false;
                }
                destroyWallList[originateBombPos].Add(wallData);
                return true;
            }

            // The first wall for a new origin starts that origin's list.
            destroyWallList.Add(originateBombPos,new List<GenericWall>(){wallData});
            return true;

            
        }

        /// <summary>
        /// Replaces the grid with an empty one; walls in the old grid are not passed to any despawn
        /// delegate, and the destroy table is left as it is.
        /// </summary>
        public static void DestroyAllWallInGridData()
        {
            wallGrid = new WallGrid<GenericWall>();
            wallGrid.CreateGrid(9,9);

        }
        /// <summary>
        /// Processes every queued wall once across all origins, removes it from wallGrid, passes it
        /// to despawnWall, and finally empties the table so later bombs start with an empty queue.
        /// </summary>
        public static void DestroyAllWallInDestroyList(DespawnWallData despawnWall)
        {

            HashSet<GenericWall> handledWalls = new HashSet<GenericWall>();
            foreach (Vector2 originPos in destroyWallList.Keys)
            {
                foreach (GenericWall wallData in destroyWallList[originPos])
                {
                    // HashSet.Add returns false for a wall already handled under another origin,
                    // so a wall queued by two bombs is removed and despawned once.
                    if (!handledWalls.Add(wallData))
                    {
                        continue;
                    }
                    int x;
                    int y;
                    int refCount;
                    int lastCount;
                    // The wall's cell and side are looked up from the grid itself rather than
                    // recomputed from PositionInGrid.
                    Wall.Dir dir = wallGrid.GetWallCoordinate(wallData, out x, out y, out refCount, out lastCount);
                    // Removal happens before despawnWall runs, so the delegate sees a grid that no
                    // longer holds this wall.
                    wallGrid.RemoveWall(dir,x,y);
                    despawnWall(wallData);
                }
            }
            // Cleared only after every origin has been processed.
            destroyWallList.Clear();
        }
    }
