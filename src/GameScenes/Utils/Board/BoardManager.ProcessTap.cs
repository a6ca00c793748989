/*
 * Carries out bomb sequences on the board and the state around a tap. ProcessSequencedBomb plays a
 * sequence's origin effect once. It then takes up to BombStep entries from the front of the
 * sequence's parallel tile, radius and wall lists: each tile goes through preDestroyTile and then
 * tryDestroyCube layer by layer, and radius tiles and walls are scored afterwards. Chained bombs
 * pass through TempBombSequencePool and BombSequencePool, keyed by board position, and destroyed
 * tile bombs are recorded in _destroyTileList. ResetPathTileList and ResetChangingCube clear the
 * path, pools and temporary cube-type changes between taps.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GameScenes.Data.Board;
using GameScenes.Data.GameObject.Cubes;
using GameScenes.Data.Board.Interface;
using GameScenes.Utils.Board;
using PathologicalGames;

namespace GameScenes.Utils.Board
{
    public partial class BoardManager {
        /// <summary>
        /// Records the sequence that hits this tile, then looks through the sequence's tiles for
        /// further bombs to chain. A normal tile that is not on the drawn path and holds a tile
        /// bomb or a mid cube is handed to CheckTileBombSequence. If both tiles have mid cubes and
        /// the hit cube is a charge cube, the value passed is this tile's mid cube type, for
        /// example (int)CubeType of a red fruit; otherwise, if the hit tile has a tile bomb, the
        /// value is -1. A hit tile with only a plain mid cube is not passed on.
        /// </summary>
        private void checkForTileBombChains(NormalBoardTile tile, IBombSequence currentBombSequence, List<CombinationData> currentCombine) {
            if (currentBombSequence != null) {
                // The pool is created lazily because ResetChangingCube and ResetPathTileList set
                // it back to null.
                if (TempBombSequencePool == null) {
                    TempBombSequencePool = new Dictionary<Vector2, IBombSequence>();
                }
                // Only the first sequence registered for a position is kept; a second Add with the
                // same key would throw.
                if (!TempBombSequencePool.ContainsKey(tile.PositionInBoard)) {
                    TempBombSequencePool.Add(tile.PositionInBoard, currentBombSequence);
                }
            }

            if (currentBombSequence == null) {
                return;
            }

            for (int i = 0; i < currentBombSequence.TileList.Count; i ++) {
                GenericBoardTileData bombedTile = currentBombSequence.TileList [i];
                if (!(bombedTile is NormalBoardTile)) {
                    continue;
                }
                // Tiles that are part of the player's drawn path are not chained from here.
                if (PathList.Contains(bombedTile)) {
                    continue;
                }
                if (!(CheckIsTileBombInside((NormalBoardTile)bombedTile) || bombedTile.GetCubeData(TileLayer.Mid) != null)) {
                    continue;
                }
                if (tile.GetCubeData (TileLayer.Mid) != null &&
                    bombedTile.GetCubeData (TileLayer.Mid) != null &&
                    CubeManager.IsChargeCube (bombedTile.GetCubeData (TileLayer.Mid).Type)) {
                    // The tapped tile's mid cube type is passed as an int, the same channel that
                    // carries -1 in the other branch.
                    CheckTileBombSequence (bombedTile as NormalBoardTile, (int) (tile.GetCubeData (TileLayer.Mid).Type), currentCombine);
                } else if (CheckIsTileBombInside((NormalBoardTile)bombedTile)) {
                    CheckTileBombSequence(bombedTile as NormalBoardTile, -1, currentCombine);
                }
            }
        }

        /// <summary>
        /// Reverts every changed cube back to the type it had before it was changed.
        /// </summary>
        private void ResetChangingCube() {
            // With no change list nothing is reset, including TempStartTileBlast,
            // AllBlastListForCheck and the temporary pool below.
            if (ChangingCubeTypeList == null) {
                return;
            }

            // Keys are board positions with x as column and y as row, matching
            // TileList[row][column]; each tile must be a NormalBoardTile with a mid cube.
            foreach(KeyValuePair<Vector2, CubeType> pair in ChangingCubeTypeList)
            {
                NormalBoardTile newTile = ((NormalBoardTile)boardData.TileList[(int)pair.Key.y][(int)pair.Key.x]);
                newTile.GetCubeData(TileLayer.Mid).Type = pair.Value;
            }

            // Cleared after the restore so a later call does not write the old types back again.
            ChangingCubeTypeList.Clear();
            TempStartTileBlast = null;
            AllBlastListForCheck.Clear();
            TempBombSequencePool = null;
        }

        /// <summary>
        /// Returns the adjacent normal tiles whose mid cube config has IsDesBlastRd set, but only
        /// when this tile's own mid cube config has IsEmitBlastRd. Returns an empty list when the
        /// tile has no mid cube or does not emit.
        /// </summary>
        private List<GenericBoardTileData> GetRadianceBlast(NormalBoardTile tile) {
            List<GenericBoardTileData> root = new List<GenericBoardTileData>();
            if (tile.GetCubeData(TileLayer.Mid) == null) {
                return root;
            }

            GenericCube targetCube = tile.GetCubeData(TileLayer.Mid);
            CubeConfig tileConfig = CubeManager.inst.cubeConfigList[targetCube.Type];
            if (!tileConfig.IsEmitBlastRd) {
                return root;
            }

            // Neighbours come from gameBoard.AdjacentTiles at the tile's column and row.
            foreach (GameTile<GenericBoardTileData> dataTile in gameBoard.AdjacentTiles((int) (tile.PositionInBoard.x), (int) tile.PositionInBoard.y)) {
                GenericBoardTileData tData = dataTile.UserData;
                GenericCube targetCubeData = tData.GetCubeData (TileLayer.Mid);
                if (!(tData is NormalBoardTile) || targetCubeData == null) {

                    continue;
                }
                CubeConfig cubeConfig = CubeManager.inst.cubeConfigList [targetCubeData.Type];
                // The Contains check keeps a neighbour from being added twice.
                if (cubeConfig.IsDesBlastRd && !root.Contains (tData)) {
                    root.Add (tData);
                }
            }

            return root;
        }
        
        /// <summary>
        /// Returns true if any cube is still moving.
        /// </summary>
        /// <returns><c>true</c>, if all cube is moving was checked, <c>false</c> otherwise.</returns>
        public bool CheckAllCubeIsMoving() {
            // With no board loaded there is nothing to animate, so this reports not moving.
            if (boardData == null) {
                return false;
            }
            if (cubeAnimList.Count > 0) {
                //Still waiting for drop down after auto match to finish
                return true;
            }
            // Scans tiles row by row and returns true at the first mid cube whose transition is
            // still moving.
            foreach (GameTile<GenericBoardTileData> tile in gameBoard.AllTilesByRow()) {
                GenericBoardTileData tileData = tile.UserData;
                if (!(tileData is NormalBoardTile)) {
                    continue;
                }

                GenericCube targetCubeData = tileData.GetCubeData (TileLayer.Mid);
                // Cubes without a scene object have nothing to animate and are skipped.
                if (targetCubeData == null || targetCubeData.SceneObject == null) {
                    continue;
                }
                
                Transition transition = targetCubeData.transition;
                if (AnimationDriver.IsMoving (transition)) {
                    return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// Ends the current drag. It returns each path connector object to pathPool, empties the
        /// path, blast and consequence lists, restores changed cubes and forgets the held and
        /// swapped tiles.
        /// </summary>
        public void ResetPathTileList() {
            foreach (GenericBoardTileData boardTile in PathList) {
                if (!(boardTile is NormalBoardTile)) {
                    continue;
                }
                // The reference is nulled after despawning so the same pooled object is not
                // despawned twice.
                if (boardTile.LineConnectObject != null) {
                    pathPool.Despawn (boardTile.LineConnectObject);
                    boardTile.LineConnectObject = null;
                }
            }
            // A new list is assigned rather than cleared, so any other reference to the old list
            // keeps its contents.
            PathList = new List<GenericBoardTileData>();
            TileDrawRadiantList.Clear();
            TileBlastList.Clear();
            TempStartTileBlast = null;
            TempBombSequencePool = null;
            AllBlastListForCheck.Clear();
            // The consequence pool may not exist yet; the list is cleared either way.
            if (consequencePool != null) {
                consequencePool.DespawnAll ();
            }
            ConsequenceList.Clear();

            // Runs after the fields above are cleared, so they are reset even when
            // ResetChangingCube returns early on a null list.
            ResetChangingCube();

            _previousSwaptileData = null;
            _currentHoldTileData = null;
            _currentHoldCubeData = null;
        }
        
        /// <summary>
        /// Returns true and zeroes both sequence timers when the sequence wants a pause after its
        /// origin tile. The caller then returns at once, and the tiles are handled on a later call,
        /// once IsPlayOriginTileEffectDone is already set.
        /// </summary>
        private bool checkDelayForOriginalTile(IBombSequence currentSequence) {
            if (!currentSequence.IsDelayForOriginalTile) {
                return false;
            }
            currentBombSequenceCount = 0f;
            currentDelayCount = 0f;
            return true;
        }
        
        /// <summary>
        /// Plays a streak effect on the given tile.
        /// </summary>
        private void playStreakEffect(STREAK_FX_TYPE fxType, GenericBoardTileData originTile) {
            // The effect is placed at the tile's world position.
            Transform tileTransform = originTile.TileSceneObject.transform;
            SFXManager.inst.PlayStreakFX(fxType, tileTransform.position.x, tileTransform.position.y);
        }
        
        /// <summary>
        /// Needs a mid cube on the tile. A cube type that is an objective goal also starts its
        /// flight to the objective panel. Types with a value of 6 or less play the fruit effect,
        /// with the type as its index; above that, only BlastBlocker has an effect, and only when
        /// the level does not target blast blockers.
        /// </summary>
        private void playCubeBreakEffect(GenericBoardTileData tile) {
            GenericCube targetCube = tile.GetCubeData(TileLayer.Mid);
            int iCubetype = (int) targetCube.Type;
            Transform tileTransform = tile.TileSceneObject.transform;

            int indexInLevel = getObjectiveGoalIndexInLevel(targetCube.Type);
            if (indexInLevel != -1) {
                SetupFlyingToObjectivePanel(tile, targetCube, indexInLevel);
            }
            if (iCubetype <= 6) {
                SFXManager.inst.PlayFruitFX(iCubetype, tileTransform.position.x, tileTransform.position.y);
            } else {
                switch (iCubetype) {
                    case (int) CubeType.BlastBlocker:
                        if (!GameSceneManager.inst.CurrentLevelData.targetType.Contains (TALRORALevelData.TARGET_TYPE.BlastBlocker)) {
                            SFXManager.inst.PlayBlockBlastFX (tileTransform.position.x, tileTransform.position.y);
                        }
                        break;
                }
            }
        }
        
        /// <summary>
        /// Plays the break effect of the tile's middle cube without sending it to the objective panel.
        /// </summary>
        private void playCubeBreakEffectWithNoFlyingCheck(GenericBoardTileData tile) {
            // Unlike playCubeBreakEffect, the shatter sound is played on every path through this
            // method.
            GenericCube targetCube = tile.GetCubeData(TileLayer.Mid);
            int iCubetype = (int) targetCube.Type;
            Transform tileTransform = tile.TileSceneObject.transform;
                if (iCubetype <= 6) {
                    SFXManager.inst.PlayFruitFX(iCubetype, tileTransform.position.x, tileTransform.position.y);
                } else {
                    switch (iCubetype) {
                        case (int) CubeType.BlastBlocker:
                            // && binds tighter than ||. The blocker effect plays on a boss level
                            // once the boss is at 100 percent or more, or on any other level once
                            // targetCubeIsMetRequirement marks this cube type as met.
                            if (GameSceneManager.inst.CurrentLevelData.objective == TALRORALevelData.OBJECTIVE.DefeatBoss && boss.PercentComplete >= 1 || GameSceneManager.inst.CurrentLevelData.objective != TALRORALevelData.OBJECTIVE.DefeatBoss && targetCubeIsMetRequirement.ContainsKey (targetCube.Type) && targetCubeIsMetRequirement [(targetCube.Type)]) {
                                SFXManager.inst.PlayBlockBlastFX (tileTransform.position.x, tileTransform.position.y);
                            }
                        break;
                    }
                }
                AudioManager.inst.PlaySound((int)GAMEPLAY_SOUNDS.CubeShatter);
        }
        
        /// <summary>
        /// Charge cubes play a charge streak tagged with their own type. Plain bombs pick the
        /// streak by bomb type. A SuperTileBomb plays its colour streak, with an extra 0.4
        /// argument, only when canPlayColorStreakFx is set; any other type plays nothing.
        /// </summary>
        private void playBombEffect(GenericBoardTileData tile, TileLayer layer, bool canPlayColorStreakFx) {
            Transform tileTransform = tile.TileSceneObject.transform;
            if (CubeManager.IsChargeCube(tile.GetCubeData(layer).Type)) {
                SFXManager.inst.PlayChargeStreakFX(STREAK_FX_TYPE.CHARGE,tile.GetCubeData(layer).Type, tileTransform.position.x, tileTransform.position.y);
            } else {
                switch (tile.GetCubeData(layer).Type) {
                    case CubeType.SurroundTileBomb:
                        SFXManager.inst.PlayStreakFX(STREAK_FX_TYPE.SURROUND, tileTransform.position.x, tileTransform.position.y);
                    break;
                    case CubeType.HorizontalTilebomb:
                        SFXManager.inst.PlayStreakFX(STREAK_FX_TYPE.HORISONTAL, tileTransform.position.x, tileTransform.position.y);
                    break;
                    case CubeType.VerticalTilebomb:
                        SFXManager.inst.PlayStreakFX(STREAK_FX_TYPE.VERTICAL, tileTransform.position.x, tileTransform.position.y);
                    break;
                    case CubeType.SuperTileBomb:
                        if (canPlayColorStreakFx) {
                            SFXManager.inst.PlayStreakFX(STREAK_FX_TYPE.COLOR, tileTransform.position.x, tileTransform.position.y, .4f);
                        }
                    break;
                }
            }
        }
        
        /// <summary>
        /// Breaks the first cube found on each tile of the blast radius and adds its score.
        /// </summary>
        private void processRadiusTiles(List<GenericBoardTileData> tileRadiusList, bool isCombineSequence) {
            // Each entry is cast to NormalBoardTile, so other tile types in the list would throw.
            // The mid cube's break effect plays first. The layers are then walked in allTileLayers
            // order, skipping TileBomb, and the first cube found is scored, after which the loop
            // breaks. A creeping blocker on Mid is stunned instead, and the walk goes on to the
            // next layer.
            for (int i = 0; i < tileRadiusList.Count; i ++) {
                NormalBoardTile currentTile = (NormalBoardTile) tileRadiusList[i];
                Transform tileTransform = currentTile.TileSceneObject.transform;
                if (currentTile.GetCubeData(TileLayer.Mid) != null) {
                    playCubeBreakEffect(currentTile);
                }
                foreach (TileLayer layer in allTileLayers) {
                    if (layer == TileLayer.TileBomb) {
                        continue;
                    }

                    GenericCube targetCube = currentTile.GetCubeData(layer);
                    if (targetCube == null) {
                        continue;
                    }

                    // A cage on Top plays its web-break effect and then goes on to be scored like
                    // any other cube.
                    if (layer == TileLayer.Top && currentTile.GetCubeData(layer).Type == CubeType.StandardCage) {
                        SFXManager.inst.PlayWebBreak(tileTransform.position.x, tileTransform.position.y);
                    }

                    if (layer == TileLayer.Mid && currentTile.GetCubeData(layer).Type == CubeType.CreepingBlocker) {
                        PutShadowMinionToStun(currentTile.GetCubeData(layer));
                        continue;
                    }

                    // Objective goal cubes other than BlastBlocker are scored here but not marked
                    // for indirect destruction; all non-goal cubes are marked and scored.
                    int indexInLevel = getObjectiveGoalIndexInLevel(targetCube.Type);
                    if (indexInLevel != -1) {
                        if (targetCube.Type == CubeType.BlastBlocker) {
                            //Need to set the blast Blockers Indirect destroy true because
                            //it wont be destroyed during the after match collector
                            //and if the tile is used to increase the duration or power bar the blocker
                            //wont die
                            //Also its so the blocker still play the fruit effect
                            targetCube.InDirectDestroy();
                        }
                        // GetCubeScore takes the combine flag, so the same cube can score
                        // differently in a combine sequence.
                        int score = CubeManager.inst.GetCubeScore(targetCube.Type, isCombineSequence);
                        SFXManager.inst.PlayTextFX(TEXT_FX_TYPE.WHAT, currentTile.TileSceneObject.transform.position.x, currentTile.TileSceneObject.transform.position.y, score.ToString());
                        AddScore(score);
                    } else {
                        targetCube.InDirectDestroy();
                        int score = CubeManager.inst.GetCubeScore(targetCube.Type, isCombineSequence);
                        SFXManager.inst.PlayTextFX(TEXT_FX_TYPE.WHAT, currentTile.TileSceneObject.transform.position.x, currentTile.TileSceneObject.transform.position.y, score.ToString());
                        AddScore(score);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Null entries are skipped. A wall's BlastScore is added only when
        /// WallManager.AddWallDataToDestroyList returns true for it with the bomb's origin.
        /// </summary>
        private void processWallSequence(List<GenericWall> wallList, Vector2 bombOrigin) {
            for (int i = 0; i < wallList.Count; i++) {
                GenericWall wallData = wallList[i];
                if (wallData == null) {
                    continue;
                }
                if (!WallManager.AddWallDataToDestroyList(wallData, bombOrigin)) {
                    continue;
                }

                CubeConfig wallCubeConfig = CubeManager.inst.cubeConfigList[wallData.Type];
                AddScore(wallCubeConfig.BlastScore);
            }
        }
        
        /// <summary>
        /// Play the centre tile particle and flining cube.
        /// </summary>
        private void preDestroyTile(GenericBoardTileData tile, IBombSequence currentSequence, List<IBombSequence> newTileSequence) {
            // Effects play only for tiles that are in the scene and have a mid cube, and standard
            // blocker tiles skip the break effect. The bomb blast effect plays when the sequence
            // type is a tile bomb.
            if (tile.TileSceneObject != null && tile.GetCubeData(TileLayer.Mid) != null) {
                if (!tile.GetCubeData(TileLayer.Mid).IsStandardBlockerTile()) {
                    playCubeBreakEffect(tile);
                }

                if (CubeManager.IsTileBomb(currentSequence.Type)) {
                    Transform tileTransform = tile.TileSceneObject.transform;
                    SFXManager.inst.PlayBombBlastFX(currentSequence.Type, tile.GetCubeData(TileLayer.Mid).Type, tileTransform.position.x, tileTransform.position.y);   
                }
            }

            // A bomb sequence waiting at this position moves to newTileSequence and leaves the
            // pool, so it is triggered only once.
            if (BombSequencePool != null && BombSequencePool.ContainsKey(tile.PositionInBoard)) {
                newTileSequence.Add(BombSequencePool[tile.PositionInBoard]);
                BombSequencePool.Remove(tile.PositionInBoard);
            }
        }

        /// <summary>
        /// For a SuperTileBomb on this layer, the colour streak is allowed only when the most
        /// recently chained sequence has a tile with a mid cube. Because preDestroyTile runs first,
        /// that sequence may be the one just taken from this tile.
        /// </summary>
        private bool tryDestroyCube(GenericBoardTileData tile, TileLayer layer, IBombSequence currentSequence, List<IBombSequence> newTileSequence, ref int blastScore, bool sequenced) {
            bool isThereSequenceBlast = false;
            if (tile.GetCubeData(layer).Type == CubeType.SuperTileBomb && newTileSequence.Count > 0) {
                IBombSequence lastSequence = newTileSequence[newTileSequence.Count - 1];
                isThereSequenceBlast = (lastSequence.TileList.FirstOrDefault (t => (t != null && t.GetCubeData (TileLayer.Mid) != null)) != null);
            }
            return tryDestroyCube(
                tile, layer,
                currentSequence.IsThisCombineSequence,
                currentSequence.OriginateTile,
                isThereSequenceBlast, ref blastScore,
                    sequenced);
        }

        /// <summary>
        /// The return value tells the layer loop whether to go on: true lets it move to the next
        /// layer, false stops it so lower layers survive this hit. The TileBomb layer is handled
        /// first and ends in every branch with true.
        /// </summary>
        public bool tryDestroyCube(GenericBoardTileData tile, TileLayer layer, bool isCombineSequence, GenericBoardTileData originTile, bool canPlayColorStreakFx, ref int blastScore, bool sequenced) {
            GenericCube targetCube = tile.GetCubeData (layer);
            bool isTileInGame = tile.TileSceneObject != null;
            if (layer == TileLayer.TileBomb) {
                //If Tile is in the destroy list, just skip and keep moving on
                if (_destroyTileList.Contains(tile)) {
                    // A bomb already destroyed in this blast is not scored or triggered twice.
                    return true;
                }

                int tileType = (int) tile.GetCubeData (TileLayer.TileBomb).Type;

                GenericCube topCube = tile.GetCubeData (TileLayer.Top);
                // A cube on Top shields the tile bomb: nothing is destroyed, and the caller goes
                // on to the other layers.
                if (topCube != null) {
                    return true;
                } if (tileType > 6) {
                    if (isTileInGame) {
                        playBombEffect(tile, layer, canPlayColorStreakFx);
                    } else if (tile.GetCubeData(layer).Type == CubeType.SuperTileBomb) {
                        playBombEffect(originTile, layer, canPlayColorStreakFx);
                    }
                } else if (tileType <= 6) {
                    Transform tileTransform = tile.TileSceneObject.transform;
                    SFXManager.inst.PlayFruitFX(tileType, tileTransform.position.x, tileTransform.position.y);
                }

                // Both the mid cube's and the bomb's scores are added, and the blast counters
                // increase, only when the tile also holds a mid cube.
                if (tile.GetCubeData(TileLayer.Mid) != null) {
                    if (!isCombineSequence) {
                        blastScore += CubeManager.inst.cubeConfigList[tile.GetCubeData(TileLayer.Mid).Type].BlastScore;
                        blastScore += CubeManager.inst.cubeConfigList[tile.GetCubeData(TileLayer.TileBomb).Type].BlastScore;

                        CollectiveManager.SendEventMessage(CollectiveEventDefinition.EventDataType.BlastCubes, tile.GetCubeData(TileLayer.TileBomb).Type.ToString(), 1, false, true);

                        // Blasts are counted separately before and during move compensation.
                        if (hasMoveCompensationStarted) {
                            highestAmountBlastDuringBonus++;
                        } else {
                            highestAmountBlastBeforeBonus++;
                        }
                    } else {
                        blastScore += CubeManager.inst.cubeConfigList[tile.GetCubeData(TileLayer.Mid).Type].CombineScore;
                        blastScore += CubeManager.inst.cubeConfigList[tile.GetCubeData(TileLayer.TileBomb).Type].CombineScore;
                        if (hasMoveCompensationStarted) {
                            highestAmountBlastDuringBonus++;
                        } else {
                            highestAmountBlastBeforeBonus++;
                        }
                    }
                }

                targetCube.InDirectDestroy ();
                targetCube.ResetGameObjectStateToIdle ();

                // Marks the tile so the check at the top skips it on later hits.
                _destroyTileList.Add(tile);

                return true;
            } 
            // When not sequenced, a mid cube whose type value is 24 or 25 is left in place and the
            // caller moves on.
            if (!sequenced && tile.GetCubeData(TileLayer.Mid) != null && ((int)tile.GetCubeData (TileLayer.Mid).Type) >= 24 && ((int)tile.GetCubeData (TileLayer.Mid).Type) <= 25) {
                return true;
            }
            // Creeping blockers are not destroyed by sequenced bombs here.
            if (sequenced && tile.GetCubeData(TileLayer.Mid) != null && tile.GetCubeData (TileLayer.Mid).Type == CubeType.CreepingBlocker) {
                return true;
            }
            // The caller only passes layers that hold a cube, so the lookup below is not null.
            CubeType thisCubeType = tile.GetCubeData (layer).Type;
            CubeConfig tileConfig = CubeManager.inst.cubeConfigList [(thisCubeType)];
            // The first hit on a cage breaks it and returns false, so the layers under it are
            // untouched. A cage already marked destroyed returns true and lets the next layer be
            // hit.
            if (layer == TileLayer.Top && thisCubeType == CubeType.StandardCage) {
                if (!targetCube.IsCubeMarkAsDestroyed ()) {
                    if (isTileInGame) {
                        Transform tileTransform = tile.TileSceneObject.transform;
                        SFXManager.inst.PlayWebBreak(tileTransform.position.x, tileTransform.position.y);
                    }
                    if (!isCombineSequence) {
                        blastScore += tileConfig.BlastScore;

                        CollectiveManager.SendEventMessage(CollectiveEventDefinition.EventDataType.BlastCubes, thisCubeType.ToString(), 1, false, true);
                    } else {
                        blastScore += tileConfig.CombineScore;
                    }
                    targetCube.InDirectDestroy ();
                    return false;
                }
                return true;
            } else if (layer == TileLayer.Mid && CubeManager.IsStandardBlocker(thisCubeType)) {
                // A standard blocker is scored and destroyed when it is not yet marked. Blockers
                // with a type value above 20 are scored again even when already marked, for
                // example type 21 adds its BlastScore on every hit. Both cases stop the layer
                // loop.
                if (!targetCube.IsCubeMarkAsDestroyed() || (int)thisCubeType > 20) {
                    blastScore += tileConfig.BlastScore;
                    targetCube.InDirectDestroy ();
                    return false;
                }
                return true;
            }

            // Returning false also stops the caller from reaching layers below a beacon.
            if (IsBeacon(thisCubeType)) {
                //Beacons are not destroyed here
                return false;
            }

            if (layer == TileLayer.Mid) {
                // A Bottom cube is treated as a possible beacon. Its scene object's
                // BeaconBehaviour is offered the mid cube's type, and a successful activation
                // counts toward the level target.
                GenericCube beaconCube = tile.GetCubeData(TileLayer.Bottom);
                if (beaconCube != null) {
                    BeaconBehaviour beacon = beaconCube.SceneObject.GetComponent<BeaconBehaviour>();
                    if (beacon != null && beacon.TryActivate(targetCube.Type)) {
                        ProcessTargetCube(beaconCube.Type);

                        int indexInLevel = getObjectiveGoalIndexInLevel(beaconCube.Type);
                        if (indexInLevel != -1) {
                            PlayTargetCubeCollectGUI(beaconCube.Type);
                        }
                        Debug.Log("beacon activated");
                    }
                }
                
                // A destroyed charge cube plays its charge streak, including cubes just converted
                // by a ChargeSuperTileBomb.
                if (CubeManager.IsChargeCube(targetCube.Type)) {
                    playBombEffect(tile, layer, canPlayColorStreakFx);
                }
            }
            
            // Normal blasts add BlastScore and send the BlastCubes event; combine sequences add
            // CombineScore and send no event.
            if (!isCombineSequence) {
                blastScore += tileConfig.BlastScore;
                CollectiveManager.SendEventMessage(CollectiveEventDefinition.EventDataType.BlastCubes, thisCubeType.ToString(), 1, false, true);
            } else {
                blastScore += tileConfig.CombineScore;
            }

            targetCube.InDirectDestroy ();
            targetCube.ResetGameObjectStateToIdle ();

            return true;
        }

        /// <summary>
        /// True for each of the seven beacon colours listed.
        /// </summary>
        private bool IsBeacon(CubeType cubeType) {
            return cubeType == CubeType.BeaconRed
                || cubeType == CubeType.BeaconGreen
                || cubeType == CubeType.BeaconBlue
                || cubeType == CubeType.BeaconYellow
                || cubeType == CubeType.BeaconPurple
                || cubeType == CubeType.BeaconPink
                || cubeType == CubeType.BeaconOrange;
        }

        /// <summary>
        /// Runs one step of a bomb sequence. The first call plays the origin effect and scores
        /// walls at the origin; some types may then return early. Each call then handles up to
        /// BombStep entries from the front of the lists, removes them, and calls
        /// UpdateModifierStep, so repeated calls walk through the whole sequence.
        /// </summary>
        private void ProcessSequencedBomb(IBombSequence currentSequence, List<IBombSequence> newTileSequence) {
            //Play effect on origin tile first (once)
            if (!currentSequence.IsPlayOriginTileEffectDone) {
                processWallSequence(currentSequence.WallAtOriginalTile, currentSequence.OriginateTile.PositionInBoard);
                // Cleared so origin walls are scored only once, even if the flag below is not set
                // for this type.
                currentSequence.WallAtOriginalTile.Clear();
                switch (currentSequence.Type) {
                    // A cross bomb sets no delay check, so its tiles are processed in this same
                    // call.
                    case CubeType.CrossTilebomb:
                        playStreakEffect(STREAK_FX_TYPE.HORISONTAL, currentSequence.OriginateTile);
                        playStreakEffect(STREAK_FX_TYPE.VERTICAL, currentSequence.OriginateTile);

                        currentSequence.IsPlayOriginTileEffectDone = true;
                    break;
                    case CubeType.GrandCross:
                        playStreakEffect(STREAK_FX_TYPE.GRANDCROSS, currentSequence.OriginateTile); 
                        currentSequence.IsPlayOriginTileEffectDone = true;
                        if (checkDelayForOriginalTile(currentSequence)) {
                            return;
                        }
                    break;
                    case CubeType.SurroundTileBomb:
                        currentSequence.IsPlayOriginTileEffectDone = true;
                        if (checkDelayForOriginalTile(currentSequence)) {
                            return;
                        }
                    break;
                    // This case returns on both paths, so the first call only draws thunder to
                    // each target cube and the colour streak; the tiles are destroyed on later
                    // calls.
                    case CubeType.SuperTileBomb:
                        float originalTileX = currentSequence.OriginateTile.TileSceneObject.position.x;
                        float originalTileY = currentSequence.OriginateTile.TileSceneObject.position.y;
                        Vector2 originalTilePos = currentSequence.OriginateTile.PositionInBoard;
                        foreach (GenericBoardTileData targetTile in currentSequence.TileList) {
                            if (targetTile == null) {
                                continue;
                            }
                            float targetTileX = targetTile.TileSceneObject.position.x;
                            float targetTileY = targetTile.TileSceneObject.position.y;
                            Vector2 targetTilePos = targetTile.PositionInBoard;
                            GenericCube targetCube = targetTile.GetCubeData(TileLayer.Mid);
                            if (targetCube != null) {
                                SFXManager.inst.PlayThunderEffect(targetCube.Type, originalTileX, originalTileY, targetTileX, targetTileY, originalTilePos, targetTilePos);
                            }
                        }
                        playStreakEffect(STREAK_FX_TYPE.COLOR, currentSequence.OriginateTile);
                        currentSequence.IsPlayOriginTileEffectDone = true;
                        if (checkDelayForOriginalTile(currentSequence)) {
                            return;
                        }
                    return;
                    case CubeType.ChargeSurroundTileBomb:
                        SFXManager.inst.PlayChargeStreakFX(STREAK_FX_TYPE.CHARGESURROUND, currentSequence.Type, currentSequence.OriginateTile.TileSceneObject.position.x, currentSequence.OriginateTile.TileSceneObject.position.y);
                        currentSequence.IsPlayOriginTileEffectDone = true;
                        if (checkDelayForOriginalTile(currentSequence)) {
                            return;
                        }
                    break;
                    case CubeType.ChargeHorizontalTilebomb:
                        SFXManager.inst.PlayChargeStreakFX(STREAK_FX_TYPE.CHARGEHORISONTAL, currentSequence.Type, currentSequence.OriginateTile.TileSceneObject.position.x, currentSequence.OriginateTile.TileSceneObject.position.y);
                        currentSequence.IsPlayOriginTileEffectDone = true;
                        if (checkDelayForOriginalTile(currentSequence)) {
                            return;
                        }
                    break;
                    case CubeType.ChargeVerticalTilebomb:
                        SFXManager.inst.PlayChargeStreakFX(STREAK_FX_TYPE.CHARGEVERTICAL, currentSequence.Type, currentSequence.OriginateTile.TileSceneObject.position.x, currentSequence.OriginateTile.TileSceneObject.position.y);
                        currentSequence.IsPlayOriginTileEffectDone = true;
                        if (checkDelayForOriginalTile(currentSequence)) {
                            return;
                        }
                    break;
                    case CubeType.ChargeCrossTilebomb:
                        SFXManager.inst.PlayChargeStreakFX(STREAK_FX_TYPE.CHARGEGRANDCROSS, currentSequence.Type, currentSequence.OriginateTile.TileSceneObject.position.x, currentSequence.OriginateTile.TileSceneObject.position.y);
                        currentSequence.IsPlayOriginTileEffectDone = true;
                        if (checkDelayForOriginalTile(currentSequence)) {
                            return;
                        }
                    break;
                    case CubeType.ChargeSuperTileBomb:
                        // These variables are declared in the SuperTileBomb case and reused here,
                        // since switch sections share one scope.
                        originalTileX = currentSequence.OriginateTile.TileSceneObject.position.x;
                        originalTileY = currentSequence.OriginateTile.TileSceneObject.position.y;
                        originalTilePos = currentSequence.OriginateTile.PositionInBoard;
                        foreach (GenericBoardTileData targetTile in currentSequence.TileList) {
                            if (targetTile == null) {
                                continue;
                            }
                            float targetTileX = targetTile.TileSceneObject.position.x;
                            float targetTileY = targetTile.TileSceneObject.position.y;
                            Vector2 targetTilePos = targetTile.PositionInBoard;
                            GenericCube targetCube = targetTile.GetCubeData(TileLayer.Mid);
                            if (targetCube != null) {
                                SFXManager.inst.PlayThunderEffect(targetCube.Type, originalTileX, originalTileY, targetTileX, targetTileY, originalTilePos, targetTilePos);
                                // Converting the targets to charge cubes makes tryDestroyCube play
                                // their charge streaks when they are destroyed.
                                targetCube.Type = CubeManager.ConvertNormalCubeToCharge(targetCube.Type);
                            }
                        }
                        SFXManager.inst.PlayChargeStreakFX(STREAK_FX_TYPE.CHARGECOLOR, currentSequence.Type, currentSequence.OriginateTile.TileSceneObject.position.x, currentSequence.OriginateTile.TileSceneObject.position.y);
                        currentSequence.IsPlayOriginTileEffectDone = true;
                        if (checkDelayForOriginalTile(currentSequence)) {
                            return;
                        }
                    break; 
                }
            }

            // Runs once per sequence, and only a CrossColor sequence plays a sound here.
            if (!currentSequence.IsPlayEffectTileDone) {
                currentSequence.IsPlayEffectTileDone = true;
                if (currentSequence.Type == CubeType.CrossColor) {
                    AudioManager.inst.PlaySound((int)GAMEPLAY_SOUNDS.TileblastCross);
                }
            }

            // TileList, TileRaduisList and WallList are read at the same index. The loop stops
            // after BombStep entries; with a BombStep of 0 or less the stop index is never
            // reached, and the whole list is processed.
            for(int i = 0; i< currentSequence.TileList.Count; i ++) {
                int currentBlastScore = 0;

                if (currentSequence.TileList [i] is NormalBoardTile) {
                    GenericBoardTileData tile = currentSequence.TileList [i];

                    // Runs before the layers so that chained sequences are already in
                    // newTileSequence for the SuperTileBomb check.
                    preDestroyTile(tile, currentSequence, newTileSequence);
                    foreach (TileLayer layer in allTileLayers) {
                        GenericCube targetCube = tile.GetCubeData (layer);
                        if (targetCube == null) {
                            continue;
                        }
                        // A false result leaves the remaining layers of this tile for a later hit.
                        if (!tryDestroyCube (tile, layer, currentSequence, newTileSequence, ref currentBlastScore, true)) {
                            break;
                        }
                    }

                    // Score text appears only for tiles that scored. A SurroundTileBombChild plays
                    // its origin effect on the first tile that scores.
                    if (currentBlastScore != 0) {
                        if (currentSequence.Type == CubeType.SurroundTileBombChild && !currentSequence.IsPlayOriginTileEffectDone) {
                            playStreakEffect(STREAK_FX_TYPE.MULTICOLORCHILD, currentSequence.OriginateTile);
                            currentSequence.IsPlayOriginTileEffectDone = true;
                        }
                        SFXManager.inst.PlayTextFX(TEXT_FX_TYPE.WHAT, tile.TileSceneObject.transform.position.x, tile.TileSceneObject.transform.position.y, currentBlastScore.ToString());
                        AddScore(currentBlastScore);
                    }
                }

                // Radius tiles and walls for this step are handled even when the tile itself is
                // not a NormalBoardTile.
                if (currentSequence.TileRaduisList [i] != null) {
                    processRadiusTiles(currentSequence.TileRaduisList [i], currentSequence.IsThisCombineSequence);
                }

                if (currentSequence.WallList [i] != null) {
                    processWallSequence(currentSequence.WallList[i], currentSequence.OriginateTile.PositionInBoard);
                }

                if (i == currentSequence.BombStep-1) {
                    break;
                }
            }
            // Drops the processed entries from the front of all three lists together. With
            // BombStep 2 and five entries, entries 0 and 1 are handled, and this loop leaves
            // three. The loop stops early once TileList is empty.
            for(int i = 1; i<= currentSequence.BombStep; i ++) {
                if (currentSequence.TileList.Count == 0) {
                    break;
                }
                currentBombSequenceCount = 0;
                currentDelayCount = 0;
                currentSequence.TileList.RemoveAt(0);
                currentSequence.TileRaduisList.RemoveAt(0);
                currentSequence.WallList.RemoveAt(0);
            }
            currentSequence.UpdateModifierStep();
        }
    }
}
