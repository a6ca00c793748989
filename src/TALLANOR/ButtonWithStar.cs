/*
 * A map node button that picks its node sprite from level data. Ids below 10000 are regular levels
 * coloured by objective, the coming-soon id gets a last-node look, and other ids are gates whose
 * look depends on earned stars. The overridden setButtonDisable shows gray or gate sprites when
 * disabled and reapplies the stored nodeSprite when enabled, so updateNodeSprite needs to run
 * first.
 */
using UnityEngine;


namespace TALLANOR
{
    public class ButtonWithStar : BaseButtonWithStar
    {
		[HideInInspector]
		public Animator BoosterChestAnim;

        [SerializeField]
        private SpriteRenderer nodeGfx;
        [SerializeField]
		private SpriteRenderer backgroundGfx;
		[SerializeField]
		private Transform TopFrame;

        /// <summary>
        /// The most recently chosen sprite key, which setButtonDisable reapplies when the node is
        /// enabled.
        /// </summary>
        string nodeSprite = "Blue_node";

        public void SetRibbonShown(bool value)
        {
            Transform ribbon = transform.FindChild("Anim/Ribbon");

            if (ribbon != null)
            {
                ribbon.gameObject.SetActive(value);
            }
        }

        public void SetUnlockShown(bool value)
        {
            Transform unlock = transform.FindChild("Anim/GateParticle");

            if (unlock != null)
            {
                unlock.gameObject.SetActive(value);
            }
        }

        protected override void updateNodeSprite(int id)
        {
			nodeSprite = "Blue_node";

			// Checked before the 10000 split, so the coming-soon node never reaches the level-data
			// lookup.
			if(id == LevelDataManager.ComingSoonNodeId)
			{
				transform.FindChild("Anim/Sprite").gameObject.SetActive(true);
				transform.FindChild("Anim/Sprite/Text").gameObject.SetActive(false);
				nodeSprite = "lastnode";
				TopFrame.gameObject.SetActive(false);
			}
			else if(id < 10000)
			{
				// Objectives with no branch below keep Blue_node.
				TALRORALevelData data =(TALRORALevelData) LevelDataManager.GetLevelDataById(id);

				if(data.objective == TALRORALevelData.OBJECTIVE.DestroyAmount)
				{
					nodeSprite = "Blue_node";
				}
				else if(data.objective == TALRORALevelData.OBJECTIVE.DestroyCube || data.objective == TALRORALevelData.OBJECTIVE.Multiple)
				{
					nodeSprite = "Green_node";
				}
				else if(data.objective == TALRORALevelData.OBJECTIVE.DefeatBoss)
				{
					nodeSprite = "Boss_node";
					transform.FindChild("Anim/Sprite/Text").gameObject.SetActive(true);
					// Boss nodes also show their number and swap in a boss background.
					backgroundGfx.sprite = SpriteManager.GetSpriteByKey("Node_BG_boss", SpriteManager.Category.Generic);
				}
			}
			else{

				int star = 0;

				// Star counts come from CollectiveManager below 10000 and from the user progress
				// controller otherwise.
				if( NodeId < 10000)
				{
					star = CollectiveManager.GetLevelStar( NodeId );
				}
				else{
					star = UserProgressHandler.GetInstance(). Controller.GetLevelStar( NodeId, -1);
				}

				// A gate shows as unlocked, with its particle effect, only at exactly 3 stars.
				if( star == 3){
					nodeSprite = "Gate_node_unlock";
					SetUnlockShown(true);
				}
				else{
					nodeSprite = "Gate_node";
				}

				TopFrame.gameObject.SetActive(false);
				backgroundGfx.sprite = SpriteManager.GetSpriteByKey("Node_BG", SpriteManager.Category.Generic);
				backgroundGfx.gameObject.SetActive(true);
			}

			nodeGfx.sprite = SpriteManager.GetSpriteByKey(nodeSprite, SpriteManager.Category.Generic);
        }

        protected override void setButtonDisable(bool isDisabled)
        {
			if(NodeId != LevelDataManager.ComingSoonNodeId)
			{
				TopFrame.gameObject.SetActive(!_disabled);
			}

			Transform text = transform.FindChild("Anim/Sprite/Text");

			if(isDisabled){

				if(NodeId < 10000)
				{
					// Regular nodes past the coming-soon id also hide their number.
					if( NodeId > LevelDataManager.ComingSoonNodeId ){

						if(text){text.gameObject.SetActive(false);}	//hide number

						nodeSprite = "Gray_node";
					}
					else if(((TALRORALevelData)LevelDataManager.GetLevelDataById(NodeId)).objective == TALRORALevelData.OBJECTIVE.DefeatBoss)
					{
						nodeSprite = "Boss_node_gray";
					}
					else{
						nodeSprite = "Gray_node";
					}
				}
				else{
					// A disabled gate falls back to the locked gate sprite whatever its stars.
					nodeSprite = "Gate_node";
					TopFrame.gameObject.SetActive(false);
				}
				nodeGfx.sprite = SpriteManager.GetSpriteByKey(nodeSprite, SpriteManager.Category.Generic);

			}
			else{
				if(NodeId > 10000){
					TopFrame.gameObject.SetActive(false);
				}
				nodeGfx.sprite = SpriteManager.GetSpriteByKey(nodeSprite, SpriteManager.Category.Generic);
			}
        }

        public void PlayNodeRevealAnimation()
        {
            this.legacyAnim.Play("button_unlock");            
        }

		/// <summary>
		/// Only regular levels below 10000 are checked for a boss objective; any other id returns
		/// false.
		/// </summary>
		public bool IsBossLevelNode() {

			if (NodeId < 10000) {

				TALRORALevelData levelData = (TALRORALevelData)LevelDataManager.GetLevelDataById (NodeId);

				return (levelData.objective == TALRORALevelData.OBJECTIVE.DefeatBoss);
			}

			return false;
		}

		/// <summary>
		/// After the base star animation, also plays the level select screen's received-star
		/// animation.
		/// </summary>
		protected override void PlayStarAnimation (GameObject star)
		{
			base.PlayStarAnimation (star);

			LevelSelectGUI.GetInstance ().PlayReceivedStarAnimation ();
		}
    }
}
