using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Text label: writes its text to the TextMesh on this object and to any drop shadow TextMesh
/// below it, so the shadow always reads the same.
/// </summary>
public class TextCtrl : MonoBehaviour
{
	private TextMesh textMesh;
	private TextMesh[] shadowMeshes;

	public string Text
	{
		get
		{
			findMeshes();
			return textMesh.text;
		}
		set
		{
			findMeshes();
			string text = value ?? string.Empty;
			textMesh.text = text;

			foreach (TextMesh shadow in shadowMeshes)
			{
				shadow.text = text;
			}
		}
	}

	public void SetColor(Color color)
	{
		findMeshes();
		textMesh.color = color;
	}

	public void SetDropShadowColor(Color color)
	{
		findMeshes();

		foreach (TextMesh shadow in shadowMeshes)
		{
			shadow.color = color;
		}
	}

	/// <summary>
	/// The TextMeshes of the direct children that are not labels of their own are shadow copies.
	/// </summary>
	private void findMeshes()
	{
		if (textMesh != null)
			return;

		textMesh = GetComponent<TextMesh>();
		if (textMesh == null)
			textMesh = gameObject.AddComponent<TextMesh>();

		List<TextMesh> shadows = new List<TextMesh>();
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform child = transform.GetChild(i);
			if (child.GetComponents<TextCtrl>().Length == 0)
			{
				shadows.AddRange(child.GetComponents<TextMesh>());
			}
		}
		shadowMeshes = shadows.ToArray();
	}
}
