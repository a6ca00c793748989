using UnityEngine;

/// <summary>
/// A board piece with a scene object. Combine(duration) plays the piece's combine: it spins for
/// that long and is then destroyed; subclasses react in updateCombined, which runs every frame.
/// </summary>
public class Cube : MonoBehaviour
{
	private const float COMBINE_SPIN_SPEED = 720f;

	private float combineTimeLeft;

	public bool IsCombining { get; private set; }

	public bool IsDestroyed { get; protected set; }

	protected virtual void Start()
	{
		Reset();
	}

	public virtual void Reset()
	{
		IsCombining = false;
		IsDestroyed = false;
		combineTimeLeft = 0f;
	}

	public void Combine(float duration)
	{
		IsCombining = true;
		combineTimeLeft = duration;
	}

	protected virtual void Update()
	{
		updateCombined();
	}

	protected virtual void updateCombined()
	{
		if (!IsCombining)
		{
			return;
		}
		combineTimeLeft -= Time.deltaTime;
		transform.Rotate(new Vector3(0f, 0f, COMBINE_SPIN_SPEED * Time.deltaTime));
		if (combineTimeLeft <= 0f)
		{
			IsCombining = false;
			IsDestroyed = true;
		}
	}
}
