using UnityEngine;

/// <summary>
/// The map's movement path ("MovementPath"): cubic Bezier curves joined end to end through the level
/// nodes, in local space. Points 0-3 are the first curve, 3-6 the second, and so on. The avatar and the
/// user indicator follow it from node to node; without curves they go straight.
/// </summary>
public class BezierSpline : MonoBehaviour
{
	// Samples per curve when searching for the point nearest to a position or measuring a stretch.
	private const int SAMPLES_PER_CURVE = 20;

	public Vector3[] points = new Vector3[0];

	public int CurveCount
	{
		get { return points == null || points.Length < 4 ? 0 : (points.Length - 1) / 3; }
	}

	/// <summary>
	/// The world point at t, where 0 is the start of the first curve and 1 the end of the last.
	/// </summary>
	public Vector3 GetPoint(float t)
	{
		t = Mathf.Clamp01(t) * CurveCount;
		int curve = Mathf.Min((int)t, CurveCount - 1);
		t -= curve;

		int i = curve * 3;
		float u = 1f - t;
		Vector3 local = u * u * u * points[i]
			+ 3f * u * u * t * points[i + 1]
			+ 3f * u * t * t * points[i + 2]
			+ t * t * t * points[i + 3];
		return transform.TransformPoint(local);
	}

	/// <summary>
	/// The t of the path point nearest to a world position, on the map plane (z is ignored).
	/// </summary>
	public float GetNearestT(Vector3 position)
	{
		if (CurveCount == 0)
		{
			return 0f;
		}

		int steps = CurveCount * SAMPLES_PER_CURVE;
		float step = 1f / steps;
		float best = 0f;
		float bestDistance = float.MaxValue;
		for (int i = 0; i <= steps; i++)
		{
			float distance = planeDistance(GetPoint(i * step), position);
			if (distance < bestDistance)
			{
				bestDistance = distance;
				best = i * step;
			}
		}

		// Narrows the search to the samples on either side of the best one.
		float low = Mathf.Max(0f, best - step);
		float high = Mathf.Min(1f, best + step);
		for (int i = 0; i < 16; i++)
		{
			float a = low + (high - low) / 3f;
			float b = high - (high - low) / 3f;
			if (planeDistance(GetPoint(a), position) < planeDistance(GetPoint(b), position))
			{
				high = b;
			}
			else
			{
				low = a;
			}
		}
		return (low + high) / 2f;
	}

	/// <summary>
	/// The point at s (0 to 1) of the way between two world positions along the path, where t0 and t1
	/// are the GetNearestT of the two. The path stretch between them is shifted so that it starts and
	/// ends exactly on the positions; without curves the way is straight.
	/// </summary>
	public Vector3 GetPointBetween(Vector3 from, Vector3 to, float t0, float t1, float s)
	{
		if (CurveCount == 0)
		{
			return Vector3.Lerp(from, to, s);
		}

		Vector3 offset = Vector3.Lerp(from - GetPoint(t0), to - GetPoint(t1), s);
		return GetPoint(Mathf.Lerp(t0, t1, s)) + offset;
	}

	/// <summary>
	/// The length on the map plane of the way GetPointBetween takes.
	/// </summary>
	public float GetLengthBetween(Vector3 from, Vector3 to, float t0, float t1)
	{
		if (CurveCount == 0)
		{
			return planeDistance(from, to);
		}

		int steps = Mathf.Max(1, Mathf.CeilToInt(Mathf.Abs(t1 - t0) * CurveCount * SAMPLES_PER_CURVE));
		float length = 0f;
		Vector3 previous = from;
		for (int i = 1; i <= steps; i++)
		{
			Vector3 point = GetPointBetween(from, to, t0, t1, (float)i / steps);
			length += planeDistance(previous, point);
			previous = point;
		}
		return length;
	}

	/// <summary>
	/// The path of the current map, or null when the scene has none.
	/// </summary>
	public static BezierSpline Find()
	{
		GameObject path = GameObject.Find("MovementPath");
		return path != null ? path.GetComponent<BezierSpline>() : null;
	}

	private static float planeDistance(Vector3 a, Vector3 b)
	{
		return Vector2.Distance(new Vector2(a.x, a.y), new Vector2(b.x, b.y));
	}
}
