// The host's content for the map and the popups opened from it: the values of scene objects and prefabs that a blank cannot give.
namespace Start
{
	public static class MapContent
	{
		public static void Register()
		{
		}
	}
}
