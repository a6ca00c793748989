using UnityEngine;

namespace TALLANOR
{
	/// <summary>
	/// Drag-scroll container: a drag that starts on its collider moves this object along one axis,
	/// between Top and Bottom. A touch that moved further than a tap is not a valid click.
	/// </summary>
	public class Slider : MonoBehaviour
	{
		private const float DRAG_THRESHOLD = 10f;

		public float Top;
		public float Bottom;
		public bool Vertical;

		private bool isDragging;
		private bool isValidClick = true;
		private Vector2 dragStartPoint;
		private float dragStartValue;

		public bool IsValidClick
		{
			get { return isValidClick; }
		}

		/// <summary>
		/// Sets the travel and the content area; the content scrolls along the long side of the
		/// area, and starts at Top.
		/// </summary>
		public void Init(float top, float bottom, Vector2 colliderSize, Vector2 colliderCenter)
		{
			Top = top;
			Bottom = bottom;
			Vertical = colliderSize.y > colliderSize.x;

			BoxCollider2D area = GetComponent<BoxCollider2D>();
			if (area == null)
			{
				area = gameObject.AddComponent<BoxCollider2D>();
			}
			area.size = colliderSize;
			area.center = colliderCenter;

			setValue(Top);
			enabled = true;
		}

		public bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
		{
			if (!enabled || !gameObject.activeInHierarchy)
			{
				isDragging = false;
				return false;
			}

			Vector2 point = (Vector2)ray.origin;

			if (pressed)
			{
				isValidClick = true;
				Collider2D area = collider2D;
				isDragging = area != null && area.enabled && area.OverlapPoint(point);

				if (isDragging)
				{
					dragStartPoint = point;
					dragStartValue = getValue();
				}

				if (!released)
					return isDragging;
			}

			if (!isDragging)
				return false;

			float delta = toLocal(Vertical ? point.y - dragStartPoint.y : point.x - dragStartPoint.x);

			if (Mathf.Abs(delta) > DRAG_THRESHOLD)
			{
				isValidClick = false;
			}

			if (!isValidClick)
			{
				setValue(Mathf.Clamp(dragStartValue + delta, Mathf.Min(Top, Bottom), Mathf.Max(Top, Bottom)));
			}

			if (released)
			{
				isDragging = false;
			}

			return true;
		}

		private float toLocal(float worldDelta)
		{
			if (transform.parent == null)
				return worldDelta;

			Vector3 parentScale = transform.parent.lossyScale;
			float scale = Vertical ? parentScale.y : parentScale.x;
			return scale != 0f ? worldDelta / scale : worldDelta;
		}

		private float getValue()
		{
			return Vertical ? transform.localPosition.y : transform.localPosition.x;
		}

		private void setValue(float value)
		{
			Vector3 position = transform.localPosition;

			if (Vertical)
			{
				position.y = value;
			}
			else
			{
				position.x = value;
			}

			transform.localPosition = position;
		}
	}
}
