/// <summary>
/// Sound ids of the board's reminders.
/// </summary>
public static class SoundDefinition
{
	public const int SFX_SHOW_GOAL_REMINDING_0 = (int)GAMEPLAY_SOUNDS.GoalReminding;
}
