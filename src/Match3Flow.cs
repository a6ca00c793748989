/// <summary>
/// The board's turn cycle. InitializeBoard has no work of its own and hands over to
/// WaitForUserInput on the first update.
/// </summary>
public class Match3Flow : GameFlow
{
	public enum GameState
	{
		InitializeBoard,
		WaitForUserInput,
		ProcessInput,
		DragAndSlide,
		ResolveBooster,
		UsingBooster,
		ResolveCombination,
		RefillBoard
	}

	public Match3Flow()
	{
		SetUpdateDelegate(updateInitializeBoard, GameState.InitializeBoard);
	}

	private State updateInitializeBoard()
	{
		return GetState(GameState.WaitForUserInput);
	}

	public State GetState(GameState state)
	{
		return GetState((uint)state);
	}

	public void SetUpdateDelegate(UpdateDelegate updateDelegate, GameState state)
	{
		SetUpdateDelegate(updateDelegate, (uint)state);
	}

	public void SetTransitionDelegate(TransitionDelegate transitionDelegate, GameState state)
	{
		SetTransitionDelegate(transitionDelegate, (uint)state);
	}

	public void Start(GameState state)
	{
		Start((uint)state);
	}
}
