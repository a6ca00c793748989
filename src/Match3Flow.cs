/// <summary>
/// The board's turn cycle. InitializeBoard has no work of its own and hands over to
/// WaitForUserInput on the first update.
/// </summary>
public class Match3Flow : GameFlow
{
	// The board also reads the ids as numbers: it takes a release only in states 2 and 3
	// (WaitForUserInput, ProcessInput). DragAndSlide is its other name for ProcessInput, the state
	// of a drag on the board, in which the drag's path grows. UsingBooster is its other name for
	// ResolveBooster, the state in which an active item waits for its tile and resolves.
	public enum GameState
	{
		InitializeBoard = 1,
		WaitForUserInput = 2,
		ProcessInput = 3,
		DragAndSlide = ProcessInput,
		ResolveBooster = 4,
		UsingBooster = ResolveBooster,
		ResolveCombination = 6,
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
