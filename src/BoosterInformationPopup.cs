/*
 * Popup that explains one booster. Init maps its string argument to BoosterType and reads the
 * booster's state, Start fills in the title, body, price and sprite for that type, and
 * ProcessInput despawns the popup on a close or buy press. When the popup despawns, a buy press
 * selects the booster as a start-of-game booster unless it was already selected.
 */
using UnityEngine;
using System;

public class BoosterInformationPopup : SnapCenterPopup 
{
	#region Properties
	
	public TALLANOR.Button2D buttonClose;
	public TALLANOR.Button2D buttonBuy;

	public TextCtrl titleText;
	public TextCtrl bodyText;
	public TextCtrl priceText;

	public SpriteRenderer BoosterGfx;

	public BoosterTypeDef BoosterType {get; set;}

	/// <summary>
	/// Set by the buy button and read in DespawnPopup.
	/// </summary>
	private bool isPressBuy = false;
    /// <summary>
    /// True when the booster was already in the Selected state at Init, which stops a buy press
    /// from selecting it again.
    /// </summary>
    private bool isPressActivateToClosePopup = false;

	#endregion	

	#region Functions

	public override void Start ()
	{
		base.Start ();
		// Turns on the staggered ToShowList initialisation in BasePopup.Update.
		toShow = true;
		// Uses whatever BoosterType holds at this point, so Init must have run first for the right
		// texts to be chosen.
		setupTextToPopup();
	}

	public override void Init (string param)
	{
		base.Init (param);

		// A string that matches no case leaves BoosterType unchanged.
		switch (param) 
		{
		case "Random_Color_Tilebombs":
			BoosterType = BoosterTypeDef.Random_Color_Tilebombs;
            
			break;
		case "Random_Surround_Tilebombs":
			BoosterType = BoosterTypeDef.Random_Surround_Tilebombs;
            break;
		case "Random_Line_Tilebombs":
			BoosterType = BoosterTypeDef.Random_Line_Tilebombs;
            break;
        case "PlusMaxHeart":
                BoosterType = BoosterTypeDef.PlusMaxHeart;
            break;
        case "GoldIdol":
                BoosterType = BoosterTypeDef.GoldIdol;
            break;
        case "DiamondIdol":
                BoosterType = BoosterTypeDef.DiamondIdol;
            break;
        case "FastHeartCooldown":
                BoosterType = BoosterTypeDef.FastHeartCooldown;
            break;
		}
	    BoosterStatus boosterStatus = BoosterManager.inst.GetBoosterStatus(BoosterType);
        Booster boosterData = BoosterManager.inst.GetBooster(BoosterType);
	    // Permanent boosters get no buy button.
	    if (boosterData != null
            && boosterData.UsageType == BoosterUsageTypeDef.PermanantBooster)
	    {
	        buttonBuy.gameObject.SetActive(false);
	    }

        if (boosterStatus != null
            && boosterStatus.CurrentState == BoosterState.Selected)
        {
            isPressActivateToClosePopup = true;
        }
	}

	/// <summary>
	/// Close is checked before buy, so a press that both buttons report counts only as a close.
	/// Returns false when neither button consumed the input.
	/// </summary>
	public override bool ProcessInput (bool pressed, bool hold, bool released, Ray ray)
	{

		if (buttonClose != null)
		{
			if (buttonClose.ProcessInput(pressed, hold, released, ray))
			{
				PopupInSceneManager.inst.DespawnPopup(this);

				return true;
			}
		}

		if (buttonBuy != null)
		{
			if (buttonBuy.ProcessInput(pressed, hold, released, ray))
			{
			    // Recorded before despawning so that DespawnPopup can act on it.
			    isPressBuy = true;

				PopupInSceneManager.inst.DespawnPopup(this);

				return true;
			}
		}

		return false;	
	}

	private void setupTextToPopup()
	{
		// The texts and the sprite are set only when all three text fields are assigned.
		if (titleText != null
			&& bodyText != null
			&& priceText != null)
		{
			int price = BoosterManager.inst.GetCostFromBoosterType(BoosterType);

            // The sprite key is built from the enum name; for example, GoldIdol gives
            // Booster_GoldIdol.
            BoosterGfx.sprite = SpriteManager.GetSpriteByKey("Booster_" + BoosterType, SpriteManager.Category.Generic);

			// Types not listed here keep their existing texts.
			switch(BoosterType)
			{
			case BoosterTypeDef.Random_Color_Tilebombs:
				titleText.Text = Localization.T("StartBoosterColorTitle").ToUpper();
				bodyText.Text = Localization.T("StartBoosterColorDesc").ToUpper();
				priceText.Text = price.ToString();
			break;

			case BoosterTypeDef.Random_Line_Tilebombs:
				titleText.Text = Localization.T("StartBoosterLineTitle").ToUpper();
				bodyText.Text = Localization.T("StartBoosterLineDesc").ToUpper();
				priceText.Text = price.ToString();
			break;

			case BoosterTypeDef.Random_Surround_Tilebombs:
				titleText.Text = Localization.T("StartBoosterSurroundTitle").ToUpper();
				bodyText.Text = Localization.T("StartBoosterSurroundDesc").ToUpper();
				priceText.Text = price.ToString();
			break;

			  case BoosterTypeDef.PlusMaxHeart:
                    titleText.Text = Localization.T("PermanantBoosterPlusMaxHeartTitle").ToUpper();
                    bodyText.Text = Localization.T("PermanantBoosterPlusMaxHeartDesc").ToUpper();
                    priceText.Text = price.ToString();
                break;

                case BoosterTypeDef.GoldIdol:
                    titleText.Text = Localization.T("PermanantBoosterGoldIdolTitle").ToUpper();
                    bodyText.Text = Localization.T("PermanantBoosterGoldIdolDesc").ToUpper();
                    priceText.Text = price.ToString();
                break;

                case BoosterTypeDef.DiamondIdol:
                    titleText.Text = Localization.T("PermanantBoosterDiamondIdolTitle").ToUpper();
                    bodyText.Text = Localization.T("PermanantBoosterDiamondIdolDesc").ToUpper();
                    priceText.Text = price.ToString();
                break;

                case BoosterTypeDef.FastHeartCooldown:
                    titleText.Text = Localization.T("PermanantBoosterFastHeartCooldownTitle").ToUpper();
                    bodyText.Text = Localization.T("PermanantBoosterFastHeartCooldownDesc").ToUpper();
                    priceText.Text = price.ToString();
                break;
			}
		}
	}

	/// <summary>
	/// Selects the booster only after the exit animation has been started, and only for a buy press
	/// on a booster that was not already Selected.
	/// </summary>
	public override void DespawnPopup ()
	{

		base.DespawnPopup ();

		if (isPressBuy && !isPressActivateToClosePopup)
		{
			BoosterManager.inst.SetSelectedStartGameBooster(BoosterType);
		}
	}
	#endregion
}
