/// <summary>
/// Addresses and events that some popups send on the message bus.
/// </summary>
public class Message
{
	public enum Node
	{
		Board = MessageDefinition.BOARD_MANAGER,
		Scene = MessageDefinition.LEVELSELECT_MANAGER,
		Controller = MessageDefinition.POPUP_MANAGER,
	}

	public enum EventId
	{
		// The gate popup has closed: the map checks the gate and opens the next chapter.
		OnRefresh = MessageDataDef.UNLOCK_CHAPTER_VIA_PASSPORT,
		OnRetry = 200,
		OnQuit = 201,
	}
}
