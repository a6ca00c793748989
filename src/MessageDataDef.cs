/// <summary>
/// Events for the map (LevelSelect). MessageReciever reads the first group from the message bus; the
/// map takes every message whatever its To, so these numbers stay clear of the small ones other senders
/// use. CheckSceneStateMessage reads the last three from SceneStateManager's queue for AdventureScene,
/// where they are SceneStateManager.SceneEvent numbers.
/// </summary>
public static class MessageDataDef
{
	// PopupInSceneManager sends event 0 to LEVELSELECT_MANAGER once its last popup has closed.
	public const int SHOW_GUI_IN_MAP = 0;
	public const int HIDE_GUI_IN_MAP = 100;
	public const int START_MOVE_AVATAR_AND_UNLOCK_CHAPTER = 101;
	public const int UNLOCK_CHAPTER_VIA_PASSPORT = 102;
	public const int SETUP_INVENTORY_BUTTON_ON_GUI_IN_MAP = 103;
	public const int SETUP_LEADERBOARD_BUTTON_ON_GUI_IN_MAP = 104;
	public const int SETUP_FRIENDS_PROGRESS = 105;
	public const int SETUP_MORE_MOVE_GIFT_ICON = 106;

	public const int GO_TO_OPTION_SCENE = (int)SceneStateManager.SceneEvent.Open;
	public const int GO_TO_WELCOME_SCENE = (int)SceneStateManager.SceneEvent.GotoScene;
	// The back key on the map: SceneStateManager sends CloseApp to AdventureScene.
	public const int EXIT_CONFIRNAMTION_POPUPS = (int)SceneStateManager.SceneEvent.CloseApp;
}
