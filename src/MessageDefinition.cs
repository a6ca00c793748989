/// <summary>
/// Integer IDs for the message system's endpoints. MessageData reuses GAMESCENE_MANAGER and
/// LEVELSELECT_MANAGER among its address values. The values run from 1 to 38 with each used exactly
/// once, so a new ID needs a number not yet taken, such as 39, to stay distinct. The nested enum
/// gives one event the integer value of GameSceneEventType.Lose.
/// </summary>
public class MessageDefinition
{
	public const int BOARD_MANAGER = 1;
	public const int CUBES_MANAGER = 2;
	public const int LEVEL_MANAGER = 3;
	public const int GAMESCENE_MANAGER = 4;
	public const int LEVELSELECT_MANAGER = 5;
	public const int POPUP_MANAGER = 6;
	public const int CUBE_OBJECT = 7;
	public const int OBSTACLE_OBJECT = 8;
	public const int PORTAL_OBJECT = 9;

	public const int PORTAL_MANAGER = 10;

	public const int PURCHASE_UTILITY = 11;
	public const int GETGOLD_POPUP = 12;
	public const int CHARTBOOST_UTILITY = 13;
	public const int SERVER_USER_MANAGER = 14;

	public const int ADSVERTISMENT_UTILITY = 15;
	public const int SCENESTATE_MANAGER = 16;
	public const int WELCOME_SCENE = 17;

	public const int FLURRY_UTILITY = 18;
	public const int TAPJOY_UTILITY = 19;

	public const int OPTION_POPUP = 20;
	public const int LANGUAGE_POPUP = 21;
	public const int HOWTOPLAY_POPUP = 22;
	public const int ERROR_POPUP = 23;
	public const int BRIEF_POPUP = 24;
	public const int INFO_POPUP = 25;
	public const int SHOP_POPUP = 26;
	public const int CONFIRMBUYCHARM_POPUP = 27;
	public const int MAIL_POPUP = 28;
	public const int NOTICKET_POPUP = 29;
	public const int BOOSTER_MANAGER = 30;

	public const int SCENE_MANAGER = 31;

	public const int CONGRATSBUYCHARM_POPUP = 32;
	public const int SERVERDOWN_POPUP = 33;
	public const int CREDIT_POPUP = 34;
	public const int UNLOCK_BOOSTER_POPUP = 35;
	public const int LEVEL_SELECT_GUI = 36;
	public const int FRIEND_PROGRESS_HANDLER = 37;

	public const int TUTORIAL_MANAGER = 38;

	// Events for the game screen. All time bombs have gone off: the level is lost.
	public enum EventType { GotoInGameDailyChallenge = (int)GameSceneEventType.Lose }

}
