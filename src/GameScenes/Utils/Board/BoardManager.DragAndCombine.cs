/*
 * Handles dragging a cube across the board, previewing and detecting combinations, and turning
 * them into bomb sequences and bomb tiles. The first SwapDragTile call picks a cube up into
 * _currentHoldCubeData and empties its tile. Later calls move it tile to tile through MoveSwapCube
 * and re-run CheckIsCubeCombineInBoardExist as a preview. ReleaseDragMouse drops the cube and
 * either spends a move or reverts the path, then resets the per-drag state: PathList, the hold
 * fields and the timers. Range rendering builds CurrentMoveRange with one of the
 * Calculate*MovementRange methods and shades every tile outside it through UpdateTileBlackMasks.
 */
using GameScenes.Data.Board;
using GameScenes.Data.Board.Interface;
using GameScenes.Data.GameObject.Cubes;
using GameScenes.Utils.Board;
using PathologicalGames;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GameScenes.Utils.Board {
    public partial class BoardManager : MonoBehaviour {

        /// <summary>
        /// Shades tiles outside CurrentMoveRange. Tiles without a mask object, or outside the
        /// inclusive leftBoundary..rightBoundary and topBoundary..bottomBoundary window, are left
        /// untouched. CurrentMoveRange must be non-null here; the Render methods guarantee this
        /// before calling.
        /// </summary>
        private void UpdateTileBlackMasks() {
            foreach (GameTile<GenericBoardTileData> tile in gameBoard.AllTilesByRow()) {
                GenericBoardTileData tileData = tile.UserData;
                if (tileData.TileMaskSceneObject == null || tile.X < leftBoundary || tile.X > rightBoundary || tile.Y < topBoundary || tile.Y > bottomBoundary) {
                    continue;
                }
                // A tile is masked when it is not in the available list. Tiles that were recorded
                // only as unavailable (obstacles) are therefore masked too.
                tileData.ShowTileBlackMask(!CurrentMoveRange.AvaliableMoveTileList.Contains(tileData));
            }
        }

        /// <summary>
        /// A null CurrentMoveRange disables rendering: the method returns at once and never
        /// recreates it. A null tile resets the range to an empty one, clearing any masks that are
        /// showing, and draws nothing new. Otherwise the path range is calculated, trimmed and then
        /// shaded.
        /// </summary>
        public void RenderMovementRange(GenericBoardTileData tile) {
            if (CurrentMoveRange == null) {
                return;
            }
            // Masks are cleared only when something was shown before, so resetting an already
            // empty range costs nothing.
            if (CurrentMoveRange.AvaliableMoveTileList.Count > 0) {
                ClearTileBlackMasks();
            }

            CurrentMoveRange = new MoveRangeData();
            if (tile == null) {
                return;
            }

            CurrentMoveRange = CalculatePathMovementRange(tile);
            // Trimming yields a new MoveRangeData that holds only the available tiles
            // GetTrimMoveRange returns. Unavailable tiles from the calculation are not carried
            // over.
            CurrentMoveRange = TrimPathMovementRange(tile, CurrentMoveRange);
            // The origin tile is added last so it is never shaded, even if the range calculation
            // skipped it or trimming removed it.
            CurrentMoveRange.AddTileToAvaliableMoveRange(tile);

            UpdateTileBlackMasks();
        }

        /// <summary>
        /// Only builds a range when the current one exists and is empty, so a range that is already
        /// showing is never overwritten. It must be reset first, for example by RenderMovementRange
        /// with a null tile.
        /// </summary>
        private void RenderAreaRange(GenericBoardTileData tile) {
            if (CurrentMoveRange == null || tile == null || CurrentMoveRange.AvaliableMoveTileList.Count != 0) {
                return;
            }

            CurrentMoveRange = CalculateAreaMovementRange(tile);
            CurrentMoveRange.AddTileToAvaliableMoveRange(tile);
            UpdateTileBlackMasks();
        }

        /// <summary>
        /// Same guard as RenderAreaRange, but the range is every movable uncovered cube on the
        /// board rather than a distance-limited cross. No trimming step runs.
        /// </summary>
        private void RenderTimeRange(GenericBoardTileData tile) {
            if (CurrentMoveRange == null || tile == null || CurrentMoveRange.AvaliableMoveTileList.Count != 0) {
                return;
            }

            CurrentMoveRange = CalculateTimeMovementRange(tile);
            CurrentMoveRange.AddTileToAvaliableMoveRange(tile);
            UpdateTileBlackMasks();
        }

        /// <summary>
        /// Sorts a tile into the unavailable list when MoveRangeCalculationUtil reports an
        /// obstacle, and into the available list otherwise.
        /// </summary>
        private void addTileToMoveRage(MoveRangeData moveRange, GenericBoardTileData tile) {
            if (MoveRangeCalculationUtil.IsObstacle(tile)) {
                moveRange.AddTileToUnavaliableMoveRange(tile);
            } else {
                moveRange.AddTileToAvaliableMoveRange(tile);
            }
        }

        /// <summary>
        /// Classifies every tile that GetHorizontalMoveRange returns for row y, passing 0 as its
        /// last argument.
        /// </summary>
        private void addHorizontalMoveRange(MoveRangeData moveRange, int x, int y) {
            List<GenericBoardTileData> horizontalMoveRange = GetHorizontalMoveRange(x, y, 0);
            foreach (GenericBoardTileData tile in horizontalMoveRange) {
                addTileToMoveRage(moveRange, tile);
            }
        }

        /// <summary>
        /// Builds a cross-shaped range around (x, y). For each distance r from 1 to range, the
        /// tiles r rows above and below are added along with their horizontal ranges, and the tiles
        /// r columns left and right on the origin row are added alone. Example: origin (4,4) with
        /// range 2 touches rows 2, 3, 5 and 6 plus (2,4), (3,4), (5,4) and (6,4). The origin itself
        /// is never added, and a range of zero or less adds nothing.
        /// </summary>
        private void calculateMoveRange(MoveRangeData moveRange, int x, int y, int range) {
            for (int r = 1; r <= range; r++) {
                // TileList is indexed [row][column]. The bound checks allow indices 0..8 only,
                // that is a nine-by-nine grid.
                if (y - r >= 0) {
                    addTileToMoveRage(moveRange, boardData.TileList[y - r][x]);
                    addHorizontalMoveRange(moveRange, x, y - r);
                }
                if (y + r <= 8) {
                    addTileToMoveRage(moveRange, boardData.TileList[y + r][x]);
                    addHorizontalMoveRange(moveRange, x, y + r);
                }
                if (x - r >= 0) {
                    addTileToMoveRage(moveRange, boardData.TileList[y][x - r]);
                }
                if (x + r <= 8) {
                    addTileToMoveRage(moveRange, boardData.TileList[y][x + r]);
                }
            }
        }

        /// <summary>
        /// Uses the full currentMoveLimitation as the distance. It returns an empty range for a
        /// tile that is not a NormalBoardTile or when no level data is loaded.
        /// </summary>
        private MoveRangeData CalculateAreaMovementRange(GenericBoardTileData tile) {
            MoveRangeData moveRange = new MoveRangeData();

            if (!(tile is NormalBoardTile) || GameSceneManager.inst == null || GameSceneManager.inst.CurrentLevelData == null) {
                return moveRange;
            }

            int x = (int)tile.PositionInBoard.x;
            int y = (int)tile.PositionInBoard.y;
            int range = currentMoveLimitation;

            calculateMoveRange(moveRange, x, y, range);

            return moveRange;
        }

        private MoveRangeData CalculatePathMovementRange(GenericBoardTileData tile) {
            MoveRangeData moveRange = new MoveRangeData();
            if (!(tile is NormalBoardTile) || GameSceneManager.inst == null || GameSceneManager.inst.CurrentLevelData == null) {
                return moveRange;
            }

            int x = (int)tile.PositionInBoard.x;
            int y = (int)tile.PositionInBoard.y;
            // The range shrinks as the path grows. With a limit of 5 and three tiles in PathList,
            // the range is 5 - 3 + 1 = 3. With an empty PathList it is 6.
            int range = currentMoveLimitation - PathList.Count + 1;

            calculateMoveRange(moveRange, x, y, range);

            return moveRange;
        }

        /// <summary>
        /// Ignores distance entirely. Every tile whose Mid cube exists, has nothing on the Top
        /// layer and is marked movable in its CubeConfig becomes available. No tile is ever
        /// recorded as unavailable.
        /// </summary>
        private MoveRangeData CalculateTimeMovementRange(GenericBoardTileData tile) {
            MoveRangeData moveRange = new MoveRangeData();

            if (!(tile is NormalBoardTile) || GameSceneManager.inst == null || GameSceneManager.inst.CurrentLevelData == null) {
                return moveRange;
            }

            foreach (GameTile<GenericBoardTileData> gameTile in gameBoard.AllTilesByRow()) {
                GenericBoardTileData otherTile = gameTile.UserData;
                // A tile with a Top-layer cube is skipped even when its Mid cube could move, as is
                // any tile without a Mid cube.
                if (!otherTile.HasCubeData() || otherTile.GetCubeData(TileLayer.Top) != null || otherTile.GetCubeData(TileLayer.Mid) == null) {
                    continue;
                }

                GenericCube originalCube = otherTile.GetCubeData(TileLayer.Mid);
                // cubeConfigList is looked up by the cube's Type, so every cube type that appears
                // on the board needs an entry there.
                CubeConfig cConfig = CubeManager.inst.cubeConfigList[originalCube.Type];
                if (cConfig.IsMovable) {
                    moveRange.AddTileToAvaliableMoveRange(otherTile);
                }
            }

            return moveRange;
        }

        /// <summary>
        /// Uses the same range formula as CalculatePathMovementRange so that calculation and
        /// trimming agree on distance. Without a level loaded it returns an empty range.
        /// </summary>
        private MoveRangeData TrimPathMovementRange(GenericBoardTileData originalTile, MoveRangeData currentPathRange) {
            MoveRangeData moveRange = new MoveRangeData();

            if (GameSceneManager.inst != null && GameSceneManager.inst.CurrentLevelData != null) {
                int range = currentMoveLimitation - PathList.Count + 1;
                moveRange.AddTilesToAvaliableMoveRange(MoveRangeCalculationUtil.GetTrimMoveRange(originalTile, range, currentPathRange));
            }
            return moveRange;
        }

        #region INPUT BEHAVIORS

        /// <summary>
        /// Called with no cube held, it picks up newBoardTile's Mid cube. It records the pickup
        /// point, removes the cube from the tile's data and shows the select indicator, then
        /// returns before any combination check. If that tile has no Mid cube, nothing is held.
        /// Once holding, isAddNewTile true moves the cube forward onto newBoardTile. With false, a
        /// step back onto _previousSwaptileData undoes the last move, and an empty PathList drops
        /// the hold state.
        /// </summary>
        public void SwapDragTile(
            GenericBoardTileData currentTile, GenericBoardTileData newBoardTile, bool isAddNewTile = true) {
            // Clearing the last drop tile keeps CreateBombTileFromCombineList, which the preview
            // check below reaches, from placing bomb origins at the previous drag's drop point.
            _lastHoldTileData = null;
            if (_currentHoldCubeData == null) {
                // Also reset when the tile holds no cube, so a failed pickup still starts a fresh
                // previous-path list.
                _previousPathList = new List<GenericBoardTileData>();
                if (newBoardTile.GetCubeData(TileLayer.Mid) == null) {
                    return;
                }

                _currentHoldCubeData = newBoardTile.GetCubeData(TileLayer.Mid);
                _origianlCubePickupPoint = new Vector2(
                    newBoardTile.TileSceneObject.position.x,
                    newBoardTile.TileSceneObject.position.y);

                // The tile's data is emptied while the cube is held. The cube lives only in
                // _currentHoldCubeData until a swap or the release writes it back.
                newBoardTile.SetCubeData(TileLayer.Mid, null);

                _previousSwaptileData = _currentHoldTileData;
                _currentHoldTileData = newBoardTile;

                CubeManager.inst.SpawnSelectCubeIndicator(newBoardTile.PositionInScene);
                return;
            }

            if (isAddNewTile) {
                MoveSwapCube(_currentHoldTileData, newBoardTile);
                _previousSwaptileData = _currentHoldTileData;
                _currentHoldTileData = newBoardTile;
                _currentHoldTileData.SetCubeData(TileLayer.Mid, _currentHoldCubeData);
            } else if (PathList.Count > 1) {
                // Backing up only counts when the target is exactly the previous tile; any other
                // tile passed with isAddNewTile false is ignored here. Example: PathList [A,B,C]
                // with the cube at C and previous B. Moving back to B pops C, leaves [A,B] and the
                // cube at B, and sets previous to A.
                if (_previousSwaptileData != null &&
                    _previousSwaptileData == newBoardTile) {
                    TrimTilePathGraphicAt(_previousSwaptileData);
                    MoveSwapCube(_currentHoldTileData, newBoardTile);
                    PathList.RemoveAt(PathList.Count - 1);
                    _currentHoldTileData = _previousSwaptileData;
                    _currentHoldTileData.SetCubeData(TileLayer.Mid, _currentHoldCubeData);

                    if (PathList.Count > 1) {
                        _previousSwaptileData = PathList[PathList.Count - 2];
                    } else {
                        // With a single tile left, previous becomes that tile, which is also the
                        // current hold tile.
                        _previousSwaptileData = PathList[PathList.Count - 1];
                    }
                }
            } else if (PathList.Count == 0) {
                _currentHoldCubeData = null;
                _currentHoldTileData = null;
            }

            setShowHoldingCubes(_currentHoldCubeData, true);
            MoveSwapTileForHoldingCube(currentTile, _currentHoldTileData);

            // isIgnoreResult is true so the preview shows combination indicators without disabling
            // input or keeping queued bomb sequences and patterns.
            CheckIsCubeCombineInBoardExist(true);
            ShowCombinationIndicator(true);
        }

        public bool IsHoldingCubeExist() {
            return _currentHoldCubeData != null;
        }

        /// <summary>
        /// Moves the held cube into newTile and moves newTile's occupant back into currentTile. The
        /// visual of the occupant is animated; the held cube's board position is set later, on
        /// release. newTile must be a NormalBoardTile, or the cast throws. An occupant with no
        /// scene object or with pending output messages is left in place by this method.
        /// </summary>
        public void MoveSwapCube(GenericBoardTileData currentTile, GenericBoardTileData newTile) {
            NormalBoardTile castedBoardTile = (NormalBoardTile)newTile;
            int x = (int)currentTile.PositionInBoard.x;
            int y = (int)currentTile.PositionInBoard.y;
            GenericCube tileCube = castedBoardTile.GetCubeData(TileLayer.Mid);
            GenericCube originCube = currentTile.GetCubeData(TileLayer.Mid);

            if (tileCube != null &&
                tileCube.SceneObject != null &&
                tileCube.OutputMessageList.Count == 0) {
                // When the occupant can combine with the held white gem, no swap animation plays.
                // chargeCubesCombineTile then points at the same list object as PathList, so later
                // additions show in it until PathList is replaced.
                if (IsCanCombineWhiteGem(tileCube, _currentHoldCubeData)) {
                    chargeCubesCombineTile = PathList;
                } else {
                    tileCube.SetGameobjectMainState(ObjectState.Switch, this);
                    _currentHoldCubeData.SetGameobjectMainState(ObjectState.Move, this);

                    Vector3 swappingPosition = currentTile.PositionInScene;
                    // The animation target sits half a tile height lower and 100 units further
                    // along z than the tile's scene position. The duration is derived from the
                    // board distance between the two tiles.
                    swappingPosition += new Vector3(0f, -halfHeightOffset, 100f);
                    Transition tileTransition = tileCube.transition;

                    float swapingTime = PhysicsUtil.GetTimeFromDistanceForSwap(
                        Vector3.Distance(currentTile.PositionInBoard, castedBoardTile.PositionInBoard));
                    AnimationDriver.SetupMovingSprite(tileTransition, swappingPosition, swapingTime,
                        Mathf.Lerp);
                }

                boardData.TileList[y][x].SetCubeData(TileLayer.Mid, tileCube);
                // Only the moved occupant gets new board coordinates here; the held cube's are set
                // in ReleaseDragMouse.
                boardData.TileList[y][x].GetCubeData(TileLayer.Mid).SetBoardPosition(x, y);
                castedBoardTile.SetCubeData(TileLayer.Mid, _currentHoldCubeData);
            } else if (tileCube == null) {
                // With no occupant, the tile being left is emptied, because tileCube is null.
                boardData.TileList[y][x].SetCubeData(TileLayer.Mid, tileCube);

                castedBoardTile.SetCubeData(TileLayer.Mid, _currentHoldCubeData);
            }
        }

        /// <summary>
        /// Ignored unless the game flow state Id is 2 or 3. Touch input is turned off even when
        /// nothing is held. The held cube is written back to its current tile and remembered in
        /// _lastHoldTileData so bomb placement can prefer it. A path of more than one tile either
        /// counts as a move or is reverted. Afterwards all per-drag state is reset.
        /// </summary>
        public void ReleaseDragMouse(bool isReleaseBecauseTimeUp) {
            bool isCanPlay = gameFlow.CurrentState.Id == 2 ||
                gameFlow.CurrentState.Id == 3;
            if (!isCanPlay) {
                return;
            }

            isReceivingInput = false;
            if (_currentHoldCubeData == null || _currentHoldTileData == null) {
                return;
            }

            CubeManager.inst.DespawnSelectedCubeIndicator();
            int holdTileX = (int)_currentHoldTileData.PositionInBoard.x;
            int holdTileY = (int)_currentHoldTileData.PositionInBoard.y;
            _currentHoldCubeData.SetGameobjectMainState(ObjectState.Drop, this);
            _currentHoldCubeData.PositionInBoard = new Vector2(holdTileX, holdTileY);
            // Snaps the cube's scene object to the position derived from its new board position,
            // dropping any drag offset.
            _currentHoldCubeData.SceneObject.localPosition = _currentHoldCubeData.PositionInScene;

            _currentHoldTileData.SetCubeData(TileLayer.Mid, _currentHoldCubeData);
            _currentHoldTileData.SetMainStateToAllObjectInTile(ObjectState.ActiveIdle, this);

            setShowHoldingCubes(_currentHoldCubeData, true);
            _lastHoldTileData = _currentHoldTileData;
            _currentHoldCubeData = null;
            _currentHoldTileData = null;
            combineEscalation = 0;
            if (PathList.Count > 1) {
                // The move counts only when release was not caused by time running out and the
                // tutorial accepts an event named after the level and the last path tile.
                // Otherwise the path is reverted.
                if (!isReleaseBecauseTimeUp &&
                    TutorialManager.inst.PushEvent(
                        "Level" + GameSceneManager.inst.CurrentLevelData.id + "GamePlay",
                        PathList.Last().TileName)) {
                    // Without forced combining, a move is spent, the time limit is stopped and
                    // pending bomb patterns are discarded. With forced combining, combinations are
                    // re-checked as a preview and a revert path line is generated instead.
                    if (!GameConfig.inst.IsForceCombine) {
                        SpendMove();
                        EnableCountTimeForTimeLimitation = false;
                        TimeLimitationCount = 0f;
                        UnityEngine.Random.seed = DateTime.Now.Second;
                        _bombPatternList = new List<CombinePatternData>();
                    } else {
                        CheckIsCubeCombineInBoardExist(true);
                        GenerateRevertPathLineToPreviousState();
                    }
                    // 100f makes the arithmetic float. For example, GameConstraint 3 with
                    // objConfig 20 gives 15.
                    float moveLostSpend = 100f * GameConstraint / GameSceneManager.inst.CurrentLevelData.objConfig;
                    GUIManager.inst.StopHourGlass(moveLostSpend);
                } else {
                    // _revertPathLine shares PathList's list object and reverses it in place. That
                    // list survives because PathList is replaced with a new list further down
                    // rather than cleared.
                    _revertPathLine = PathList;
                    _revertPathLine.Reverse(0, _revertPathLine.Count);
                    StartCoroutine(ProcessRevertCubeInPathLine());
                }

                EnableRecieveTouchInput = false;
            } else {
                // Paths of zero or one tile spend no move. A single tile still reports its
                // tutorial event, and the deselect sound plays.
                if (PathList.Count > 0) {
                    TutorialManager.inst.PushEvent(
                        "Level" + GameSceneManager.inst.CurrentLevelData.id + "GamePlay", PathList.Last().TileName);
                }

                AudioManager.inst.PlaySound((int)GAMEPLAY_SOUNDS.CubeDeselect, 0f);
            }

            // In the revert case this appends the path already reversed.
            _previousPathList.AddRange(PathList);
            ResetPathTileList();
            PathList = new List<GenericBoardTileData>();
            _origianlCubePickupPoint = null;
            _combineListForDestroy = new List<CombineCubeData>();

            _currentTimeCount = 0f;
            currentDelayCount = 0f;
            _newAutoPathLine = new List<GenericBoardTileData>();
            EnableCountTimeForTimeLimitation = false;
            TimeLimitationCount = 0f;
            GoalRemindingUtil.ResetShowGoalRemindingTypeCount();
            if (fingerIndicator != null) {
                fingerIndicator.ResetIndicator();
            }
        }

        /// <summary>
        /// Collects every current combination, converts each to a CombineCubeData, builds bomb
        /// patterns and sequences, and returns whether any combination exists. With isIgnoreResult
        /// true it acts as a preview: input is left alone and queued sequences and patterns are
        /// discarded. A pending charge combine replaces normal matching. Normal matching is skipped
        /// while cubes are still waiting to fall, unless the result is ignored.
        /// </summary>
        public bool CheckIsCubeCombineInBoardExist(bool isIgnoreResult = false) {
            List<CombineCubeData> CombineCubes = new List<CombineCubeData>();
            bool isCombinationFound = false;

            if (combinationList == null || processedTiles == null) {
                combinationList = new List<CombinationData>();
                processedTiles = new List<GameTile<GenericBoardTileData>>();
            }

            combinationList.Clear();
            processedTiles.Clear();

            if (chargeCubesCombineTile.Count > 0) {
                processChargeCombine();
            } else if (isIgnoreResult || !IsWaitingForCubeFall()) {
                // Square matches run first and are the only pass given isTileProcessed; horizontal
                // and vertical matches follow. All results accumulate in combinationList through
                // the callbacks.
                gameBoard.Calculate2x2Matches(getCubeTypeCallback, boardData.CanHoldCubeInTileCallback,
                    boardData.IsEmptyTileCallback, boardData.IsCombinableCallback,
                    isTileProcessed, processSquareMatchCallback);
                gameBoard.CalculateHorizontalMatches(getCubeTypeCallback, boardData.CanHoldCubeInTileCallback,
                    boardData.IsEmptyTileCallback, boardData.IsCombinableCallback,
                    processMatchCallback);
                gameBoard.CalculateVerticalMatches(getCubeTypeCallback, boardData.CanHoldCubeInTileCallback,
                    boardData.IsEmptyTileCallback, boardData.IsCombinableCallback, processMatchCallback);
            }

            foreach (CombinationData combination in combinationList) {
                List<GenericBoardTileData> tileList = new List<GenericBoardTileData>();
                CombineCubeData.Axis dirAxis;
                // A straight combination walks count tiles from (x, y) one step of (xDir, yDir) at
                // a time. Example: (2,5) with direction (1,0) and count 3 gives (2,5), (3,5) and
                // (4,5). When yDir is zero the axis is horizontal, including the case where both
                // directions are zero.
                if (combination.xDir == 0 || combination.yDir == 0) {
                    int i = 0, x = combination.x, y = combination.y;
                    while (i < combination.count) {
                        GenericBoardTileData tileData = boardData.TileList[y][x];
                        tileList.Add(tileData);
                        i++;
                        x += combination.xDir;
                        y += combination.yDir;
                    }
                    dirAxis = combination.yDir != 0 ? CombineCubeData.Axis.Vertical : CombineCubeData.Axis.Horizontal;
                } else {
                    // When both directions are non-zero, the combination is a count-by-count
                    // square taken row by row from (x, y) rightward and downward. Count 2 at (3,3)
                    // gives (3,3), (4,3), (3,4) and (4,4).
                    int yy = combination.y;
                    for (int i = 0; i < combination.count; i++) {
                        int xx = combination.x;
                        for (int j = 0; j < combination.count; j++) {
                            GenericBoardTileData tileData = boardData.TileList[yy][xx];
                            tileList.Add(tileData);
                            xx++;
                        }
                        yy++;
                    }
                    dirAxis = CombineCubeData.Axis.Square;
                }

                isCombinationFound = true;
                CombineCubeData combineCubeData = new CombineCubeData(tileList, dirAxis);
                combineCubeData.SetupCombinationData(combination);
                CombineCubes.Add(combineCubeData);
            }

            if (isCombinationFound) {
                currentDelayCount = 0f;
                _combineListForDestroy = CombineCubes;
                // A separate list is passed on so that _combineListForDestroy keeps a reference to
                // the full list.
                List<CombineCubeData> combineListWithoutPattern = CombineCubes.ToList();
                CreateBombTileFromCombineList(combineListWithoutPattern);
                addPatternAndCombineToBombProcess(_bombPatternList, combineListWithoutPattern);
                BombSequencePool = TempBombSequencePool;
            } else {
                TempBombSequencePool = null;
                CombineCubes = new List<CombineCubeData>();
                _combineListForDestroy = new List<CombineCubeData>();
            }

            // For a real check, input stays off while a combination exists, and combine radii are
            // generated. For a preview, any sequences and patterns queued above are thrown away.
            if (!isIgnoreResult) {
                EnableRecieveTouchInput = !isCombinationFound;
                GenerateCombineRadiusForProcessBombList(CombineCubes);
            } else {
                ProcessBombList = new List<IBombSequence>();
                _bombPatternList = new List<CombinePatternData>();
            }
            return isCombinationFound;
        }

        /// <summary>
        /// Appends to ProcessBombList without clearing it: one sequence for each combine handed in
        /// and one for each pattern, which groups its combines into a single sequence.
        /// </summary>
        private void addPatternAndCombineToBombProcess(List<CombinePatternData> bombPattern, List<CombineCubeData> combineWithNoPattern) {
            foreach (CombineCubeData combineData in combineWithNoPattern) {
                ProcessBombList.Add(generateBombSequenceFromCombineCubeDatas(new List<CombineCubeData>{ combineData}));
            }
            foreach (CombinePatternData pattern in bombPattern) {
                ProcessBombList.Add(generateBombSequenceFromCombineCubeDatas(pattern.CombineList));
            }
        }

        /// <summary>
        /// Builds one sequence covering every tile of the given combines. The origin tile, cube
        /// type and timing flags are overwritten for each combine, so the last combine's values
        /// remain. TileList, TileRaduisList and WallList grow together and stay index-aligned.
        /// </summary>
        private IBombSequence generateBombSequenceFromCombineCubeDatas(List<CombineCubeData> combineCubeDatas) {
            IBombSequence sequence = new BombNoneSequenceData();
            List<CombinationData> combinationDatas = combineCubeDatas.Select(c => c.CombinationData).ToList();
            foreach (CombineCubeData combineData in combineCubeDatas) {
                GenericBoardTileData originalTile = boardData.TileList[combineData.CombinationData.y][combineData.CombinationData.x];
                sequence.BombStep = 8;
                sequence.OriginateTile = originalTile;
                // Reads the Type of the origin tile's Mid cube, so that tile is expected to hold
                // one.
                sequence.Type = originalTile.GetCubeData(TileLayer.Mid).Type;
                sequence.IsDelayForOriginalTile = true;
                sequence.IsPlayOriginTileEffectDone = false;

                List<GenericBoardTileData> tiles = new List<GenericBoardTileData>();
                for(int i = 0; i < combineData.TileList.Count; i++) {
                    GenericBoardTileData tile = combineData.TileList[i];
                    tiles.Add(tile);
                    // Tiles are de-duplicated by board position, which matters when the combines
                    // of a pattern share joint tiles.
                    if (!sequence.TileList.Exists(t => t.PositionInBoard == tile.PositionInBoard)) {
                        sequence.TileList.Add(tile);
                        sequence.TileRaduisList.Add(null);
                        sequence.IsThisCombineSequence = true;
                        // The wall entry is the wall between this tile and the one before it in
                        // the same combine; the first tile gets a null entry.
                        if (i != 0) {
                            Vector2 tilePosition1 = combineData.TileList[i - 1].PositionInBoard;
                            Vector2 tilePosition2 = tile.PositionInBoard;
                            GenericWall wall = WallManager.GetWallInBetweenPosition(tilePosition1, tilePosition2);
                            sequence.WallList.Add(new List<GenericWall> { wall });
                        } else {
                            sequence.WallList.Add(new List<GenericWall> { null });
                        }

                        // Tiles carrying a tile bomb or a charge cube chain into
                        // CheckTileBombSequence, except those on the active charge-combine path.
                        if (tile.GetCubeData(TileLayer.TileBomb) != null || CubeManager.IsChargeCube(tile.GetCubeData(TileLayer.Mid).Type)) {
                            if (!chargeCubesCombineTile.Contains(tile)) {
                                CheckTileBombSequence(
                                    (NormalBoardTile)tile, (int)tile.GetCubeData(TileLayer.Mid).Type, combinationDatas);
                            }
                        }
                    }
                }
            }
            return sequence;
        }

        /// <summary>
        /// Chooses a bomb origin tile for each pattern. The order of preference is: the
        /// swap-booster tile if it lies in the pattern, then the last drop tile if it does, then
        /// the first adjacent tile of the drop tile that lies in the pattern. Failing those, a
        /// random joint is used, or a random tile of the pattern's first combine. Every chosen
        /// pattern is added to _bombPatternList.
        /// </summary>
        private void CreateBombTileFromCombineList(List<CombineCubeData> combineList) {
            List<CombinePatternData> combinePatternList = TilebombPatternUtil.CreateCombinePatternFromCombineList(combineList);
            combinePatternList = TileBombPatternFactory.DefineBombTypeFromPattern(combinePatternList);
            foreach (CombinePatternData patternData in combinePatternList) {
                // Only the local combineList is reassigned; the caller's variable is unchanged.
                combineList = TilebombPatternUtil.DeleteCombineDataThatAlreadyExistInBombPattern(patternData, combineList);
                if (_lastHoldTileData != null || _lastHoldTileForSwapBooster != null) {
                    if (_lastHoldTileForSwapBooster != null) {
                        int x = (int)_lastHoldTileForSwapBooster.PositionInBoard.x;
                        int y = (int)_lastHoldTileForSwapBooster.PositionInBoard.y;
                        if (patternData.IsPositionIsExistinPattern(x, y)) {
                            patternData.TileBombOrigin = _lastHoldTileForSwapBooster;
                        }
                    }
                    if (patternData.TileBombOrigin == null && _lastHoldTileData != null) {
                        int x = (int)_lastHoldTileData.PositionInBoard.x;
                        int y = (int)_lastHoldTileData.PositionInBoard.y;
                        if (patternData.IsPositionIsExistinPattern(x, y)) {
                            patternData.TileBombOrigin = _lastHoldTileData;
                        } else {
                            IEnumerable<GameTile<GenericBoardTileData>> adjacentTiles =
                                gameBoard.AdjacentTiles(x, y);
                            foreach (GameTile<GenericBoardTileData> tile in adjacentTiles) {
                                GenericBoardTileData tileData = tile.UserData;
                                int tileX = (int)tileData.PositionInBoard.x;
                                int tileY = (int)tileData.PositionInBoard.y;
                                if (patternData.IsPositionIsExistinPattern(tileX, tileY)) {
                                    patternData.TileBombOrigin = tileData;
                                    break;
                                }
                            }
                        }
                    }

                    if (patternData.TileBombOrigin != null) {
                        _bombPatternList.Add(patternData);
                        continue;
                    }
                }

                if (patternData.Joints.Count > 0) {
                    // rand.Next(0, n) returns an index from 0 to n - 1, so with three joints any
                    // of indices 0, 1 or 2 can be chosen.
                    int jointIndex = rand.Next(0, patternData.Joints.Count);
                    UnityEngine.Random.seed = DateTime.UtcNow.Second;
                    patternData.TileBombOrigin = patternData.Joints[jointIndex];
                    _bombPatternList.Add(patternData);
                } else {
                    int combineIndex = rand.Next(0, patternData.CombineList[0].TileList.Count);
                    UnityEngine.Random.seed = DateTime.UtcNow.Second;
                    patternData.TileBombOrigin = patternData.CombineList[0].TileList[combineIndex];
                    _bombPatternList.Add(patternData);
                }
            }
        }

        /// <summary>
        /// Plays the combine sound and an escalating pitch sound, then starts the ready-to-combine
        /// animation on each tile whose Mid cube is not covered by a Top cube. The bomb sequence
        /// and delay counters are reset to -0.5 and 0.
        /// </summary>
        private void PlayReadyToCombineAnimation(List<CombineCubeData> combineList) {
            if (combineList.Count <= 0) {
                return;
            }

            currentBombSequenceCount = -0.5f;
            currentDelayCount = 0f;
            if (combineList.Count > 0) {
                AudioManager.inst.PlayCubeCombineSound();
                // The index is clamped to the last sound. With four sounds and an escalation of 6,
                // sound 3 plays and the counter becomes 4. ReleaseDragMouse resets it to 0.
                if (combineEscalation >= cubeCombineEscalationSounds.Length) {
                    combineEscalation = cubeCombineEscalationSounds.Length - 1;
                }
                AudioManager.inst.PlaySound((int)cubeCombineEscalationSounds[combineEscalation], 0f);
                combineEscalation++;
            }

            foreach (CombineCubeData combineData in combineList) {
                foreach (GenericBoardTileData tile in combineData.TileList) {
                    if (tile.GetCubeData(TileLayer.Mid) != null && tile.GetCubeData(TileLayer.Top) == null) {
                        tile.GetCubeData(TileLayer.Mid).ForcePlayReadyToCombine();
                    }
                    currentBombSequenceCount = -0.5f;
                    currentDelayCount = 0f;
                }
            }

            // The drop and booster tiles are forgotten once their combines animate, so later
            // combinations fall back to joints or random tiles.
            _lastHoldTileData = null;
            _lastHoldTileForSwapBooster = null;
        }

        /// <summary>
        /// Spawns a bomb for every pending pattern and then empties the list. No bombs spawn while
        /// touch input is enabled, which happens when the last real check found no combination, or
        /// when the level disables bomb creation.
        /// </summary>
        private void GenerateBombTileData() {
            if (_bombPatternList == null || EnableRecieveTouchInput || GameSceneManager.inst.CurrentLevelData.DisableBombCreation) {
                _bombPatternList = new List<CombinePatternData>();
                return;
            }
            foreach (CombinePatternData pattern in _bombPatternList) {
                generateBombToTile(pattern);
            }
            _bombPatternList = new List<CombinePatternData>();
        }

        private void generateBombToTile(CombinePatternData pattern) {
            CubeManager.inst.SpawnCubeInTile(pattern.BombType, pattern.TileBombOrigin);
            AudioManager.inst.PlaySound((int)GAMEPLAY_SOUNDS.TilebombPlaySpawn, 0f);
            LevelStatUtil.AddCount((int)pattern.BombType);
            // Reports one created bomb for this level's id to CollectiveManager.
            CollectiveManager.SendEventMessage(CollectiveEventDefinition.EventDataType.CreatedBombOnLevelBeforeJewelBlast, GameSceneManager.inst.CurrentLevelData.id.ToString(), 1, false, true);
        }

        /// <summary>
        /// Looks up the pending pattern whose origin matches the given board position. It plays the
        /// creation effect there and spawns the bomb 0.3 seconds later. Positions with no pattern
        /// do nothing.
        /// </summary>
        private void generateBombTileForCallBack(Vector2 positionInBoard) {
            if (_bombPatternList == null || GameSceneManager.inst.CurrentLevelData.DisableBombCreation) {
                _bombPatternList = new List<CombinePatternData>();
                return;
            }
            CombinePatternData pattern = _bombPatternList.FirstOrDefault(x => x.TileBombOrigin.PositionInBoard.x == positionInBoard.x && x.TileBombOrigin.PositionInBoard.y == positionInBoard.y);
            if (pattern != null) {
                SFXManager.inst.PlayCreateBombExlpode(pattern.TileBombOrigin.GlobalPositionInScene, CubeType.None);
                StartCoroutine(spawnTileBombAfterExplodeFx(pattern));
            }
        }

        private IEnumerator spawnTileBombAfterExplodeFx(CombinePatternData pattern) {
            yield return new WaitForSeconds(0.3f);
            // The pattern might have been spawned or discarded during the delay, since
            // GenerateBombTileData and resets replace _bombPatternList. Checking membership
            // prevents a second spawn.
            if (_bombPatternList.Contains(pattern)) {
                generateBombToTile(pattern);
                _bombPatternList.Remove(pattern);
            }
        }

        /// <summary>
        /// Places a marker on every normal tile covered by TempBombSequencePool. Markers are keyed
        /// by board position, so tiles shared by several sequences get one marker, and existing
        /// markers are kept. When there is no pool, every marker is despawned and the map cleared.
        /// </summary>
        private void ProcessConsequence() {
            if (consequencePool == null) {
                consequencePool = PoolManager.Pools["ConsequencePool"];
            }

            if (TempBombSequencePool == null) {
                consequencePool.DespawnAll();
                ConsequenceList.Clear();
                return;
            }

            foreach (KeyValuePair<Vector2, IBombSequence> items in TempBombSequencePool) {
                foreach (GenericBoardTileData tile in items.Value.TileList) {
                    if (!(tile is NormalBoardTile)) {
                        continue;
                    }

                    if (ConsequenceList.ContainsKey(tile.PositionInBoard)) {
                        continue;
                    }

                    Transform spawnedItem = consequencePool.Spawn(ConsequencePrefab, tile.PositionInScene, Quaternion.identity);
                    // The marker keeps the tile's x and y but is placed at z = 20, and it is
                    // scaled to the board object scale.
                    Vector3 finalPosition = new Vector3(tile.PositionInScene.x, tile.PositionInScene.y, 20f);

                    spawnedItem.localScale = new Vector3(Main.BOARD_OBJECTSCALE, Main.BOARD_OBJECTSCALE, 1);
                    spawnedItem.localPosition = finalPosition;
                    ConsequenceList.Add(tile.PositionInBoard, spawnedItem);
                }
            }
        }
        #endregion
    }
}
