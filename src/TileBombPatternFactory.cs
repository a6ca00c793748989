using System.Collections.Generic;
using GameScenes.Data.Board;
using GameScenes.Data.GameObject.Cubes;

/// <summary>
/// Decides which bomb a pattern makes and keeps only the patterns that make one:
/// a white gem with a plain cube makes that colour's charged cube; a line of 4 a horizontal or
/// vertical bomb; a 2x2 square a cross bomb; a line of 5 or more a super bomb; crossing lines of
/// 5 or more cubes a surround bomb. A plain line of 3 makes none.
/// </summary>
public static class TileBombPatternFactory
{
	public static List<CombinePatternData> DefineBombTypeFromPattern(List<CombinePatternData> patternList)
	{
		List<CombinePatternData> result = new List<CombinePatternData>();
		foreach (CombinePatternData pattern in patternList)
		{
			CubeType bombType = getBombType(pattern);
			if (bombType == CubeType.None)
			{
				continue;
			}
			pattern.BombType = bombType;
			result.Add(pattern);
		}
		return result;
	}

	private static CubeType getBombType(CombinePatternData pattern)
	{
		if (pattern.CombineList.Count == 0)
		{
			return CubeType.None;
		}

		CubeType whiteGemColour = getColourCombinedWithWhiteGem(pattern);
		if (whiteGemColour != CubeType.None)
		{
			return CubeManager.ConvertNormalCubeToCharge(whiteGemColour);
		}

		int longestLine = 0;
		CombineCubeData longest = null;
		foreach (CombineCubeData combine in pattern.CombineList)
		{
			if (combine.CombineAxis != CombineCubeData.Axis.Square && combine.TileList.Count > longestLine)
			{
				longestLine = combine.TileList.Count;
				longest = combine;
			}
		}

		if (longestLine >= 5)
		{
			return CubeType.SuperTileBomb;
		}
		if (pattern.CombineList.Count > 1 && pattern.Joints.Count > 0 && pattern.TotalLength >= 5)
		{
			return CubeType.SurroundTileBomb;
		}
		if (longestLine == 4)
		{
			return longest.CombineAxis == CombineCubeData.Axis.Horizontal ? CubeType.HorizontalTilebomb : CubeType.VerticalTilebomb;
		}
		if (pattern.CombineList.Count == 1 && pattern.CombineList[0].CombineAxis == CombineCubeData.Axis.Square)
		{
			return CubeType.CrossTilebomb;
		}
		return CubeType.None;
	}

	/// <summary>
	/// The plain colour a white gem in the pattern is combined with, or None.
	/// </summary>
	private static CubeType getColourCombinedWithWhiteGem(CombinePatternData pattern)
	{
		bool hasWhiteGem = false;
		CubeType colour = CubeType.None;
		foreach (GenericBoardTileData tile in pattern.GetAllTileListInPattern())
		{
			GenericCube cube = tile.GetCubeData(TileLayer.Mid);
			if (cube == null)
			{
				continue;
			}
			if (cube.Type == CubeType.WhiteGem)
			{
				hasWhiteGem = true;
			}
			else if (CubeManager.IsNormalCube(cube.Type))
			{
				colour = cube.Type;
			}
		}
		return hasWhiteGem ? colour : CubeType.None;
	}
}
