using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sprites by key, loaded once from Resources/Sprites/&lt;category&gt;/&lt;key&gt;.
/// </summary>
public static class SpriteManager
{
	public enum Category
	{
		Generic,
		Item
	}

	private static readonly Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();

	/// <summary>
	/// Null for an empty key.
	/// </summary>
	public static Sprite GetSpriteByKey(string key, Category category = Category.Generic)
	{
		if (string.IsNullOrEmpty(key))
		{
			return null;
		}
		string path = "Sprites/" + category + "/" + key;
		Sprite sprite;
		if (!sprites.TryGetValue(path, out sprite) || sprite == null)
		{
			sprite = Resources.Load<Sprite>(path);
			sprites[path] = sprite;
		}
		return sprite;
	}
}
