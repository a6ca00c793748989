/// <summary>
/// Events some popups send on the message bus, each the number its receiver reads: the map's
/// MessageDataDef or the game screen's GameSceneEventType.
/// </summary>
public class MessageEvent
{
	// A five-more-moves gift came in: the map redraws its gift ribbons.
	public const int INFORM_GIFT_RECEIVED = MessageDataDef.SETUP_MORE_MOVE_GIFT_ICON;
	// Requests from friends may have moved their progress: the map redraws it.
	public const int CLOSE_MESSAGE_CENTER = MessageDataDef.SETUP_FRIENDS_PROGRESS;
	// The level's intro has been shown: play starts.
	public const int GAME_INTRO_FINISHED = (int)GameSceneEventType.Start;
}
