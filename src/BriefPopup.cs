/*
 * Drives the level briefing popup, which shows a level's objectives, its star rewards, the
 * player's equipped items and the buttons that start or leave the level. Start builds all of this
 * once from the selected level data and the inventory, and InventoryManager's close event calls
 * SetupItemSlots again whenever the inventory popup shuts. After the slots are filled, the play
 * and bag-full buttons are set up on a short coroutine delay. ProcessInput sends each touch
 * through a fixed priority chain of buttons. Update redraws the battery bar every frame and
 * handles scene-state messages addressed to the briefing scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static PPLSDK;
using TALLANOR;

/// <summary>
/// A popup that sits in the scene, opened with an origin string through Init and then set up in
/// Start. itemSlotButtons and itemsInSlots are parallel arrays: index 0 is the rechargeable (stick)
/// slot and higher indices are consumable or locked slots.
/// </summary>
public class BriefPopup : SnapCenterPopup
{
	public const float SHOWPLAYBUTTON_DELAY = 2f;

	private const string REWARD_EVENT_NAME = "threeStars";

	public TALLANOR.Button2D buttonClose;
	public TALLANOR.Button2D buttonPlay;
	public TALLANOR.Button2D buttonBagFull;
	
	public TextCtrl titleText;
	public TextCtrl TimeRemainTxt;
	public Transform ObjectiveGrp;

	private int currentActualGold = 0;
	private bool isInGame = false;

	public TALLANOR.StarGauge starGauge;
	public Transform objectiveSprite;
	public Transform objectiveText;
	public Transform BagFullText;

	private UserProgressController userDataController;
	private TALRORALevelData selectedLevelData;

	/// <summary>
	/// Origin name passed to Init. Start compares it with "LevelSelectGUI" and "AdventureScreen",
	/// so Init has to run before Start for those checks to match.
	/// </summary>
	private string openFrom = string.Empty;

	/// <summary>
	/// Filled from the children of ItemSelectionGrp each time SetupItemSlots runs. Their order sets
	/// which slot is the stick slot (0) and which is the gold-bought extra slot (the last).
	/// </summary>
	private TALLANOR.Button2D[] itemSlotButtons;
	/// <summary>
	/// Holds the item shown in each slot, or null for a blank or locked slot. ProcessInput passes
	/// these to the inventory popup, and defineLevelStartAnalyticDetail reads them.
	/// </summary>
	private Inventory.Item[] itemsInSlots;
	public ChargeStuffPanel ChargePanel;
	private float ChargeBarCount;
	private TextCtrl equipmentTextTitle;
	private string currentEquipStickName = string.Empty;
	/// <summary>
	/// Scene name sent to inventory popups and analytics. Start changes it only when the popup was
	/// opened from "AdventureScreen".
	/// </summary>
	private string currentScene = "GameplayScreen";

	public override void Start()
	{
		base.Start();

		// Input axes are reset on both sides of turning multi-touch off, so input held from before
		// the popup opened doesn't carry into it. Multi-touch is turned back on only on the close
		// paths outside GameScreen.
		Input.ResetInputAxes();
		Debug.LogWarning("BriefPopup.Start() : ResetInput");
		Input.multiTouchEnabled = false;
		Input.ResetInputAxes();
		
		// Read once here. The close button and the Close scene message later use it to decide
		// between loading LevelSelect and just restoring multi-touch.
		isInGame = SceneManager.inst.currentSceneName == "GameScreen" ? true : false;

		selectedLevelData = (TALRORALevelData)LevelDataManager.GetSelectedLevelData();

		titleText.Text = Localization.T("Level").ToUpper() + " " + selectedLevelData.id;
		switch(selectedLevelData.objective)
		{
		case TALRORALevelData.OBJECTIVE.ReachScore:
			// Only the first score target appears as the objective, formatted with group
			// separators from Localization.ci.
			string strObjective = selectedLevelData.scoreTarget[0].ToString("N0", Localization.ci);
			objectiveText.GetComponent<TextCtrl>().Text = strObjective;
			objectiveSprite.GetComponent<SpriteRenderer>().sprite = SpriteManager.GetSpriteByKey("Objective_Score", SpriteManager.Category.Generic);
			break;
		case TALRORALevelData.OBJECTIVE.DestroyGel:
			objectiveSprite.GetComponent<SpriteRenderer>().sprite = SpriteManager.GetSpriteByKey("Objective_Mud", SpriteManager.Category.Generic);
			// This objective has no count text, so the icon is moved 15 units down to sit where
			// the icon and text pair would be.
			objectiveSprite.transform.localPosition += new Vector3(0, -15, 0);
			objectiveText.gameObject.SetActive(false);
			break;
		case TALRORALevelData.OBJECTIVE.DropToBottom:
		case TALRORALevelData.OBJECTIVE.DestroyCube:
		case TALRORALevelData.OBJECTIVE.DefeatBoss:
		case TALRORALevelData.OBJECTIVE.Multiple:		
			// The template sprite and text are hidden, and one clone is made per target, centred
			// on x = 0 with a 76-unit step. With three targets the clones go at -76, 0 and 76;
			// with four, at -114, -38, 38 and 114. Any other count, including 0 or more than 4,
			// clones nothing.
			objectiveSprite.gameObject.SetActive(false);
			objectiveText.gameObject.SetActive(false);
			int counter = selectedLevelData.targetNumber.Count;
			if(counter == 1)
			{
				CloneObjectiveSprite(0, -34, 1.1f, "Objective_" + selectedLevelData.targetType[0].ToString(), selectedLevelData.targetNumber[0]);
			}
			else if(counter == 2)
			{
				CloneObjectiveSprite(-38, -34, 1.1f, "Objective_" + selectedLevelData.targetType[0].ToString(), selectedLevelData.targetNumber[0]);
				CloneObjectiveSprite(38, -34, 1.1f, "Objective_" + selectedLevelData.targetType[1].ToString(), selectedLevelData.targetNumber[1]);
			}
			else if(counter == 3)
			{
				CloneObjectiveSprite(-76, -34, 1.1f, "Objective_" + selectedLevelData.targetType[0].ToString(), selectedLevelData.targetNumber[0]);
				CloneObjectiveSprite(0, -34, 1.1f, "Objective_" + selectedLevelData.targetType[1].ToString(), selectedLevelData.targetNumber[1]);
				CloneObjectiveSprite(76, -34, 1.1f, "Objective_" + selectedLevelData.targetType[2].ToString(), selectedLevelData.targetNumber[2]);
			}
			else if(counter == 4)
			{
				CloneObjectiveSprite(-114, -34, 1.1f, "Objective_" + selectedLevelData.targetType[0].ToString(), selectedLevelData.targetNumber[0]);
				CloneObjectiveSprite(-38, -34, 1.1f, "Objective_" + selectedLevelData.targetType[1].ToString(), selectedLevelData.targetNumber[1]);
				CloneObjectiveSprite(38, -34, 1.1f, "Objective_" + selectedLevelData.targetType[2].ToString(), selectedLevelData.targetNumber[2]);
				CloneObjectiveSprite(114, -34, 1.1f, "Objective_" + selectedLevelData.targetType[3].ToString(), selectedLevelData.targetNumber[3]);
			}
			break;
		}
		
		userDataController = UserProgressHandler.GetInstance().Controller;

		// This value is the stored high score, not a star count. Any value above zero lets the
		// gauge show the stars earned against the score targets passed to Init just above.
		int levelBeaten = userDataController.GetLevelHighScore(selectedLevelData.id);
		
		starGauge.Init(selectedLevelData.scoreTarget.ToArray());

		if(levelBeaten > 0)
		{
			starGauge.BriefPopupSetStar(levelBeaten);
		}
		else
		{
			starGauge.ClearStar();
		}

		if (friendPanel != null)
		{
			friendPanel.SetLevelId(selectedLevelData.id);
		}

		UpdateCost();

		toShow = true;

		SceneStateManager.SetCurrentSceneState(SceneStateManager.SceneStateType.BriefingScene);

		AudioManager.inst.PlaySound(AudioKey.ui_sound_confirm, 0f);
		showCloseButton();

		if (openFrom == "LevelSelectGUI")
		{
			ToShowList.Add(buttonPlay);
		}
		
		if(openFrom == "AdventureScreen")
		{
			currentScene = openFrom;
		}

		// Subscribed here and removed in OnDestroy; LoginSuccess calls Start again, so any earlier
		// subscription is removed first.
		InventoryManager.Instance.OnCloseEvent -= SetupItemSlots;
		InventoryManager.Instance.OnCloseEvent += SetupItemSlots;

		SetupItemSlots();

		SetupLevelRewards();

		InventoryManager.Instance.OnShowLevelBriefing();

		setupUIText();
		
		enableStickButton();
	}

	/// <summary>
	/// Sets the localized equipment header, found by its fixed child path under the popup.
	/// </summary>
	private void setupUIText()
	{		
		equipmentTextTitle =  transform.FindChild("Anim/Content/ItemSelectionGrp/HeaderText/Text").GetComponent<TextCtrl>();
		equipmentTextTitle.Text = Localization.T("BriefPopupEquipmentTitle");
	}

	/// <summary>
	/// Runs after a delay from SetupItemSlots, once itemSlotButtons is filled, because
	/// setSlotDropMode loops over it. A level counts as unlocked when its id is no higher than the
	/// last unlocked node id. If it is locked, neither the play nor the bag-full button is shown.
	/// If it is unlocked, exactly one of them shows, depending on the inventory overflow flag.
	/// </summary>
	private void SetupPlayButton()
	{
		bool unlocked = (LevelDataManager.GetSelectedLevelData().id <= UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId(false));
		bool bagFull = InventoryManager.Instance.IsInventoryOverflow;

		buttonPlay.gameObject.SetActive(!bagFull && unlocked);
		buttonBagFull.gameObject.SetActive(bagFull && unlocked);
		BagFullText.gameObject.SetActive(bagFull && unlocked);
		// Slot backgrounds get the red drop tint only when the bag is full and the level is
		// unlocked. SetLockedSlot tests the same condition to hide its own background.
		setSlotDropMode(bagFull && unlocked);

		if (bagFull)
		{
			buttonBagFull.Initialize();
		}
		else
		{
			buttonPlay.Initialize();
		}
	}

	Button2D rewardButton1;
	Button2D rewardButton2;
	Button2D rewardButton3;

	Transform rewardGroup = null;
	/// <summary>
	/// Fills the three reward slots in the top tray with the icons for this level's star rewards.
	/// An empty icon key leaves the slot's sprite null. A reward that has been claimed and has a
	/// sprite gets its checkmark and a white colour; unclaimed rewards keep the prefab's colour.
	/// The animated reveal is then left to showRewardSequence.
	/// </summary>
	void SetupLevelRewards()
	{
		string icon1, icon2, icon3;
		InventoryManager.Instance.GetLevelRewardsIcons(selectedLevelData.id, out icon1, out icon2, out icon3);

		rewardGroup = transform.Find("Anim/Content/TopGrp/RewardGrp");

		Transform reward1 = rewardGroup.Find("RewardSlot1");
		Transform reward2 = rewardGroup.Find("RewardSlot2");
		Transform reward3 = rewardGroup.Find("RewardSlot3");

		rewardButton1 = reward1.GetComponent<Button2D>();
		rewardButton2 = reward2.GetComponent<Button2D>();
		rewardButton3 = reward3.GetComponent<Button2D>();

		Transform rewardSprite1 = reward1.Find("Anim/Sprite");
		Transform rewardSprite2 = reward2.Find("Anim/Sprite");
		Transform rewardSprite3 = reward3.Find("Anim/Sprite");

		SpriteRenderer reward1Sprite = rewardSprite1.GetComponent<SpriteRenderer>();
		SpriteRenderer reward2Sprite = rewardSprite2.GetComponent<SpriteRenderer>();
		SpriteRenderer reward3Sprite = rewardSprite3.GetComponent<SpriteRenderer>();

		bool reward1Claimed = InventoryManager.Instance.IsLevelRewardClaimed(selectedLevelData.id, 1);
		bool reward2Claimed = InventoryManager.Instance.IsLevelRewardClaimed(selectedLevelData.id, 2);
		bool reward3Claimed = InventoryManager.Instance.IsLevelRewardClaimed(selectedLevelData.id, 3);

		reward1Sprite.sprite = string.IsNullOrEmpty(icon1) ? null : SpriteManager.GetSpriteByKey(icon1, SpriteManager.Category.Item);
		reward2Sprite.sprite = string.IsNullOrEmpty(icon2) ? null : SpriteManager.GetSpriteByKey(icon2, SpriteManager.Category.Item);
		reward3Sprite.sprite = string.IsNullOrEmpty(icon3) ? null : SpriteManager.GetSpriteByKey(icon3, SpriteManager.Category.Item);

		Transform reward1Mark = rewardGroup.transform.Find("RewardSlot1/Anim/Sprite/checkmark");
		Transform reward2Mark = rewardGroup.transform.Find("RewardSlot2/Anim/Sprite/checkmark");
		Transform reward3Mark = rewardGroup.transform.Find("RewardSlot3/Anim/Sprite/checkmark");

		if (reward1Claimed && reward1Sprite.sprite != null)
		{
			reward1Mark.gameObject.SetActive(reward1Claimed);
			reward1Sprite.color = Color.white;
		}
		if (reward2Claimed && reward2Sprite.sprite != null)
		{
			reward2Mark.gameObject.SetActive(reward2Claimed);
			reward2Sprite.color = Color.white;
		}
		if (reward3Claimed && reward3Sprite.sprite != null)
		{
			reward3Mark.gameObject.SetActive(reward3Claimed);
			reward3Sprite.color = Color.white;
		}

		StartCoroutine(showRewardSequence());
	}

	/// <summary>
	/// Fetches the icons again to decide the layout. If all three are empty, the tray is hidden and
	/// the title (y 286) and the objective group (y 148) move up into its space. Otherwise the
	/// tray's hide clip plays, then its default clip, and the reward buttons are initialized. The
	/// filled slots then animate in with 0.05 s and 0.04 s gaps, about 1.5 s in total. Last of all,
	/// a locator clip marks each unclaimed reward that is rechargeable.
	/// </summary>
	IEnumerator showRewardSequence()
	{
		String icon1,icon2,icon3;
		InventoryManager.Instance.GetLevelRewardsIcons(selectedLevelData.id, out icon1, out icon2, out icon3);

		bool empty = string.IsNullOrEmpty(icon1) && string.IsNullOrEmpty(icon2) && string.IsNullOrEmpty(icon3);
		if (empty)
		{
			rewardGroup.gameObject.SetActive(false);

			titleText.transform.localPosition = new Vector3(
				0,
				286, 
				titleText.transform.localPosition.z);

			ObjectiveGrp.transform.localPosition = new Vector3(
				0,
				148, 
				ObjectiveGrp.transform.localPosition.z);
			yield break;
		}

		rewardGroup.animation.Play("rewardtray_hide");
		yield return new WaitForSeconds(0.2f);
		rewardGroup.animation.Play();
		yield return new WaitForSeconds(0.5f);

		rewardButton1.Initialize();
		rewardButton2.Initialize();
		rewardButton3.Initialize();

		yield return new WaitForSeconds(0.2f);

		Transform reward1 = rewardButton1.transform;
		Transform reward2 = rewardButton2.transform;
		Transform reward3 = rewardButton3.transform;

		bool isItem1Stick = false;
		bool isItem2Stick = false;
		bool isItem3Stick = false;
		// GetLevelReward is called only for slots that have an icon, so an empty slot never has
		// its IsRechargable read.
		if (!string.IsNullOrEmpty(icon1)) isItem1Stick = InventoryManager.Instance.GetLevelReward(selectedLevelData.id, 1).IsRechargable;
		if (!string.IsNullOrEmpty(icon2)) isItem2Stick = InventoryManager.Instance.GetLevelReward(selectedLevelData.id, 2).IsRechargable;
		if (!string.IsNullOrEmpty(icon3)) isItem3Stick = InventoryManager.Instance.GetLevelReward(selectedLevelData.id, 3).IsRechargable;

		if (!string.IsNullOrEmpty(icon1))
		{
			reward1.animation.Play();
		}
		yield return new WaitForSeconds(0.05f);
		if (!string.IsNullOrEmpty(icon2))
		{
			reward2.animation.Play();
		}
		yield return new WaitForSeconds(0.04f);
		if (!string.IsNullOrEmpty(icon3))
		{
			reward3.animation.Play();
		}
		yield return new WaitForSeconds(0.5f);

		// The claim state is read again after the waits instead of reusing SetupLevelRewards'
		// values, so a reward claimed during the animation doesn't get the locator.
		bool reward1Claimed = InventoryManager.Instance.IsLevelRewardClaimed(selectedLevelData.id, 1);
		bool reward2Claimed = InventoryManager.Instance.IsLevelRewardClaimed(selectedLevelData.id, 2);
		bool reward3Claimed = InventoryManager.Instance.IsLevelRewardClaimed(selectedLevelData.id, 3);

		if (isItem1Stick && !reward1Claimed)
			reward1.FindChild("Anim/Sprite").GetComponent<Animation>().Play("Brief_locator_animation");
		if (isItem2Stick && !reward2Claimed)
			reward2.FindChild("Anim/Sprite").GetComponent<Animation>().Play("Brief_locator_animation");
		if (isItem3Stick && !reward3Claimed)
			reward3.FindChild("Anim/Sprite").GetComponent<Animation>().Play("Brief_locator_animation");
	}

	/// <summary>
	/// Puts the item's icon on the slot, hides the lock overlay and records the item in
	/// itemsInSlots at the same index. The notification dot is optional in the slot prefab, so it
	/// is set only when that child exists.
	/// </summary>
	private void SetItemToSlot(int slotIndex, Inventory.Item item, bool hasNew = false)
	{
		Transform btnTransform = itemSlotButtons[slotIndex].transform;
		Transform sprite = btnTransform.Find("Anim/Sprite");
		Transform image = sprite.Find("Image");
		SpriteRenderer spr = image.GetComponent<SpriteRenderer>();
		spr.sprite = SpriteManager.GetSpriteByKey(item.IconSprite, SpriteManager.Category.Item);
		spr.gameObject.SetActive(true);

		Transform required = sprite.Find("Required");
		required.gameObject.SetActive(false);

		Transform notification = sprite.Find("Notification");
		if (notification) notification.gameObject.SetActive(hasNew);
		
		itemsInSlots[slotIndex] = item;
	}

	/// <summary>
	/// Turns a slot into an empty, unlocked slot with no item. The notification dot, when present,
	/// can still be shown to suggest equipping something there.
	/// </summary>
	private void SetBlankSlot(int slotIndex, bool showNotification)
	{
		Transform btnTransform = itemSlotButtons[slotIndex].transform;
		Transform sprite = btnTransform.Find("Anim/Sprite");
		Transform image = sprite.transform.Find("Image");
		image.gameObject.SetActive(false);
		
		Transform required = sprite.transform.Find("Required");
		required.gameObject.SetActive(false);

		Transform notification = sprite.Find("Notification");
		if (notification) notification.gameObject.SetActive(showNotification);

		itemsInSlots[slotIndex] = null;
	}

	/// <summary>
	/// cost holds a gold price when isGoldUnlock is true, and a level number otherwise. For
	/// example, cost 12 shows "12" with the gold icon in the first case and "LEVEL 12" with the
	/// level icon in the second.
	/// </summary>
	private void SetLockedSlot(int slotIndex, int cost, bool isGoldUnlock)
	{
		Transform btnTransform = itemSlotButtons[slotIndex].transform;
		Transform sprite = btnTransform.Find("Anim/Sprite");
		Transform image = sprite.transform.Find("Image");
		image.gameObject.SetActive(false);
		
		Transform required = sprite.transform.Find("Required");
		required.gameObject.SetActive(true);

		Transform reqGold = required.Find("Gold");
		reqGold.gameObject.SetActive(isGoldUnlock);

		Transform reqLevel = required.Find("Level");
		reqLevel.gameObject.SetActive(!isGoldUnlock);

		Transform reqText = required.Find("Text");
		TextMesh reqTextCtrl = reqText.GetComponent<TextMesh>();

		Transform notification = sprite.Find("Notification");
		if (notification) notification.gameObject.SetActive(false);

		if(isGoldUnlock)
		{
			reqTextCtrl.text = cost.ToString();
		}
		else
		{
			reqTextCtrl.text = "LEVEL " + cost;
		}

		itemsInSlots[slotIndex] = null;
		bool unlocked = (LevelDataManager.GetSelectedLevelData().id <= UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId(false));
		bool bagFull = InventoryManager.Instance.IsInventoryOverflow;
		// The lock background is hidden under the same bag-full-and-unlocked condition that makes
		// setSlotDropMode show the red slot background.
		required.Find("bg").gameObject.SetActive(!(bagFull && unlocked));
	}

	/// <summary>
	/// Rebuilds every slot from the inventory. Slot 0 holds the first equipped rechargeable item,
	/// or is left blank. Equipped consumables follow from slot 1, then blank slots up to
	/// TotalEquipSlots, then locked slots up to the number of buttons. Example: 6 buttons,
	/// TotalEquipSlots 4, a stick and one consumable equipped. Slot 0 holds the stick and slot 1
	/// the consumable. Slots 2 and 3 are blank. Slot 4 is locked by level using
	/// GetLevelNeededToUnlockEquipSlot(3), and slot 5 is locked by gold price.
	/// </summary>
	private void SetupItemSlots()
	{
		// The coroutine resumes after this method has returned, so SetupPlayButton sees the newly
		// collected buttons.
		ShowPlayButtonWithDelay(0.1f);

		Transform group = transform.Find("Anim/Content/ItemSelectionGrp");

		float chargeRatio = (float)InventoryManager.Instance.MainBatteryCharges / (float)InventoryManager.Instance.MainBatteryMaxCharge;
		// This maps the charge fraction onto a 0–10 bar count, and the int cast truncates it. For
		// example, 7 charges of 10 gives 0.7 × 100 / 10 = 7 bars, and 2 of 3 gives 6.67, shown as
		// 6.
		ChargeBarCount = chargeRatio * 100 / 10;

		ChargePanel.setShowbar((int)ChargeBarCount);

		itemSlotButtons = group.GetComponentsInChildren<TALLANOR.Button2D>();

		// The array is reused and cleared when the button count hasn't changed, and reallocated
		// otherwise. That keeps the two arrays the same length.
		if(itemsInSlots == null || itemSlotButtons.Length != itemsInSlots.Length)
		{
			itemsInSlots = new Inventory.Item[itemSlotButtons.Length];
		}
		else
		{
			for (int i = 0; i < itemsInSlots.Length; i ++)
			{
				itemsInSlots[i] = null;
			}
		}

		foreach(var buttonSlot in itemSlotButtons)
		{
			buttonSlot.EnableButton(true);
			buttonSlot.Initialize();
		}

		bool hadShownStick = InventoryManager.Instance.HasShownStickRecommendationBefore(selectedLevelData.id);
		// A stick recommendation counts as new only if the level recommends one and it hasn't been
		// shown before for this level.
		bool hasNewStick = InventoryManager.Instance.ShouldRecommendStick(selectedLevelData.id) && !hadShownStick;

		int equippedCount = 0;
		foreach(var item in InventoryManager.Instance.PlayerInventory.RechargableItems())
		{
			if (!item.IsEquipped)
				continue;

			SetItemToSlot(equippedCount, item, InventoryManager.Instance.GetNewStickCount() > 0 || hasNewStick);
			currentEquipStickName = item.Name;
			equippedCount++;

			// Only one rechargeable item is placed, so at most one stick fills slot 0 even if
			// several are marked equipped.
			break;			
		}
		if (equippedCount == 0)
		{
			SetBlankSlot(0, hasNewStick);
			equippedCount++;
		}

		bool hadShownStuff = InventoryManager.Instance.HasShownStuffRecommendationBefore(selectedLevelData.id);
		bool hasNewStuff = InventoryManager.Instance.ShouldRecommendStuff(selectedLevelData.id) && !hadShownStuff;

		foreach(var item in InventoryManager.Instance.PlayerInventory.ConsumableItems())
		{
			if (!item.IsEquipped)
				continue;

			SetItemToSlot(equippedCount, item, hasNewStuff);
			equippedCount++;
		}

		int numberOfSlots = InventoryManager.Instance.TotalEquipSlots;
		for(int i = equippedCount; i < numberOfSlots; i++)
		{
			// The notification goes only on the first blank slot, and only when the stick slot is
			// the one filled slot. With equippedCount 1, slot 1 can show the dot but slots 2
			// onward can't.
			SetBlankSlot(i, hasNewStuff && equippedCount == 1 && i == equippedCount);
		}

		for(int i = numberOfSlots; i < itemSlotButtons.Length; i ++)
		{
			// The last button is always the gold-bought extra slot. Other locked buttons ask for a
			// level, looked up with the index shifted down by one.
			bool isGoldUnlock = (i == (itemSlotButtons.Length - 1));
			int cost = isGoldUnlock ? InventoryManager.Instance.GetExtraEquipSlotPrice() : InventoryManager.Instance.GetLevelNeededToUnlockEquipSlot(i - 1);
			SetLockedSlot(i, cost, isGoldUnlock); 
		}
	}

	public override void Init(string param) 
	{
		base.Init(param);
		openFrom = param;
	}

	/// <summary>
	/// Runs the whole Start setup again. The unsubscribe in Start keeps the inventory close event
	/// from being registered twice.
	/// </summary>
	public void LoginSuccess(string message)
	{
		Start();
	}
	
	private void UpdateCost(string param = "")
	{	
	}

	void DespawnPopup()
	{
		PopupInSceneManager.inst.DespawnPopup(this, false, false);
	}
	
	/// <summary>
	/// InventoryManager.Instance is checked first because it may already be gone when the popup is
	/// destroyed.
	/// </summary>
	private void OnDestroy()
	{
		if (InventoryManager.Instance)
		{
			InventoryManager.Instance.OnCloseEvent -= SetupItemSlots;
		}
	}

	private InventoryPurchasePopup purchasePopup;
	
	/// <summary>
	/// Semi-transparent red (alpha 77/255, about 0.3) used for the slot backgrounds when the bag is
	/// full.
	/// </summary>
	Color tintRed = new Color(255f/255f,0f,0f,77f/255f);

	/// <summary>
	/// Becomes false after the first play press so the level can't be started twice. Nothing in
	/// this class sets it back, so it stays false for the rest of this instance's life.
	/// </summary>
	bool validClick = true;
	/// <summary>
	/// Returns true when this popup handled the touch. Checks run in priority order: the guards,
	/// bag-full, play, close, the friend panel, a blocking purchase popup, the reward icons, then
	/// the item slots. The first button that reports a press wins, except in the slot loop, which
	/// keeps scanning.
	/// </summary>
	public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
	{
		if (toDestroy)
			return false;

		if (LoginHelper.GetInstance().IsLoggingIn())
		{
			return false;
		}

		// While the inventory UI is up and enabled, the briefing ignores touches so they go to the
		// inventory instead.
		if (InventoryManager.Instance != null && 
			InventoryManager.Instance.IsUIInitialized &&
			InventoryManager.Instance.IsEnabled)
		{
			return false;
		}
		
		// Play button
		if (InventoryManager.Instance.IsInventoryOverflow && validClick && buttonBagFull.ProcessInput(pressed, hold, released, ray))
		{
			InventoryManager.Instance.OpenInventoryPopup(currentScene, InventoryManager.SelectedTab.Stuff, null, true, 0, true); 
			return true;
		}

		else if (buttonPlay != null && validClick && buttonPlay.ProcessInput(pressed, hold, released, ray))
		{
			// Overflow is checked again because the play button may still be showing from before
			// the bag filled up. In that case the inventory's Stuff tab opens instead of the level
			// starting.
			if (InventoryManager.Instance.IsInventoryOverflow)
			{
				InventoryManager.Instance.OpenInventoryPopup(currentScene, InventoryManager.SelectedTab.Stuff, null, true, 0, true); 
				return true;
			}

			validClick = false;
			AdsEventCenter.GetInstance().LastLevelRetryCount(userDataController.GetLevelPlayCount(selectedLevelData.id));

			// From outside GameScreen, the map plays its jump-in, GameScreen loads, and analytics
			// is told whether this is a replay. Play count is read before IncreaseLevelPlayCount
			// at the end, so a count above 0 means the level was played before.
			if (SceneManager.inst.currentSceneName != "GameScreen")
			{
				AlterEgoPath alterEgoScene = GameObject.Find("AlterEgoMap").GetComponent<AlterEgoPath>();
				alterEgoScene.JumpIn(0.5f);
				SceneManager.inst.LoadScene(0, "GameScreen", false, true);
				AnalyticsHelper.getInstance().PlayLevel(selectedLevelData.id, userDataController.GetLevelPlayCount(selectedLevelData.id) > 0 ? true : false);
				Invoke("DespawnPopup", 0f);
			}
			else
			{
				// Already in GameScreen, so this is a retry: analytics always gets true, and the
				// current scene's BaseScene is reinitialized instead of a scene load.
				AnalyticsHelper.getInstance().PlayLevel(selectedLevelData.id, true);

				SceneManager.inst.currentScene.GetComponent<BaseScene>().Init();
				Invoke("DespawnPopup", 0f);
			}
			
			AudioManager.inst.PlaySound(AudioKey.ui_sound_cancel, 0f);
			userDataController.IncreaseLevelPlayCount(selectedLevelData.id);
			return true;
		}

		if (buttonClose != null && buttonClose.ProcessInput(pressed, hold, released, ray))
		{
			PopupInSceneManager.inst.DespawnPopup(this, false, false);
			SceneStateManager.SwitchToPreviousScene();
			
			// In GameScreen, closing goes back to LevelSelect. Elsewhere the popup just closes and
			// restores the multi-touch that Start disabled.
			if (isInGame)
			{
				SceneManager.inst.LoadScene("LevelSelect", true, true);
			}
			else
			{
				Input.multiTouchEnabled = true;
			}

			AudioManager.inst.PlaySound(AudioKey.ui_sound_cancel, 0f);

			return true;
		}
		
		if (friendPanel != null && friendPanel.ProcessInput(pressed, hold, released, ray))
		{
			return true;
		}

		// An open purchase popup blocks the reward and slot buttons below, but not the ones
		// handled above.
		if (purchasePopup != null && purchasePopup.gameObject.activeInHierarchy)
		{
			return false;
		}

		// reward stars
		if(rewardButton1 != null && rewardButton1.ProcessInput(pressed, hold, released, ray))
		{
			ShowRewardDetails(1);
			return true;
		}
		else if(rewardButton2 != null && rewardButton2.ProcessInput(pressed, hold, released, ray))
		{
			ShowRewardDetails(2);
			return true;
		}
		else if(rewardButton3 != null && rewardButton3.ProcessInput(pressed, hold, released, ray))
		{
			ShowRewardDetails(3);
			return true;
		}

		for(int i = 0; i < itemSlotButtons.Length; i ++)
		{
			TALLANOR.Button2D buttonCtrl = itemSlotButtons[i];
			
			if (buttonCtrl.ProcessInput(pressed, hold, released, ray))
			{
				// Button i maps to equip slot i - 1; slot 0 (the stick) is never locked. A press
				// on a locked button does nothing unless it is the last button and equip slot
				// Length - 3 is unlocked. For example, with 6 buttons, pressing button 5 offers
				// the extra-slot purchase only once equip slot 3 is unlocked.
				if(i > 0 && !InventoryManager.Instance.IsEquipSlotUnlocked(i - 1))
				{
					if(i == itemSlotButtons.Length - 1 && InventoryManager.Instance.IsEquipSlotUnlocked(itemSlotButtons.Length - 3))
					{
						InventoryPurchasePopup popup = (InventoryPurchasePopup)PopupManager_uGUI.inst.SpawnPopup("InventoryPurchasePopup");
						// The first spawned purchase popup is kept. Later spawns are configured
						// through that stored reference.
						if (purchasePopup == null) purchasePopup = popup;

						purchasePopup.SetOnBuyCallback(OnConfirmPurchaseExtraSlot, false);
						purchasePopup.SetOnCloseCallback(OnCancelPurchaseExtraSlot, false);
						purchasePopup.SetItem("ExtraEquipSlot", InventoryManager.Instance.GetExtraEquipSlotPrice());
						purchasePopup.SetText(Localization.T("ExtraSatchel").ToUpper(), Localization.T("ExtraSatchelDesc"), Localization.T("PurchaseItemBuyPrefix"));
					}
					continue;
				}
			
				var tabOnClick = InventoryManager.SelectedTab.Unspecified;
				
				// Slot 0 opens the Stick tab. Unlocked slots below TotalEquipSlots open the Stuff
				// tab. Any other unlocked slot opens with the Unspecified tab.
				if (i == 0)
				{
					tabOnClick = InventoryManager.SelectedTab.Stick;

					AnalyticsHelper.getInstance().ViewStickScreen(currentScene, selectedLevelData.id);

				}

				else if (i < InventoryManager.Instance.TotalEquipSlots)
				{
					tabOnClick = InventoryManager.SelectedTab.Stuff;
					AnalyticsHelper.getInstance().ViewStuffScreen(currentScene, selectedLevelData.id);

					// When stuff is recommended for this level but the player owns none of it and
					// hasn't been shown the recommendation, the Shop opens first and the Stuff tab
					// is queued to follow.
					if (InventoryManager.Instance.ShouldRecommendStuff(selectedLevelData.id) &&
						!InventoryManager.Instance.HasAnyRecommendedStuff(selectedLevelData.id) &&
						!InventoryManager.Instance.HasShownStuffRecommendationBefore(selectedLevelData.id))
					{
						InventoryManager.Instance.QueuedTab = tabOnClick;
						tabOnClick = InventoryManager.SelectedTab.Shop;
					}
				}

				InventoryManager.Instance.OpenInventoryPopup(currentScene, tabOnClick, itemsInSlots[i], true, selectedLevelData.id, tabOnClick == InventoryManager.SelectedTab.Stuff);
			} 
		}
		
		return false;
	}

	/// <summary>
	/// star is the reward slot number 1–3. An empty slot, with a null reward, opens nothing.
	/// </summary>
	void ShowRewardDetails(int star)
	{
		Inventory.Item reward = InventoryManager.Instance.GetLevelReward(selectedLevelData.id, star);
		if (reward == null) return;

		BasePopup_uGUI popup_uGUI = PopupManager_uGUI.inst.SpawnPopup("StuffDescriptionPopup");
		StuffDescriptionPopup stuffDescriptionPopup = ((StuffDescriptionPopup)popup_uGUI);

		stuffDescriptionPopup.SetItem(reward);
		stuffDescriptionPopup.ShowNewStuffSign(false);
	}

	/// <summary>
	/// The buy and close callbacks are passed again with the flag set to true, the opposite of when
	/// ProcessInput registered them, before the popup closes. The slot unlock happens only if the
	/// gold purchase reports success.
	/// </summary>
	void OnConfirmPurchaseExtraSlot()
	{
		purchasePopup.SetOnBuyCallback(OnConfirmPurchaseExtraSlot, true);
		purchasePopup.SetOnCloseCallback(OnCancelPurchaseExtraSlot, true);

		purchasePopup.ClosePopup();

		GoldBuyHelper.BuyPermanentBooster(BoosterTypeDef.ExtraEquipSlot, delegate(bool success)
		{
			if (!success) return;

			InventoryManager.Instance.UnlockExtraEquipSlot();
			// The newly bought slot is the last button, so it turns from locked into a blank slot
			// at once, without a full SetupItemSlots.
			SetBlankSlot(itemSlotButtons.Length - 1, false);

			CollectiveManager.SendEventMessage(
				CollectiveEventDefinition.EventDataType.LifetimeGoldItemBought,
				"STUT6002", 1, false, true);
			CollectiveManager.SendEventMessage(
				CollectiveEventDefinition.EventDataType.LifetimeTotalGoldSpent,
				string.Empty,
				InventoryManager.Instance.GetExtraEquipSlotPrice(), false, true);
			CollectiveManager.SaveCollectiveData();
			
			// Runs after the collective events are sent and saved, so the counts it reads are
			// taken after them.
			sendBoughtExtraSpaceToAnalytic();

		}, Analytics.ScreenType.BriefScreen);
	}

	void sendBoughtExtraSpaceToAnalytic()
	{		
		int boughtCount = CollectiveManager.CountCollectionDataById("CDID0085", "STUT6002");
		int level = selectedLevelData.id;
		int totalPackCount = CollectiveManager.CountCollectionDataById("CDID0088", null);
		AnalyticsHelper.getInstance().SpentGold(currentScene,
		                                        level,
		                                        "STUT6002",
		                                        boughtCount,
		                                        InventoryManager.Instance.GetExtraEquipSlotPrice(),
		                                        GoldStore.GetGoldLeft(),
		                                        totalPackCount);
	}

	void OnCancelPurchaseExtraSlot()
	{
		purchasePopup.SetOnBuyCallback(OnConfirmPurchaseExtraSlot, true);
		purchasePopup.SetOnCloseCallback(OnCancelPurchaseExtraSlot, true);
	}

	/// <summary>
	/// Polled from every Update. It handles the messages addressed to the briefing scene in order
	/// and then clears them, so each message acts only once. Close mirrors the close button without
	/// loading LevelSelect, Open spawns an InfoPopup, and GotoScene loads LevelSelect.
	/// </summary>
	void CheckSceneStateMessage()
	{
		List<MessageData> msgList = SceneStateManager.GetMessageDataListFromDestination((int)SceneStateManager.SceneStateType.BriefingScene);
		if (msgList != null && msgList.Count > 0)
		{
			Utils.LogWarning("BriefPopup.CheckSceneStateMessage() MSG.Count: " + msgList.Count);
			foreach (MessageData msg in msgList)
			{
				if (msg.EventType == (int)SceneStateManager.SceneEvent.Close)
				{
					Utils.LogWarning("BriefPopup.CheckSceneStateMessage() msg.EventType: SceneEvent.Close");
					PopupInSceneManager.inst.DespawnPopup(this, false, true);
					SceneStateManager.SwitchToPreviousScene();
					if (!isInGame)
					{
						Utils.LogWarning("BriefPopup.CheckSceneStateMessage() msg.EventType: SceneEvent.Close IsInGame=False");
						Input.multiTouchEnabled = true;
					}
				}
				else if (msg.EventType == (int)SceneStateManager.SceneEvent.Open)
				{
					Utils.LogWarning("BriefPopup.CheckSceneStateMessage() msg.EventType: SceneEvent.Open");
					PopupInSceneManager.inst.SpawnPopup("InfoPopup", string.Empty, null);
				}
				else if (msg.EventType == (int)SceneStateManager.SceneEvent.GotoScene)
				{
					Utils.LogWarning("BriefPopup.CheckSceneStateMessage() msg.EventType: SceneEvent.GotoScene");
					SceneManager.inst.LoadScene("LevelSelect", false, true);
				}
			}
			SceneStateManager.ClearMessageDataFromDestination((int)SceneStateManager.SceneStateType.BriefingScene);
		}
	}

	/// <summary>
	/// Redraws the battery bar every frame with the same 0–10 mapping as SetupItemSlots, so charge
	/// changes show while the popup is open.
	/// </summary>
	public override void Update() 
	{
		ChargePanel.setText();
		float chargeRatio = (float)InventoryManager.Instance.MainBatteryCharges / (float)InventoryManager.Instance.MainBatteryMaxCharge;
		ChargeBarCount = chargeRatio * 100 / 10;
		ChargePanel.setShowbar((int)ChargeBarCount);

		base.Update();

		CheckSceneStateMessage();
		if (friendPanel != null)
		{
			friendPanel.StartShowFacebookForSequence();
		}
	}
	
	public void ShowPlayButtonWithDelay(float delay)
	{
		StartCoroutine(showPlayButtonWithDelay(delay));
	}

	IEnumerator showPlayButtonWithDelay(float delay)
	{
		yield return new WaitForSeconds(delay);
		SetupPlayButton();
	}
	
	/// <summary>
	/// Copies the template objective icon under the same parent, scaled by the factor and placed at
	/// the given position. Boss targets and mud icons get no count and are moved 15 units down.
	/// Every other target gets a cloned count text 15 units below the icon.
	/// </summary>
	void CloneObjectiveSprite(float posX, float posY, float scale, string spriteName, int count)
	{
		Transform cloned = Instantiate(objectiveSprite) as Transform;
		cloned.parent = objectiveSprite.transform.parent;
		cloned.localScale = objectiveSprite.transform.localScale * scale;
		cloned.localPosition = new Vector3(posX, posY, objectiveSprite.transform.localPosition.z);
		cloned.gameObject.SetActive(true);
		// Hotfix
		if(spriteName == "Objective_TargetTile1")
			spriteName = "Objective_Mud";
		// Before the sprite lookup, the "Objective_TargetTile1" key is replaced with the mud icon.
		// That also sends this target down the no-count branch below.
		cloned.GetComponentInChildren<SpriteRenderer>().sprite = SpriteManager.GetSpriteByKey(spriteName, SpriteManager.Category.Generic);

		if(selectedLevelData.objective == TALRORALevelData.OBJECTIVE.DefeatBoss || spriteName == "Objective_Mud")
		{
			cloned.localPosition += new Vector3(0, -15, 0);
		}
		else
		{
			Transform clonedText = Instantiate(objectiveText) as Transform;
			clonedText.parent = objectiveText.parent;
			clonedText.localScale = objectiveText.localScale * scale;
			clonedText.localPosition = new Vector3(posX, posY - 15, objectiveText.localPosition.z);
			clonedText.gameObject.SetActive(true);
			clonedText.GetComponent<TextCtrl>().Text = count.ToString();
		}
	}

	/// <summary>
	/// The close button starts hidden and disabled. If SequenceManager says it belongs to a
	/// sequence event for the last unlocked node, its display is handed to SetDisplayForAsset.
	/// Otherwise it is enabled and shown at once.
	/// </summary>
	void showCloseButton()
	{
		buttonClose.gameObject.SetActive(false);
		buttonClose.EnableButton(false);
		buttonClose.Start();
		if (SequenceManager.IsAssetShouldPlayFromSequenceEvent(buttonClose.transform, "BriefPopup", UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId(true)))
		{
			SequenceManager.SetDisplayForAsset(buttonClose.transform, "BriefPopup", UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId(true));
		}
		else
		{
			buttonClose.EnableButton(true);
			buttonClose.Initialize();
			buttonClose.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Shows or hides the optional "bg" child on every slot and tints it red when trigger is true,
	/// or white when it is false.
	/// </summary>
	void setSlotDropMode(bool trigger = false)
	{
		Color tintColor;
		if (trigger)
		{
			tintColor = tintRed;
		}
		else
		{
			tintColor = Color.white;
		}
		foreach (Button2D buttonCtrl in itemSlotButtons) 
		{
			if (buttonCtrl.transform.FindChild("Anim/Sprite/bg") != null)
			{
				buttonCtrl.transform.FindChild("Anim/Sprite/bg").gameObject.SetActive(trigger);
				buttonCtrl.transform.FindChild("Anim/Sprite/bg").GetComponent<SpriteRenderer>().color = tintColor;
			}

		}
	}

	/// <summary>
	/// Collects level-start analytics. The stick is reported by name from currentEquipStickName.
	/// Slots 1 to satchelMax go into items[0..satchelMax-1] as the item's Id or the empty marker,
	/// and the rest stay "Locked". For example, with satchelMax 2 and one item in slot 1, the
	/// result is {Id, "Empthy", "Locked", "Locked", "Locked", "Locked"}.
	/// </summary>
	void defineLevelStartAnalyticDetail ()
	{
		int levelID = selectedLevelData.id;
		int numberOfAttempts = CollectiveManager.CountCollectionDataById("CDID0005", levelID.ToString());
		int numberOfCompleted = CollectiveManager.CountCollectionDataById("CDID0006", levelID.ToString());
		int numberOfObjective = CollectiveManager.CountCollectionDataById("CDID0009", levelID.ToString());
		int boughtCount = CollectiveManager.CountCollectionDataById("CDID0061", levelID.ToString());
		string stick = currentEquipStickName;
		int remainCharge = InventoryManager.Instance.MainBatteryCharges;
		string[] items = { "Locked", "Locked", "Locked", "Locked", "Locked", "Locked" };
		int satchelMax = InventoryManager.Instance.PlayerInventory.MaxEquippedConsumable;
		for ( int i=1; i<itemsInSlots.Count(); i++)
		{
			if ( i <= satchelMax)
			{
				if (itemsInSlots [i]!=null)
				{
					items [i-1] = itemsInSlots [i].Id;
				}
				else
				{
					items [i-1] = "Empthy";
				}
			}
		}
		AnalyticsHelper.getInstance().LevelStarted(levelID, numberOfAttempts, numberOfCompleted, numberOfObjective, boughtCount, stick, remainCharge,
		                                           items[0], items[1], items[2], items[3], items[4], items[5]);
	}

	/// <summary>
	/// The stick slot's collider is turned off first. It stays off when SequenceManager takes over
	/// the slot's display, and is turned back on otherwise.
	/// </summary>
	private void enableStickButton()
	{
		TALLANOR.Button2D buttonCtrl = itemSlotButtons[0];
		buttonCtrl.collider2D.enabled = false;

		if (SequenceManager.IsAssetShouldPlayFromSequenceEvent(buttonCtrl.transform, "BriefPopup", UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId(true)))
		{
			SequenceManager.SetDisplayForAsset(buttonCtrl.transform, "BriefPopup", UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId(true));
		}
		else
		{
			buttonCtrl.collider2D.enabled = true;
		}
	}
}
