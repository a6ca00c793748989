using System.Collections;
using UnityEngine;

/// <summary>
/// The player's avatar on the map ("AlterEgoMap"): it stands on a level node, walks along the map's
/// movement path to another node, and jumps out of or into its node (the "jumpout" and "jumpin"
/// triggers of its animator). Nodes are found by name under "Map".
/// </summary>
public class AlterEgoPath : MonoBehaviour
{
	// Walking speed in map units per second, and the longest a walk may take.
	public float WalkSpeed = 300f;
	public float MaxWalkTime = 2f;

	private Transform map;
	private string currentNode;
	private bool moving;
	private Coroutine walking;

	/// <summary>
	/// Puts the avatar on the node at once. A facing below zero turns it to the left, above zero to the
	/// right; zero keeps the way it faces.
	/// </summary>
	public void SetPosition(string node, int facing)
	{
		Transform target = findNode(node);
		if (target == null)
		{
			return;
		}

		stopWalking();
		placeOn(target.position);
		face(facing);
		currentNode = node;
	}

	/// <summary>
	/// Sends the avatar to the node and returns how long it takes. With walk it walks the path from
	/// where it is; without, or when it has no place yet, it is put there at once and the time is 0.
	/// </summary>
	public float MoveAlterEgo(string node, bool walk)
	{
		Transform target = findNode(node);
		if (target == null)
		{
			return 0f;
		}

		if (!walk || currentNode == null)
		{
			SetPosition(node, 0);
			return 0f;
		}

		Vector3 from = transform.position;
		Vector3 to = target.position;
		BezierSpline path = BezierSpline.Find();
		float t0 = path != null ? path.GetNearestT(from) : 0f;
		float t1 = path != null ? path.GetNearestT(to) : 0f;
		float length = path != null ? path.GetLengthBetween(from, to, t0, t1) : Vector2.Distance(from, to);
		float speed = WalkSpeed * Mathf.Abs(map.lossyScale.x);
		float time = speed > 0f ? Mathf.Min(length / speed, MaxWalkTime) : 0f;

		stopWalking();
		currentNode = node;
		if (time <= 0f)
		{
			placeOn(to);
			return 0f;
		}

		face(to.x < from.x ? -1 : 1);
		walking = StartCoroutine(walkTo(from, to, path, t0, t1, time));
		return time;
	}

	public bool isMoving()
	{
		return moving;
	}

	/// <summary>The avatar jumps out of its node after delay seconds.</summary>
	public void JumpOut(float delay)
	{
		StartCoroutine(jump("jumpout", delay));
	}

	/// <summary>The avatar jumps into its node after delay seconds.</summary>
	public void JumpIn(float delay)
	{
		StartCoroutine(jump("jumpin", delay));
	}

	private IEnumerator walkTo(Vector3 from, Vector3 to, BezierSpline path, float t0, float t1, float time)
	{
		moving = true;
		float timer = 0f;
		while (timer < time)
		{
			float s = Mathf.SmoothStep(0f, 1f, timer / time);
			placeOn(path != null ? path.GetPointBetween(from, to, t0, t1, s) : Vector3.Lerp(from, to, s));
			timer += Time.deltaTime;
			yield return null;
		}
		placeOn(to);
		moving = false;
		walking = null;
	}

	private IEnumerator jump(string trigger, float delay)
	{
		if (delay > 0f)
		{
			yield return new WaitForSeconds(delay);
		}

		Animator anim = GetComponentInChildren<Animator>();
		if (anim != null)
		{
			anim.SetTrigger(trigger);
		}
	}

	private void stopWalking()
	{
		if (walking != null)
		{
			StopCoroutine(walking);
			walking = null;
		}
		moving = false;
	}

	// The avatar keeps its own depth on the map.
	private void placeOn(Vector3 position)
	{
		transform.position = new Vector3(position.x, position.y, transform.position.z);
	}

	private void face(int facing)
	{
		if (facing == 0)
		{
			return;
		}

		Vector3 scale = transform.localScale;
		scale.x = Mathf.Abs(scale.x) * (facing < 0 ? -1f : 1f);
		transform.localScale = scale;
	}

	private Transform findNode(string node)
	{
		if (map == null)
		{
			GameObject found = GameObject.Find("Map");
			if (found == null)
			{
				return null;
			}
			map = found.transform;
		}
		return FindNode(map, node);
	}

	// Searches what exists below parent, depth first (the map's nodes, also for UserIndPath).
	internal static Transform FindNode(Transform parent, string name)
	{
		for (int i = 0; i < parent.childCount; i++)
		{
			Transform child = parent.GetChild(i);
			if (child.name == name)
			{
				return child;
			}

			Transform found = FindNode(child, name);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}
}
