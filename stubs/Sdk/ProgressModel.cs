// Stand-in for the maker's in-house SDK: the progress model types that only its IPlayerProgressStore interface names.
using System.Collections.Generic;

/// <summary>One level's record in the SDK's progress store.</summary>
public class LevelProgressData
{
}

/// <summary>The whole player's record in the SDK's progress store.</summary>
public class PlayerProgress
{
}

public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
{
}
