using System.Collections;
using UnityEngine;

namespace TALLANOR
{
	/// <summary>
	/// Map node named "Level" plus its id, with up to three stars under "Anim/Stars" ("Star1" to
	/// "Star3"). Subclasses choose the node art; the stars show the level's best result.
	/// </summary>
	public class BaseButtonWithStar : Button2D
	{
		private const int MAX_STAR = 3;
		private const float STAR_ANIMATION_GAP = 0.3f;

		private int nodeId = -1;
		private int shownStar;

		public int NodeId
		{
			get
			{
				if (nodeId < 0)
				{
					int.TryParse(name.Replace("Level", string.Empty), out nodeId);
				}
				return nodeId;
			}
		}

		public bool disabled
		{
			get { return _disabled; }
			set
			{
				_disabled = value;
				setButtonDisable(value);
			}
		}

		public override void Initialize()
		{
			base.Initialize();
			updateNodeSprite(NodeId);
		}

		/// <summary>
		/// Shows the stars the level has earned, or none when show is false. Gates and the coming
		/// soon node have no stars.
		/// </summary>
		public void SetStar(bool show)
		{
			SetStarSprite(show ? getEarnedStar() : 0);
		}

		public void SetStarSprite(int star)
		{
			shownStar = Mathf.Clamp(star, 0, MAX_STAR);

			for (int i = 1; i <= MAX_STAR; i++)
			{
				Transform starNode = getStarNode(i);
				if (starNode != null)
				{
					starNode.gameObject.SetActive(i <= shownStar);
				}
			}
		}

		/// <summary>
		/// Reveals, one after another, the stars earned since the last SetStarSprite.
		/// </summary>
		public void ShowingStar()
		{
			StartCoroutine(showingStar(getEarnedStar()));
		}

		protected virtual void updateNodeSprite(int id)
		{
		}

		protected virtual void setButtonDisable(bool isDisabled)
		{
		}

		protected virtual void PlayStarAnimation(GameObject star)
		{
			Animation starAnimation = star.GetComponent<Animation>();
			if (starAnimation != null)
			{
				starAnimation.Play();
			}
		}

		private IEnumerator showingStar(int earnedStar)
		{
			while (shownStar < earnedStar)
			{
				shownStar++;

				Transform starNode = getStarNode(shownStar);
				if (starNode != null)
				{
					starNode.gameObject.SetActive(true);
					PlayStarAnimation(starNode.gameObject);
				}

				yield return new WaitForSeconds(STAR_ANIMATION_GAP);
			}
		}

		private int getEarnedStar()
		{
			if (NodeId >= 10000 || NodeId == LevelDataManager.ComingSoonNodeId)
			{
				return 0;
			}

			return CollectiveManager.GetLevelStar(NodeId);
		}

		private Transform getStarNode(int index)
		{
			return transform.FindChild("Anim/Stars/Star" + index);
		}
	}
}
