/*
 * Runs an inventory popup whose item grid is built from pooled slot objects under two parents: a
 * regular inventory container and an exceed container whose slots are styled red. Slots are
 * pooled: clearing only deactivates them, and adding reactivates inactive ones before
 * instantiating copies of the slot template. AddItem looks slots up by position among active
 * children, so slots must be added before items are filled in. SetupGeneralLayout also counts
 * active children, so it runs after the slots are in place. EnableUnlockSlotsButton sets
 * IsNoLimit, which decides whether the layout includes a buy-slot row; the remaining methods drive
 * the header, detail panel, counters and action buttons by transform path, plus a PlayMaker FSM
 * for tabs.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class InventoryPopup : BasePopup_uGUI
{
	[SerializeField]
	private ScrollRect ScrollRectObj;
	[SerializeField]
	private RectTransform ScrollArea;
	[SerializeField]
	private RectTransform InventorySpawner;
	[SerializeField]
	private RectTransform ExceedSpawner;
	[SerializeField]
	private RectTransform ExceedText;
	[SerializeField]
	private RectTransform BuySlotContent;
	[SerializeField]
	private Animator CounterTextAnim;
	[SerializeField]
	private Animator SmeltCounterTextAnim;
	[SerializeField]
	private Animator ItemDetailAnim;
	[SerializeField]
	private GameObject DropSymbol;

	[SerializeField]
	private Text ItemTitle;
	[SerializeField]
	private Image ItemImage;
	[SerializeField]
	private Material FlatColorMat;

	/// <summary>
	/// Light red tint shared by exceed-slot backgrounds, drop-warning toggle colors and the
	/// bag-full header image.
	/// </summary>
	private Color tintRed = new Color(1.0f,0.666666666f,0.666666666f);
	/// <summary>
	/// Assigned only by SetupFSM; SetFSMTab dereferences it, so SetupFSM has to run first.
	/// </summary>
	private PlayMakerFSM fsm;
	[SerializeField]
	private RectTransform itemSlot;

	/// <summary>
	/// Each row holds slotPerRow slots and takes rowHeight layout units, so 10 slots make 3 rows,
	/// which is 375 units.
	/// </summary>
	private int rowHeight = 125, slotPerRow = 4;
	/// <summary>
	/// The scroll rect is enabled only when the row count goes above this value.
	/// </summary>
	private int maximumRowWithoutScrolling = 3;
	/// <summary>
	/// Arming flag for PlayBlinkWarning: the first call plays the normal blink and arms it, and
	/// later calls play the warning blink. OnEnable and PlayBlinkNormal disarm it.
	/// </summary>
	private bool willDoWarning = false;
	private bool smeltWillDoWarning = false;
	[HideInInspector]
	public bool dirty = false;

	[HideInInspector]
	public UnityAction OnStickTabSelectedCallBack;
	[HideInInspector]
	public UnityAction OnStuffTabSelectedCallBack;
	[HideInInspector]
	public UnityAction OnShopTabSelectedCallBack;

	/// <summary>
	/// Set by EnableUnlockSlotsButton to the inverse of its enable flag. When it is true, the
	/// buy-slot row is hidden and left out of the row count.
	/// </summary>
	private bool IsNoLimit;

	private Text myBagText;
	private Text shopTitleText;
	private Text buyItemButton;
	private Text smeltItemButton;
	private Text expandBackpackButton;

	/// <summary>
	/// Runs each time the popup object becomes active, so the warning blink and the modified state
	/// start over for every opening.
	/// </summary>
	void OnEnable()
	{
		willDoWarning = false;
		dirty = false;
	}

	public enum PopupHeaderState
	{
		BagFull,
		BagEmptyBrief,
		BagEmptyMap,
		FurnaceWelcome,
        ShopWelcome,
	}

	public void SetPopupDropMode(PopupHeaderState state){
		// The drop symbol is hidden and the colors are reset to white first, so a red tint left by
		// an earlier BagFull call does not carry over. Of the five states, only BagFull applies
		// red again.
		DropSymbol.SetActive(false);

		ItemImage.color = Color.white;
		ItemTitle.color = Color.white;

		switch (state) {
		case PopupHeaderState.BagFull:
			ItemImage.color = tintRed;
			ItemTitle.color = Color.red;
			ItemDetailAnim.transform.FindChild("WarningContainer/Text").GetComponent<Text>().text = Localization.T("StuffSlotFullWarning").ToUpper();
			ItemDetailAnim.transform.FindChild("WarningContainer/Image").GetComponent<Image>().sprite = SpriteManager.GetSpriteByKey("InventoryCharacter_Stun",SpriteManager.Category.Generic);
			break;
		case PopupHeaderState.BagEmptyBrief:

			ItemDetailAnim.transform.FindChild("WarningContainer/Text").GetComponent<Text>().text = Localization.T("StuffSlotEmptyWarning").ToUpper();
			ItemDetailAnim.transform.FindChild("WarningContainer/Image").GetComponent<Image>().sprite = SpriteManager.GetSpriteByKey("InventoryCharacter_EmptyBag",SpriteManager.Category.Generic);


			break;
		case PopupHeaderState.BagEmptyMap:

			ItemDetailAnim.transform.FindChild("WarningContainer/Text").GetComponent<Text>().text = Localization.T("StuffMapEmptyWarning").ToUpper();
			ItemDetailAnim.transform.FindChild("WarningContainer/Image").GetComponent<Image>().sprite = SpriteManager.GetSpriteByKey("InventoryCharacter_EmptyMap",SpriteManager.Category.Generic);
			break;
		case PopupHeaderState.FurnaceWelcome:
			ItemDetailAnim.transform.FindChild("WarningContainer/Text").GetComponent<Text>().text = Localization.T("FurnaceWelcomeHeader").ToUpper();
			ItemDetailAnim.transform.FindChild("WarningContainer/Image").GetComponent<Image>().sprite = SpriteManager.GetSpriteByKey("InventoryCharacter_Furnace",SpriteManager.Category.Generic);
			break;
		case PopupHeaderState.ShopWelcome:
			ItemDetailAnim.transform.FindChild("WarningContainer/Text").GetComponent<Text>().text = Localization.T("ShopSpotIllusText").ToUpper();
			ItemDetailAnim.transform.FindChild("WarningContainer/Image").GetComponent<Image>().sprite = SpriteManager.GetSpriteByKey("InventoryCharacter_Shop",SpriteManager.Category.Generic);
			break;
		}
	}
										  

	private void ScrollToBottom()
	{
		// The visible height comes from the scroll rect's LayoutElement preferred height. Content
		// taller than the view is pushed up by the difference: with 500 of content and a 375 view,
		// the position is 125. Shorter content is clamped to 0.
		float viewHeight = ScrollRectObj.GetComponent<LayoutElement>().preferredHeight;
		float scrollPosition = Mathf.Max(0, ScrollArea.sizeDelta.y - viewHeight);
		ScrollArea.anchoredPosition = new Vector2(ScrollArea.anchoredPosition.x, scrollPosition);
	}

	public void SetupGeneralLayout(bool setScrollToBottom = false)
	{
		// Reads active child counts, so all AddSlots and AddExceededSlots calls, and
		// EnableUnlockSlotsButton, must come before this method.
		SetupExceedSlot();

		BuySlotContent.gameObject.SetActive(!IsNoLimit);
		SetupScrollArea(ActiveChildCount(InventorySpawner), ActiveChildCount(ExceedSpawner), setScrollToBottom);

		// The button labels are looked up and localized again on every call.
		buyItemButton = transform.FindChild("RootContainer/ButtonGrp/Buy/Container/Text").GetComponent<Text>();
		smeltItemButton = transform.FindChild("RootContainer/ButtonGrp/SmeltButton/Container/Text").GetComponent<Text>();
		expandBackpackButton = transform.FindChild("RootContainer/ContentGrp/Body/ScrollGrp/ScrollArea/BuySlotContent/Button/Container/Text1").GetComponent<Text>();

		buyItemButton.text = Localization.T("BuyItemButton");
		smeltItemButton.text = Localization.T("SmeltButton");
		expandBackpackButton.text = Localization.T("BuySlotBackpackButton");
	}


	private void SetupExceedSlot()
	{
		// The exceed container stays visible only while it holds active slots. An inactive
		// container reports zero active children, so once hidden it stays hidden here.
		ExceedSpawner.gameObject.SetActive(ActiveChildCount(ExceedSpawner) > 0);
		ExceedText.gameObject.SetActive(false);
	}

	private void SetupScrollArea(int input, int exceedInput, bool setScrollToBottom)
	{
		// Scrolling is switched off first and turned back on only for tall content. Velocity is
		// zeroed at the end so inertia left from the previous layout does not move the rebuilt
		// grid.
		ScrollRectObj.enabled = false;

		int rowNumber = GetRowCount(input, exceedInput);
		bool extraSpace = ActiveChildCount(ExceedSpawner) > 0;//out of bound
		// With 6 inventory slots, 2 exceed slots and the buy row, there are 2+1+1 = 4 rows. The
		// height is 4*125 plus the 40-unit buffer, which is 540, and because 4 > 3 scrolling is
		// enabled.
		ScrollArea.sizeDelta = new Vector2(ScrollArea.sizeDelta.x, (rowNumber * rowHeight) + (extraSpace ? 40 /* buffer */ : 0));

		if(setScrollToBottom)
			ScrollToBottom();
		else
			ScrollArea.anchoredPosition = new Vector2(ScrollArea.anchoredPosition.x, 0);

		if(rowNumber > maximumRowWithoutScrolling)
			ScrollRectObj.enabled = true;

		ScrollRectObj.velocity = Vector2.zero;
	}

	private int GetRowCount(int input, int exceedInput)
	{
		// A partial row counts as a full row: 5 slots give CeilToInt(1.25) = 2 rows, and 0 slots
		// give 0.
		int inventoryRow = Mathf.CeilToInt(input / (float)slotPerRow);
		int exceedRow = Mathf.CeilToInt(exceedInput / (float)slotPerRow);
		// The buy-slot row adds one row unless IsNoLimit is set.
		int buySlotContentHeight = IsNoLimit ? 0 : 1;// buySlotContainer + unlimit?0:1

		return inventoryRow + exceedRow + buySlotContentHeight;
	}

	public void AddSlots(int count)
	{
		AddSlot(count, InventorySpawner);
	}

	/// <summary>
	/// Inactive children in the container are reactivated first, up to count. Only the shortfall is
	/// instantiated. For example, with 3 inactive children and a count of 5, it reactivates 3 and
	/// creates 2.
	/// </summary>
	private void AddSlot(int count, Transform container)
	{
		int createdCount = 0;
		int containerChildCount = container.childCount;

		for(int ii = 0; ii < containerChildCount; ii++)
		{
			if(createdCount == count)
				return;

			Transform itemSlot = container.GetChild(ii);
			// activeInHierarchy is false for every child of an inactive container. This is why
			// AddExceededSlots activates the exceed container before it calls this method.
			if(itemSlot.gameObject.activeInHierarchy)
				continue;

		
			EnableSlot(itemSlot);
			createdCount++;
		}

		int remainCount = count - createdCount;
		if(remainCount <= 0)
			return;
			
		CreateSlots(remainCount, container);
	}

	private void CreateSlots(int count, Transform parentContainer)
	{
		for(int ii = 0; ii < count; ii++)
		{
			RectTransform itemSlot = (RectTransform)Instantiate(this.itemSlot, Vector3.zero, Quaternion.identity);
			// SetParent keeps world scale by default, so localScale is reset to one afterwards to
			// match the slots already in the grid.
			itemSlot.SetParent(parentContainer);
			itemSlot.localScale = Vector3.one;
			EnableSlot(itemSlot);
			// Colors the new slot for the container it joins: red in the exceed container, white
			// in the inventory container.
			SetToggleColorTheme(itemSlot, (RectTransform)parentContainer);
		}
	}

	/// <summary>
	/// Activates the slot and hides every child of its first child except index 0. A reused slot
	/// therefore looks empty until AddItem turns its toggle and badges back on. This relies on the
	/// background being the first child.
	/// </summary>
	private void EnableSlot(Transform itemSlot)
	{
		itemSlot.gameObject.SetActive(true);
		Transform container = itemSlot.GetChild(0);
		for(int ii = 1; ii < container.childCount; ii++)//index = 0 is bg, index 1 is toggle
			container.GetChild(ii).gameObject.SetActive(false);
	}

	public void MoveExceededItemsIntoInventorySlots(int availableSlots)
	{
		// Moves at most the number of free inventory places: 12 available and 10 active gives 2
		// moves. A result of zero or less moves nothing.
		int maximumCount = availableSlots - ActiveChildCount(InventorySpawner);

		for(int ii = 0; ii < maximumCount; ii++)
		{
			// Index 0 is always used because each moved slot leaves the exceed container, so the
			// next one becomes the first. The loop stops early once the exceed container has no
			// active slots. Neither container's layout is recomputed here.
			Transform itemSlot = GetActiveChild(ExceedSpawner, 0);
			if(itemSlot == null)
				break;
			itemSlot.SetParent(InventorySpawner);

			SetToggleColorTheme(itemSlot, InventorySpawner);
		}
	}

	public void AddExceededSlots(int count)
	{
		ExceedSpawner.gameObject.SetActive(true);
		AddSlot(count, ExceedSpawner);
	}

	public void ClearSlots()
	{
		ClearSlots(InventorySpawner);
		ClearSlots(ExceedSpawner);
	}

	/// <summary>
	/// Slots are only deactivated, not destroyed, so AddSlot can reuse them later.
	/// </summary>
	private void ClearSlots(RectTransform container)
	{
		for(int ii = 0; ii < container.childCount; ii++)
			container.GetChild(ii).gameObject.SetActive(false);
	}

	private int ActiveChildCount(RectTransform container)
	{
		int count = 0;

		for(int ii = 0; ii < container.childCount; ii++)
		{
			if(container.GetChild(ii).gameObject.activeInHierarchy)
				count++;
		}

		return count;
	}

	/// <summary>
	/// Returns the index-th active child and skips inactive ones, so indexes match only the visible
	/// slots. It returns null when there are not that many active children.
	/// </summary>
	private Transform GetActiveChild(RectTransform container, int index)
	{
		int count = 0;

		for(int ii = 0; ii < container.childCount; ii++)
		{
			Transform obj  = container.GetChild(ii);

			if(!obj.gameObject.activeInHierarchy)
				continue;

			if(count == index)
				return obj;

			count++;
		}

		return null;
	}

	public Toggle AddItem(int index, string itemIcon, UnityAction<bool> onValueChanged, int price = -1, int starLock = 0, int levelLock = 0, bool canSelect = true, bool showDropWarning = false)
	{
		// The index runs across both containers. With 8 active inventory slots, index 10 becomes
		// exceed slot 2.
		if(index < ActiveChildCount(InventorySpawner))
			return AddItem(InventorySpawner, index, itemIcon, onValueChanged, price, starLock, levelLock, canSelect, showDropWarning);
		else
			return AddItem(ExceedSpawner, index - ActiveChildCount(InventorySpawner), itemIcon, onValueChanged, price, starLock, levelLock, canSelect, showDropWarning);

	}

	private Toggle AddItem(RectTransform parentContainer, int index, string itemIcon, UnityAction<bool> onValueChanged, int price, int starLock, int levelLock, bool canSelect, bool showDropWarning)
	{
		// The index must refer to a slot already activated by AddSlots or AddExceededSlots.
		Transform itemSlot = GetActiveChild(parentContainer, index);

		//Icon
		Transform container = itemSlot.Find("Container/Toggle");
		container.gameObject.SetActive(true);
		Toggle toggle = container.GetComponent<Toggle>();
		toggle.image.sprite = SpriteManager.GetSpriteByKey(itemIcon, SpriteManager.Category.Item);
		// Old listeners are removed first, so a reused slot does not also fire the callback of the
		// item it showed before.
		toggle.onValueChanged.RemoveAllListeners();
		toggle.onValueChanged.AddListener(onValueChanged);

		//Flag containing toggles
		toggle.group = parentContainer.parent.GetComponent<ToggleGroup>();

		//"CantEquipSymbol"
		Transform cantEquipSymbol = itemSlot.Find("Container/CantEquipSymbol");
		cantEquipSymbol.gameObject.SetActive(!canSelect);

		//Price
		Transform priceTransform = itemSlot.Find("Container/Price");
		// The price appears only when it is positive; the default of -1 and a price of 0 both hide
		// it.
		if(price > 0)
		{
			priceTransform.gameObject.SetActive(true);
			Transform priceText = priceTransform.Find("Text");
			priceText.GetComponent<Text>().text = price.ToString();
		}
		else
			priceTransform.gameObject.SetActive(false);

		//Prepare to Use Required
		string activation = null;
		string inActivation = null;
		int requiredNumber = 0;


		// A star lock takes precedence over a level lock. Either one hides the price, shows the
		// matching icon and hides the other icon.
		if(starLock > 0)
		{
			activation = "Star";
			inActivation = "Level";
			requiredNumber = starLock;
		} else if(levelLock > 0)
		{
			activation = "Level";
			inActivation = "Star";
			requiredNumber = levelLock;
		}

		Transform required = itemSlot.Find("Container/Required");
		if(activation != null)
		{
			priceTransform.gameObject.SetActive(false);
			required.gameObject.SetActive(true);

			Transform activationIcon = required.Find(activation);
			activationIcon.gameObject.SetActive(true);

			Transform inActivationIcon = required.Find(inActivation);
			inActivationIcon.gameObject.SetActive(false);

			Transform text = required.Find("Text");
			// A level lock of 5 produces "Level5" with no space; a star lock of 3 produces "  3",
			// padded so the text clears the star icon.
			if(activation == "Level")
				text.GetComponent<Text>().text = "Level" + requiredNumber;
			else
				text.GetComponent<Text>().text = "  " + requiredNumber;
		}
		else
			required.gameObject.SetActive(false);


		//Warning Symbol
		if(showDropWarning)
		{
			SetSlotStyleToDropWarning(itemSlot);
		}
		else
		{
			SetSlotStyleToNormal(itemSlot);
		}

		return toggle;
	}


	//exceedSpawner: red BG, inventorySpawner: white BG
	private void SetToggleColorTheme(Transform slot, RectTransform spawner)
	{
		// Any other container leaves the slot's style unchanged.
		if(spawner == ExceedSpawner)
		{
			SetSlotStyleToDropWarning(slot);
		}
		else if(spawner == InventorySpawner)
		{
			SetSlotStyleToNormal(slot);
		}
	}

	public void SetSlotStyleToDropWarning(Transform slot)
	{
		// Starts from the default color block so colors from an earlier style are not kept;
		// pressed goes full red.
		ColorBlock colorBlock = ColorBlock.defaultColorBlock;
		colorBlock.disabledColor = tintRed;
		colorBlock.highlightedColor = colorBlock.normalColor = tintRed;
		colorBlock.pressedColor = Color.red;

		slot.Find("Container/bg").GetComponent<Image>().color = tintRed;
		slot.Find("Container/Toggle").GetComponent<Toggle>().colors = colorBlock;
	}

	public void SetSlotStyleToNormal(Transform slot)
	{
		ColorBlock colorBlock = ColorBlock.defaultColorBlock;
		slot.Find("Container/bg").GetComponent<Image>().color = Color.white;
		slot.Find("Container/Toggle").GetComponent<Toggle>().colors = colorBlock;
	}


	public void ShowCharge(Toggle toggle, bool show, int charge)
	{
		// ChargeStack is a sibling of the toggle under the slot's Container. When the stack is
		// hidden, the text is left unchanged.
		Transform root = toggle.transform.parent.Find("ChargeStack");
		root.gameObject.SetActive(show);

		if(!show)
			return;
		
		Transform nodeText = root.Find("Text");
		Text text = nodeText.gameObject.GetComponent<Text>();
		text.text = charge.ToString();
	}

	public void ShowNew(Toggle toggle, bool isNew)
	{
		Transform root = toggle.transform.parent.Find("NewSymbol");
		root.gameObject.SetActive(isNew);
	}
	
	public void ShowRecommended(Toggle toggle, bool isRecommended)
	{
		Transform root = toggle.transform.parent.Find("Recommend");
		root.gameObject.SetActive(isRecommended);
	}


	public void SetItemInfo(string itemIcon, string itemName, string itemDescription, string itemLongDescription, int charges = -1, bool showFindButton = false, bool doSilhouetteImage = false)
	{
		//Icon
		Transform icon = base.transform.Find("RootContainer/ContentGrp/Header/DescriptionGrp/Frame/Image");
		icon.gameObject.SetActive(true);
		icon.GetComponent<Image>().sprite = SpriteManager.GetSpriteByKey(itemIcon, SpriteManager.Category.Item);

		//TitleText
		Transform title = base.transform.Find("RootContainer/ContentGrp/Header/DescriptionGrp/Container/Title");
		title.GetComponent<Text>().text = itemName;

		//Introduction
		Transform introduction = base.transform.Find("RootContainer/ContentGrp/Header/DescriptionGrp/Container/Summary");
		introduction.GetComponent<Text>().text = itemDescription;
	
		//Description
		Transform description = base.transform.Find("RootContainer/ContentGrp/Header/DescriptionGrp/Container/Detail");
		description.GetComponent<Text>().text = itemLongDescription;

		Transform chargeOverlay = base.transform.Find("RootContainer/ContentGrp/Header/DescriptionGrp/Frame/ChargeStack");
		// The default of -1 hides the charge overlay; 0 shows it with "0".
		if(charges >= 0)
		{
			chargeOverlay.gameObject.SetActive(true);
			Transform chargeText = chargeOverlay.Find("Text");
			Text text = chargeText.gameObject.GetComponent<Text>();
			text.text = charges.ToString();
		}
		else
			chargeOverlay.gameObject.SetActive(false);

		
		Transform itemDescriptionGrp2 = base.transform.Find("RootContainer/ContentGrp/Header/DescriptionGrp");
		Animator anim = itemDescriptionGrp2.GetComponent<Animator>();
		// Each call retriggers the description group's Show animation.
		anim.SetTrigger("Show");
		
		ShowFindButton(showFindButton);

		SilhouetteImage(doSilhouetteImage, ItemImage);
	}

	public void SilhouetteImage (bool set, Image img) {
		if (set) {
			// A silhouette combines the flat-color material with a fixed color; clearing it
			// removes the material and restores white.
			img.material = FlatColorMat;
			img.color = new Color(.47058824f,.26666668f,.11764706f);
		} else {
			img.material = null;
			img.color = Color.white;
		}
	}


	public void ShowItemInfo(bool show = true)
	{
		ItemDetailAnim.SetBool("OnMain", show);

		// Hiding the detail panel also hides the find button, while showing it leaves the find
		// button as it is.
		if(!show)
			ShowFindButton(false);
	}

	public Toggle GetSelectedToggle()
	{
		Toggle toggle = GetSelectedToggle(InventorySpawner);

		// The inventory container is searched before the exceed container. The result is null when
		// neither container has a toggle switched on.
		if(!toggle)	
			toggle = GetSelectedToggle(ExceedSpawner);

		return toggle;
	}
	
	private Toggle GetSelectedToggle(RectTransform container)
	{
		foreach(RectTransform child in container)
		{
			// GetComponentInChildren skips inactive objects by default, so slots whose toggle is
			// hidden are ignored.
			Toggle toggle = child.GetComponentInChildren<Toggle>();
			
			if(toggle && toggle.isOn)
				return toggle;
		}
		
		return null;
	}

	public void ClearEquipped()
	{
		ClearChecked(InventorySpawner);
		ClearChecked(ExceedSpawner);
	}
	
	private void ClearChecked(RectTransform container)
	{
		foreach(RectTransform child in container)
		{
			// Only active toggles are found here, so hidden toggles keep their Equip mark.
			Toggle toggle = child.GetComponentInChildren<Toggle>();
			
			if(toggle != null)
				SetChecked(toggle, false);
		}
	}

	public void SetChecked(Toggle toggle, bool equipped, bool isDropping = false, string tab = "")
	{
		Transform check = toggle.transform.Find("Equip");

		// The shop tab overrides the drop and normal sprites. Equipping also hides the slot's
		// recommended badge.
		check.GetComponent<Image>().sprite = SpriteManager.GetSpriteByKey(isDropping ? "InventorySelection_Drop" : "InventorySelection_Normal", SpriteManager.Category.Generic);
		if (tab == "shop") 
			check.GetComponent<Image>().sprite = SpriteManager.GetSpriteByKey("InventorySelection_Shop", SpriteManager.Category.Generic);

		check.gameObject.SetActive(equipped);

		if(equipped)
			ShowRecommended(toggle, false);
	}

	public void SetOnUnlockSlotsCallback(UnityAction callback)
	{
		Transform unlockSlotsButton = BuySlotContent.Find("Button");
		SetButtonCallback(unlockSlotsButton, callback);
	}

	public void SetOnSortCallback(UnityAction callback)
	{
		Transform btnSort = transform.Find("RootContainer/ContentGrp/Body/TopContainer/ButtonSort");
		SetButtonCallback(btnSort, callback);
	}

	public void SetOnFindCallback(UnityAction callback)
	{
		Transform buttonFind = transform.Find("RootContainer/ContentGrp/ButtonFind");
		SetButtonCallback(buttonFind, callback);
	}

	public void SetOnCloseCallback(UnityAction callback)
	{
		Transform btnClose = transform.Find("RootContainer/ButtonClose");
		SetButtonCallback(btnClose, callback);
	}

	private void SetButtonCallback(Transform btnObj, UnityAction callback)
	{
		Button button = btnObj.GetComponent<Button>();
		// AddListener appends, so calling a setter twice registers the callback twice.
		button.onClick.AddListener(callback);
	}

	public void SetActionButtonCallback(string action, UnityAction callback)
	{
		Transform trans_buttonGrp = transform.Find("RootContainer/ButtonGrp");

		foreach(RectTransform child in trans_buttonGrp)
		{
			Button button = child.GetComponent<Button>();
			
			// The button is matched by GameObject name and the search stops at the first match. An
			// unknown name does nothing. Every child of ButtonGrp is expected to have a Button.
			if(button.name != action)
				continue;
			
			button.onClick.AddListener(callback);
			break;
		}
	}

	public void DisableInputForActionButton(string action, bool disable)
	{
		Transform trans_buttonGrp = transform.Find("RootContainer/ButtonGrp");
		
		foreach(RectTransform child in trans_buttonGrp)
		{
			Button button = child.GetComponent<Button>();
			
			if(button.name != action)
				continue;
			
			button.interactable = !disable;
			break;
		}
	}

	public void ResetActionButtons()
	{
		Transform trans_buttonGrp = transform.Find("RootContainer/ButtonGrp");

		foreach(RectTransform child in trans_buttonGrp)
		{
			child.gameObject.SetActive(true);
		}
	}

	public void EnableActionButton(string action, bool enable, bool startAsShow = true)
	{
		// The action name doubles as a path segment under ButtonGrp. Passing startAsShow false
		// jumps straight to the hidden animation state.
		Transform trans_button = transform.Find("RootContainer/ButtonGrp/" + action);
		trans_button.gameObject.SetActive(enable);

		if(!startAsShow)
			trans_button.GetComponent<Animator>().Play("Main Animation.Hide");
	}

	public void EnableSmeltCounter(bool enable)
	{
		Transform trans_smeltCounter = transform.Find("RootContainer/SmeltCounter");
		trans_smeltCounter.gameObject.SetActive(enable);
		
	}

	public void ShowAllEnabledButtons(bool show = true)
	{
		Transform trans_buttonGrp = transform.Find("RootContainer/ButtonGrp");
		
		foreach(RectTransform child in trans_buttonGrp)
		{
			if(!child.gameObject.activeInHierarchy)
				continue;

			Animator anim = child.GetComponent<Animator>();
			// Checks animator layer 1 and skips the trigger when the button is already in, or
			// heading to, the target state, so triggers do not pile up.
			AnimatorStateInfo stateInfo = anim.GetCurrentAnimatorStateInfo(1);
			
			if(show)
			{
				if(!stateInfo.IsName("Show") && !stateInfo.IsName("Showing"))
					anim.SetTrigger("Show");
			}
			else
			{
				if(!stateInfo.IsName("Hide") && !stateInfo.IsName("Hiding"))
					anim.SetTrigger("Hide");
			}
		}
	}

	public void EnableUnlockSlotsButton(bool enable, int price)
	{
		IsNoLimit = !enable;

		if(!enable)
			return;
			
		// The price label is written only when the unlock button is enabled; call this before
		// SetupGeneralLayout so the row count reflects it.
		Transform trans_price = transform.Find("RootContainer/ContentGrp/Body/ScrollGrp/ScrollArea/BuySlotContent/Button/Container/PriceContainer/Price");
		Text priceText = trans_price.GetComponent<Text>();
		priceText.text = price.ToString();
	}

	public void OnStickTabSelected()
	{
		// The callback must be assigned before the tab is selected. It runs before the header sign
		// is updated.
		OnStickTabSelectedCallBack.Invoke();
		
		SetTextSign("Sticks", Localization.T("SticksPopupTitle"));
		
		SetTabText(0);
	}

	public void OnStuffTabSelected()
	{
		OnStuffTabSelectedCallBack.Invoke();

		// When the inventory manager is choosing stuff to smelt, the same tab is titled as the
		// furnace instead of the gizmo bag.
		bool isFurnace = InventoryManager.Instance.IsChoosingStuffToSmelt;

		SetTextSign(isFurnace ? "Furnace" : "Gizmos", isFurnace ? Localization.T("FurnacePoptupTitle") : Localization.T("GizmoBagPopupTitle"));
 
		SetTabText(1);
	}

    public void OnShopTabSelected()
    {
		OnShopTabSelectedCallBack.Invoke();

		SetTextSign("Gizmo Shop", Localization.T("GizmoShopTitle"));

        SetTabText(2);
    }

	public void SetupFSM()
	{
		PlayMakerFSM[] fsms = GetComponents<PlayMakerFSM>();
		foreach(PlayMakerFSM item in fsms)
		{
			if(item.FsmName == "TabController")
				fsm = item;
		}
	}

	public void SetFSMTab(int tab)
	{
		// A tab of -1 sends ChangeTab without changing the FSM's Tab variable.
		if(tab != -1)
			fsm.FsmVariables.GetFsmInt("Tab").Value = tab;
		fsm.SendEvent("ChangeTab");
	}

	private void SetTabText(int tab)
	{
		switch (tab) {
		case 0:	//sticks
			break;
		case 1:	//Gizmos
			break;
        case 2: //Shop
            break;
		}
	}

	public void EnableCloseButton(bool enable)
	{
		Transform trans_button = transform.Find("RootContainer/ButtonClose");
		trans_button.GetComponent<Animator>().SetTrigger(enable ? "Show" : "Hide");
	}

	public void HideCounterText()
	{
		transform.Find("RootContainer/ContentGrp/Body/TopContainer").gameObject.SetActive(false);
	}

	public void SetTextSign(string iconName, string textTitle)
	{
		transform.Find("RootContainer/Sign/Text").GetComponent<Text>().text = textTitle;
		// Both sign icons use the same sprite key, for example "InventoryHeader_Furnace".
		transform.Find("RootContainer/Sign/SignIcon").GetComponent<Image>().sprite = SpriteManager.GetSpriteByKey("InventoryHeader_" + iconName, SpriteManager.Category.Generic);
		transform.Find("RootContainer/Sign/SignIconFlip").GetComponent<Image>().sprite = SpriteManager.GetSpriteByKey("InventoryHeader_" + iconName, SpriteManager.Category.Generic);
	}

	public void SetCounterText(int current, int max, string actionText = "")
	{
		// Shows the container again after HideCounterText; a current of 3 and a max of 10 display
		// as "3/10".
		transform.Find("RootContainer/ContentGrp/Body/TopContainer").gameObject.SetActive(true);

		Transform container = transform.Find("RootContainer/ContentGrp/Body/TopContainer/CountContainer");
		Text text1 = container.Find("TextCount").GetComponent<Text>();
		Text text2 = container.Find("TextAction").GetComponent<Text>();

		text1.text = current + "/" + max;
		text2.text = actionText;
	}

	public void SetSmeltCounterText(string count, string actionstr, bool showAction = true)
	{
		Text counter = transform.Find("RootContainer/SmeltCounter/Container/CounterText").GetComponent<Text>();
		counter.text = count;

		transform.Find("RootContainer/SmeltCounter/Container/ActionText").gameObject.SetActive(showAction);

		Text action = transform.Find("RootContainer/SmeltCounter/Container/ActionText").GetComponent<Text>();
		action.text = actionstr;
	}
	
	public void PlayBlinkWarning()
	{
		if(willDoWarning)
		{
			CounterTextAnim.SetTrigger("BlinkWarning");
		}
		else
		{
			CounterTextAnim.SetTrigger("BlinkNormal");
			willDoWarning = true;
		}
	}
	
	public void PlayBlinkBag()
	{
		CounterTextAnim.SetTrigger("BlinkBag");
	}
	
	public void PlayBlinkNormal()
	{
		CounterTextAnim.SetTrigger("BlinkNormal");
		willDoWarning = false;
	}
	
	public void PlayBlinkDrop()
	{
		CounterTextAnim.SetTrigger("BlinkDrop");
	}
	
	public void PlaySmeltBlinkWarning()
	{
		// Works like PlayBlinkWarning but with its own flag. The empty, normal and green blinks
		// disarm it.
		if(smeltWillDoWarning)
		{
			SmeltCounterTextAnim.SetTrigger("BlinkWarning");
		}
		else
		{
			SmeltCounterTextAnim.SetTrigger("BlinkNormal");
			smeltWillDoWarning = true;
		}
	}
	
	public void PlaySmeltBlinkEmpty()
	{
		SmeltCounterTextAnim.SetTrigger("BlinkEmpty");
		smeltWillDoWarning = false;
	}
	
	public void PlaySmeltBlinkNormal()
	{
		SmeltCounterTextAnim.SetTrigger("BlinkNormal");
		smeltWillDoWarning = false;
	}
	
	public void PlaySmeltBlinkGreen()
	{
		SmeltCounterTextAnim.SetTrigger("BlinkGreen");
		smeltWillDoWarning = false;
	}

	public void SetUnEquipSlotButtons(bool enable)
	{
		// Only inventory-container slots are affected. Disabling fades unequipped slots to half
		// alpha and leaves equipped slots unchanged. Enabling restores every slot to opaque white.
		int count = ActiveChildCount(InventorySpawner);
		for(int ii = 0; ii < count; ii++)
		{
			Transform itemSlot = GetActiveChild(InventorySpawner, ii);
			Transform check = itemSlot.FindChild("Container/Toggle/Equip");

			if(!enable)
			{
				if(!check.gameObject.activeInHierarchy)
				{
					Color faded = new Color(1, 1, 1, .5f);
					itemSlot.FindChild("Container/bg").GetComponent<Image>().color = faded;
					itemSlot.FindChild("Container/Toggle/Image").GetComponent<Image>().color = faded;
				}
			}
			else
			{
				Color normal = new Color(1, 1, 1, 1);
				itemSlot.FindChild("Container/bg").GetComponent<Image>().color = normal;
				itemSlot.FindChild("Container/Toggle/Image").GetComponent<Image>().color = normal;
			}
		}
	}

	public void MarkPopupModified()
	{
		// Only the first modification shows the buttons; later calls do nothing until OnEnable
		// clears the flag.
		if(!dirty)
		{
			dirty = true;
			ShowAllEnabledButtons();
		}
	}

	public void ShowSortButton(bool show)
	{
		Transform trans_body = transform.Find("RootContainer/ContentGrp/Body/TopContainer/ButtonSort");
		trans_body.gameObject.SetActive(show);
	}

	private void ShowFindButton(bool show)
	{
		Transform trans_button = transform.Find("RootContainer/ContentGrp/ButtonFind");
		// In the GameScreen scene the find button is always hidden, whatever the show argument is.
		if(SceneManager.inst.currentSceneName == "GameScreen")
			trans_button.gameObject.SetActive(false);
		else
			trans_button.gameObject.SetActive(show);
	}
}
