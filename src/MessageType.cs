/// <summary>
/// Senders and receivers of the messages board pieces put in their OutputMessageList.
/// </summary>
public enum MessageType
{
	Board = MessageDefinition.BOARD_MANAGER,
	Turn = MessageDefinition.CUBE_OBJECT,
	TileBomb = MessageDefinition.PORTAL_OBJECT
}
