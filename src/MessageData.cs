using System.Collections.Generic;

/// <summary>
/// To and From hold MessageDefinition ids. Data starts as an empty list, not null.
/// </summary>
public class MessageData
{
	// Addresses and events some popups write straight into To and EventType.
	public static class PassingClassType { public const int LEVEL_SELECT = MessageDefinition.LEVELSELECT_MANAGER; public const int GAME_SCENE = MessageDefinition.GAMESCENE_MANAGER; }
	// Both bring the player back to the map, whose GUI shows again.
	public static class GameSceneDataEvent { public const int Quit = MessageDataDef.SHOW_GUI_IN_MAP; public const int GoToHomeScreen = MessageDataDef.SHOW_GUI_IN_MAP; }
	public enum MessageInfoThread { InGameBoard = MessageDefinition.GAMESCENE_MANAGER }
	// The board has no moves left after its reshuffles: the game shows the fail popup.
	public enum EventTypeDef { EndGame = (int)GameSceneEventType.OutOfMoves }
	
	public MessageData ()
	{
		this.Data = new List<object> ();
	}
	
	public int To {
		get;
		set;
	}

	public int From {
		get;
		set;
	}

	public int EventType {
		get;
		set;
	}

	public List<object> Data {
		get;
		set;
	}
}
