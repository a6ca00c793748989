/*
 * Confirms the purchase of one permanent booster. Init turns its string parameter into a booster
 * type, then fills the icon and the localized title. OK starts a gold purchase, and on success it
 * applies the booster's immediate effect, calls the callback set by the shop and flags the popup
 * to close. Update then despawns it on the next frame.
 */
using UnityEngine;
using TALLANOR;

public class ShopConfirmPopup : SnapCenterPopup
{
	public Button2D ButtonClose;
    public Button2D ButtonOK;
	
	public TextCtrl titleText;
    public SpriteRenderer BoosterGfx;
    public Animation RayAnimation;

    public BoosterTypeDef BoosterType { get; set; }
    public delegate void UpdatePurchaseIconDelegate();

    /// <summary>
    /// Set by the opening shop through SetupUpdatePurchaseIconCallBack; it is invoked unguarded
    /// after a successful purchase, so it must be set before OK is pressed.
    /// </summary>
    private UpdatePurchaseIconDelegate updatePurchaseIcon;
    /// <summary>
    /// Set on a successful purchase and consumed by the next Update, which closes the popup.
    /// </summary>
    private bool didCloseWithPurchase = false;
    private Transform selectedTransformBooster;
    private Animator boosterAnim;
	
    public ShopConfirmPopup()
    {

    }

	public override void Start()
    {
        base.Start();
    }
	
	public override void Init(string param)
	{
		base.Init(param);

        // param must be one of the enum names listed here, such as the string ShopPopup passes
        // from BoosterType.ToString(); any other value leaves BoosterType unchanged.
        switch (param)
        {
            case "Random_Color_Tilebombs": BoosterType = BoosterTypeDef.Random_Color_Tilebombs; break;
            case "Random_Surround_Tilebombs": BoosterType = BoosterTypeDef.Random_Surround_Tilebombs; break;
            case "Random_Line_Tilebombs": BoosterType = BoosterTypeDef.Random_Line_Tilebombs; break;
            case "PlusMaxHeart": BoosterType = BoosterTypeDef.PlusMaxHeart; break; 
            case "GoldIdol": BoosterType = BoosterTypeDef.GoldIdol; break; 
            case "DiamondIdol": BoosterType = BoosterTypeDef.DiamondIdol; break; 
            case "FastHeartCooldown": BoosterType = BoosterTypeDef.FastHeartCooldown; break;
        }

        setupTextToPopup();
		toShow = true;
	}

    private void setupTextToPopup()
    {


        string text = Localization.T("GetPermenantBooster");
        
        // The sprite key is "Booster_" plus the enum name, e.g. "Booster_GoldIdol".
        BoosterGfx.sprite = SpriteManager.GetSpriteByKey("Booster_" + BoosterType, SpriteManager.Category.Generic);

        // Each case fills the "{0}" placeholder of the shared template with that booster's
        // localized title; an unlisted type keeps the template as it is.
        switch (BoosterType)
        {
            case BoosterTypeDef.Random_Color_Tilebombs : text = text.Replace("{0}", Localization.T("StartBoosterColorTitle"));
                break;
            case BoosterTypeDef.Random_Line_Tilebombs : text = text.Replace("{0}", Localization.T("StartBoosterLineTitle"));;
                break;
            case BoosterTypeDef.Random_Surround_Tilebombs : text = text.Replace("{0}", Localization.T("StartBoosterSurroundTitle"));;
                break;
            case BoosterTypeDef.PlusMaxHeart : text = text.Replace("{0}", Localization.T("PermanantBoosterPlusMaxHeartTitle"));;
                break;
            case BoosterTypeDef.GoldIdol : text = text.Replace("{0}", Localization.T("PermanantBoosterGoldIdolTitle"));;
                break;
            case BoosterTypeDef.DiamondIdol : text = text.Replace("{0}", Localization.T("PermanantBoosterDiamondIdolTitle"));;
                break;
            case BoosterTypeDef.FastHeartCooldown : text = text.Replace("{0}", Localization.T("PermanantBoosterFastHeartCooldownTitle"));
                break;
        }

        titleText.Text = text;
    }

    public void SetupUpdatePurchaseIconCallBack(UpdatePurchaseIconDelegate callback)
    {
        updatePurchaseIcon = callback;
    }
	
	public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
	{		
        if (ButtonOK != null && ButtonOK.ProcessInput(pressed, hold, released, ray))
        {
            // The purchase result arrives in the callback; this branch returns true whether the
            // purchase succeeds or not.
            GoldBuyHelper.BuyPermanentBooster(BoosterType, delegate(bool purchaseSuccessful)
            {
                if (purchaseSuccessful)
                {
                    updatePurchaseIcon();
                    if (BoosterType == BoosterTypeDef.PlusMaxHeart)
                    {
                        LevelSelectGUI.GetInstance().UpdateMaxHeartNumber();
                        // Tops hearts up to the new slot count: with HeartSlot 6 and 4 hearts, 2
                        // are added, and nothing is added if hearts already reach the slot count.
                        if (PPLSDKConfig.inst.HeartSlot > UserItemHandler.GetInstance().Controller.Hearts)
                        {
                            int diff = PPLSDKConfig.inst.HeartSlot - UserItemHandler.GetInstance().Controller.Hearts;

                            UserItemHandler.GetInstance().Controller.AddHeart((uint)(diff));
                        }
                    }
                    else if (BoosterType == BoosterTypeDef.FastHeartCooldown)
                    {
                        // Writes the cooldown straight into the shared config value.
                        PPLSDKConfig.inst.HeartCooldown = 900;
                    }

                    playPurchesedItem();
                }
            }, Analytics.ScreenType.PermaShopScreen);
            return true;
        }

        if (ButtonClose != null && ButtonClose.ProcessInput(pressed, hold, released, ray))
		{
			PopupInSceneManager.inst.DespawnPopup(this, false, false);
			AudioManager.inst.PlaySound((int)COMMON_SOUNDS.MainPopUpOut);
			return true;
		}

		return false;
	}

	void Update()
	{
        checkFinishStatus();
	}

    /// <summary>
    /// Closes the popup on the frame after a purchase succeeds and resets the flag, so the close is
    /// requested only once.
    /// </summary>
    private void checkFinishStatus()
    {
        if (didCloseWithPurchase == true)
        {
            PopupInSceneManager.inst.DespawnPopup(this, false, false);
            didCloseWithPurchase = false;
        }
    }
	
	private void playPurchesedItem()
	{
        // OK is disabled and hidden before closing so it cannot start a second purchase.
        ButtonOK.EnableButton(false);
        ButtonOK.gameObject.SetActive(false);
        didCloseWithPurchase = true;
        RayAnimation.Play("RayDoubleRotation_Purchase");
	}
	
    public override void DespawnPopup()
    {
        base.DespawnPopup();
        AudioManager.inst.PlaySound((int)COMMON_SOUNDS.SidePanelOut);
    }
}
