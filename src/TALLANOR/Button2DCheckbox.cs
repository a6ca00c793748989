using UnityEngine;

namespace TALLANOR
{
	/// <summary>
	/// Button that flips its checked state on each valid click.
	/// </summary>
	public class Button2DCheckbox : Button2D
	{
		private bool isChecked;

		public bool IsChecked
		{
			get { return isChecked; }
			set
			{
				isChecked = value;
				findAnimator();
				if (anim != null)
				{
					anim.SetBool("isChecked", value);
				}
			}
		}

		/// <summary>
		/// A click that the caller marks as not valid (the end of a drag) changes nothing.
		/// </summary>
		public bool ProcessInput(bool pressed, bool hold, bool released, Ray ray, bool isValidClick)
		{
			if (base.ProcessInput(pressed, hold, released, ray) && isValidClick)
			{
				IsChecked = !IsChecked;
				return true;
			}

			return false;
		}
	}
}
