/*
 * Holds one loaded level board and the logic the board code runs against it. TileList is shared by
 * every part: the drop pool sizes its per-column queues from it, the tile-test callbacks and
 * MoveTile read and rewrite its cube layers, and the queries and scene helpers walk it row by row.
 * Cubes for refills come from cubePool. GenerateCubePool fills it from the chance lists of the
 * board file. PopCubesFromCubePool serves queued cubes first and tops up from
 * GetRandomCubeTypeDelegate once that is set. The callbacks are stateless apart from TileList and
 * the CubeManager configs, so GameBoard may call them in any order.
 */
using System;
using System.Collections.Generic;
using GameScenes.Data.GameObject.Cubes;
using UnityEngine;

namespace GameScenes.Data.Board
{
    /// <summary>
    /// A loaded level board: its tiles (TileList is indexed [y][x]), the cube chances of the board
    /// file, the drop pool, and the tile tests the GameBoard algorithms are run with.
    /// </summary>
    public class BoardData
    {
        /// <summary>
        /// One row of a chance list: Type is cast straight to CubeType, and GenerateChance is a
        /// weight relative to the rest of the same list.
        /// </summary>
        public class CubeChance
        {
            public string Symbol;
            public int Type;
            /// <summary>
            /// Negative weights are counted as zero by drawFromChanceList, so such a row is never
            /// picked.
            /// </summary>
            public int GenerateChance;
        }

        /// <summary>
        /// One generator serves every draw on this board, both the initial pool and any refills
        /// that don't use the delegate.
        /// </summary>
        private readonly System.Random rand = new System.Random();

        /// <summary>
        /// Keyed by column index x; the front of each queue is the next cube to drop into that
        /// column.
        /// </summary>
        private Dictionary<int, Queue<CubeType>> cubePool = new Dictionary<int, Queue<CubeType>>();

        public BoardData()
        {
            // Every list starts empty rather than null, so queries on a fresh board loop zero
            // times instead of throwing.
            TileList = new List<List<GenericBoardTileData>>();
            RandomCubeChanceList = new List<CubeChance>();
            DropCubeChanceList = new List<CubeChance>();
            TimeBombChange = new List<float>();
            BombSpawnMultiple = 1;
        }

        public int BoardId { get; set; }

        public string BoardName { get; set; }

        public List<List<GenericBoardTileData>> TileList { get; set; }

        public List<CubeChance> RandomCubeChanceList { get; set; }

        public List<CubeChance> DropCubeChanceList { get; set; }

        public List<float> TimeBombChange { get; set; }

        public int TimeBombCountDown { get; set; }

        public float BombSpawnMultiple { get; set; }

        public int TotalCubeInBoard { get; set; }

        /// <summary>
        /// Picks the type of the next dropped cube (the board manager's drop-rate AI). Until it is
        /// set, drops follow DropCubeChanceList.
        /// </summary>
        public Func<CubeType> GetRandomCubeTypeDelegate;

        #region Cube pool

        /// <summary>
        /// Fills each column's drop queue with one board height of cubes drawn from the drop
        /// chances of the board file.
        /// </summary>
        public void GenerateCubePool()
        {
            // A new dictionary replaces the old one, so cubes left over from an earlier pool are
            // discarded.
            cubePool = new Dictionary<int, Queue<CubeType>>();
            // Width is taken from the first row only; with no rows, no queues are made and Pop
            // creates them on demand.
            int columns = TileList.Count > 0 ? TileList[0].Count : 0;
            for (int x = 0; x < columns; x++)
            {
                Queue<CubeType> queue = new Queue<CubeType>();
                // One cube per row, so each column gets a board height of cubes: for 8 rows of 6
                // tiles, 6 queues of 8 cubes each.
                for (int i = 0; i < TileList.Count; i++)
                {
                    // The initial pool always uses the chance lists, even if
                    // GetRandomCubeTypeDelegate is already set.
                    queue.Enqueue(drawFromChanceList());
                }
                cubePool.Add(x, queue);
            }
        }

        /// <summary>
        /// Returns count cubes in queue order, topping the queue up first; an unknown column gets a
        /// new empty queue, and a count of zero or less returns an empty list.
        /// </summary>
        public List<CubeType> PopCubesFromCubePool(int column, int count)
        {
            Queue<CubeType> queue;
            if (!cubePool.TryGetValue(column, out queue))
            {
                queue = new Queue<CubeType>();
                cubePool.Add(column, queue);
            }
            // Example: a queue holding 2 cubes asked for 5 gets 3 new ones appended behind them,
            // then all 5 are dequeued, leaving it empty.
            while (queue.Count < count)
            {
                // Pre-generated cubes always come out before any that the delegate adds here.
                queue.Enqueue(GetRandomCubeTypeDelegate != null ? GetRandomCubeTypeDelegate() : drawFromChanceList());
            }
            List<CubeType> result = new List<CubeType>();
            for (int i = 0; i < count; i++)
            {
                result.Add(queue.Dequeue());
            }
            return result;
        }

        /// <summary>
        /// Weighted pick over DropCubeChanceList (RandomCubeChanceList if that is empty).
        /// </summary>
        private CubeType drawFromChanceList()
        {
            // Falls back to RandomCubeChanceList only when the drop list has no rows at all, not
            // when its weights are all zero.
            List<CubeChance> chances = DropCubeChanceList.Count > 0 ? DropCubeChanceList : RandomCubeChanceList;
            int total = 0;
            foreach (CubeChance chance in chances)
            {
                total += Math.Max(0, chance.GenerateChance);
            }
            // An empty list, or weights that are all zero or negative, give a uniform pick among
            // the CubeType values 0 to 6.
            if (total == 0)
            {
                return (CubeType)rand.Next(0, 7);
            }
            // value lies in [0, total), so walking the weights in list order lands on exactly one
            // row with a positive weight.
            int value = rand.Next(0, total);
            foreach (CubeChance chance in chances)
            {
                // Example: weights 3, 0, 5 give total 8; value 2 gives 2-3=-1, so the first row is
                // picked; value 4 gives 1, then 1, then -4, so the third row is picked. A zero
                // weight never brings value below zero.
                value -= Math.Max(0, chance.GenerateChance);
                if (value < 0)
                {
                    return (CubeType)chance.Type;
                }
            }
            return (CubeType)chances[chances.Count - 1].Type;
        }

        #endregion

        #region Tile tests for GameBoard

        /// <summary>
        /// Null when there is no cube, no CubeManager instance, or no config entry for the cube's
        /// type.
        /// </summary>
        private static CubeConfig getConfig(GenericCube cube)
        {
            CubeConfig config;
            if (cube == null || CubeManager.inst == null || !CubeManager.inst.cubeConfigList.TryGetValue(cube.Type, out config))
            {
                return null;
            }
            return config;
        }

        private static bool isMovableCube(GenericCube cube)
        {
            if (cube == null)
            {
                return false;
            }
            CubeConfig config = getConfig(cube);
            if (config == null)
            {
                // Without a config, only normal and charge cubes count as movable.
                return CubeManager.IsNormalCube(cube.Type) || CubeManager.IsChargeCube(cube.Type);
            }
            return config.IsMovable;
        }

        /// <summary>
        /// Normal tiles (objective tiles included) hold cubes; holes and blocks do not.
        /// </summary>
        public bool CanHoldCubeInTileCallback(GameTile<GenericBoardTileData> tile)
        {
            // Null tiles and any user data other than NormalBoardTile, such as holes and blocks,
            // fail this test.
            return tile != null && tile.UserData is NormalBoardTile;
        }

        public bool IsEmptyTileCallback(GameTile<GenericBoardTileData> tile)
        {
            // Only the middle layer decides emptiness; cubes in the top or bottom layers don't
            // make the tile occupied.
            return CanHoldCubeInTileCallback(tile) && tile.UserData.GetCubeData(TileLayer.Mid) == null;
        }

        /// <summary>
        /// A tile takes part in matches when its middle cube is one that a combine destroys.
        /// </summary>
        public bool IsCombinableCallback(GameTile<GenericBoardTileData> tile)
        {
            if (!CanHoldCubeInTileCallback(tile))
            {
                return false;
            }
            GenericCube cube = tile.UserData.GetCubeData(TileLayer.Mid);
            if (cube == null)
            {
                return false;
            }
            // Normal and charge cubes combine whatever their config says; any other type needs a
            // config with IsDesCombine, so an unconfigured type never combines.
            if (CubeManager.IsNormalCube(cube.Type) || CubeManager.IsChargeCube(cube.Type))
            {
                return true;
            }
            CubeConfig config = getConfig(cube);
            return config != null && config.IsDesCombine;
        }

        /// <summary>
        /// Block tiles, and tiles whose middle cube cannot move, stop cubes falling through.
        /// </summary>
        public bool IsBlockedTileCallback(GameTile<GenericBoardTileData> tile)
        {
            // A null tile counts as blocked, as does a block tile.
            if (tile == null || tile.UserData is EmptyBlockBoardTile)
            {
                return true;
            }
            // Holes reach here and are not blocked; IsPassThroughTileCallback reports them
            // instead.
            if (!CanHoldCubeInTileCallback(tile))
            {
                return false;
            }
            GenericCube cube = tile.UserData.GetCubeData(TileLayer.Mid);
            // An empty holding tile is open; a filled one blocks only when its middle cube cannot
            // move.
            return cube != null && !isMovableCube(cube);
        }

        public bool IsBlockedTileSlideCallback(GameTile<GenericBoardTileData> tile)
        {
            // Slides use exactly the same rule as straight falls.
            return IsBlockedTileCallback(tile);
        }

        /// <summary>
        /// Holes: cubes fall through them to the next tile below.
        /// </summary>
        public bool IsPassThroughTileCallback(GameTile<GenericBoardTileData> tile)
        {
            return tile != null && tile.UserData is EmptyBoardTile;
        }

        /// <summary>
        /// The middle cube can move: its config allows it and nothing covers it.
        /// </summary>
        public bool IsMovableTileCallback(GameTile<GenericBoardTileData> tile)
        {
            // A cube in the top layer locks the middle cube even when that cube's config lets it
            // move.
            if (!CanHoldCubeInTileCallback(tile) || tile.UserData.GetCubeData(TileLayer.Top) != null)
            {
                return false;
            }
            return isMovableCube(tile.UserData.GetCubeData(TileLayer.Mid));
        }

        public bool IsMovableTileForSlideCallback(GameTile<GenericBoardTileData> tile)
        {
            // Slides use the same movability rule as straight falls.
            return IsMovableTileCallback(tile);
        }

        /// <summary>
        /// Moves the middle cube of from into to and starts its fall towards the new place. False
        /// when from has no middle cube or to already has one.
        /// </summary>
        public bool MoveTile(GenericBoardTileData from, GenericBoardTileData to)
        {
            // Both tiles must report cube data before their layers are read.
            if (from == null || to == null || !from.HasCubeData() || !to.HasCubeData())
            {
                return false;
            }
            GenericCube cube = from.GetCubeData(TileLayer.Mid);
            if (cube == null || to.GetCubeData(TileLayer.Mid) != null)
            {
                return false;
            }
            // Only the middle layer moves; the source is cleared before the target is written, and
            // the cube's board position is updated to the target's.
            from.SetCubeData(TileLayer.Mid, null);
            to.SetCubeData(TileLayer.Mid, cube);
            cube.PositionInBoard = to.PositionInBoard;

            if (cube.SceneObject != null)
            {
                // The board data changes at once; only the sprite is animated afterwards.
                Vector3 target = cube.PositionInScene;
                // Duration comes from the sprite's current local position, so a cube already part
                // way along moves for a shorter time; the ease is linear.
                float distance = Vector3.Distance(cube.SceneObject.localPosition, target);
                AnimationDriver.SetupMovingSprite(cube.transition, target, PhysicsUtil.GetTimeFromDistanceForCubeMove(distance), new MathUtils.EaseEquation(MathUtils.Linear));
            }
            return true;
        }

        #endregion

        #region Queries

        /// <summary>
        /// Yields tiles row by row: all of y = 0 by increasing x, then y = 1, and so on.
        /// </summary>
        private IEnumerable<GenericBoardTileData> allTiles()
        {
            foreach (List<GenericBoardTileData> row in TileList)
            {
                foreach (GenericBoardTileData tile in row)
                {
                    yield return tile;
                }
            }
        }

        /// <summary>
        /// Yields the tile's cubes in the order Enum.GetValues returns the layers, skipping empty
        /// layers; a tile without cube data yields nothing.
        /// </summary>
        private IEnumerable<GenericCube> allCubesInTile(GenericBoardTileData tile)
        {
            if (!tile.HasCubeData())
            {
                yield break;
            }
            foreach (TileLayer layer in Enum.GetValues(typeof(TileLayer)))
            {
                GenericCube cube = tile.GetCubeData(layer);
                if (cube != null)
                {
                    yield return cube;
                }
            }
        }

        private bool isOnBoard(int x, int y)
        {
            // Each row's own length is checked, so rows of different widths are handled.
            return y >= 0 && y < TileList.Count && x >= 0 && x < TileList[y].Count;
        }

        private bool isHoldingTile(int x, int y)
        {
            return isOnBoard(x, y) && TileList[y][x] is NormalBoardTile;
        }

        public bool IsBossCube(GameTile<GenericBoardTileData> tile)
        {
            if (tile == null || tile.UserData == null || !tile.UserData.HasCubeData())
            {
                return false;
            }
            GenericCube cube = tile.UserData.GetCubeData(TileLayer.Mid);
            // Only the middle layer is checked for the boss.
            return cube != null && cube.Type == CubeType.Boss;
        }

        private static bool isShadowMinion(GenericCube cube)
        {
            // Both blocker types count as shadow minions.
            return cube != null && (cube.Type == CubeType.ShadowMinionBlocker || cube.Type == CubeType.CreepingBlocker);
        }

        public bool HasShadowMinionInTile(GameTile<GenericBoardTileData> tile)
        {
            if (tile == null || tile.UserData == null)
            {
                return false;
            }
            // Any layer counts in this overload.
            foreach (GenericCube cube in allCubesInTile(tile.UserData))
            {
                if (isShadowMinion(cube))
                {
                    return true;
                }
            }
            return false;
        }

        public bool HasShadowMinionInTile(GameTile<GenericBoardTileData> tile, TileLayer layer)
        {
            if (tile == null || tile.UserData == null || !tile.UserData.HasCubeData())
            {
                return false;
            }
            // This overload checks the given layer only.
            return isShadowMinion(tile.UserData.GetCubeData(layer));
        }

        /// <summary>
        /// Board positions of normal tiles whose Manhattan distance from centre is exactly
        /// distance.
        /// </summary>
        public List<Vector2> GetSurroundPositionAtDistance(Vector2 centre, int distance)
        {
            List<Vector2> result = new List<Vector2>();
            // Fractional centre coordinates are truncated by the int cast.
            int cx = (int)centre.x;
            int cy = (int)centre.y;
            for (int dy = -distance; dy <= distance; dy++)
            {
                for (int dx = -distance; dx <= distance; dx++)
                {
                    // Example: distance 1 gives up to the four orthogonal neighbours, distance 0
                    // gives the centre itself if it holds cubes, and a negative distance gives
                    // nothing.
                    if (Math.Abs(dx) + Math.Abs(dy) == distance && isHoldingTile(cx + dx, cy + dy))
                    {
                        result.Add(new Vector2(cx + dx, cy + dy));
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// The square ring of board positions radius steps from centre (3x3 ring for 1, 5x5 ring
        /// for 2), empty normal tiles only: no cube in the middle layer, a blocker's tile is left out.
        /// </summary>
        public List<Vector2> GetSurroundPositionAtRadius(Vector2 centre, int radius)
        {
            List<Vector2> result = new List<Vector2>();
            foreach (Vector2 position in GetSurroundPositionAtRadiusWithOutCheckEmptyTile(centre, radius))
            {
                // Keeps ring positions that are holding tiles with an empty middle layer; the top
                // and bottom layers are not checked.
                if (isHoldingTile((int)position.x, (int)position.y) && TileList[(int)position.y][(int)position.x].GetCubeData(TileLayer.Mid) == null)
                {
                    result.Add(position);
                }
            }
            return result;
        }

        /// <summary>
        /// The same ring on the board, holes, blocks and filled tiles included.
        /// </summary>
        public List<Vector2> GetSurroundPositionAtRadiusWithOutCheckEmptyTile(Vector2 centre, int radius)
        {
            List<Vector2> result = new List<Vector2>();
            int cx = (int)centre.x;
            int cy = (int)centre.y;
            for (int dy = -radius; dy <= radius; dy++)
            {
                for (int dx = -radius; dx <= radius; dx++)
                {
                    // Chebyshev ring: radius 1 gives up to 8 positions and radius 2 up to 16;
                    // positions off the board are dropped, and radius 0 gives the centre alone.
                    if (Math.Max(Math.Abs(dx), Math.Abs(dy)) == radius && isOnBoard(cx + dx, cy + dy))
                    {
                        result.Add(new Vector2(cx + dx, cy + dy));
                    }
                }
            }
            return result;
        }

        public List<GenericCube> GetAllMoveableCubeInBoard()
        {
            List<GenericCube> result = new List<GenericCube>();
            foreach (GenericBoardTileData tile in allTiles())
            {
                // A cube under a top layer (a cage) stays where it is, as the shuffles leave it.
                if (!(tile is NormalBoardTile) || tile.GetCubeData(TileLayer.Top) != null)
                {
                    continue;
                }
                GenericCube cube = tile.GetCubeData(TileLayer.Mid);
                // An empty middle layer is skipped, because isMovableCube returns false for null.
                if (isMovableCube(cube))
                {
                    result.Add(cube);
                }
            }
            return result;
        }

        public int GetTotalMoveableCubeInBoard()
        {
            // Builds the whole list just to count it.
            return GetAllMoveableCubeInBoard().Count;
        }

        public List<Vector2> GetAllPositionInBoardForCubeType(CubeType cubeType)
        {
            List<Vector2> result = new List<Vector2>();
            foreach (GenericBoardTileData tile in allTiles())
            {
                foreach (GenericCube cube in allCubesInTile(tile))
                {
                    if (cube.Type == cubeType)
                    {
                        result.Add(tile.PositionInBoard);
                        // Stops after the first match so a tile is listed once even if several of
                        // its layers hold the type.
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Tiles a start bomb may replace: a plain cube in the middle, nothing on top and no tile
        /// bomb yet.
        /// </summary>
        public List<Vector2> GetAllBoardPositionThatCanSpawnTileBomb()
        {
            List<Vector2> result = new List<Vector2>();
            foreach (GenericBoardTileData tile in allTiles())
            {
                if (!(tile is NormalBoardTile))
                {
                    continue;
                }
                GenericCube cube = tile.GetCubeData(TileLayer.Mid);
                // All four conditions must hold: a middle cube exists, it is a normal cube, the
                // top layer is empty, and the TileBomb layer is empty.
                if (cube != null && CubeManager.IsNormalCube(cube.Type) && tile.GetCubeData(TileLayer.Top) == null && tile.GetCubeData(TileLayer.TileBomb) == null)
                {
                    result.Add(tile.PositionInBoard);
                }
            }
            return result;
        }

        public List<GenericBoardTileData> GetAllTileBombInBoard()
        {
            List<GenericBoardTileData> result = new List<GenericBoardTileData>();
            foreach (GenericBoardTileData tile in allTiles())
            {
                foreach (GenericCube cube in allCubesInTile(tile))
                {
                    if (CubeManager.IsTileBomb(cube.Type))
                    {
                        result.Add(tile);
                        // A tile is added once however many tile bombs its layers hold.
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Mud and tar are the target tiles under the cubes (TargetTile1 and TargetTile2).
        /// </summary>
        public int GetTotalMudAndTarInBoard()
        {
            int count = 0;
            foreach (GenericBoardTileData tile in allTiles())
            {
                if (!tile.HasCubeData())
                {
                    continue;
                }
                // Only the bottom layer is counted, one per tile at most.
                GenericCube cube = tile.GetCubeData(TileLayer.Bottom);
                if (cube != null && (cube.Type == CubeType.TargetTile1 || cube.Type == CubeType.TargetTile2))
                {
                    count++;
                }
            }
            return count;
        }

        // Orders for List.Sort that walk outward from a blast: right = increasing x, left =
        // decreasing x, lower = increasing y, upper = decreasing y.
        public int SortTileByRight(GenericBoardTileData a, GenericBoardTileData b)
        {
            // Ties are broken by ascending y; Left also breaks ties by ascending y. Example: Right
            // sorts (2,1), (0,3), (0,1) into (0,1), (0,3), (2,1).
            int result = a.PositionInBoard.x.CompareTo(b.PositionInBoard.x);
            return result != 0 ? result : a.PositionInBoard.y.CompareTo(b.PositionInBoard.y);
        }

        public int SortTileByLeft(GenericBoardTileData a, GenericBoardTileData b)
        {
            int result = b.PositionInBoard.x.CompareTo(a.PositionInBoard.x);
            return result != 0 ? result : a.PositionInBoard.y.CompareTo(b.PositionInBoard.y);
        }

        public int SortTileByLower(GenericBoardTileData a, GenericBoardTileData b)
        {
            // Lower and Upper break ties by ascending x.
            int result = a.PositionInBoard.y.CompareTo(b.PositionInBoard.y);
            return result != 0 ? result : a.PositionInBoard.x.CompareTo(b.PositionInBoard.x);
        }

        public int SortTileByUpper(GenericBoardTileData a, GenericBoardTileData b)
        {
            int result = b.PositionInBoard.y.CompareTo(a.PositionInBoard.y);
            return result != 0 ? result : a.PositionInBoard.x.CompareTo(b.PositionInBoard.x);
        }

        #endregion

        #region Scene

        public void SetParentGlobalPositionAndScaleToTileData(float x, float y, float scale)
        {
            foreach (GenericBoardTileData tile in allTiles())
            {
                // All three values are assigned before the setup call for that tile.
                tile.ParentGlobalPositionX = x;
                tile.ParentGlobalPositionY = y;
                tile.ParentScale = scale;
                tile.SetupGlobalPositionBaseFromParent();
            }
        }

        /// <summary>
        /// Plays the reminder animation on the middle cubes of the given tiles ("idle-remindCombo"
        /// for a move hint, a wiggle otherwise).
        /// </summary>
        public void ShowReminderForTiles(List<GenericBoardTileData> tiles, bool isMoveHint)
        {
            // One trigger is chosen for the whole call and used on every tile.
            string trigger = isMoveHint ? "idle-remindCombo" : RandomIdleTriggerForReminder;
            foreach (GenericBoardTileData tile in tiles)
            {
                // Null tiles and tiles without cube data are skipped silently.
                if (tile == null || !tile.HasCubeData())
                {
                    continue;
                }
                GenericCube cube = tile.GetCubeData(TileLayer.Mid);
                // Cubes without a scene object are left alone, so data-only cubes don't fail here.
                if (cube != null && cube.SceneObject != null)
                {
                    cube.TriggerReminderAnimation(trigger);
                }
            }
        }

        /// <summary>
        /// Wiggles every cube of the type, whatever layer it lies in (goal reminder).
        /// </summary>
        public void ShowReminderForCubeType(CubeType cubeType)
        {
            foreach (GenericBoardTileData tile in allTiles())
            {
                foreach (GenericCube cube in allCubesInTile(tile))
                {
                    // Checks every layer, so matching cubes in the bottom or top layers wiggle
                    // too.
                    if (cube.Type == cubeType && cube.SceneObject != null)
                    {
                        cube.TriggerReminderAnimation(RandomIdleTriggerForReminder);
                    }
                }
            }
        }

        private static string RandomIdleTriggerForReminder
        {
            // Returns the first entry of RandomIdleTriggers every time; no random pick is made
            // here.
            get { return AbstractGameObject.RandomIdleTriggers[0]; }
        }

        public void StartPlayRandomActiveIdleSubState()
        {
            foreach (GenericBoardTileData tile in allTiles())
            {
                // The flag is set on every tile, holes and blocks included.
                tile.IsRandomActiveIdleEnabled = true;
            }
        }

        public void StopRandomActiveIdleSubState()
        {
            foreach (GenericBoardTileData tile in allTiles())
            {
                // Clears the flag on every tile, undoing StartPlayRandomActiveIdleSubState.
                tile.IsRandomActiveIdleEnabled = false;
            }
        }

        #endregion
    }
}
