// Stand-in for the maker's in-house SDK: its settings objects PPLSDKConfig and CYROTOConfig.
/// <summary>
/// Heart settings the SDK's item service works with. LevelSelect sets both from GameConfig and the
/// permanent boosters when the map opens; these are the values before that.
/// </summary>
public class PPLSDKConfig
{
    public static readonly PPLSDKConfig inst = new PPLSDKConfig();

    public int HeartSlot = 5;
    /// <summary>Seconds per heart.</summary>
    public int HeartCooldown = 30 * 60;
}

public class CYROTOConfig
{
    public static readonly CYROTOConfig inst = new CYROTOConfig();

    /// <summary>When set, FileManager.SaveUserFile calls that pass it write on a background queue.</summary>
    public bool ThreadedSaveUserFileOperation = false;
}
