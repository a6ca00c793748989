/// <summary>
/// Holds the player's progress controller; the controller loads the player's progress on first use.
/// </summary>
public class UserProgressHandler
{
	private static UserProgressHandler instance;

	public UserProgressController Controller { get; private set; }

	public static UserProgressHandler GetInstance()
	{
		if (instance == null)
		{
			instance = new UserProgressHandler();
		}
		return instance;
	}

	private UserProgressHandler()
	{
		Controller = new UserProgressController();
	}
}
