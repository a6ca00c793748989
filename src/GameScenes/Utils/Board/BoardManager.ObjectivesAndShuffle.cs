/*
 * Tracks level objectives, destroys cubes with their break effects, applies permanent idol
 * boosters, and runs the no-move shuffle, plus item activation, board-wide animations and score
 * doubling. Objective methods read GameSceneManager.inst.CurrentLevelData, whose targetType and
 * targetNumber lists line up by index with GameTarget. The shuffle path starts at shuffleBoard,
 * whose popup callback calls forceShuffleBoard, which hands shuffleBoardNocombination and
 * playWarpinSpawnCubeForShuffleBoardNocombination to a ShuffleNoCombination booster as callbacks.
 * shuffleBoardNocombination shares hintList, filled through hasValidMoves, and
 * _combineListForDestroy, refilled by CheckIsCubeCombineInBoardExist, with the rest of the class.
 */
namespace GameScenes.Utils.Board
{
    using Data.Board;
    using Data.GameObject.Cubes;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using Random = System.Random;

    public partial class BoardManager : MonoBehaviour
    {
        //=======================
        //PRIVATE FUNCTION
        //=======================

        private void destroyCubeInBoardTileWithoutProcessTargetCube(ref GenericCube targetCube,
            ref NormalBoardTile tile, TileLayer layer)
        {
            // The config entry is read before targetCube is set to null, because its DestroySwap
            // name is still needed after the cube is despawned.
            var def = CubeManager.inst.cubeConfigList[targetCube.Type];
            // A result of -1 means the cube type is not one of the level's targets, which selects
            // the second branch below.
            var targetIndex = getObjectiveGoalIndexInLevel(targetCube.Type);

            targetCube.ResetGameObjectStateToIdle();
            var pos = tile.TileSceneObject.transform.position;
            // Blockers 1 to 5 map to break effect indexes 0 to 4. StandardBlocker0 and every other
            // type play no break effect here.
            switch (targetCube.Type)
            {
                    case CubeType.StandardBlocker1:
                    SFXManager.inst.PlayBlockerBreakFX(0, pos.x, pos.y);
                    break;
                case CubeType.StandardBlocker2:
                    SFXManager.inst.PlayBlockerBreakFX(1, pos.x, pos.y);
                    break;
                case CubeType.StandardBlocker3:
                    SFXManager.inst.PlayBlockerBreakFX(2, pos.x, pos.y);
                    break;
                case CubeType.StandardBlocker4:
                    SFXManager.inst.PlayBlockerBreakFX(3, pos.x, pos.y);
                    break;
                case CubeType.StandardBlocker5:
                    SFXManager.inst.PlayBlockerBreakFX(4, pos.x, pos.y);
                    break;
            }

            if (targetIndex != -1)
            {
                var t = targetCube.transition;
                // If the objective cube's transition is still moving, the method returns at once.
                // The cube is not despawned and the tile keeps it.
                if (AnimationDriver.IsMoving(t))
                {
                    return;
                }
                targetCube.ResetGameObjectStateToIdle();
                CubeManager.inst.DeSpawnCube(targetCube);
                // targetCube is a ref parameter, so nulling it also clears the caller's variable,
                // and the same null is then written into the tile's layer.
                targetCube = null;
                tile.SetCubeData(layer, (BaseCube)targetCube);
            }
            else
            {
                CubeManager.inst.DeSpawnCube(targetCube);
                targetCube = null;
                tile.SetCubeData(layer, (BaseCube)targetCube);
                // When the config names no DestroySwap type, the tile is simply left empty.
                if (def.DestroySwap == string.Empty)
                {
                    return;
                }

                // The swap type is looked up by name, so DestroySwap must match a CubeType member
                // exactly, or Enum.Parse throws.
                var swapCubeType = (CubeType)Enum.Parse(typeof(CubeType), def.DestroySwap);
                CubeManager.inst.SpawnCubeInTile(swapCubeType, tile);

                // The Mid layer is read after the spawn, and whatever cube is there gets a shake;
                // an empty Mid layer is skipped.
                var g = tile.GetCubeData(TileLayer.Mid);
                if (g != null)
                {
                    g.PlayCubeShakeAnimation();
                }
            }
        }

        private CubeType convertTargetTypeToCubeType(TALRORALevelData.TARGET_TYPE targetType)
        {
            // Converts by enum member name, so each TARGET_TYPE the level uses must also exist by
            // name in CubeType, or Enum.Parse throws.
            return (CubeType)Enum.Parse(typeof(CubeType), targetType.ToString());
        }

        /// <summary>
        /// Returns the index of the last matching target, because the loop never breaks. For
        /// targets [A, B, A] and type A, the result is 2. It returns -1 when nothing matches or the
        /// target list is empty.
        /// </summary>
        private int getObjectiveGoalIndexInLevel(CubeType type)
        {
            var goalIndex = -1;

            // StandardBlocker0 is counted against a StandardBlocker1 target.
            if (type == CubeType.StandardBlocker0)
            {
                type = CubeType.StandardBlocker1;
            }

            for (var i = 0; i < GameSceneManager.inst.CurrentLevelData.targetType.Count; i++)
            {
                var goalCubeType = this.convertTargetTypeToCubeType(GameSceneManager.inst.CurrentLevelData.targetType[i]);
               
                // A charge cube is turned into its normal type before the compare, so charged and
                // plain cubes count toward the same goal.
                if (CubeManager.IsChargeCube(type))
                {
                    type = CubeManager.ConvertChargeCubeToNormal(type);
                }

                if (goalCubeType == type)
                {
                    goalIndex = i;
                }
            }

            return goalIndex;
        }

        private void ShowCombinationIndicator(bool isShow)
        {
            // Both the combination list and the bomb pattern list are needed; if either is null,
            // nothing is shown.
            if (_combineListForDestroy == null || _bombPatternList == null)
            {
                return;
            }

            foreach (var combines in _combineListForDestroy)
            {
                var isCombineIsInBombList = false;

                // Every bomb pattern is checked. A combination found inside any of them gets no
                // reminder, since it belongs to a bomb pattern.
                foreach (var bombCombines in _bombPatternList)
                {
                    if (bombCombines.IsCombineIsAlreadyInside(combines))
                        isCombineIsInBombList = true;
                }

                if (isCombineIsInBombList)
                {
                    continue;
                }

                foreach (var tile in combines.TileList)
                {
                    var c1 = tile.GetCubeData(TileLayer.Mid);
                    if (c1 == null)
                    {
                        continue;
                    }

                    // Only normal cubes that report the "idle" state are animated. With isShow
                    // false, the loops still run but trigger nothing.
                    if (isShow && c1.IsNormalCube() &&
                        c1.IsPlayInStateName("idle", 1))
                    {
                        c1.TriggerReminderAnimation("idle-remindCombo");
                    }
                }
            }
        }

        public void CheckAndSetupPermanantBooster()
        {
            var boosters = UserProgressHandler.GetInstance().Controller.GetPermanentBoosters().ToList();

            var newMoveLimitation = currentMoveLimitation;
            // All idol icons are hidden first, so only the idols found in the current booster list
            // are shown again.
            GUIManager.inst.HideAllIdolBoosterIcon();

            foreach (var boosterName in boosters)
            {
                // This is a reverse lookup by value. First throws InvalidOperationException if no
                // dictionary entry has this name, and takes the first key if several do.
                var type = BoosterData.PermanentBoosterDict.First(v => v.Value == boosterName).Key;
                switch (type)
                {
                        case BoosterTypeDef.GoldIdol:
                        // A move limitation of -1 is left untouched, and no idol icon is shown for
                        // it.
                        if (newMoveLimitation == -1)
                            break;
                        // Each gold idol entry adds its bonus, so a limit of 20 becomes 23, or 26
                        // if the list names the gold idol twice.
                        GUIManager.inst.ShowGoldIdolBoosterIcon();
                        // The gold idol adds 3 moves to the level's own limit.
                        newMoveLimitation += 3;

                        break;

                    case BoosterTypeDef.DiamondIdol:
                        if (newMoveLimitation == -1)
                            break;
                        // The diamond idol only shows its icon here and does not change the move
                        // limit.
                        GUIManager.inst.ShowDiamondIdolBoosterIcon();
                        break;
                }
            }

            // Each call starts from the current limit, so calling this method a second time adds
            // the gold idol bonus again.
            currentMoveLimitation = newMoveLimitation;
        }

        //=======================
        //PUBLIC FUNCTION
        //=======================

        //=========================
        // Booster and Item related
        //=========================
        #region BoosterAndItems

        public float GetPercentageOfCompletion()
        {
            switch (GameSceneManager.inst.CurrentLevelData.objective)
            {
                case TALRORALevelData.OBJECTIVE.ReachScore:
                    {
                        // Only the first score target is used, and the ratio is not capped. For
                        // example, 1500 points against a 1000 target gives 1.5.
                        return (float)Score / GameSceneManager.inst.CurrentLevelData.scoreTarget[0];
                    }

                case TALRORALevelData.OBJECTIVE.DestroyCube:
                case TALRORALevelData.OBJECTIVE.Multiple:
                    {
                        var destroyCount = 0;
                        var totalCubesNeedToBeCleared = 0;
                        for (var i = 0; i < GameSceneManager.inst.CurrentLevelData.targetType.Count; i++)
                        {
                            // Jelly targets measure progress by cleared jelly. With JellyMaxCount
                            // 10 and JellyCount 4, plus a cube target at 3 of 5, the result is (6
                            // + 3) / (10 + 5) = 0.6.
                            if (GameSceneManager.inst.CurrentLevelData.targetType[i] ==
                                TALRORALevelData.TARGET_TYPE.TargetTile1)
                            {
                                destroyCount += JellyMaxCount - JellyCount;
                                totalCubesNeedToBeCleared += JellyMaxCount;
                            }
                            else
                            {
                                // GameTarget[i] is not clamped to targetNumber[i], so collecting
                                // past a target pushes the ratio above 1.
                                destroyCount += GameTarget[i];
                                totalCubesNeedToBeCleared += GameSceneManager.inst.CurrentLevelData.targetNumber[i];
                            }
                        }
                        // With no targets, both sums stay 0 and the float division gives NaN.
                        return ((float)destroyCount) / totalCubesNeedToBeCleared;
                    }

                case TALRORALevelData.OBJECTIVE.DestroyGel:
                    {
                        // For example, 12 jellies with 3 left gives 9 / 12 = 0.75.
                        return (float)(JellyMaxCount - JellyCount) / JellyMaxCount;
                    }
                case TALRORALevelData.OBJECTIVE.DropToBottom:
                    // DropToBottom reports no progress here, whatever has been dropped.
                    return 0f;
                case TALRORALevelData.OBJECTIVE.DefeatBoss:
                    return boss.PercentComplete;
                default:
                    return 0f;
            }
        }

        public bool ObjectiveCleared()
        {
            switch (GameSceneManager.inst.CurrentLevelData.objective)
            {
                case TALRORALevelData.OBJECTIVE.ReachScore:
                    {
                        // ReachScore is judged by GameConstraint reaching 0, not by comparing
                        // Score with scoreTarget.
                        return GameConstraint == 0;
                    }

                case TALRORALevelData.OBJECTIVE.DestroyGel:
                    {
                        return JellyCount == 0;
                    }

                case TALRORALevelData.OBJECTIVE.DropToBottom:
                case TALRORALevelData.OBJECTIVE.DestroyCube:
                case TALRORALevelData.OBJECTIVE.Multiple:
                    {
                        var ret = true;
                        // The loop runs to GameTarget.Count but also indexes targetType and
                        // targetNumber, so both must be at least that long.
                        for (var i = 0; i < GameTarget.Count; i++)
                        {
                            if (GameSceneManager.inst.CurrentLevelData.targetType[i] ==
                                     TALRORALevelData.TARGET_TYPE.TargetTile1)
                            {
                                // The jelly check combines with earlier targets, so a false set by
                                // an earlier target in the list is kept.
                                ret = ret && JellyCount <= 0;
                            }
                            else if (GameTarget[i] < GameSceneManager.inst.CurrentLevelData.targetNumber[i])
                            {
                                // Any target below its required number makes the result false, and
                                // a later met target never sets it back to true.
                                ret = false;
                            }
                        }

                        return ret;
                    }

                case TALRORALevelData.OBJECTIVE.DefeatBoss:
                    return boss.PercentComplete >= 1;
                default:
                    return false;
            }
        }

        public int GetTotalObjectiveCubesNeedToFinish()
        {
            var total = 0;

            // Only DestroyCube levels count anything; every other objective returns 0.
            if (GameSceneManager.inst.CurrentLevelData.objective == TALRORALevelData.OBJECTIVE.DestroyCube)
            {
                for (var i = 0; i < GameSceneManager.inst.CurrentLevelData.targetType.Count; i++)
                {
                    // The lower and upper bounds are the same value, so only TargetTile1 entries
                    // are summed. For a target of 8 with 5 collected, 3 is added, and collecting
                    // past the target adds a negative amount.
                    if (GameSceneManager.inst.CurrentLevelData.targetType[i] >= TALRORALevelData.TARGET_TYPE.TargetTile1 &&
                        GameSceneManager.inst.CurrentLevelData.targetType[i] <= TALRORALevelData.TARGET_TYPE.TargetTile1)
                    {
                        var num = GameSceneManager.inst.CurrentLevelData.targetNumber[i] - GameTarget[i];
                        total += num;
                    }
                }
            }

            return total;
        }

        private void startSpinningHourGlass()
        {
            // The hourglass starts only once PathList has at least two entries.
            if (this.PathList.Count >= 2)
                GUIManager.inst.PlaySpingingHourGlass(currentMoveLimitation);
        }

        private void setupObjectiveCubeDropControl()
        {
            // Drop control is set up for DropToBottom levels, and for Multiple levels that have a
            // drop target.
            if (GameSceneManager.inst.CurrentLevelData.objective == TALRORALevelData.OBJECTIVE.DropToBottom
                || (GameSceneManager.inst.CurrentLevelData.objective == TALRORALevelData.OBJECTIVE.Multiple
                    && GameSceneManager.inst.CurrentLevelData.IsHasDropTargetObject()))
            {
                //For collect cube mission, init the chance to drop this cube in each controlled removed cube.
                var mustHasCubeTypes = new List<CubeType>();
                // Every target, including the non-drop ones in a Multiple level, is converted by
                // name, so each must exist in CubeType.
                foreach (var targetCube in GameSceneManager.inst.CurrentLevelData.targetType)
                {
                    var cubeType = (CubeType)Enum.Parse(typeof(CubeType), targetCube.ToString());
                    mustHasCubeTypes.Add(cubeType);
                }
                // The drop pool passed to DropControlUtil is the set of types in the board's drop
                // chance list.
                var allCubeTypes = boardData.DropCubeChanceList.Select(x => x.Type).ToList();
                DropControlUtil.Init(mustHasCubeTypes, GameSceneManager.inst.CurrentLevelData.ControlCubeDroprate,
                    boardData.TotalCubeInBoard, GameSceneManager.inst.CurrentLevelData.targetNumber, allCubeTypes);
                foreach (var cubeType in mustHasCubeTypes)
                {
                    // Cubes of a target type already on the board are registered by column only,
                    // since just position.x is passed on.
                    var positions = boardData.GetAllPositionInBoardForCubeType(cubeType);
                    foreach (var position in positions)
                    {
                        DropControlUtil.AddSpawnControlCube(cubeType, (int)position.x);
                    }
                }
            }
        }

        protected virtual bool hasValidMoves()
        {
            // hintList is handed to the swap search. If the search succeeds, its result stands and
            // the fallback below does not run.
            if (this.gameBoard.FindValidMoveBySwap(this.getCubeTypeCallback, this.boardData.IsMovableTileCallback,
                this.boardData.CanHoldCubeInTileCallback, this.boardData.IsEmptyTileCallback,
                this.boardData.IsCombinableCallback, this.getTileFeatureCallback, this.hintList))
            {
                return true;
            }

            // The list is emptied before the WhiteGem fallback, so a hint found there is not mixed
            // with leftover entries.
            this.hintList.Clear();

            var allTiles = this.gameBoard.AllTilesByRow();
            foreach (var tile in allTiles)
            {
                // As a fallback, a WhiteGem in the Mid layer next to any normal Mid cube counts as
                // a valid move.
                if (!HasCubeOfTypeInTile(tile, CubeType.WhiteGem, TileLayer.Mid))
                {
                    continue;
                }

                var adjList = this.gameBoard.AdjacentTiles((int)tile.X, (int)tile.Y);
                foreach (var adjTile in adjList)
                {
                    var notEmptyTile = adjTile.UserData as NormalBoardTile;
                    if (notEmptyTile == null)
                    {
                        continue;
                    }

                    var c = notEmptyTile.GetCubeData(TileLayer.Mid);
                    if (c == null)
                    {
                        continue;
                    }

                    if (!c.IsNormalCube())
                    {
                        continue;
                    }

                    // The hint is stored as the neighbour first and then the gem, and the first
                    // such pair in row order ends the search.
                    this.hintList.Add(adjTile);
                    this.hintList.Add(tile);
                    return true;
                }

            }

            return false;
        }

        public bool HasCubeOfTypeInTile(GameTile<GenericBoardTileData> gameTile, CubeType cubeType, TileLayer layer)
        {
            // Tiles that are not NormalBoardTile, or whose layer is empty, never match.
            var notEmptyTile = gameTile.UserData as NormalBoardTile;
            if (notEmptyTile == null)
            {
                return false;
            }

            var c = notEmptyTile.GetCubeData(layer);
            if (c == null)
            {
                return false;
            }

            return c.Type == cubeType;
        }

        /// <summary>
        /// Returns the first tile in row order whose layer holds the type, or null if no tile does.
        /// </summary>
        private GameTile<GenericBoardTileData> hasCubeOfType(CubeType cubeType, TileLayer layer)
        {
            foreach (var tile in this.gameBoard.AllTilesByRow())
            {
                var notEmptyTile = tile.UserData as NormalBoardTile;
                if (notEmptyTile == null)
                {
                    continue;
                }

                var c = notEmptyTile.GetCubeData(layer);
                if (c == null)
                {
                    continue;
                }

                if (c.Type == cubeType)
                {
                    return tile;
                }
            }

            return null;
        }

        public void shuffleBoard()
        {
            // The request is ignored while touch input is disabled.
            if (!this.EnableRecieveTouchInput)
            {
                return;
            }

            // The popup's message argument is ignored, and the callback always runs the full
            // shuffle.
            PopupInSceneManager.inst.SpawnPopup("NoCombinationFlyerPopup", string.Empty, (message) => { this.forceShuffleBoard(); });
        }

        public void forceShuffleBoard()
        {
            var shuffleDataList = new List<ShuffleNoCombination.CubeData>();
            // Records the type and stack value of every moveable cube; this list is shuffled
            // later, separately from the positions.
            List<GenericCube> allMidCube = this.boardData.GetAllMoveableCubeInBoard();
            foreach (GenericCube c in allMidCube)
            {
                var middleCubeData = new ShuffleNoCombination.CubeData() { cubeType = c.Type, cubeStack = c.Value };
                shuffleDataList.Add(middleCubeData);
            }

            // The position list is ordered by each cube's hash code, so its order does not follow
            // the order of shuffleDataList.
            List<Vector2> cachedAllMoveable =this.boardData.GetAllMoveableCubeInBoard().OrderBy(b=>b.GetHashCode()).Select(m=>m.PositionInBoard).ToList();
            // On a board with no moveable cubes, Count is 0, rand.Next(0, 0) returns 0, and
            // indexing the empty list throws.
            int targetIndexBoardPosition = rand.Next(0, cachedAllMoveable.Count);
            Vector2 chosenTargetBoardPosition = cachedAllMoveable[targetIndexBoardPosition];

            // The booster receives the data snapshot, the chosen centre position and callbacks,
            // including shuffleBoardNocombination for placement and the warp-in method for
            // spawning.
            this.currentBooster = new ShuffleNoCombination(this.boardData.GetTotalMoveableCubeInBoard,
                this.clearAllExternalDataForRemoveColorCubeBoosterCallBack, 
                this.shuffleBoardNocombination, 
                chosenTargetBoardPosition,
                this.playShuffleCubeWarpOutCubeBoosterAnimation, 
                shuffleDataList, 
                cachedAllMoveable, 
                this.playWarpinSpawnCubeForShuffleBoardNocombination,
                this.bindWarpInSpawnCubeCallBack,
                this.isBoosterFXStillInPlayList,
                this);
            // Marks a booster as running, counts the reset, and clears the no-moves flag so the
            // board accepts input again.
            this.isBoosterTrigger = true;
            this.resetBoardCount++;
            this.EnableRecieveTouchInput = true;
            this.noMoreMoves = false;
        }

        private Dictionary<Vector2, ShuffleNoCombination.CubeData> shuffleBoardNocombination(
            List<ShuffleNoCombination.CubeData> cubeTypeList, List<Vector2> allMovablePos)
        {
            var rslt = new Dictionary<Vector2, ShuffleNoCombination.CubeData>();
            var totalTries = 0;

            //empty the board first and fill new cube
            while (!this.hasValidMoves() && totalTries <= RANDOMCUBEMAXATTEMP_COUNT)
            {
                rslt.Clear();
                // A copy is shuffled so each attempt starts from the full cube list without
                // reordering the caller's list.
                var copyCubeTypeList = new List<ShuffleNoCombination.CubeData>(cubeTypeList);
                this.shuffle(copyCubeTypeList);

                foreach (var samplePos in allMovablePos)
                {
                    // When there are more positions than cubes, the remaining positions get no
                    // entry in the result.
                    if (copyCubeTypeList.Count > 0)
                    {
                        this.warpInCubeBoosterFXCallBack(BOOSTER_FX_TYPE.ShuffleBoardIn, samplePos,
                            copyCubeTypeList[0].cubeType, copyCubeTypeList[0].cubeStack, null);
                        rslt.Add(samplePos, copyCubeTypeList[0]);
                        copyCubeTypeList.RemoveAt(0);
                    }
                    else
                    {
                        break;
                    }
                }
                totalTries++;
            }

            // The caller's cube list is emptied once placement is finished.
            cubeTypeList.Clear();

            //Processing combination now, the last three and etc
            this.CheckIsCubeCombineInBoardExist(true);
            totalTries = 0;
            // Phase two removes ready-made combinations. For each combination, one tile is swapped
            // with a random moveable position, and the board is then checked again, within the
            // same try limit.
            while (this._combineListForDestroy.Count > 0 && totalTries <= RANDOMCUBEMAXATTEMP_COUNT)
            {
                if (this._combineListForDestroy == null)
                {
                    continue;
                }

                foreach (var combine in this._combineListForDestroy)
                {
                    for (var i = 0; i < combine.TileList.Count; i++)
                    {
                        // Tiles outside the moveable positions, and tiles that are part of the
                        // current hint, are skipped, which keeps the move hasValidMoves found.
                        if (!allMovablePos.Contains(combine.TileList[i].PositionInBoard) ||
                            this.hintList.Find(t => t.UserData == combine.TileList[i]) != null)
                        {
                            continue;
                        }
                        int targetIndex = rand.Next(0, allMovablePos.Count);
                        Vector2 tempTargetBoardPosition = allMovablePos[targetIndex];
                        // The random partner is re-rolled until it is not a hint tile.
                        while (this.hintList.Find(t => t.UserData.PositionInBoard == tempTargetBoardPosition) !=
                               null)
                        {
                            targetIndex = rand.Next(0, allMovablePos.Count);
                            tempTargetBoardPosition = allMovablePos[targetIndex];
                        }
                        //swap two cube now
                        var cube1 =
                            this.boardData.TileList[(int)tempTargetBoardPosition.y][(int)tempTargetBoardPosition.x]
                                .GetCubeData(TileLayer.Mid);
                        // Both result entries are written from the cubes before the swap, so each
                        // position records the cube it is about to receive.
                        rslt[combine.TileList[i].PositionInBoard] = new ShuffleNoCombination.CubeData()
                        { cubeType = cube1.Type, cubeStack = cube1.Value };

                        var cube2 = combine.TileList[i].GetCubeData(TileLayer.Mid);
                        rslt[
                            this.boardData.TileList[(int)tempTargetBoardPosition.y][(int)tempTargetBoardPosition.x]
                                .PositionInBoard] = new ShuffleNoCombination.CubeData()
                                                    { cubeType = cube2.Type, cubeStack = cube2.Value };
                        this.swapTwoCubesInTies(combine.TileList[i],
                            this.boardData.TileList[(int)tempTargetBoardPosition.y][(int)tempTargetBoardPosition.x]);

                        // Only one tile per combination is moved in each pass before the board is
                        // checked again.
                        break;
                    }
                }
                // Rebuilds _combineListForDestroy, which decides whether another pass is needed.
                this.CheckIsCubeCombineInBoardExist(true);
                totalTries++;
            }

            foreach (var samplePos in allMovablePos)
            {
                // Plays the warp-out effect for every moveable position using its recorded cube,
                // so each of those positions must have an entry in the result.
                this.warpOutCubeBoosterFXCallBack(BOOSTER_FX_TYPE.ShuffleBoardOut, samplePos,
                    rslt[samplePos].cubeType, rslt[samplePos].cubeStack, null);
            }
            return rslt;
        }

        /// <summary>
        /// Fisher-Yates shuffle. For three items, index 2 swaps with a random index from 0 to 2,
        /// then index 1 swaps with 0 or 1. Lists shorter than 2 are left unchanged.
        /// </summary>
        private void shuffle<E>(IList<E> list)
        {
            // A new System.Random is created on every call instead of using the class's rand
            // field.
            var rng = new Random();
            int n = list.Count;
            while (n > 1)
            {
                n--;
                int k = rng.Next(n + 1);
                E value = list[k];
                list[k] = list[n];
                list[n] = value;
            }
        }

        private Dictionary<Vector2, ShuffleNoCombination.CubeData> playWarpinSpawnCubeForShuffleBoardNocombination(
            BOOSTER_FX_TYPE boosterType, Vector2 targetBoardPosition,
            Dictionary<Vector2, ShuffleNoCombination.CubeData> shuffleDataList, int radius)
        {
            // Handles only the ring at the given radius around the centre, playing each listed
            // cube's effect and removing its entry.
            var surroundTilePositions = this.boardData.GetSurroundPositionAtRadius(targetBoardPosition, radius);
            foreach (var pos in surroundTilePositions)
            {
                var x = (int)pos.x;
                var y = (int)pos.y;
                var tile = this.boardData.TileList[y][x];
                // Stops early once every entry has been used.
                if (shuffleDataList.Count > 0)
                {
                    if (shuffleDataList.ContainsKey(pos))
                    {
                        SFXManager.inst.PlayBoosterFX(boosterType, tile.TileSceneObject.position.x,
                            tile.TileSceneObject.position.y, pos, 1f, shuffleDataList[pos].cubeType,
                            shuffleDataList[pos].cubeStack, null);
                        shuffleDataList.Remove(pos);
                    }
                }
                else
                {
                    break;
                }
            }
            // The passed dictionary itself is changed, and what remains is returned so later calls
            // only handle the rest.
            return shuffleDataList;
        }

        private void swapTwoCubesInTies(GenericBoardTileData tileFirst, GenericBoardTileData tileSecond)
        {
            // Swapping a tile with itself does nothing.
            if (tileFirst == tileSecond)
            {
                return;
            }

            // If either tile has no cube data, nothing is swapped.
            if (tileFirst.HasCubeData() && tileSecond.HasCubeData())
            {
                var fromCube = tileFirst.GetCubeData(TileLayer.Mid);
                var toCube = tileSecond.GetCubeData(TileLayer.Mid);

                //Backup the CubeType
                var firstCubeType = fromCube.Type;
                var secondCubeType = toCube.Type;

                //Backup the cube value
                var firstCubeValue = fromCube.Value;
                var secondCubeValue = toCube.Value;

                //Switch cube type
                CubeManager.inst.DeSpawnCube(fromCube);
                CubeManager.inst.DeSpawnCube(toCube);
                // The cubes are not moved. They are replaced by new cubes of each other's type.
                CubeManager.inst.SpawnCubeInTile(secondCubeType, tileFirst);
                CubeManager.inst.SpawnCubeInTile(firstCubeType, tileSecond);

                // Values are copied after spawning, which relies on GetCubeData(Mid) returning the
                // freshly spawned cube.
                tileFirst.GetCubeData(TileLayer.Mid).SetValue(secondCubeValue);
                tileSecond.GetCubeData(TileLayer.Mid).SetValue(firstCubeValue);
            }
        }

        public void TriggerEnteringCharacter()
        {
            character.TriggerEntering();
        }

        public void TriggerEnteringAnimAllCubes()
        {
            // The boss's own entry animation plays only when a boss is present.
            if (this.boss != null)
                this.boss.TriggerEnteringAnim();

            var ts = this.gameBoard.AllTilesByRow();
            foreach (var t in ts)
            {
                var tile = t.UserData;
                if (!(tile is NormalBoardTile))
                {
                    continue;
                }

                var midLayerCube = tile.GetCubeData(TileLayer.Mid);

                // Tiles whose Mid cube is missing or has no scene object are skipped.
                if (midLayerCube == null || midLayerCube.SceneObject == null)
                    continue;

                midLayerCube.TriggerAnimationTransition("idle-enteringBoss");
                var flyTarget = boss.GetBossPosition();
                // Each animated cube is pointed at the boss position.
                SetDirectionForSurroundCube(flyTarget, tile.PositionInBoard);
            }
        }

        /// <summary>
        /// Runs as a Unity coroutine over the tiles in column order, pausing now and then so the
        /// winning animation spreads over time.
        /// </summary>
        public IEnumerator TriggerWinningAnimAllCubes()
        {
            var height = 0;

            var ts = this.gameBoard.AllTilesByColumn();
            foreach (var gameTile in ts)
            {
                // The counter goes up for every tile, including skipped ones, but is only checked
                // after a cube is animated. The first animated cube after the count passes 9
                // causes a 0.1 s wait and resets the count.
                height++;

                var tile = gameTile.UserData;

                if (!(tile is NormalBoardTile))
                {
                    continue;
                }

                var midLayerCube = tile.GetCubeData(TileLayer.Mid);

                if (midLayerCube == null || midLayerCube.SceneObject == null)
                    continue;

                midLayerCube.TriggerAnimationTransition("idle-winningBoss");

                var flyTarget = boss.GetBossPosition();
                SetDirectionForSurroundCube(flyTarget, tile.PositionInBoard);

                if (height > 9)
                {
                    height = 0;
                    yield return new WaitForSeconds(0.1f);
                }
            }

            yield break;
        }

        public void TriggerEndGame(bool win)
        {
            character.TriggerEndGame(win);
        }

        public void ClearDoubleScoreAndDoubleCollect()
        {
            // The prism powder effect is stopped only if one of the two bonuses was active; both
            // counters are then set to zero either way.
            if (this.TurnsForDoubleCollect > 0 || this.TurnsForDoubleScore > 0)
            {
                SFXManager.inst.StopPrismPowderFX();
            }

            this.TurnsForDoubleScore = 0;
            this.TurnsForDoubleCollect = 0;
        }

        public void ScanBoardForObjectiveTile() { this.ScanBoardColumn(); }

        public bool HasActiveItem { get { return this.activeItem != null; } }

        private bool CanUseStickOrStuff()
        {
            // Items are only usable with no active booster or item in the DragAndSlide or
            // WaitForUserInput state.
            return BoosterManager.inst.CurrentActiveIngameBooster == null
                   && (this.gameFlow.CurrentState.Id == (int)Match3Flow.GameState.DragAndSlide
                       || this.gameFlow.CurrentState.Id == (int)Match3Flow.GameState.WaitForUserInput)
                   && this.activeItem == null
                   && this.currentBooster == null;
        }

        public bool TryActivateItem(Inventory.Item item)
        {
            // A drag in progress is released before the checks below, so this happens even when
            // activation is refused.
            if (this.gameFlow.CurrentState.Id == (int)Match3Flow.GameState.WaitForUserInput)
            {
                ReleaseDragMouse(false);
            }
            // Activation is refused while an item or booster is active, while the delay is
            // running, for a CelestialKey, or when GameConstraint is below 1. In that last case,
            // the item is cast to ItemWithFlow and only a SnackFlow is allowed, so any other item
            // type throws there.
            if (!this.CanUseStickOrStuff() || this.itemActivateDelay > 0 || item is CelestialKey
                || (this.GameConstraint < 1 && !(((ItemWithFlow)item).flow is SnackFlow)))
                return false;

            SetCharacterAnimation(CharacterAnimation.ActivateItem);
            // Setting activeItem makes CanUseStickOrStuff return false, which blocks another
            // activation until the item is cleared.
            this.activeItem = item;

            return true;
        }

        public bool IsUsingItem() { return this.activeItem != null; }

        public void SetCharacterAnimation(CharacterAnimation anim)
        {
            switch (anim)
            {
                case CharacterAnimation.ActivateItem:
                    this.character.SelectBooster();

                    break;

                case CharacterAnimation.FinishUsingItem:
                    this.character.DeSelectBooster();

                    break;
                default:
                    // Only ActivateItem and FinishUsingItem are handled; any other value throws.
                    throw new ArgumentOutOfRangeException("anim");
            }
        }

        public GameTile<GenericBoardTileData> GetTile(Vector2 touch, Ray ray, Vector2? swipeDir = null)
        {
            // Returns the first tile in row order whose collider bounds the ray hits, or null.
            // Tiles without a scene object are skipped, and only the ray is used for the test.
            var allTiles = this.gameBoard.AllTilesByRow();

            foreach (var tile in allTiles)
            {
                var ud = tile.UserData;
                if (ud.TileSceneObject != null)
                {
                    var b = ud.TileSceneObject.collider.bounds;
                    if (b.IntersectRay(ray))
                    {
                        return tile;
                    }
                }
            }

            return null;
        }


        public bool IsObjectiveType(CubeType cubeType)
        {
            // Only DestroyCube, DefeatBoss and Multiple levels can have objective cube types.
            if (GameSceneManager.inst.CurrentLevelData.objective != TALRORALevelData.OBJECTIVE.DestroyCube
                && GameSceneManager.inst.CurrentLevelData.objective != TALRORALevelData.OBJECTIVE.DefeatBoss
                && GameSceneManager.inst.CurrentLevelData.objective != TALRORALevelData.OBJECTIVE.Multiple)
            {
                return false;
            }

            if (CubeManager.IsChargeCube(cubeType))
            {
                cubeType = CubeManager.ConvertChargeCubeToNormal(cubeType);
            }

            // Only normal cubes, or charge cubes converted to normal, can be objectives.
            if (!CubeManager.IsNormalCube(cubeType))
            {
                return false;
            }

            // The cube's name must exist in TARGET_TYPE, or Enum.Parse throws. The loop bound is
            // targetNumber.Count while targetType is indexed, so the two lists must line up.
            var goalCubeType = (TALRORALevelData.TARGET_TYPE)Enum.Parse(typeof(TALRORALevelData.TARGET_TYPE), cubeType.ToString());
            for (var i = 0; i < GameSceneManager.inst.CurrentLevelData.targetNumber.Count; i++)
            {
                if (GameSceneManager.inst.CurrentLevelData.targetType[i] == goalCubeType)
                {
                    return true;//any cube type that looking for will return
                }
            }

            return false;
        }

        private void EnableBonusTime()
        {
            // Bonus time always starts, and any running double score or double collect is ended at
            // the same moment, together with its effect.
            GameSceneManager.inst.IsTriggerBonusTime = true;
            if (this.TurnsForDoubleCollect > 0 || this.TurnsForDoubleScore > 0)
            {
                this.TurnsForDoubleCollect = 0;
                this.TurnsForDoubleScore = 0;
                SFXManager.inst.StopPrismPowderFX();
            }
        }

        public GameBoard<GenericBoardTileData> GetGameBoard() { return gameBoard; }

        public void AddScore(int scoreToAdd)
        {
            if (this.TurnsForDoubleScore > 0)
            {
                // While double score lasts, the points are doubled, so 50 points add 100.
                scoreToAdd *= 2;
            }

            this.Score += scoreToAdd;
        }

        public void SendCollectiveBlastData()
        {
            CollectiveManager.SendEventMessage(CollectiveEventDefinition.EventDataType.BlastBeforeBonus,
                GameSceneManager.inst.CurrentLevelData.id.ToString(), this.highestAmountBlastBeforeBonus, true, true);

            CollectiveManager.SendEventMessage(CollectiveEventDefinition.EventDataType.BlastDuringBonus,
                GameSceneManager.inst.CurrentLevelData.id.ToString(), this.highestAmountBlastDuringBonus, true, true);

            // This event sends the same before-bonus amount as the first event, but with false as
            // its first flag.
            CollectiveManager.SendEventMessage(
                CollectiveEventDefinition.EventDataType.TriggeredBombOnLevelBeforeJewelBlast,
                GameSceneManager.inst.CurrentLevelData.id.ToString(), this.highestAmountBlastBeforeBonus, false, true);
        }
        #endregion

        private void OnStickChargeUsed()
        {
            // The flag is set before the check, even if no rechargeable item is equipped.
            this.IsStickChargeUsedInLevel = true;
            foreach (var item in InventoryManager.Instance.PlayerInventory.EquippedItems())
            {
                if (item.IsRechargable)
                {
                    // Each rechargeable equipped item is cast to Stick, so any other rechargeable
                    // type throws here.
                    var stick = (Stick)item;
                    // The emergency battery icon is shown when the main battery holds fewer
                    // charges than this stick needs to activate.
                    if (InventoryManager.Instance.MainBatteryCharges < stick.RequiredChargesToActivate)
                    {
                        GUIManager.inst.SetShowEmergencyBatteryIcon(true);
                    }
                }
            }

        }

        public void EnableDoubleScoreAndDoubleCollect(int turnsForDoubleScore, int turnsForDoubleCollect)
        {
            // Only the pending values are stored here; TurnsForDoubleScore and
            // TurnsForDoubleCollect themselves are not changed.
            this.turnsForDoubleScoreToSet = turnsForDoubleScore;
            this.turnsForDoubleCollectToSet = turnsForDoubleCollect;
        }

        /// <summary>
        /// Calls the sleep or wake handler for the Mid cube of every normal tile. fxType is only
        /// passed on when putting minions to sleep.
        /// </summary>
        public void SetShadowMinionsSleepState(bool sleep, STUFF_FX_TYPE fxType = STUFF_FX_TYPE.SleepingPowder)
        {
            var ts = this.gameBoard.AllTilesByRow();
            foreach (var t in ts)
            {
                var tile = t.UserData;
                if (!(tile is NormalBoardTile))
                {
                    continue;
                }

                var cubeData = tile.GetCubeData(TileLayer.Mid);
                if (cubeData == null)
                {
                    continue;
                }

                if (sleep)
                {
                    PutShadowMinionToSleep(cubeData, fxType);
                }
                else
                {
                    WakeUpShadowMinion(cubeData);
                }
            }
        }
    }
}
