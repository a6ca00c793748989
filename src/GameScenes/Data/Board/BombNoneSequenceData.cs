/*
 * Holds the state of one bomb sequence behind IBombSequence. It keeps the origin tile and its
 * walls, the tiles reached grouped by radius, the walls met at each step, and flags that say
 * whether origin and effect tile effects are delayed or already played. The constructor sets a
 * step of 2, empty lists and a Plus modifier of 0, so UpdateModifierStep leaves the step at 2
 * until a modifier is set. CheckWallExistenseAndAddWallToList adds one wall list per call,
 * blanking walls already recorded.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GameScenes.Data.Board.Interface;

namespace GameScenes.Data.Board
{
    public class BombNoneSequenceData : IBombSequence
    {
        /// <summary>
        /// Effect tiles start out delayed, while the origin tile does not.
        /// </summary>
        public BombNoneSequenceData()
            : base()
        {
            BombStep = 2;
            Name = "BombNoneSequence";
            TileList = new List<GenericBoardTileData>();
            TileRaduisList = new List<List<GenericBoardTileData>>();

            //By default there is no tile in effect.
            EffectTile = new List<GenericBoardTileData>();

            IsPlayEffectTileDone = false;
            IsPlayOriginTileEffectDone = false;
            IsDelayForOriginalTile = false;
            IsDelayForEffectTile = true;

            ModifierOperator = SequenceModifier.Operator.Plus;
            ModifierStep = 0;

            WallList = new List<List<GenericWall>>();
            IsThisCombineSequence = false;
            WallAtOriginalTile = new List<GenericWall>();
        }

        public CubeType Type
        {
            get;
            set;
        }

        public int BombStep
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        public List<GenericBoardTileData> TileList
        {
            get;
            set;
        }

        public List<List<GenericBoardTileData>> TileRaduisList
        {
            get;
            set;
        }

        public GenericBoardTileData OriginateTile
        {
            get;
            set;
        }

        public List<GenericWall> WallAtOriginalTile
        {
            get;
            set;
        }

        public List<GenericBoardTileData> EffectTile
        {
            get;
            set;
        }

        public bool IsPlayOriginTileEffectDone
        {
            get;
            set;
        }

        public bool IsPlayEffectTileDone
        {
            get;
            set;
        }

        public bool IsDelayForOriginalTile
        {
            get;
            set;
        }

        public bool IsDelayForEffectTile
        {
            get;
            set;
        }

        public bool IsThisCombineSequence
        {
            get;
            set;
        }

        public SequenceModifier.Operator ModifierOperator
        {
            get;
            set;
        }

        public int ModifierStep
        {
            get;
            set;
        }

        public List<List<GenericWall>> WallList
        {
            get;
            set;
        }

        /// <summary>
        /// Applies the modifier to BombStep in place on each call, so calling twice applies it
        /// twice. From the default step 2: Plus with 1 gives 3, Multiply with 3 gives 6, and
        /// Multiply with the default ModifierStep 0 gives 0. Any other operator leaves BombStep
        /// unchanged.
        /// </summary>
        public void UpdateModifierStep()
        {
            if (ModifierOperator == SequenceModifier.Operator.Plus)
            {
                BombStep += ModifierStep;
            }
            else if (ModifierOperator == SequenceModifier.Operator.Multiply)
            {
                BombStep *= ModifierStep;
            }
        }

        /// <summary>
        /// Appends to WallList one list the same length as wallList, with null in place of any wall
        /// already held by an earlier list, so indices stay aligned with the input. For example,
        /// with WallList holding [A, B], input [B, C] appends [null, C]. Repeats inside the same
        /// input are not blanked, because the new list is added only at the end.
        /// </summary>
        public void CheckWallExistenseAndAddWallToList(List<GenericWall> wallList)
        {
            List<GenericWall> checkWallList = new List<GenericWall>();

            foreach (var wall in wallList)
            {
                var newWall = wall;

                var hasWallInWallList = false;

                foreach (var list in WallList)
                {
                    // Null entries of WallList are skipped rather than searched.
                    if (list == null)
                    {
                        continue;
                    }

                    if (list.Exists(w => w == newWall))
                    {
                        hasWallInWallList = true;
                    }
                }

                if (hasWallInWallList)
                {
                    checkWallList.Add(null);
                }
                else
                {
                    checkWallList.Add(newWall);
                }
            }

            WallList.Add(checkWallList);
        }
    }
}
