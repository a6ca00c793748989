/// <summary>
/// Flow of one booster or item: Activate, then WaitForInput, then Resolve. The flow ends when a
/// state's update returns null.
/// </summary>
public class BoosterFlow : GameFlow
{
	public enum ItemState
	{
		Activate,
		WaitForInput,
		Resolve
	}

	public BoosterFlow()
	{
	}

	/// <summary>
	/// (Re)starts the flow in Activate, running its transition.
	/// </summary>
	public void Activate()
	{
		Start((uint)ItemState.Activate);
	}

	public State GetState(ItemState state)
	{
		return GetState((uint)state);
	}

	public void SetUpdateDelegate(UpdateDelegate updateDelegate, ItemState state)
	{
		SetUpdateDelegate(updateDelegate, (uint)state);
	}

	public void SetTransitionDelegate(TransitionDelegate transitionDelegate, ItemState state)
	{
		SetTransitionDelegate(transitionDelegate, (uint)state);
	}
}
