using System.Collections.Generic;

/// <summary>
/// Groups the combines of a resolve pass into patterns: combines that share tiles (an L, a T or
/// a cross) end up in one pattern, with the shared tiles as its joints.
/// </summary>
public static class TilebombPatternUtil
{
	public static List<CombinePatternData> CreateCombinePatternFromCombineList(List<CombineCubeData> combineList)
	{
		List<CombinePatternData> patternList = new List<CombinePatternData>();
		List<CombineCubeData> remaining = new List<CombineCubeData>(combineList);
		while (remaining.Count > 0)
		{
			CombinePatternData pattern = new CombinePatternData();
			List<CombineCubeData> group = new List<CombineCubeData> { remaining[0] };
			remaining.RemoveAt(0);
			for (int i = 0; i < group.Count; i++)
			{
				for (int j = remaining.Count - 1; j >= 0; j--)
				{
					if (group[i].IsConbineCubeDataCanConnect(remaining[j]))
					{
						group.Add(remaining[j]);
						remaining.RemoveAt(j);
					}
				}
			}
			foreach (CombineCubeData combine in group)
			{
				pattern.AddCombineCubeData(combine);
			}
			for (int i = 0; i < group.Count; i++)
			{
				for (int j = i + 1; j < group.Count; j++)
				{
					pattern.AddJoints(group[i].GetJointTiles(group[j]));
				}
			}
			patternList.Add(pattern);
		}
		return patternList;
	}

	/// <summary>
	/// Removes from combineList, in place, the combines that belong to the pattern, and returns
	/// the same list.
	/// </summary>
	public static List<CombineCubeData> DeleteCombineDataThatAlreadyExistInBombPattern(CombinePatternData pattern, List<CombineCubeData> combineList)
	{
		combineList.RemoveAll(c => pattern.IsCombineIsAlreadyInside(c));
		return combineList;
	}
}
