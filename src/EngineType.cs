/// <summary>
/// The board (in game) and the game screen around it (out of game) as message addresses.
/// </summary>
public enum EngineType
{
	Ingame = MessageDefinition.BOARD_MANAGER,
	Outgame = MessageDefinition.GAMESCENE_MANAGER,
}
