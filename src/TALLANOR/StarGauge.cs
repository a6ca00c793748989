using UnityEngine;

namespace TALLANOR
{
	/// <summary>
	/// Score gauge of a level: three stars ("Star1" to "Star3", each lit by its "On" child) for
	/// the three score targets, and a "Bar" filled by the score against the third target.
	/// </summary>
	public class StarGauge : MonoBehaviour
	{
		private const int MAX_STAR = 3;

		private int[] scoreTargets = new int[0];
		private int litStar;

		public void Init(int[] scoreTargets)
		{
			this.scoreTargets = scoreTargets ?? new int[0];
			ResetVariables();
		}

		/// <summary>
		/// Stars the score earns: one for each target it reaches.
		/// </summary>
		public int WinPopupGetStar(int score)
		{
			int star = 0;

			for (int i = 0; i < scoreTargets.Length && i < MAX_STAR; i++)
			{
				if (score >= scoreTargets[i])
				{
					star = i + 1;
				}
			}

			return star;
		}

		public void WinPopupSetStar(int star)
		{
			showStar(star, true);
			setBar(star >= MAX_STAR ? 1f : (float)star / MAX_STAR);
		}

		/// <summary>
		/// Shows the stars of the player's best score, without animation.
		/// </summary>
		public void BriefPopupSetStar(int highScore)
		{
			showStar(WinPopupGetStar(highScore), false);
			setBar(getPercent(highScore));
		}

		public void ClearStar()
		{
			showStar(0, false);
			setBar(0f);
		}

		public void SetStartLevel()
		{
			ClearStar();
		}

		/// <summary>
		/// Fills the bar with the score; each star is lit, with its animation, once its target is
		/// reached.
		/// </summary>
		public void SetPercent(int score)
		{
			setBar(getPercent(score));

			int star = WinPopupGetStar(score);
			if (star > litStar)
			{
				showStar(star, true);
			}
		}

		public void ResetVariables()
		{
			litStar = 0;
		}

		private float getPercent(int score)
		{
			if (scoreTargets.Length == 0)
				return 0f;

			int lastTarget = scoreTargets[Mathf.Min(scoreTargets.Length, MAX_STAR) - 1];
			if (lastTarget <= 0)
				return 1f;

			return Mathf.Clamp01((float)score / lastTarget);
		}

		private void showStar(int star, bool animate)
		{
			for (int i = 1; i <= MAX_STAR; i++)
			{
				Transform starNode = transform.FindChild("Star" + i);
				if (starNode == null)
					continue;

				Transform on = starNode.FindChild("On");
				if (on != null)
				{
					on.gameObject.SetActive(i <= star);
				}

				if (animate && i > litStar && i <= star)
				{
					Animation starAnimation = starNode.GetComponent<Animation>();
					if (starAnimation != null)
					{
						starAnimation.Play();
					}
				}
			}

			litStar = star;
		}

		private void setBar(float percent)
		{
			Transform bar = transform.FindChild("Bar");
			if (bar != null)
			{
				Vector3 scale = bar.localScale;
				scale.x = percent;
				bar.localScale = scale;
			}
		}
	}
}
