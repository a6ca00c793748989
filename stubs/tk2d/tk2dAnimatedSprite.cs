// Stand-in for 2D Toolkit (tk2d): tk2dAnimatedSprite, a sprite playing named clips. No frames are drawn; the clip played is kept.
using UnityEngine;

public class tk2dAnimatedSprite : MonoBehaviour
{
	public string CurrentClipName { get; private set; }

	public bool Playing { get; private set; }

	public void Play(string name)
	{
		CurrentClipName = name;
		Playing = true;
	}
}
