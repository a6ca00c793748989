/// <summary>
/// Holds the player's item controller (hearts and gold).
/// </summary>
public class UserItemHandler
{
	private static UserItemHandler instance;

	public UserItemController Controller { get; private set; }

	public static UserItemHandler GetInstance()
	{
		if (instance == null)
		{
			instance = new UserItemHandler();
		}
		return instance;
	}

	private UserItemHandler()
	{
		Controller = new UserItemController();
	}
}
