/// <summary>
/// Events the game GUI sends to the game screen, numbered as GameSceneEventType.
/// </summary>
public enum GameEvent
{
	// The no-move reshuffle animation is over: play goes on.
	TranstopBlockMapChanger = (int)GameSceneEventType.Resume,
	FinallyWin = (int)GameSceneEventType.Win,
	FinallyLose = (int)GameSceneEventType.Lose,
}
