using UnityEngine;

/// <summary>
/// Easing equations for the tweens of AnimationDriver, and distances.
/// </summary>
public static class MathUtils
{
	// Same shape as Mathf.Lerp, so Mathf.Lerp can be passed where an easing is asked for.
	public delegate float EaseEquation(float start, float end, float t);

	public static float Linear(float start, float end, float t)
	{
		return start + (end - start) * t;
	}

	public static float EaseInSine(float start, float end, float t)
	{
		return start + (end - start) * (1f - Mathf.Cos(t * Mathf.PI * 0.5f));
	}

	public static float EaseOutSine(float start, float end, float t)
	{
		return start + (end - start) * Mathf.Sin(t * Mathf.PI * 0.5f);
	}

	public static float EaseInCirc(float start, float end, float t)
	{
		t = Mathf.Clamp01(t);
		return start + (end - start) * (1f - Mathf.Sqrt(1f - t * t));
	}

	public static float EaseOutCirc(float start, float end, float t)
	{
		t = Mathf.Clamp01(t) - 1f;
		return start + (end - start) * Mathf.Sqrt(1f - t * t);
	}

	public static float EaseOutQuad(float start, float end, float t)
	{
		return start + (end - start) * t * (2f - t);
	}

	public static float EaseInOutQuad(float start, float end, float t)
	{
		float f = t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
		return start + (end - start) * f;
	}

	/// <summary>
	/// The equation of that method name; an unknown name gives Linear.
	/// </summary>
	public static EaseEquation GetEaseEquationByName(string name)
	{
		switch (name)
		{
		case "EaseInSine":
			return EaseInSine;
		case "EaseOutSine":
			return EaseOutSine;
		case "EaseInCirc":
			return EaseInCirc;
		case "EaseOutCirc":
			return EaseOutCirc;
		case "EaseOutQuad":
			return EaseOutQuad;
		case "EaseInOutQuad":
			return EaseInOutQuad;
		default:
			return Linear;
		}
	}

	/// <summary>
	/// Distance on the screen plane; z only orders drawing, so it is left out.
	/// </summary>
	public static float GetDistanceBetweenPosition(Vector3 from, Vector3 to)
	{
		float dx = to.x - from.x;
		float dy = to.y - from.y;
		return Mathf.Sqrt(dx * dx + dy * dy);
	}

	public static float DistanceVector2d(Vector2 from, Vector2 to)
	{
		float dx = to.x - from.x;
		float dy = to.y - from.y;
		return Mathf.Sqrt(dx * dx + dy * dy);
	}
}
