using System.Collections;
using UnityEngine;

namespace TALLANOR
{
	/// <summary>
	/// Sprite button hit tested against its 2D collider. A click is a press that starts on the
	/// button and is released over it; a disabled button takes no input.
	/// </summary>
	public class Button2D : Element
	{
		public bool _disabled;

		protected Animation legacyAnim;

		private CLICK_STATE clickState = CLICK_STATE.UP;
		private bool doLeadingAnimation;
		private bool isHidden;
		private Coroutine pendingShow;

		public bool DoLeadingAnimation
		{
			get { return doLeadingAnimation; }
			set
			{
				doLeadingAnimation = value;
				findAnimator();
				if (anim != null)
				{
					anim.SetBool("DoLeading", value);
				}
			}
		}

		public override void Start()
		{
			base.Start();
			Init();
		}

		public void Init()
		{
			findAnimator();

			if (legacyAnim == null)
			{
				legacyAnim = GetComponent<Animation>();
			}

			setPressed(false);
		}

		/// <summary>
		/// Shows the button: a hidden one is switched on (a sequence shows a button it hid this way).
		/// </summary>
		public override void Initialize()
		{
			gameObject.SetActive(true);
			base.Initialize();
			isHidden = false;
		}

		public virtual bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
		{
			return ProcessInputInt(pressed, hold, released, ray) == 1;
		}

		/// <summary>
		/// 1 is a click, 2 a press on the button, 3 a press still held; 0 is anything else.
		/// </summary>
		public int ProcessInputInt(bool pressed, bool hold, bool released, Ray ray)
		{
			if (_disabled || !gameObject.activeInHierarchy)
			{
				setPressed(false);
				return 0;
			}

			bool isOver = hitTest(ray);

			if (pressed)
			{
				setPressed(isOver);

				if (!isOver)
					return 0;

				if (!released)
					return 2;
			}

			if (clickState != CLICK_STATE.DOWN)
				return 0;

			if (released)
			{
				setPressed(false);
				return isOver ? 1 : 0;
			}

			return hold ? 3 : 0;
		}

		public void EnableButton(bool enable)
		{
			_disabled = !enable;
			// A press in progress is dropped only by disabling: popups enable and show their
			// buttons again on each press (SummaryWinPopup.showButton), and the press must survive.
			if (!enable)
			{
				setPressed(false);
			}

			findAnimator();
			if (anim != null)
			{
				anim.SetBool("isDisabled", !enable);
			}
		}

		/// <summary>
		/// Shows or hides the button after the delay; IsHidden answers true once a hide is done.
		/// </summary>
		public void SetShow(bool show, float delay)
		{
			if (pendingShow != null)
			{
				StopCoroutine(pendingShow);
				pendingShow = null;
			}

			if (delay > 0f && gameObject.activeInHierarchy)
			{
				pendingShow = StartCoroutine(setShowAfter(show, delay));
			}
			else
			{
				applyShow(show);
			}
		}

		public bool IsHidden()
		{
			return isHidden;
		}

		public void SetText(string text)
		{
			TextCtrl textCtrl = GetComponentInChildren<TextCtrl>();
			if (textCtrl != null)
			{
				textCtrl.Text = text;
			}
		}

		private IEnumerator setShowAfter(bool show, float delay)
		{
			yield return new WaitForSeconds(delay);
			pendingShow = null;
			applyShow(show);
		}

		private void applyShow(bool show)
		{
			findAnimator();
			if (anim != null)
			{
				if (show)
				{
					anim.SetBool("Initialized", true);
				}
				anim.SetBool("Show", show);
			}

			isHidden = !show;
		}

		private bool hitTest(Ray ray)
		{
			Collider2D hitArea = collider2D;
			return hitArea != null && hitArea.enabled && hitArea.OverlapPoint((Vector2)ray.origin);
		}

		private void setPressed(bool isPressed)
		{
			clickState = isPressed ? CLICK_STATE.DOWN : CLICK_STATE.UP;

			if (anim != null)
			{
				anim.SetBool("isPressed", isPressed);
			}
		}
	}
}
