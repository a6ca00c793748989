/// <summary>
/// Destinations of SceneStateManager's message queue. The numbers are those of
/// SceneStateManager.SceneStateType, because readers ask the queue by scene state.
/// </summary>
public enum MessageDestination
{
	SceneManager = 0,
	WelcomeScene = 1,
	AdventureScene = 6,
	GamePlayScene = 12,
}
