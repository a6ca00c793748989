using UnityEngine;

/// <summary>
/// Tints a trail effect in the colour of a normal cube: the index is (int)CubeType, 0 to 6.
/// </summary>
public class TrailColorController : MonoBehaviour
{
	// Amethyst, Sapphire, Heart, Ruby, Star, Emerald, Topaz.
	public Color[] TrailColors = new Color[]
	{
		new Color(0.6f, 0.3f, 0.9f),
		new Color(0.2f, 0.4f, 1f),
		new Color(1f, 0.4f, 0.7f),
		new Color(0.9f, 0.1f, 0.15f),
		new Color(1f, 0.9f, 0.2f),
		new Color(0.2f, 0.85f, 0.3f),
		new Color(1f, 0.6f, 0.1f)
	};

	public int CurrentColor { get; private set; }

	/// <summary>
	/// An index outside the palette (a cube that is not a colour) leaves the trail white.
	/// </summary>
	public void SwitchColor(int colorIndex)
	{
		CurrentColor = colorIndex;
		Color color = colorIndex >= 0 && colorIndex < TrailColors.Length ? TrailColors[colorIndex] : Color.white;
		foreach (SpriteRenderer sprite in GetComponentsInChildren<SpriteRenderer>(true))
		{
			sprite.color = color;
		}
	}
}
