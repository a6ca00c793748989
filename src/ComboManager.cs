using System.Collections.Generic;
using UnityEngine;
using GameScenes.Data.Board;

/// <summary>
/// Combos of the current turn: one ComboData per bomb pattern or plain combine found in a
/// resolve pass, plus the streak that grows with each pass until the turn ends.
/// </summary>
public static class ComboManager
{
	private const int MAX_STREAK = 4;

	private static List<ComboData> comboDataList = new List<ComboData>();

	private static int streakCount;

	/// <summary>
	/// Extra score per cube beyond a match of three.
	/// </summary>
	public static ComboScoreData ScoreData { get; private set; }

	public static void Init()
	{
		comboDataList = new List<ComboData>();
		streakCount = 0;
		ScoreData = new ComboScoreData();
		ScoreData.BaseCubeTotal = 3;
		ScoreData.ScoreIncrement = 10;
	}

	/// <summary>
	/// Records the combos of one resolve pass: each bomb pattern as one combo and each plain
	/// combine that is not part of a pattern as another.
	/// </summary>
	public static void InitComboDatas(List<CombinePatternData> bombPatternList, List<CombineCubeData> combineList)
	{
		if (ScoreData == null)
		{
			Init();
		}
		comboDataList.RemoveAll(c => c.IsAlreadyShowText);
		streakCount++;

		var inPattern = new List<CombineCubeData>();
		foreach (CombinePatternData pattern in bombPatternList)
		{
			inPattern.AddRange(pattern.CombineList);
			addCombo(pattern.GetAllTileListInPattern());
		}
		foreach (CombineCubeData combine in combineList)
		{
			if (!inPattern.Contains(combine))
			{
				addCombo(combine.TileList);
			}
		}
	}

	private static void addCombo(List<GenericBoardTileData> tiles)
	{
		if (tiles.Count == 0)
		{
			return;
		}
		ComboData combo = new ComboData();
		combo.AddTileListDatas(new List<List<GenericBoardTileData>> { tiles });
		combo.TotalCubeInCombo = combo.TileList.Count;

		Vector3 sum = Vector3.zero;
		foreach (GenericBoardTileData tile in combo.TileList)
		{
			sum += tile.TileSceneObject != null ? tile.TileSceneObject.position : tile.GlobalPositionInScene;
		}
		combo.TextPosition = sum / combo.TileList.Count;
		comboDataList.Add(combo);
	}

	/// <summary>
	/// The combo, not yet shown, that holds every tile of the list; null when there is none.
	/// </summary>
	public static ComboData GetComboDataFromTileList(List<GenericBoardTileData> tileList)
	{
		foreach (ComboData combo in comboDataList)
		{
			if (!combo.IsAlreadyShowText && combo.IsTileListExistInThisCombo(tileList))
			{
				return combo;
			}
		}
		return null;
	}

	/// <summary>
	/// Score multiplier of a combo: one step per cube beyond three plus one per earlier pass in
	/// this turn, from 1 up to 4 (the COMBO_STREAK levels).
	/// </summary>
	public static int GetStreakCountFromTotalCubeInCombo(int totalCubeInCombo)
	{
		int streak = Mathf.Max(1, totalCubeInCombo - 2) + Mathf.Max(0, streakCount - 1);
		return Mathf.Min(MAX_STREAK, streak);
	}

	public static void ResetStreakCount()
	{
		streakCount = 0;
		comboDataList.Clear();
	}
}
