/*
 * Collects the board tiles a move can and cannot reach, plus board dimensions that default to 6 by
 * 7. Adding a tile does not check for duplicates.
 */
using System.Collections.Generic;
using GameScenes.Data.Board;

public class MoveRangeData
{
    public MoveRangeData()
    {
        AvaliableMoveTileList = new List<GenericBoardTileData>();
        UnavaliableMoveTileList = new List<GenericBoardTileData>();
        BoardWidth = 6;
        BoardHeight = 7;
    }
    
    public void AddTileToAvaliableMoveRange(GenericBoardTileData tile)
    {
        AvaliableMoveTileList.Add(tile);
    }
    
    public void AddTilesToAvaliableMoveRange(List<GenericBoardTileData> tileList)
    {
        AvaliableMoveTileList.AddRange(tileList);
    }
    
    public void AddTileToUnavaliableMoveRange(GenericBoardTileData tile)
    {
        UnavaliableMoveTileList.Add(tile);
    }
    
    public void AddTilesToUnavaliableMoveRange(List<GenericBoardTileData> tileList)
    {
        UnavaliableMoveTileList.AddRange(tileList);
    }
    
    /// <summary>
    /// Replaces both lists rather than clearing them, so lists obtained earlier keep their
    /// contents; board size is untouched.
    /// </summary>
    public void ClearAllData()
    {
        AvaliableMoveTileList = new List<GenericBoardTileData>();
        UnavaliableMoveTileList = new List<GenericBoardTileData>();
    }
    
    /// <summary>
    /// Compares by reference, since GenericBoardTileData defines no equality operator.
    /// </summary>
    public bool IsTileExistinAvaliableMoveList(GenericBoardTileData tile)
    {
        return AvaliableMoveTileList.Exists(tl=>tl == tile);
    }

    public List<GenericBoardTileData> AvaliableMoveTileList
    {
        get;
        private set;
    }

    public List<GenericBoardTileData> UnavaliableMoveTileList
    {
        get;
        private set;
    }

    public int BoardWidth
    {
        get;
        set;
    }

    public int BoardHeight
    {
        get;
        set;
    }
}
