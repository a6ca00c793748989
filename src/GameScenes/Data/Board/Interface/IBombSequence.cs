/*
 * Describes one bomb sequence on the board: its type, step and name, its originating tile and the
 * walls there, and the affected tiles, some grouped as nested lists. It also holds flags recording
 * whether the origin and effect steps are done or delayed, and a SequenceModifier operator paired
 * with a modifier step. Every property is read-write.
 */
using System.Collections.Generic;

namespace GameScenes.Data.Board.Interface
{
    public interface IBombSequence
    {
        CubeType Type { get; set; }
        int BombStep { get; set; }
        string Name { get; set; }
        bool IsPlayOriginTileEffectDone { get; set; }
        bool IsPlayEffectTileDone { get; set; }
        List<GenericBoardTileData> EffectTile { get; set; }
        GenericBoardTileData OriginateTile { get; set; }
        List<GenericWall> WallAtOriginalTile { get; set; }
        List<GenericBoardTileData> TileList { get; set; }
        List<List<GenericBoardTileData>> TileRaduisList { get; set; }
        List<List<GenericWall>> WallList { get; set; }
        bool IsDelayForOriginalTile { get; set; }
        bool IsDelayForEffectTile { get; set; }
        bool IsThisCombineSequence { get; set; }
        SequenceModifier.Operator ModifierOperator { get; set; }
        int ModifierStep { get; set; }

        void UpdateModifierStep();
        void CheckWallExistenseAndAddWallToList(List<GenericWall> wallList);
    }
}
