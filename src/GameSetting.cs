using UnityEngine;

/// <summary>
/// The player's settings, kept in PlayerPrefs: the music and sound switches (on unless turned
/// off) and ReturnHeart, the heart owed back after a won level until the map pays it.
/// </summary>
public class GameSetting
{
	const string KEY_RETURN_HEART = "GameSetting.ReturnHeart";
	const string KEY_SWITCH = "GameSetting.Switch.";

	private static GameSetting _inst;

	public static GameSetting inst
	{
		get
		{
			if (_inst == null)
			{
				_inst = new GameSetting();
				_inst.ReturnHeart = PlayerPrefs.GetInt(KEY_RETURN_HEART, 0) == 1;
			}
			return _inst;
		}
	}

	public bool ReturnHeart;

	public static void Save()
	{
		PlayerPrefs.SetInt(KEY_RETURN_HEART, inst.ReturnHeart ? 1 : 0);
		PlayerPrefs.Save();
	}

	public static bool GetSwtich(GameSettingSwtichType kind)
	{
		if (kind == GameSettingSwtichType.None)
		{
			return false;
		}
		return PlayerPrefs.GetInt(KEY_SWITCH + kind, 1) == 1;
	}

	public static void SetSwitch(GameSettingSwtichType kind, bool isOn)
	{
		if (kind == GameSettingSwtichType.None)
		{
			return;
		}
		PlayerPrefs.SetInt(KEY_SWITCH + kind, isOn ? 1 : 0);
		PlayerPrefs.Save();
	}
}
