/// <summary>
/// Addresses by scene; the game screen is the GameSceneManager.
/// </summary>
public enum SceneName
{
	GameScene = MessageDefinition.GAMESCENE_MANAGER,
}
