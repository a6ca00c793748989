using UnityEngine;

/// <summary>
/// Where the player's finger (or the mouse) is on the screen, in pixels.
/// </summary>
public class M3InputManager
{
	private static M3InputManager instance;

	public static M3InputManager GetInstance()
	{
		if (instance == null)
		{
			instance = new M3InputManager();
		}
		return instance;
	}

	/// <summary>
	/// The first touch, or the mouse when nothing touches the screen.
	/// </summary>
	public Vector2 GetScreenInputPosition()
	{
		if (Input.touchCount > 0)
		{
			return Input.GetTouch(0).position;
		}
		return Input.mousePosition;
	}
}
