using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The level pack and the chapter table, read from the app files on first use, and the level the
/// player has picked on the map. Chapters are listed in play order; worlds are groups of chapters
/// with one map scene each. The node after the last level is the "coming soon" node.
/// </summary>
public static class LevelDataManager
{
	private static List<LevelData> levels;
	private static List<ChapterData> chapters;
	private static List<int> nodeIds;
	private static LevelData selectedLevelData;

	public static List<LevelData> levelDataPack
	{
		get
		{
			if (levels == null)
			{
				levels = TALRORALevelDataLoaderDelegate.LoadLevelDataPack() ?? new List<LevelData>();
			}
			return levels;
		}
	}

	public static List<ChapterData> adventureData
	{
		get
		{
			if (chapters == null)
			{
				string xml = FileManager.LoadAppFile("LevelData/AdventureData.xml");
				chapters = string.IsNullOrEmpty(xml) ? null : XML.DeserializeObject<List<ChapterData>>(xml);
				if (chapters == null)
				{
					Debug.LogError("LevelDataManager: LevelData/AdventureData.xml not found.");
					chapters = new List<ChapterData>();
				}
			}
			return chapters;
		}
	}

	public static int ChapterCount
	{
		get { return adventureData.Count; }
	}

	public static int ComingSoonNodeId
	{
		get { return adventureData.Count > 0 ? adventureData[adventureData.Count - 1].LastLevelId + 1 : 0; }
	}

	/// <summary>
	/// Every node of the map in play order: each chapter's levels, then its gate, and at the end the
	/// coming soon node.
	/// </summary>
	public static List<int> NodeIds
	{
		get
		{
			if (nodeIds == null)
			{
				nodeIds = new List<int>();
				int levelId = 1;
				foreach (ChapterData chapter in adventureData)
				{
					for (; levelId <= chapter.LastLevelId; levelId++)
					{
						nodeIds.Add(levelId);
					}
					if (chapter.GateId != 0)
					{
						nodeIds.Add(chapter.GateId);
					}
				}
				if (adventureData.Count > 0)
				{
					nodeIds.Add(ComingSoonNodeId);
				}
			}
			return nodeIds;
		}
	}

	public static LevelData GetSelectedLevelData()
	{
		return selectedLevelData;
	}

	/// <summary>
	/// Gates and the coming soon node have no level data; picking one clears the selection.
	/// </summary>
	public static void SelectLevelById(int levelId)
	{
		selectedLevelData = GetLevelDataById(levelId);
	}

	public static void ClearSelectedLevleData()
	{
		selectedLevelData = null;
	}

	public static LevelData GetLevelDataById(int levelId)
	{
		return levelDataPack.Find(l => l.id == levelId);
	}

	/// <summary>
	/// The chapter of a level or of a gate. Ids before the first level belong to the first chapter,
	/// the coming soon node to the last one; null only when there are no chapters.
	/// </summary>
	public static ChapterData GetChapterData(int levelId)
	{
		if (UserProgress.IsGateLevel(levelId))
		{
			ChapterData gateChapter = adventureData.Find(c => c.GateId == levelId);
			if (gateChapter != null)
			{
				return gateChapter;
			}
		}
		else
		{
			ChapterData levelChapter = adventureData.Find(c => levelId <= c.LastLevelId);
			if (levelChapter != null)
			{
				return levelChapter;
			}
		}
		return adventureData.LastOrDefault();
	}

	public static int GetChapterNo(int levelId)
	{
		ChapterData chapter = GetChapterData(levelId);
		return chapter != null ? chapter.ChapterId : 0;
	}

	public static IEnumerable<int> GetChapterIdsByWorldId(int worldId)
	{
		return adventureData.Where(c => c.WorldId == worldId).Select(c => c.ChapterId);
	}

	public static int GetWorldIdByLevelId(int levelId)
	{
		ChapterData chapter = GetChapterData(levelId);
		return chapter != null ? chapter.WorldId : 0;
	}

	public static int GetMinLevelIdByWorldId(int worldId)
	{
		int previousLast = 0;
		foreach (ChapterData chapter in adventureData)
		{
			if (chapter.WorldId == worldId)
			{
				return previousLast + 1;
			}
			previousLast = chapter.LastLevelId;
		}
		return 0;
	}

	public static int GetMaxLevelIdByWorldId(int worldId)
	{
		ChapterData last = adventureData.LastOrDefault(c => c.WorldId == worldId);
		return last != null ? last.LastLevelId : 0;
	}

	public static int[] GetGateIdsByWorldId(int worldId)
	{
		return adventureData.Where(c => c.WorldId == worldId && c.GateId != 0).Select(c => c.GateId).ToArray();
	}

	public static int GetLastWorldId()
	{
		return adventureData.Count > 0 ? adventureData.Max(c => c.WorldId) : 0;
	}
}
