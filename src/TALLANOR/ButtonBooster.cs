/*
 * A booster slot button that shows the booster sprite together with either its stock count, its
 * price or its unlock level. It drives three animators (the top Anim, the selection animation and
 * the info icon) from BoosterManager data and CurrentState. Input selects the booster as in-game
 * or start-game through BoosterManager, while the ButtonTutorial child starts a tutorial or opens
 * an information popup. Start finds the animators by child path, and methods called earlier
 * recover them through checkAndAssignAnimatorValues; a PlayInitialAnimation call made before Start
 * is replayed once Start runs.
 */
using UnityEngine;


using GameScenes;

namespace TALLANOR
{
	public class ButtonBooster : Button2D 
	{
        public Button2D ButtonTutorial;

        public TextCtrl UnlockLevelText;

		public BoosterTypeDef BoosterType{ get; set; }

		public BoosterState  CurrentState { get; set; }

		public static ButtonBooster inst;

		/// <summary>
		/// While true, ProcessInput ignores all input; HideBoosterIcon sets it, and
		/// DisplayBoosterIcon and ResetBoosterButtonDefaultValue clear it.
		/// </summary>
		private bool isButtonDisable;

		private Animator topAnimator;

		private Animator childAnimator;

        private Animator tutorialIconAnimator;

		#region SPRITE

		[SerializeField] private SpriteRenderer boosterGfx;				// the gameobject that contain the image sprite

		[SerializeField] private Transform priceGfx;					// the gameobject that contain the price icon

		[SerializeField] private TextCtrl textPrice;						// the gameobject that contain the price text

		[SerializeField] private Transform stockGfx;						// the gameobject that contain the stock icon 

		#endregion

		/// <summary>
		/// Set by PlayInitialAnimation; if that ran before Start found the animators, Start redoes
		/// the sprite setup and plays the animation with skipInit false.
		/// </summary>
		private bool isAlreadyPlayInitialAnimation = false;

		/// <summary>
		/// The constructor only sets BoosterType to NoBooster, so SetupSprite does nothing until a
		/// real type is assigned.
		/// </summary>
		public ButtonBooster()
		{
			BoosterType = BoosterTypeDef.NoBooster;
		}

		public override void Start()
		{
			base.Start();

			Init();

			// These child paths must exist in the prefab; if a path is absent, FindChild returns
			// null and the GetComponent call throws.
			topAnimator = this.transform.FindChild ("Anim").GetComponent<Animator>();

			childAnimator = this.transform.FindChild ("Anim").FindChild ("ButtonAnimation").FindChild ("Anim").GetComponent<Animator> ();

            tutorialIconAnimator = this.transform.FindChild("Anim").FindChild("ButtonInfo").FindChild("Anim").GetComponent<Animator>();

			if (isAlreadyPlayInitialAnimation)
			{
				SetupSprite();

				// PlayInitialAnimation sets the flag again, so it is cleared only after the call.
				PlayInitialAnimation (false);

				isAlreadyPlayInitialAnimation = false;
			}
		}

		public void SetupSprite()
		{
			// The sprite key is Booster_ followed by the enum name.
			string spriteCategory = "Booster_" + (this.BoosterType.ToString ());

			if (this.BoosterType != BoosterTypeDef.NoBooster && boosterGfx != null) 
			{
				boosterGfx.sprite = SpriteManager.GetSpriteByKey (spriteCategory, SpriteManager.Category.Generic);

                Booster boos = BoosterManager.inst.GetBooster(this.BoosterType);

                if(boos != null)
                {
                    // The displayed level is one past AvailableAfterLevel, so a value of 4 shows
                    // LEVEL 5.
                    int unlockScene = boos.AvailableAfterLevel + 1;

                    if(BoosterManager.inst.GetBooster(this.BoosterType) != null && BoosterManager.inst.GetBooster(this.BoosterType).UnlockBooster)
                    {
                        UnlockLevelText.Text = string.Empty;
 
                        int boosterNumber = BoosterManager.inst.GetNumberBooster(this.BoosterType);

                        // With stock left, the label shows the count next to the stock icon; with
                        // none it shows the cost next to the price icon.
                        if(boosterNumber > 0)
                        {
							textPrice.Text = boosterNumber.ToString ();
                            if (priceGfx)
                                priceGfx.GetComponent<SpriteRenderer>().renderer.enabled = false; 

                            if(stockGfx)
                                stockGfx.gameObject.SetActive(true);
                        }
                        else
                        {
                            textPrice.Text = boos.Cost.ToString();
                            if (priceGfx)
                                priceGfx.GetComponent<SpriteRenderer>().renderer.enabled = true;
                            if (stockGfx)
                                stockGfx.gameObject.SetActive(false);
                        }
                    }
                    else
                    {
                        // A locked booster hides both icons and shows only the unlock level.
                        if (priceGfx)
                            priceGfx.GetComponent<SpriteRenderer>().renderer.enabled = false;
                        if (stockGfx)
                            stockGfx.gameObject.SetActive(false);

                        UnlockLevelText.Text = "LEVEL " + (unlockScene).ToString();
                        textPrice.Text = string.Empty;
                    }
                }
			}
		}

		/// <summary>
		/// skipInit goes to the animator's SkipInit parameter, while Initialized is set true on
		/// every call. An unlocked booster gets the unlocked state and a visible tutorial button; a
		/// locked or unknown one gets the locked state and a hidden button.
		/// </summary>
		public void PlayInitialAnimation(bool skipInit)
		{
			if (topAnimator != null) 
			{
				topAnimator.SetBool ("SkipInit", skipInit);
				topAnimator.SetBool ("Initialized", true);

                if(BoosterManager.inst.GetBooster(this.BoosterType) != null && BoosterManager.inst.GetBooster(this.BoosterType).UnlockBooster)
                {
                    this.ShowLockAnimation(false);
                    this.ButtonTutorial.gameObject.SetActive(true);
                }
                else
                {
                    this.ShowLockAnimation(true);
                    this.ButtonTutorial.gameObject.SetActive(false);
                }

                // Only start-game boosters switch the info icon on here; in-game ones keep
                // whatever state it already has.
                bool isStartGame = BoosterManager.inst.GetBooster(this.BoosterType) != null && BoosterManager.inst.GetBooster(this.BoosterType).UsageType == BoosterUsageTypeDef.StartGame;

                if(isStartGame)
                {
                    this.displayInfoIcon(true, isStartGame);
                }

			}

			// Set even when topAnimator is still null, which is how Start knows the call must be
			// replayed.
			isAlreadyPlayInitialAnimation = true;
		}

		public void ShowLockAnimation(bool lockStatus)
		{
			if (topAnimator != null) 
			{
				topAnimator.SetBool ("isLocked", lockStatus);
			}
		}

		/// <summary>
		/// Looks up any missing animator by the same child paths as Start, for calls that arrive
		/// before Start has run.
		/// </summary>
		private void checkAndAssignAnimatorValues()
		{
			if (topAnimator == null) 
			{
				topAnimator = this.transform.FindChild ("Anim").GetComponent<Animator>();
			}

			if (childAnimator == null) 
			{
				childAnimator = this.transform.FindChild ("Anim").FindChild ("ButtonAnimation").FindChild ("Anim").GetComponent<Animator> ();
			}

            if (tutorialIconAnimator == null)
            {
                tutorialIconAnimator = this.transform.FindChild("Anim").FindChild("ButtonInfo").FindChild("Anim").GetComponent<Animator>();
            }
		}

		/// <summary>
		/// Maps CurrentState to animator parameters: Disable and Enable differ only in isDisabled
		/// and both stop the selection animation, while Selected plays it and leaves isDisabled
		/// unchanged. BoosterManager must return a booster for BoosterType, because its UsageType
		/// is read directly.
		/// </summary>
		public void DisplayAnimationfromBoosterState()
		{
            bool isStartGame;
            Booster boos;

            boos = BoosterManager.inst.GetBooster(this.BoosterType);
            isStartGame = boos.UsageType == BoosterUsageTypeDef.StartGame;

			checkAndAssignAnimatorValues ();

            var booster = BoosterManager.inst.GetBooster(this.BoosterType);
            bool isStartBooster = (booster.UsageType == BoosterUsageTypeDef.StartGame);

            // For start-game boosters the tutorial button is enabled in every state; for other
            // boosters, each state below sets it.
            if (isStartBooster)
            {
                ButtonTutorial.EnableButton(true);
            }

			switch (this.CurrentState) 
			{
			    case BoosterState.Disable:
				    topAnimator.SetBool ("isDisabled", true);
				    childAnimator.SetBool ("Play", false);
                    displayInfoIcon(false, isStartGame);
                        if (!isStartBooster)
                            {
                                ButtonTutorial.EnableButton(false);
                            }
				    break;
			    case BoosterState.Enable:
				    topAnimator.SetBool ("isDisabled", false);
				    childAnimator.SetBool ("Play", false);
                    displayInfoIcon(false, isStartGame);
                        if (!isStartBooster)
                        {
                            ButtonTutorial.EnableButton(false);
                        }
				    break;
			    case BoosterState.Selected:
				    childAnimator.SetBool ("Play", true);
                    displayInfoIcon(true, isStartGame);
                    if (!isStartBooster)
                    {
                        ButtonTutorial.EnableButton(true);
                    }
				    break;
			}
        }

		public void ResetBoosterButtonDefaultValue()
		{
			isButtonDisable = false;
		}

		/// <summary>
		/// Shows the disabled look, stops the selection animation and blocks input until
		/// DisplayBoosterIcon or ResetBoosterButtonDefaultValue clears isButtonDisable.
		/// </summary>
		public void HideBoosterIcon()
		{
            bool isStartGame;
            bool isStartBooster;
            Booster boos;

            boos = BoosterManager.inst.GetBooster(this.BoosterType);
            isStartGame = boos.UsageType == BoosterUsageTypeDef.StartGame;

            isStartBooster = (boos.UsageType == BoosterUsageTypeDef.StartGame);


            checkAndAssignAnimatorValues ();

			topAnimator.SetBool ("isDisabled", true);

			childAnimator.SetBool ("Play", false);

            displayInfoIcon(false, isStartGame);

            if (!isStartBooster)
            {
                ButtonTutorial.EnableButton(false);
            }

			isButtonDisable = true;
		}

		/// <summary>
		/// Turns the button back on and plays the selection animation, leaving the info icon and
		/// tutorial button as they are.
		/// </summary>
		public void DisplayBoosterIcon()
		{
			checkAndAssignAnimatorValues ();

			topAnimator.SetBool ("isDisabled", false);

			childAnimator.SetBool ("Play", true);

			isButtonDisable = false;
		}


        /// <summary>
        /// For start-game boosters the info icon plays whatever newState is; only other boosters
        /// follow newState.
        /// </summary>
        private void displayInfoIcon(bool newState, bool isStartGameType)
        {
            if (!isStartGameType)
            {
                tutorialIconAnimator.SetBool("Play", newState);
            }
            else
            {
                tutorialIconAnimator.SetBool("Play", true);
            }
        }

		public override bool ProcessInput (bool pressed, bool hold, bool released, Ray ray)
		{
			if (isButtonDisable) 
			{
				return false;
			}

			// The ray origin is reduced to x and y so it can be tested against the 2D colliders.
			Vector3 rayOrigin = (Vector3)((Vector2)ray.origin);

			bool isButtonPressed = this.collider2D.OverlapPoint ((Vector2)rayOrigin);

			Booster boosterData = BoosterManager.inst.GetBooster( this.BoosterType );

			bool isTutorialButtonPressed = ButtonTutorial.collider2D.OverlapPoint ((Vector2)rayOrigin);

			// Selection happens on release over the booster, but not when the point is also over
			// the tutorial button, so tapping the info icon does not select the booster.
			if (isButtonPressed && released && !isTutorialButtonPressed)
			{
				Debug.Log ("ButtonBooster Press: " + this.BoosterType.ToString ());

				if(boosterData != null && boosterData.UsageType == BoosterUsageTypeDef.InGame)
				{
					BoosterManager.inst.SetSelectedInGameBooster(this.BoosterType);
				}
				else if(boosterData != null && boosterData.UsageType == BoosterUsageTypeDef.StartGame)
				{
					BoosterManager.inst.SetSelectedStartGameBooster(this.BoosterType);
				}
			}

			// The tutorial button receives the same input; if it reports a click, this method
			// returns true and skips the booster's own click result, or returns false when
			// BoosterManager has no data for the type.
			if (ButtonTutorial != null) 
			{
				if (ButtonTutorial.ProcessInput (pressed, hold, released, ray)) 
				{
					if (boosterData == null) 
						return false;

					if (boosterData.UsageType == BoosterUsageTypeDef.InGame)
					{
						// An in-game tutorial starts only while an in-game booster is active, and
						// it uses the current board data.
						if (BoosterManager.inst.CurrentActiveIngameBooster != null) 
						{
							var boardData = GameSceneManager.CurrentBoardManager.GetCurrentBoardData();

							TutorialManager.inst.StartTutorial(this.BoosterType.ToString(), boardData);
						}
					} 
					else if (boosterData.UsageType == BoosterUsageTypeDef.StartGame)
					{
						PopupInSceneManager.inst.SpawnPopup(PopupType.BoosterInformationPopUp, this.BoosterType.ToString());
					}
					return true;
				}
			}

			// Otherwise the base click state decides, and only the value 1 counts as a click.
			int clickState = this.ProcessInputInt (pressed , hold, released , ray);

			return clickState == 1;
		}

		/// <summary>
		/// Processes the input tutorial button.
		/// </summary>
		/// <returns><c>true</c>, if input tutorial button was processed, <c>false</c> otherwise.</returns>
		/// <param name="pressed">If set to <c>true</c> pressed.</param>
		/// <param name="hold">If set to <c>true</c> hold.</param>
		/// <param name="released">If set to <c>true</c> released.</param>
		/// <param name="ray">Ray.</param>
		public bool ProcessInputTutorialButton (bool pressed, bool hold, bool released, Ray ray)
		{		
			// Handles only the tutorial button: it returns false unless the point is over that
			// button, then follows the same tutorial branch as ProcessInput.
			Vector3 rayOrigin = (Vector3)((Vector2)ray.origin);

			Booster boosterData = BoosterManager.inst.GetBooster( this.BoosterType );

			bool isTutorialButtonPressed = ButtonTutorial.collider2D.OverlapPoint ((Vector2)rayOrigin);

		    if (isTutorialButtonPressed)
			{
				if (ButtonTutorial != null) 
				{

					if (ButtonTutorial.ProcessInput (pressed, hold, released, ray)) 
					{
						if (boosterData == null) 
							return false;

						if (boosterData.UsageType == BoosterUsageTypeDef.InGame)
						{
							if (BoosterManager.inst.CurrentActiveIngameBooster != null) 
							{
								var boardData = GameSceneManager.CurrentBoardManager.GetCurrentBoardData();

								TutorialManager.inst.StartTutorial(this.BoosterType.ToString(), boardData);
							}
						} 
						else if (boosterData.UsageType == BoosterUsageTypeDef.StartGame)
						{
							PopupInSceneManager.inst.SpawnPopup(PopupType.BoosterInformationPopUp, this.BoosterType.ToString());
						}
						return true;
					}
				}

				// If the tutorial button did not report a click, the booster's own click state
				// decides the result.
				int clickState = this.ProcessInputInt (pressed , hold, released , ray);

				return clickState == 1;
			}

			return false;
		}

	}
}
