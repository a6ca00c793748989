using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The player's progress on the map: the furthest node unlocked, each level's high score and play
/// count, the map pieces collected at each gate, the search ("lotto") running at a gate, and the
/// permanent boosters bought. Nodes follow LevelDataManager.NodeIds. A gate opens with
/// MAP_PIECES_PER_GATE pieces, which come from stars, keys, gold, friends or a won search. Saved per
/// account in the user file "&lt;AccountId&gt;/UserProgress.xml" after each change.
/// </summary>
public class UserProgressController
{
	public const int MAP_PIECES_PER_GATE = 3;

	public class LevelRecord
	{
		public int LevelId;
		public int HighScore;
		public int PlayCount;
	}

	public class GateRecord
	{
		public int GateId;
		public int MapPieces;
		public List<string> FriendSocialIds = new List<string>();
	}

	public class SaveData
	{
		public int LastUnlockedNodeId;
		public List<LevelRecord> Levels = new List<LevelRecord>();
		public List<GateRecord> Gates = new List<GateRecord>();
		public List<string> PermanentBoosters = new List<string>();
		public int LottoGateId;
		public DateTime LottoStartTime;
		public bool LottoWon;
	}

	// A new player stands on the first node.
	private readonly AccountFile<SaveData> file = new AccountFile<SaveData>("UserProgress.xml", loaded =>
	{
		if (loaded.LastUnlockedNodeId == 0)
		{
			loaded.LastUnlockedNodeId = FirstNodeId;
		}
	});

	private SaveData Data
	{
		get { return file.Data; }
	}

	private static int FirstNodeId
	{
		get { return LevelDataManager.NodeIds.Count > 0 ? LevelDataManager.NodeIds[0] : 1; }
	}

	private void Save()
	{
		file.Save();
	}

	#region Nodes

	/// <summary>
	/// The furthest node unlocked, a gate included. With levelOnly, the furthest level instead: the
	/// level before that gate, or before the coming soon node.
	/// </summary>
	public int GetLastUnlockedNodeId(bool levelOnly = false)
	{
		int nodeId = Data.LastUnlockedNodeId;
		if (!levelOnly)
		{
			return nodeId;
		}
		int index = LevelDataManager.NodeIds.IndexOf(nodeId);
		for (int i = index; i >= 0; i--)
		{
			int id = LevelDataManager.NodeIds[i];
			if (!UserProgress.IsGateLevel(id) && LevelDataManager.GetLevelDataById(id) != null)
			{
				return id;
			}
		}
		return nodeId;
	}

	public int GetLastUnlocedkWorldId()
	{
		return Math.Max(1, LevelDataManager.GetWorldIdByLevelId(GetLastUnlockedNodeId()));
	}

	public bool IsNodeUnlocked(int nodeId)
	{
		int index = LevelDataManager.NodeIds.IndexOf(nodeId);
		return index >= 0 && index <= LevelDataManager.NodeIds.IndexOf(Data.LastUnlockedNodeId);
	}

	/// <summary>
	/// Unlocks the node after nodeId, if it is not unlocked yet, and returns its id. The last node
	/// returns its own id.
	/// </summary>
	public int UnlockNextLevel(int nodeId)
	{
		List<int> nodes = LevelDataManager.NodeIds;
		int index = nodes.IndexOf(nodeId);
		if (index < 0 || index + 1 >= nodes.Count)
		{
			return nodeId;
		}
		int nextId = nodes[index + 1];
		if (index + 1 > nodes.IndexOf(Data.LastUnlockedNodeId))
		{
			Data.LastUnlockedNodeId = nextId;
			Save();
		}
		return nextId;
	}

	/// <summary>
	/// The level before a node (gates skipped), or 0 when there is none.
	/// </summary>
	public int GetPreviousLevelId(int nodeId)
	{
		List<int> nodes = LevelDataManager.NodeIds;
		for (int i = nodes.IndexOf(nodeId) - 1; i >= 0; i--)
		{
			if (!UserProgress.IsGateLevel(nodes[i]))
			{
				return nodes[i];
			}
		}
		return 0;
	}

	#endregion

	#region Levels

	private LevelRecord FindLevel(int levelId, bool create)
	{
		LevelRecord record = Data.Levels.Find(l => l.LevelId == levelId);
		if (record == null && create)
		{
			record = new LevelRecord { LevelId = levelId };
			Data.Levels.Add(record);
		}
		return record;
	}

	/// <summary>
	/// A level's stars from its high score and score targets; a gate's map pieces. A node the
	/// player has no record of answers defaultStar.
	/// </summary>
	public int GetLevelStar(int nodeId, int defaultStar = 0)
	{
		if (UserProgress.IsGateLevel(nodeId))
		{
			GateRecord gate = FindGate(nodeId, false);
			return gate != null ? Math.Min(gate.MapPieces, MAP_PIECES_PER_GATE) : defaultStar;
		}

		LevelRecord record = FindLevel(nodeId, false);
		if (record == null)
		{
			return defaultStar;
		}
		LevelData level = LevelDataManager.GetLevelDataById(nodeId);
		if (level == null || level.scoreTarget == null)
		{
			return 0;
		}
		return level.scoreTarget.Take(3).Count(target => record.HighScore >= target);
	}

	public int GetLevelHighScore(int levelId)
	{
		LevelRecord record = FindLevel(levelId, false);
		return record != null ? record.HighScore : 0;
	}

	/// <summary>
	/// Keeps the higher of the saved and the given score.
	/// </summary>
	public void SetLevelHighScore(int levelId, int score)
	{
		LevelRecord record = FindLevel(levelId, true);
		if (score > record.HighScore)
		{
			record.HighScore = score;
		}
		Save();
	}

	public int GetLevelPlayCount(int levelId)
	{
		LevelRecord record = FindLevel(levelId, false);
		return record != null ? record.PlayCount : 0;
	}

	public void IncreaseLevelPlayCount(int levelId)
	{
		FindLevel(levelId, true).PlayCount++;
		Save();
	}

	#endregion

	#region Gates

	private GateRecord FindGate(int gateId, bool create)
	{
		GateRecord record = Data.Gates.Find(g => g.GateId == gateId);
		if (record == null && create)
		{
			record = new GateRecord { GateId = gateId };
			Data.Gates.Add(record);
		}
		return record;
	}

	/// <summary>
	/// A node that is not a gate has nothing to pass.
	/// </summary>
	public bool CanPassGate(int gateId)
	{
		return GetMapPieceNeededToPass(gateId) == 0;
	}

	public int GetMapPieceNeededToPass(int gateId)
	{
		if (!UserProgress.IsGateLevel(gateId))
		{
			return 0;
		}
		GateRecord gate = FindGate(gateId, false);
		return Math.Max(0, MAP_PIECES_PER_GATE - (gate != null ? gate.MapPieces : 0));
	}

	/// <summary>
	/// Adds map pieces the player has paid for (stars, keys or gold), up to what the gate needs.
	/// With no server, reportToServer changes nothing: the saved progress is the only record.
	/// </summary>
	public void BuyMapPiece(int gateId, int mapPieces, bool reportToServer)
	{
		GateRecord gate = FindGate(gateId, true);
		gate.MapPieces = Math.Min(MAP_PIECES_PER_GATE, gate.MapPieces + Math.Max(0, mapPieces));
		Save();
	}

	/// <summary>
	/// One piece per friend and gate; false when this friend already gave one or the gate is full.
	/// </summary>
	public bool AddFriendMapPiece(int gateId, string friendSocialId)
	{
		GateRecord gate = FindGate(gateId, true);
		if (gate.MapPieces >= MAP_PIECES_PER_GATE || gate.FriendSocialIds.Contains(friendSocialId))
		{
			return false;
		}
		gate.FriendSocialIds.Add(friendSocialId);
		gate.MapPieces++;
		Save();
		return true;
	}

	#endregion

	#region Lotto

	/// <summary>
	/// While the player stands at a gate they cannot pass, a search runs there. When its waiting
	/// time is over it is drawn: a win gives the gate its missing pieces and the search is Finished
	/// until ClearLotto; a loss starts the wait again.
	/// </summary>
	public LottoResult GetLottoResult()
	{
		int nodeId = Data.LastUnlockedNodeId;
		if (Data.LottoGateId != 0 && Data.LottoGateId != nodeId)
		{
			ClearLotto();
		}

		if (Data.LottoGateId == 0)
		{
			if (!UserProgress.IsGateLevel(nodeId) || CanPassGate(nodeId))
			{
				return new LottoResult(LottoResult.LottoStatus.None);
			}
			Data.LottoGateId = nodeId;
			Data.LottoStartTime = DateTime.UtcNow;
			Data.LottoWon = false;
			Save();
			return new LottoResult(LottoResult.LottoStatus.Waiting);
		}

		if (Data.LottoWon)
		{
			return new LottoResult(LottoResult.LottoStatus.Finished);
		}

		ILottoGenerator generator = new TALRORALottoGenerator(Data.LottoGateId);
		if (DateTime.UtcNow < Data.LottoStartTime.AddHours(generator.WaitingTimeInHour()))
		{
			return new LottoResult(LottoResult.LottoStatus.Waiting);
		}

		if (generator.GetLottoResult())
		{
			Data.LottoWon = true;
			GateRecord gate = FindGate(Data.LottoGateId, true);
			gate.MapPieces = MAP_PIECES_PER_GATE;
			Save();
			return new LottoResult(LottoResult.LottoStatus.Finished);
		}

		Data.LottoStartTime = DateTime.UtcNow;
		Save();
		return new LottoResult(LottoResult.LottoStatus.Waiting);
	}

	public void ClearLotto()
	{
		Data.LottoGateId = 0;
		Data.LottoWon = false;
		Save();
	}

	#endregion

	#region Permanent boosters

	public IEnumerable<string> GetPermanentBoosters()
	{
		return Data.PermanentBoosters;
	}

	public void AddPermanentBooster(string permanentBoosterName)
	{
		if (!Data.PermanentBoosters.Contains(permanentBoosterName))
		{
			Data.PermanentBoosters.Add(permanentBoosterName);
			Save();
		}
	}

	#endregion

	#region Debug

	/// <summary>
	/// Back to the first node, with every gate closed again; scores and play counts stay.
	/// </summary>
	public void LockAllLevel()
	{
		Data.LastUnlockedNodeId = FirstNodeId;
		Data.Gates.Clear();
		Data.LottoGateId = 0;
		Data.LottoWon = false;
		Save();
	}

	public void UnlockAllLevel()
	{
		List<int> nodes = LevelDataManager.NodeIds;
		if (nodes.Count > 0)
		{
			UnlockAllLevelToLevelId(nodes[nodes.Count - 1]);
		}
	}

	/// <summary>
	/// Unlocks every node up to nodeId and opens the gates before it.
	/// </summary>
	public void UnlockAllLevelToLevelId(int nodeId)
	{
		List<int> nodes = LevelDataManager.NodeIds;
		int index = nodes.IndexOf(nodeId);
		if (index < 0)
		{
			return;
		}
		for (int i = 0; i < index; i++)
		{
			if (UserProgress.IsGateLevel(nodes[i]))
			{
				FindGate(nodes[i], true).MapPieces = MAP_PIECES_PER_GATE;
			}
		}
		Data.LastUnlockedNodeId = nodeId;
		Save();
	}

	#endregion
}
