using UnityEngine;

/// <summary>
/// Sets up the tweens of a Transition: moves (in local space), scales and running numbers.
/// </summary>
public static class AnimationDriver
{
	public static void SetupMovingSprite(Transition transition, Vector3 target, float time, MathUtils.EaseEquation ease = null)
	{
		SetupMovingSpriteEaseXYZ(transition, target, time, ease, ease, ease);
	}

	public static void SetupMovingSpriteEaseXYZ(Transition transition, Vector3 target, float time,
		MathUtils.EaseEquation easeX, MathUtils.EaseEquation easeY, MathUtils.EaseEquation easeZ = null)
	{
		if (transition == null)
		{
			return;
		}
		transition.StartTween(TRANS_TYPE.POSITION, transition.transform.localPosition, target, time, easeX, easeY, easeZ);
	}

	/// <summary>
	/// Moves with an easing per axis while scaling linearly to the target scale in the same time.
	/// </summary>
	public static void SetupMovingAndScalingSpriteEaseXYZ(Transition transition, Vector3 target, Vector3 targetScale, float time,
		MathUtils.EaseEquation easeX, MathUtils.EaseEquation easeY, MathUtils.EaseEquation easeZ = null)
	{
		if (transition == null)
		{
			return;
		}
		transition.StartTween(TRANS_TYPE.POSITION, transition.transform.localPosition, target, time, easeX, easeY, easeZ);
		transition.StartTween(TRANS_TYPE.SCALE, transition.transform.localScale, targetScale, time, null, null, null);
	}

	public static bool IsMoving(Transition transition)
	{
		return transition != null && transition.IsMoving;
	}

	/// <summary>
	/// Counts the number shown by the object's tk2dTextMesh from one value to another.
	/// </summary>
	public static void SetupRunningText(GameObject textObject, int from, int to, float time, string format)
	{
		GetTransition(textObject).StartTween(TRANS_TYPE.NUMBER, new Vector3(from, 0f, 0f), new Vector3(to, 0f, 0f), time, null, null, null, format);
	}

	/// <summary>
	/// Counts the number shown by the object's TextCtrl from one value to another.
	/// </summary>
	public static void SetupRunningTextForTextCtrl(GameObject textObject, int from, int to, float time, string format = null)
	{
		GetTransition(textObject).StartTween(TRANS_TYPE.NUMBER_TEXTCTRL, new Vector3(from, 0f, 0f), new Vector3(to, 0f, 0f), time, null, null, null, format);
	}

	static Transition GetTransition(GameObject target)
	{
		Transition transition = target.GetComponent<Transition>();
		if (transition == null)
		{
			transition = target.AddComponent<Transition>();
		}
		return transition;
	}
}
