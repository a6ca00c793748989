using UnityEngine;

/// <summary>
/// On a level background: scales the sprite so it covers the whole screen, keeping its aspect.
/// </summary>
public class ExpandBG : MonoBehaviour
{
	public void UpdateLayout()
	{
		SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
		if (spriteRenderer == null || spriteRenderer.sprite == null)
		{
			return;
		}
		Vector3 size = spriteRenderer.sprite.bounds.size;
		if (size.x <= 0f || size.y <= 0f)
		{
			return;
		}
		// World units are screen pixels divided by APP_SCALE, as the background is placed.
		float screenWidth = Screen.width / Main.APP_SCALE;
		float screenHeight = Screen.height / Main.APP_SCALE;
		float scale = Mathf.Max(screenWidth / size.x, screenHeight / size.y);
		transform.localScale = new Vector3(scale, scale, 1f);
	}
}
