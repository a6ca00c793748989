using UnityEngine;

/// <summary>
/// Sits on a cube's "Anim" child and turns the drawing to face right (1) or left (-1) by the sign
/// of its x scale.
/// </summary>
public class CubeFlipHelper : MonoBehaviour
{
	public void Flip(int direction)
	{
		Vector3 scale = transform.localScale;
		float size = Mathf.Abs(scale.x);
		scale.x = direction < 0 ? -size : size;
		transform.localScale = scale;
	}
}
