/*
 * Defines the stores that hold player and friend state. IFriendStore hands out friend,
 * invitable-friend, progress and score lists, offers loads of progress and scores from the server,
 * and has events for when those change. IPlayerProgressStore records level unlocks, scores, play
 * counts, gates, boosters and map pieces, and raises PlayerProgressChanged. ICollectiveData and
 * IUnlockedItemChecker are small contracts over collected item types and unlocked item ids.
 */
using System;
using System.Collections.Generic;

public interface IFriendStore
{
    event Action FriendLevelProgressChanged;
    event Action FriendLevelScoreChanged;

    FriendData GetFriendDataBySocialId(string socialId);
    FriendDataList GetFriendList();
    InvitableFriendList GetInvitableFriendList();
    FriendProgressList GetFriendProgressList();
    FriendScoreList GetFriendScoreList();
    void LoadFriendProgressFromServer();
    void LoadFriendScoreFromServer();
}

public interface IPlayerProgressStore
{
    event Action PlayerProgressChanged;

    /// <summary>
    /// The merge reports its outcome through the bool passed to MergeCompleteDelegate, not through
    /// a return value.
    /// </summary>
    void MergePlayerProgress(ILocalStorage playerProgress, Action<bool> MergeCompleteDelegate);
    void UnlockLevel(int levelNumber);
    void SetLevelScore(int levelNumber, int score);
    void IncreasePlayCount(int levelNumber);
    void UnlockGate(int gateId);
    void AddPermanentBooster(string permanentBoosterName);
    /// <summary>
    /// Unlike the other recording methods, AddFriendMapPiece returns a bool, so the caller gets a
    /// result for each piece.
    /// </summary>
    bool AddFriendMapPiece(int gateId, string friendId);
    void BuyMapPieces(int gateId, int mapPieces, bool reportToServer);
    /// <summary>
    /// UseLocalData is read-write on the store, so callers can switch it at run time.
    /// </summary>
    bool UseLocalData { get; set; }
    void Reset();
    LevelProgressData GetLevelProgressData(int levelNumber);
    ILocalStorage GetLocalStorage();
    SerializableDictionary<int, LevelProgressData> GetAllLevelProgressData();
    PlayerProgress GetPlayerProgress();
}

public interface ICollectiveData
{
    List<CollectiveTypeData> CollectiveTypeList { get; set; }
}

public interface IUnlockedItemChecker
{
    bool IsItemUnlocked(string itemID);
}
