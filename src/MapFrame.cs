using UnityEngine;

/// <summary>
/// The frame of a world map ("Map/MapFrame"): a Width by Height rectangle in map units, centred on
/// its transform. The map is scaled so that Width (MaxWidth on tablets, whose art shows more of the
/// sides) fills the screen; the camera scrolls between Bottom and Top.
/// </summary>
public class MapFrame : MonoBehaviour
{
	public float Width = 640f;
	public float MaxWidth = 768f;
	public float Height = 2272f;

	/// <summary>World y of the frame's upper edge.</summary>
	public float Top
	{
		get { return transform.position.y + Height / 2f * transform.lossyScale.y; }
	}

	/// <summary>World y of the frame's lower edge.</summary>
	public float Bottom
	{
		get { return transform.position.y - Height / 2f * transform.lossyScale.y; }
	}
}
