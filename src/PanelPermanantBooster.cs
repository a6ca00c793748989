/*
 * Drives one booster panel in the shop: it shows the booster's sprite, localized name and price,
 * and switches the purchase button between locked, unlocked and already-bought states. Start
 * caches child TextCtrl and Animator references by fixed child paths, and SetupSprite,
 * PlayInitialAnimation and ShowAlreadyPurchaseIcon look up again any that are still null, so they
 * work even when called before Start. BoosterType must be set first, because each of these calls
 * queries BoosterManager.inst with it.
 */
using UnityEngine;
using TALLANOR;

public class PanelPermanantBooster : MonoBehaviour {
	
	public BoosterTypeDef BoosterType { get; set; }
	
	public Button2D TutorialIcon;
	public Button2D PurchaseIcon;
	public SpriteRenderer BoosterGfx;
	
	private SwitchSprite switchSprite;

	TextCtrl textPrice;
	TextCtrl textName;

	Animator purchaseButtonAnim;
	Animator tutorialIconAnimator;

	void Start ()
	{
		textName = transform.FindChild("Name").GetComponent<TextCtrl>();

		textPrice = transform.FindChild("Button").FindChild("Anim").FindChild("Sprite").GetComponentInChildren<TextCtrl>();

		purchaseButtonAnim = transform.FindChild("Button").GetComponentInChildren<Animator>();


		tutorialIconAnimator = transform.FindChild("InfoButton").FindChild("Anim").GetComponent<Animator>();
	}
	
	void Update() {
	}

	public void SetupSprite(){
		// The sprite key comes from the enum name, so GoldIdol gives "Booster_GoldIdol".
		string _SpriteName = "Booster_" + BoosterType.ToString();

		if(BoosterType != BoosterTypeDef.NoBooster) {
			BoosterGfx.sprite = SpriteManager.GetSpriteByKey(_SpriteName, SpriteManager.Category.Generic);

			Booster booster = BoosterManager.inst.GetBooster(BoosterType);
			if(booster != null && textPrice != null){
				textPrice.Text = booster.Cost.ToString();
			}

		}

		// Fetched again outside the NoBooster check; the price and name below are read from this
		// booster once all three references are present.
		Booster _booster = BoosterManager.inst.GetBooster(BoosterType);
		
		//setup text localize
		if(textName == null)
		{
			textName = transform.FindChild("Name").GetComponent<TextCtrl>();
		}
		
		if(textPrice == null)
		{
			textPrice = transform.FindChild("Button").FindChild("Anim").FindChild("Sprite").GetComponentInChildren<TextCtrl>();
		}

		if(tutorialIconAnimator == null)
		{
			tutorialIconAnimator = transform.FindChild("InfoButton").FindChild("Anim").GetComponent<Animator>();
		}
		
		displayInfoIcon();

		// PurchaseIcon is not used inside this block, but it must be assigned for the text to
		// update.
		if(textPrice != null && textName != null && PurchaseIcon != null){

			textPrice.Text = _booster.Cost.ToString();
			textName.Text = getNameFromBoosterType(_booster.BoosterType);
		}
	}
	
	public void PlayInitialAnimation(bool skipInit){

		if(purchaseButtonAnim == null)
		{
			purchaseButtonAnim = transform.FindChild("Button").GetComponentInChildren<Animator>();
		}
		
		// With no Animator under "Button", neither the lock state nor the purchase button's
		// enabled state is changed.
		if(purchaseButtonAnim != null){
			purchaseButtonAnim.SetBool("SkipInit", skipInit);
			purchaseButtonAnim.SetBool("Initialized", true);

			// The lock animation and the purchase button follow the booster's UnlockBooster flag,
			// and a booster the manager does not return counts as locked.
			if(BoosterManager.inst.GetBooster(BoosterType) != null && BoosterManager.inst.GetBooster(BoosterType).UnlockBooster){

				ShowLockAnimation(false);

				PurchaseIcon.EnableButton(true);
			}else{
				ShowLockAnimation(true);

				PurchaseIcon.EnableButton(false);
			}
		}
	}
	
	public void ShowAlreadyPurchaseIcon(){
	
		if(purchaseButtonAnim == null)
		{
			purchaseButtonAnim = transform.FindChild("Button").GetComponentInChildren<Animator>();
		}

		// Hides the animated purchase button and shows the "Pay_Check" child in its place.
		purchaseButtonAnim.gameObject.SetActive(false);
		transform.FindChild("Pay_Check").gameObject.SetActive(true);

		PurchaseIcon.EnableButton(false);
	}
	
	public void ShowLockAnimation(bool lockStatus){
	
		if(purchaseButtonAnim != null){
			purchaseButtonAnim.SetBool("isLocked", lockStatus);
		}
	}
	
	/// <summary>
	/// Maps the four permanent booster types to localization keys; any other type yields an empty
	/// string.
	/// </summary>
	private string getNameFromBoosterType(BoosterTypeDef type){
		
		string name = string.Empty;
		
		switch(type){
		case BoosterTypeDef.GoldIdol:
			name = Localization.T("PermanantBoosterGoldIdolTitle");
			break;
		case BoosterTypeDef.DiamondIdol:
			name = Localization.T("PermanantBoosterDiamondIdolTitle");
			break;
		case BoosterTypeDef.PlusMaxHeart:
			name = Localization.T("PermanantBoosterPlusMaxHeartTitle");
			break;
		case BoosterTypeDef.FastHeartCooldown:
			name = Localization.T("PermanantBoosterFastHeartCooldownTitle");
			break;
		}
		
		return name;
	}

	private void displayInfoIcon() {

		tutorialIconAnimator.SetBool("Initialized", true);
	}
}
