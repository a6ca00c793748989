/*
 * Tracks one bomb sequence through IBombSequence. It records OriginateTile and the walls on it,
 * the tiles reached and the per-radius tile lists, the walls collected step by step, and play and
 * delay flags for origin and effect tiles. Defaults give BombStep 2 and a Plus modifier of 0, so
 * UpdateModifierStep changes nothing until ModifierOperator or ModifierStep is set.
 * CheckWallExistenseAndAddWallToList grows WallList by one list per call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GameScenes.Data.Board.Interface;

namespace GameScenes.Data.Board
{
    public class BombSequenceData : IBombSequence
    {
        /// <summary>
        /// Only the effect tiles begin delayed; neither effect is marked as played.
        /// </summary>
        public BombSequenceData()
            : base()
        {
            BombStep = 2;
            Name = "BombSequence";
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

        public List<List<GenericWall>> WallList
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

        /// <summary>
        /// Changes BombStep in place on every call. Starting from 2, Plus with ModifierStep 2 gives
        /// 4, and Multiply with 2 gives 4, after which a second call gives 8. Operators other than
        /// Plus and Multiply do nothing.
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
        /// Each input wall maps to one slot in the new list: the wall itself if no earlier list in
        /// WallList holds it, otherwise null. With WallList [[A], [B]] and input [A, C], the list
        /// [null, C] is appended. Two copies of a wall within the input itself are both kept.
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
                    // Null lists inside WallList are passed over.
                    if (list == null)
                    {
                        continue;
                    }

                    // Matching uses the == operator of GenericWall.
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
