/*
 * Holds the results of matching cubes on the board. CombineCubeData is one run of tiles tagged
 * with an axis (Horizontal, Vertical or Square) and the cube type of its first tile.
 * CombinePatternData gathers runs, records the tiles they share as joints and counts tiles net of
 * those joints. ComboData accumulates tiles for a combo and where its text is shown. Overlap
 * between runs is found with Intersect, so tile identity follows the default equality of
 * GenericBoardTileData.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using GameScenes.Data;
using GameScenes.Data.Board;

public class CombineCubeData
{
    public CombineCubeData()
    {
        TileList = new List<GenericBoardTileData>();
    }

    /// <summary>
    /// Copies the tiles into a fresh list, so later changes to combineData do not alter TileList.
    /// The cube type comes from the Mid layer of the first tile only; without cube data there it
    /// keeps its default. combineData must be non-empty, since First() throws on an empty sequence.
    /// </summary>
    public CombineCubeData(List<GenericBoardTileData>combineData, Axis currentAxis)
    {
        TileList = new List<GenericBoardTileData>();

        AddTileListData(combineData);

        CombineAxis = currentAxis;

        var firstElm = combineData.First();

        if(firstElm.GetCubeData(TileLayer.Mid) != null)
        {
            CombineCubeType = firstElm.GetCubeData(TileLayer.Mid).Type;
        }
    }

    public List<GenericBoardTileData> TileList
    {
        get;
        private set;
    }

    public enum Axis
    {
        Horizontal,
        Vertical,
        Square
    }

    public Axis CombineAxis
    {
        get;
        set;
    }

    public string Name
    {
        get;
        private set;
    }

    public CubeType CombineCubeType
    {
        get;
        private set;
    }

    public CombinationData CombinationData
    {
        get;
        private set;
    }

    public void SetupCombinationData(CombinationData combination)
    {
        CombinationData = combination;
    }

    public void AddTileListData(List<GenericBoardTileData> combineData)
    {
        if (combineData != null)
        {
            TileList.AddRange(combineData);
        }
    }

    /// <summary>
    /// True when the two runs share at least one tile, for example a horizontal and a vertical run
    /// crossing at one cell.
    /// </summary>
    public bool IsConbineCubeDataCanConnect(CombineCubeData checkCombineData)
    {
        if(checkCombineData.TileList.Intersect(TileList).Any())
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Intersect yields each shared tile once, in this run's order.
    /// </summary>
    public List<GenericBoardTileData> GetJointTiles(CombineCubeData checkCombineData)
    {
        var result = TileList.Intersect(checkCombineData.TileList).ToList();
        return result;
    }
}

public class CombinePatternData
{
    public CombinePatternData() 
    { 
        CombineList = new List<CombineCubeData>();

        Joints = new List<GenericBoardTileData>();

        TileBombOrigin = null;
    }

    public GenericBoardTileData TileBombOrigin
    {
        get;
        set;
    }

    public List<CombineCubeData> CombineList
    {
        get;
        private set;
    }

    public List<GenericBoardTileData> Joints
    {
        get;
        private set;
    }

    /// <summary>
    /// _totalCube adds every run's full length and each joint takes one away. For example, a
    /// horizontal run of 3 and a vertical run of 3 crossing at one tile give 6 - 1 = 5.
    /// </summary>
    public int TotalLength
    {
        get
        {
            return _totalCube - Joints.Count;
        }
    }

    public CubeType BombType
    {
        get;
        set;
    }

    private int _totalCube;

    /// <summary>
    /// Skips a run already in the list and one with no tiles, so the same object never adds to
    /// _totalCube twice. The check is by reference, since CombineCubeData defines no equality of
    /// its own.
    /// </summary>
    public void AddCombineCubeData(CombineCubeData combine)
    {
        if (!CombineList.Exists(c => c == combine) && combine.TileList.Count > 0)
        {
            CombineList.Add(combine);
            _totalCube += combine.TileList.Count;
        }
    }

    public bool IsCombineIsAlreadyInside(CombineCubeData checkCombine)
    {
        return CombineList.Exists(c => c == checkCombine);
    }

    /// <summary>
    /// Adds each joint tile at most once; a null list is ignored.
    /// </summary>
    public void AddJoints(List<GenericBoardTileData> jointList)
    {
        if (jointList != null)
        {
            foreach (var jointTile in jointList)
            {
                var tile = jointTile;
                if (!Joints.Exists(j => j == tile))
                {
                    Joints.Add(tile);
                }
            }
        }
    }

    /// <summary>
    /// Builds a Vector2 from the integers and compares it with each tile's PositionInBoard,
    /// returning at the first match. Unity's Vector2 == tolerates tiny float differences.
    /// </summary>
    public bool IsPositionIsExistinPattern(int x, int y)
    {
        Vector2 checkPos = new Vector2(x, y);

        bool result = false;

        foreach (var combine in CombineList)
        {
            result = combine.TileList.Any(c => c.PositionInBoard == checkPos);

            if (result)
            {
                return result;
            }
        }

        return result;
    }

    /// <summary>
    /// Flattens all runs and removes duplicates, so a joint tile appears once.
    /// </summary>
    public List<GenericBoardTileData> GetAllTileListInPattern()
    {
        List<GenericBoardTileData> tileList = new List<GenericBoardTileData>();

        List<List<GenericBoardTileData>> combineTileList = CombineList.Select(c => c.TileList).ToList();

        foreach (List<GenericBoardTileData> list in combineTileList)
        {
            tileList.AddRange(list);
        }

        tileList = tileList.Distinct().ToList();

        return tileList;

    }

    /// <summary>
    /// Clears runs, joints and the count, but leaves TileBombOrigin and BombType as they are.
    /// </summary>
    public void ResetData()
    {
        CombineList = new List<CombineCubeData>();
        Joints = new List<GenericBoardTileData>();
        _totalCube = 0;
    }
}

public class ComboData
{
    public ComboData()
    {
        IsAlreadyShowText = false;

        TileList = new List<GenericBoardTileData>();

    }

    public Vector3 TextPosition
    {
        get;
        set;
    }

    public bool IsAlreadyShowText
    {
        get;
        set;
    }

    public int TotalCubeInCombo
    {
        get;
        set;
    }

    public List<GenericBoardTileData> TileList
    {
        get;
        private set;
    }

    /// <summary>
    /// True only if every given tile's position is already in TileList. Positions are compared, not
    /// object identity. An empty input returns false.
    /// </summary>
    public bool IsTileListExistInThisCombo(List<GenericBoardTileData> boardTileData)
    {
        if (boardTileData.Count == 0)
        {
            return false;
        }

        var result = true;

        foreach (var tileData in boardTileData)
        {
            var td = tileData;

            var tempResult = TileList.Exists(t => t.PositionInBoard == td.PositionInBoard);

            if(!tempResult)
            {
                result = false;
            }

        }

        return result;
    }

    /// <summary>
    /// Appends without removing duplicates.
    /// </summary>
    public void AddTileListData(List<GenericBoardTileData> data)
    {
        foreach (var tile in data)
        {
            TileList.Add(tile);
        }
    }

    /// <summary>
    /// Appends every list, then removes duplicates across the whole TileList, including tiles added
    /// earlier through AddTileListData.
    /// </summary>
    public void AddTileListDatas(List<List<GenericBoardTileData>> datas)
    {
        foreach (var tileList in datas)
        {
            TileList.AddRange(tileList);
        }

        TileList = TileList.Distinct().ToList();
    }


}
