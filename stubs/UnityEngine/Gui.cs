// Stand-in for the Unity engine (UnityEngine): the immediate-mode GUI. Nothing is drawn, and no button is ever pressed.
namespace UnityEngine
{
    public static class GUI
    {
        public static bool Button(Rect position, string text)
        {
            return false;
        }

        public static void Box(Rect position, string text)
        {
        }
    }
}
