using UnityEngine;

/// <summary>
/// Horizontally sliced sprite of a set width, growing from its left edge: the "Left" and "Right"
/// caps keep their size and the "Middle" piece stretches between them. Width changes show at
/// Commit.
/// </summary>
public class Sprite9Slice : MonoBehaviour
{
	public float Width;
	public float CapWidth;

	public void Commit()
	{
		float capWidth = Mathf.Min(CapWidth, Width / 2f);
		float middleWidth = Mathf.Max(0f, Width - 2f * capWidth);
		float capScale = CapWidth > 0f ? capWidth / CapWidth : 1f;
		bool visible = Width > 0f;

		placePiece("Left", 0f, capScale, visible);
		placePiece("Middle", capWidth, middleWidth, visible);
		placePiece("Right", capWidth + middleWidth, capScale, visible);
	}

	private void placePiece(string pieceName, float x, float scaleX, bool visible)
	{
		Transform piece = transform.FindChild(pieceName);
		if (piece == null)
			return;

		piece.gameObject.SetActive(visible);
		piece.localPosition = new Vector3(x, piece.localPosition.y, piece.localPosition.z);
		piece.localScale = new Vector3(scaleX, piece.localScale.y, piece.localScale.z);
	}
}
