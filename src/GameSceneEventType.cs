using GameScenes;

/// <summary>
/// Events for the game screen (GameSceneManager.MessageReciever, addressed To
/// MessageDefinition.GAMESCENE_MANAGER). The numbers are those of GAMESCENEMANAGER_EVENT_TYPE, which
/// some senders write as plain ints (1 resume, 4 win, 5 lose); the last two have no match there.
/// </summary>
public enum GameSceneEventType
{
	Resume = (int)GAMESCENEMANAGER_EVENT_TYPE.RESUME,
	Esc = (int)GAMESCENEMANAGER_EVENT_TYPE.PAUSE,
	Win = (int)GAMESCENEMANAGER_EVENT_TYPE.WIN,
	Lose = (int)GAMESCENEMANAGER_EVENT_TYPE.LOSE,
	Start = (int)GAMESCENEMANAGER_EVENT_TYPE.START,
	NoMoveRemain = (int)GAMESCENEMANAGER_EVENT_TYPE.NOMOREMOVE,
	AllTimeBombsTrigger = (int)GAMESCENEMANAGER_EVENT_TYPE.PLAYTIMEBOMBSEQUENCE,
	AddMoreConstraint = (int)GAMESCENEMANAGER_EVENT_TYPE.ADDGAMECONSTRAINT,
	ShowGUI = (int)GAMESCENEMANAGER_EVENT_TYPE.SHOW_GUI,
	OutOfMoves = 13,
	QuitConfirm = 14,
}
