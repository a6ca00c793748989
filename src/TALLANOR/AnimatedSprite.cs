using UnityEngine;

namespace TALLANOR
{
	/// <summary>
	/// Sprite whose looks are clips of the legacy Animation on the same object.
	/// </summary>
	public class AnimatedSprite : MonoBehaviour
	{
		protected void Play(string clip)
		{
			Animation clips = GetComponent<Animation>();
			if (clips != null)
			{
				clips.Play(clip);
			}
		}
	}
}
