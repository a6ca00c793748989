using System.Collections;
using UnityEngine;

/// <summary>
/// Moves the user indicator (the player's marker, a child of the map) from one level node to another
/// along the map's movement path. Nodes are found by name under the indicator's parent.
/// </summary>
public class UserIndPath : MonoBehaviour
{
	private Coroutine moving;

	/// <summary>
	/// Moves from node from to node to in time seconds; a time of 0 or less puts the indicator there at
	/// once. Unknown nodes leave it where it is.
	/// </summary>
	public void Move(string from, string to, float time)
	{
		Transform map = transform.parent;
		Transform start = map != null ? AlterEgoPath.FindNode(map, from) : null;
		Transform end = map != null ? AlterEgoPath.FindNode(map, to) : null;
		if (start == null || end == null)
		{
			return;
		}

		if (moving != null)
		{
			StopCoroutine(moving);
			moving = null;
		}

		if (time <= 0f)
		{
			placeOn(end.position);
			return;
		}
		moving = StartCoroutine(move(start.position, end.position, time));
	}

	private IEnumerator move(Vector3 from, Vector3 to, float time)
	{
		BezierSpline path = BezierSpline.Find();
		float t0 = path != null ? path.GetNearestT(from) : 0f;
		float t1 = path != null ? path.GetNearestT(to) : 0f;

		float timer = 0f;
		while (timer < time)
		{
			float s = Mathf.SmoothStep(0f, 1f, timer / time);
			placeOn(path != null ? path.GetPointBetween(from, to, t0, t1, s) : Vector3.Lerp(from, to, s));
			timer += Time.deltaTime;
			yield return null;
		}
		placeOn(to);
		moving = null;
	}

	// The indicator keeps its own depth above the nodes.
	private void placeOn(Vector3 position)
	{
		transform.position = new Vector3(position.x, position.y, transform.position.z);
	}
}
