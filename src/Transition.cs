using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The running tweens of one object (at most one of each TRANS_TYPE), advanced each frame.
/// AnimationDriver sets them up; a new tween of a kind replaces the running one.
/// </summary>
public class Transition : MonoBehaviour
{
	class Tween
	{
		public TRANS_TYPE Type;
		public Vector3 From;
		public Vector3 To;
		public float Duration;
		public float Elapsed;
		public MathUtils.EaseEquation EaseX;
		public MathUtils.EaseEquation EaseY;
		public MathUtils.EaseEquation EaseZ;
		public string Format;
	}

	private readonly List<Tween> tweens = new List<Tween>();

	public bool IsMoving
	{
		get { return tweens.Count > 0; }
	}

	public void StartTween(TRANS_TYPE type, Vector3 from, Vector3 to, float duration,
		MathUtils.EaseEquation easeX, MathUtils.EaseEquation easeY, MathUtils.EaseEquation easeZ, string format = null)
	{
		tweens.RemoveAll(t => t.Type == type);
		Tween tween = new Tween
		{
			Type = type,
			From = from,
			To = to,
			Duration = duration,
			EaseX = easeX ?? MathUtils.Linear,
			EaseY = easeY ?? MathUtils.Linear,
			EaseZ = easeZ ?? MathUtils.Linear,
			Format = format
		};
		if (duration <= 0f || !isActiveAndEnabled)
		{
			// Nothing to animate, or no frames to animate it on: the end value is applied at once.
			Apply(tween, 1f);
			return;
		}
		Apply(tween, 0f);
		tweens.Add(tween);
	}

	public void Stop()
	{
		tweens.Clear();
	}

	/// <summary>
	/// A hidden object stops animating: its running tweens jump to their end.
	/// </summary>
	void OnDisable()
	{
		foreach (Tween tween in tweens.ToArray())
		{
			Apply(tween, 1f);
		}
		tweens.Clear();
	}

	void Update()
	{
		for (int i = tweens.Count - 1; i >= 0; i--)
		{
			Tween tween = tweens[i];
			tween.Elapsed += Time.deltaTime;
			float t = Mathf.Clamp01(tween.Elapsed / tween.Duration);
			Apply(tween, t);
			if (t >= 1f)
			{
				tweens.RemoveAt(i);
			}
		}
	}

	void Apply(Tween tween, float t)
	{
		Vector3 value = t >= 1f ? tween.To : new Vector3(
			tween.EaseX(tween.From.x, tween.To.x, t),
			tween.EaseY(tween.From.y, tween.To.y, t),
			tween.EaseZ(tween.From.z, tween.To.z, t));

		switch (tween.Type)
		{
		case TRANS_TYPE.POSITION:
			transform.localPosition = value;
			break;
		case TRANS_TYPE.GLOBAL_POSITION:
			transform.position = value;
			break;
		case TRANS_TYPE.SCALE:
			transform.localScale = value;
			break;
		case TRANS_TYPE.NUMBER:
		case TRANS_TYPE.NUMBER_TEXTCTRL:
			int number = Mathf.RoundToInt(value.x);
			string text = string.IsNullOrEmpty(tween.Format) ? number.ToString() : number.ToString(tween.Format);
			if (tween.Type == TRANS_TYPE.NUMBER)
			{
				GetComponent<tk2dTextMesh>().text = text;
			}
			else
			{
				GetComponent<TextCtrl>().Text = text;
			}
			break;
		}
	}
}
