// Stand-in for the maker's in-house SDK: the friend store (PPLSDK.FriendStore), its data model, and the friend progress and idle friend services. The local account has no friends.
using System;
using System.Collections.Generic;
using System.Linq;

public class FriendData
{
    public string SocialId;
    public string Name;
}

public class FriendDataList : List<FriendData>
{
}

public class InvitableFriendData
{
    public string InvitationId;
    public string Name;
    public string ProfilePictureUrl;
}

public class InvitableFriendList : List<InvitableFriendData>
{
}

/// <summary>The friends whose furthest level is LevelId.</summary>
public class FriendProgress
{
    public int LevelId;
    public string[] FriendSocialIds = new string[0];
}

public class FriendProgressList : List<FriendProgress>
{
}

public class FriendScore
{
    public string SocialId;
    public int Score;
}

/// <summary>The friends' high scores on one level.</summary>
public class FriendScoreLevel
{
    public int LevelId;
    public List<FriendScore> FriendScoreList = new List<FriendScore>();
}

public class FriendScoreList : List<FriendScoreLevel>
{
}

/// <summary>A friend who has not played for some days; the server reports them.</summary>
public class IdleFriend
{
}

/// <summary>
/// Friends, invitable friends, their progress and scores come from the social network and the
/// server. Offline there are none, so every list is empty and loading from the server adds nothing.
/// </summary>
public class LocalFriendStore : IFriendStore
{
    // Nothing loads offline, so the lists never change and these never fire.
    public event Action FriendLevelProgressChanged { add { } remove { } }
    public event Action FriendLevelScoreChanged { add { } remove { } }

    readonly FriendDataList friends = new FriendDataList();
    readonly InvitableFriendList invitableFriends = new InvitableFriendList();
    readonly FriendProgressList friendProgress = new FriendProgressList();
    readonly FriendScoreList friendScores = new FriendScoreList();

    /// <summary>Null when the id is not a friend.</summary>
    public FriendData GetFriendDataBySocialId(string socialId)
    {
        return friends.FirstOrDefault(f => f.SocialId == socialId);
    }

    public FriendDataList GetFriendList() { return friends; }
    public InvitableFriendList GetInvitableFriendList() { return invitableFriends; }
    public FriendProgressList GetFriendProgressList() { return friendProgress; }
    public FriendScoreList GetFriendScoreList() { return friendScores; }

    public void LoadFriendProgressFromServer() { }
    public void LoadFriendScoreFromServer() { }
}

public class FriendProgressHandler
{
    static FriendProgressHandler instance;

    public readonly FriendProgressController Controller = new FriendProgressController();

    public static FriendProgressHandler GetInstance()
    {
        if (instance == null)
            instance = new FriendProgressHandler();
        return instance;
    }
}

/// <summary>Reads the friend store's progress and scores.</summary>
public class FriendProgressController
{
    /// <summary>The progress entries between the two levels, and those on the given gates.</summary>
    public List<FriendProgress> GetFriendProgress(int minLevelId, int maxLevelId, int[] gateIds)
    {
        return PPLSDK.FriendStore.GetFriendProgressList()
            .Where(p => (p.LevelId >= minLevelId && p.LevelId <= maxLevelId) || (gateIds != null && gateIds.Contains(p.LevelId)))
            .ToList();
    }

    public FriendScoreLevel GetFriendScore(int levelId)
    {
        return PPLSDK.FriendStore.GetFriendScoreList().FirstOrDefault(s => s.LevelId == levelId)
            ?? new FriendScoreLevel { LevelId = levelId };
    }
}

public class IdleFriendManager
{
    static IdleFriendManager instance;

    public readonly IdleFriendController Controller = new IdleFriendController();

    public static IdleFriendManager GetInstance()
    {
        if (instance == null)
            instance = new IdleFriendManager();
        return instance;
    }
}

public class IdleFriendController
{
    /// <summary>Idle days come from the server; offline no friend is known to be idle.</summary>
    public List<IdleFriend> GetIdleFriends(double daysAgo)
    {
        return new List<IdleFriend>();
    }
}
