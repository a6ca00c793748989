using System.Collections.Generic;

/// <summary>
/// Per-level play statistics for analytics: bombs made by kind and the length of each drag.
/// Counting runs from Init until StopCount.
/// </summary>
public static class LevelStatUtil
{
	public enum CountType
	{
		HorizontalBombUsp,
		VerticalBombUsp,
		SuperBombUsp,
		TimeBombUsed,
		FerrisWheelUsed
	}

	private static Dictionary<CountType, int> counts = new Dictionary<CountType, int>();

	private static List<int> moveRanges = new List<int>();

	private static bool isCounting;

	public static void Init()
	{
		counts = new Dictionary<CountType, int>();
		moveRanges = new List<int>();
		isCounting = true;
	}

	public static void StopCount()
	{
		isCounting = false;
	}

	/// <summary>
	/// Counts a bomb of the given CubeType value under its kind; other cube types are ignored.
	/// </summary>
	public static void AddCount(int bombType)
	{
		if (!isCounting)
		{
			return;
		}
		CountType countType;
		switch ((CubeType)bombType)
		{
			case CubeType.HorizontalTilebomb:
			case CubeType.ChargeHorizontalTilebomb:
				countType = CountType.HorizontalBombUsp;
				break;
			case CubeType.VerticalTilebomb:
			case CubeType.ChargeVerticalTilebomb:
				countType = CountType.VerticalBombUsp;
				break;
			case CubeType.SuperTileBomb:
			case CubeType.ChargeSuperTileBomb:
				countType = CountType.SuperBombUsp;
				break;
			case CubeType.SurroundTileBomb:
			case CubeType.SurroundTileBomb2:
			case CubeType.ChargeSurroundTileBomb:
			case CubeType.CrossTilebomb:
			case CubeType.ChargeCrossTilebomb:
				countType = CountType.FerrisWheelUsed;
				break;
			default:
				if (!CubeManager.IsTimeBomb((CubeType)bombType))
				{
					return;
				}
				countType = CountType.TimeBombUsed;
				break;
		}
		int value;
		counts.TryGetValue(countType, out value);
		counts[countType] = value + 1;
	}

	/// <summary>
	/// Records the number of tiles of one drag path.
	/// </summary>
	public static void AddMoveRangeStat(int range)
	{
		if (isCounting)
		{
			moveRanges.Add(range);
		}
	}

	public static int GetCountValue(CountType countType)
	{
		int value;
		counts.TryGetValue(countType, out value);
		return value;
	}

	/// <summary>
	/// The median drag length of the level (the lower middle value for an even count); 0 when
	/// nothing was recorded.
	/// </summary>
	public static int GetMoveMediantValue()
	{
		if (moveRanges.Count == 0)
		{
			return 0;
		}
		List<int> sorted = new List<int>(moveRanges);
		sorted.Sort();
		return sorted[(sorted.Count - 1) / 2];
	}
}
