// The host's content for the game screen and the popups of a level: the values of scene objects and prefabs that a blank cannot give.
namespace Start
{
	public static class PlayContent
	{
		public static void Register()
		{
		}
	}
}
