/*
 * Keeps the player's inventory and a shop inventory behind a scene-wide singleton, loads both from
 * saved player data and bundled JSON, and drives the inventory popup's stick, stuff and shop tabs.
 * Awake only builds empty containers and lookups. Init must run next: it creates the data module,
 * loads the reward and recommendation tables and fills the inventories, and only after that does
 * Update recharge items, reopen queued tabs and save. Popup callbacks go through OnSelectItem,
 * OnEquipped and the drop, smelt and purchase handlers, which share currentSelection, the per-tab
 * last selections and selectedTab. Many changes call SetDirty, which zeroes the save countdown so
 * the next Update writes the inventory back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class InventoryManager : MonoBehaviour {
  /// <summary>
  /// Stick, Stuff and Shop take the values 0, 1 and 2, which are cast to int for SetFSMTab;
  /// Unspecified is -1 and means no tab, which is also the idle value of QueuedTab.
  /// </summary>
  public enum SelectedTab {
    Stick,
    Stuff,
    Shop,

    Unspecified = -1
  }

  /// <summary>
  /// Caps how many items can be picked at once for dropping or smelting. OnEquipped refuses the
  /// eleventh pick, and OnAcceptDrop lets smelting start once this many are picked even if the bag
  /// still overflows.
  /// </summary>
  private const int MAXIMUM_DROP_CAPACITY = 10;

  public Canvas canvas;

  public InventoryPopup inventoryControllerPrefab;
  public InventoryPurchasePopup inventoryPurchaseControllerPrefab;

  private InventoryPopup inventoryController;
  private InventoryPurchasePopup inventoryPurchaseController;
  /// <summary>
  /// The drop, full-inventory and smelting popup fields keep the first instance that was spawned,
  /// so their callbacks are wired only once; later SpawnPopup results are not stored.
  /// </summary>
  private InventoryDropPopup inventoryDropController;
  private InventoryPurchasePopup inventoryPurchaseSlotPopup;
  private InventoryFullPopup InventoryFullSlotPopup;
  private GizmoMeltingPopup gizmoSmeltingPopup;

  private Transform inventoryContent;

  private PlayerDataModule playerDataModule;

  private Inventory playerInventory;
  private Inventory shopInventory;

  /// <summary>
  /// The last item chosen on each tab. When a tab repopulates it decides whose info panel is shown,
  /// and PopulateInventoryItems clears it if that item is no longer owned.
  /// </summary>
  private Inventory.Item lastSelectedStuff;
  private Inventory.Item lastSelectedStick;
  private Inventory.Item lastSelectedShopItem;

  /// <summary>
  /// Maps each slot toggle built by PopulateInventoryItems to its item. It is cleared and rebuilt
  /// on every tab population, and GetToggleFromItem searches it by value.
  /// </summary>
  private Dictionary<Toggle, Inventory.Item> itemsLookup;
  /// <summary>
  /// Maps item id to icon sprite name. Awake fills it once from a default instance of each
  /// registered item type.
  /// </summary>
  private Dictionary<string, string> itemIconSpriteLookupById;

  private LevelRewardsData levelRewardsData;
  private ItemsRecommendation itemsRecommendation;

  /// <summary>
  /// Reward ids claimed since the last ClearJustClaimedLevelRewards, in the form produced by
  /// Inventory.GetLevelRewardId.
  /// </summary>
  private List<int> justClaimedLevelRewards;
  /// <summary>
  /// Items picked for dropping or smelting. It is cleared whenever a tab repopulates and after the
  /// picked items are removed.
  /// </summary>
  private List<Inventory.Item> currentSelection;
  /// <summary>
  /// Reward items the player had never earned before, queued in the order granted; PopUnseenItem
  /// removes them from the front.
  /// </summary>
  private List<Inventory.Item> unseenItems;
  /// <summary>
  /// Levels whose stick or stuff recommendation has already been shown in this session, as recorded
  /// by OpenInventoryPopup.
  /// </summary>
  private List<int> alreadyRecommendedStick;
  private List<int> alreadyRecommendedStuff;

  /// <summary>
  /// One default instance of each stick type, in registration order. The stick tab shows the ones
  /// not owned as silhouettes after the owned ones.
  /// </summary>
  private List<Stick> stickList;

  /// <summary>
  /// The tab the popup is showing. Each Populate coroutine sets it first, before its short delay.
  /// </summary>
  private SelectedTab selectedTab;
  private static InventoryManager instance;

  private bool initialized;
  /// <summary>
  /// Seconds until the next save. Update subtracts elapsed time and saves once it drops below zero,
  /// and SetDirty sets it to zero.
  /// </summary>
  private float secondsUntilSavePlayerData;
  /// <summary>
  /// Set on every OpenInventoryPopup call; it turns on recommendation badges and the equip mode of
  /// the stuff tab.
  /// </summary>
  private bool showRecommendations;
  /// <summary>
  /// True while the stuff tab is in smelt-picking mode; OnClose and OnFinishMelt turn it off.
  /// </summary>
  private bool choosingItemToSmelt;
  /// <summary>
  /// Level whose recommendations are checked. It is passed to OpenInventoryPopup and reused when
  /// Update reopens a queued tab.
  /// </summary>
  private int selectedLevel;

  private string openFromScene = string.Empty;
  /// <summary>
  /// Unix seconds at the previous Update, used to spot long gaps between frames.
  /// </summary>
  private uint lastActiveTimeStamp;

  private int currentSelectedLevel;
  public static string FILE_EXT = ".json";
  /// <summary>
  /// Whole gold produced by the last confirmed melt; OnFinishMelt pays it out and resets it.
  /// </summary>
  private int GoldGained;
  /// <summary>
  /// Ten minutes between periodic saves when nothing has been marked dirty.
  /// </summary>
  private const float SAVE_PLAYER_DATA_INTERVAL = 600;
  /// <summary>
  /// A gap between Updates longer than this many whole seconds is treated as idle time and replaces
  /// the frame time.
  /// </summary>
  private const int IDLE_THRESHOLD = 3; // 3 seconds

  public event Action OnStickChargeUsed;

  public event Action OnCloseEvent;

  private List<String> justDropped;

  public UnityEvent OnOpenStickInventory;
  public UnityEvent OnOpenStuffInventory;
  public UnityEvent OnOpenShopInventory;
  public UnityEvent OnDroppingItems;
  public UnityEvent OnEquippingItems;
  public UnityEvent OnEquipStick;

  /// <summary>
  /// Passed as the item id when bought inventory space is reported to CollectiveManager and
  /// analytics.
  /// </summary>
  public const string BOUGHT_INVENTORY_SPACE_ID = "STUT6001";
  public const string BOUGHT_EQUIPMENT_SPACE_ID = "STUT6002";

  /// <summary>
  /// Width of the inventory grid. Slot purchases add one whole row, and overflow slots are padded
  /// up to a full row.
  /// </summary>
  private const int SLOTS_PER_ROW = 4;

  /// <summary>
  /// Collection id queried through CountCollectionDataById to find how many times an item has been
  /// earned.
  /// </summary>
  private const string STUFF_EARNED_EVENT_ID = "CDID0018";

  /// <summary>
  /// Collection id whose per-level count drives the failure branch of ShouldRecommendStick and
  /// ShouldRecommendStuff.
  /// </summary>
  private const string LEVEL_FAILED_EVENT_ID = "CDID0006";

  /// <summary>
  /// Awake sets this and OnDestroy clears it, so it is null before the first Awake and after the
  /// manager is destroyed.
  /// </summary>
  public static InventoryManager Instance {
    get {
      return instance;
    }
  }

  public Inventory PlayerInventory {
    get {
      return playerInventory;
    }
  }

  public Inventory ShopInventory {
    get {
      return shopInventory;
    }
  }

  public LevelRewardsData LevelRewards {
    get {
      return levelRewardsData;
    }
  }

  public ItemsRecommendation StuffRecommendation {
    get {
      return itemsRecommendation;
    }
  }

  public PlayerDataModule SaveDataModule {
    get {
      return playerDataModule;
    }
  }

  /// <summary>
  /// These battery values are read through playerInventory, which Awake creates and
  /// ReloadInventoryData replaces.
  /// </summary>
  public int MainBatteryCharges {
    get {
      return playerInventory.Battery.Charges;
    }
  }

  public int MainBatteryMaxCharge {
    get {
      return playerInventory.Battery.MaxCharge;
    }
  }

  public int TotalEquipSlots {
    get {
      return playerInventory.TotalEquipSlots;
    }
  }

  /// <summary>
  /// True while the inventory reports that more slots are needed than it has, meaning the bag
  /// overflows.
  /// </summary>
  public bool IsInventoryOverflow {
    get {
      return playerInventory.ExtraSlotsNeeded > 0;
    }
  }

  public bool IsChoosingStuffToSmelt {
    get {
      return choosingItemToSmelt;
    }
  }

  /// <summary>
  /// A tab to reopen on a later frame. Update opens it once the popup exists but is hidden, then
  /// resets it to Unspecified.
  /// </summary>
  public SelectedTab QueuedTab { get; set; }

  /// <summary>
  /// Registers the singleton and builds empty inventories, lists and lookups; no saved data is read
  /// here because Init does that.
  /// </summary>
  private void Awake() {
    instance = this;

    playerInventory = new Inventory();
    shopInventory = new Inventory();

    itemsLookup = new Dictionary<Toggle, Inventory.Item>();

    justClaimedLevelRewards = new List<int>();
    unseenItems = new List<Inventory.Item>();
    currentSelection = new List<Inventory.Item>();
    alreadyRecommendedStick = new List<int>();
    alreadyRecommendedStuff = new List<int>();
    justDropped = new List<string>();

    QueuedTab = SelectedTab.Unspecified;

    // A successful server login reloads the player inventory; OnDestroy removes this handler
    // again.
    CYROTO.OnServerLoginEvent += HandleServerLoginEvent;

    InitItemIconSpriteLookup();
    InitStickList();
  }

  /// <summary>
  /// Reloads the data center from file, rebuilds the player inventory from it and reloads the
  /// current scene so its UI reads the new data.
  /// </summary>
  [ContextMenu("Load from File")]
  public void LoadFromFile() {
    NorneRel.Data.DataCenter.Inst.LoadFromFile();
    ReloadInventoryData();
    SceneManager.inst.LoadScene(SceneManager.inst.currentSceneName);
  }

  /// <summary>
  /// A failed login is ignored. On success the reload runs as a coroutine because the data center
  /// may still be busy pulling data.
  /// </summary>
  private void HandleServerLoginEvent(bool success) {
    if (success) {
      StartCoroutine(ReloadInventoryRoutine());
    }
  }

  private System.Collections.IEnumerator ReloadInventoryRoutine() {
    // Checks once per frame until the data center releases its pull lock.
    while (NorneRel.Data.DataCenter.Inst.PullOperationsLocked) {
      yield return null;
    }

    Instance.ReloadInventoryData();
  }

  /// <summary>
  /// Must run after Awake and before the data is used. It creates the data module, resets the idle
  /// clock and save countdown, loads LevelRewards.json and ItemsRecommendation.json, and then the
  /// inventories. The reward table loads first because LoadInventoryData reads it when unlocking
  /// equip slots. Setting initialized last lets Update start working.
  /// </summary>
  public void Init() {
    playerDataModule = new PlayerDataModule(NorneRel.Data.DataCenter.Inst);
    lastActiveTimeStamp = GetTimeStamp();
    secondsUntilSavePlayerData = SAVE_PLAYER_DATA_INTERVAL;

    LoadLevelRewardsData("LevelRewards");
    LoadItemsRecommendationData("ItemsRecommendation");

    LoadInventoryData();

    initialized = true;
  }

  private void OnDestroy() {
    CYROTO.OnServerLoginEvent -= HandleServerLoginEvent;
    instance = null;
  }

  /// <summary>
  /// Records the context for this opening (scene, selected level, recommendation mode, level),
  /// remembers the passed selection for its tab, and then spawns or reuses the popup on the
  /// requested tab. With recommendations on, any tab other than Stick, including Unspecified,
  /// records the level as a shown stuff recommendation. Smelt mode turns on only when asked and the
  /// bag overflows; this method never turns it off.
  /// </summary>
  public void OpenInventoryPopup(string fromScene,
    SelectedTab tabToOpen = SelectedTab.Unspecified, Inventory.Item selection = null,
    bool recommendItems = false, int level = 0, bool switchToSmeltIfInventoryIsFull = false) {
    openFromScene = fromScene;
    if(LevelDataManager.GetSelectedLevelData() != null)
    {
        currentSelectedLevel = LevelDataManager.GetSelectedLevelData().id;
    }
    showRecommendations = recommendItems;
    selectedLevel = level;

    if (switchToSmeltIfInventoryIsFull && IsInventoryOverflow) {
      choosingItemToSmelt = true;
    }

    if (showRecommendations) {
      if (tabToOpen == SelectedTab.Stick) {
        alreadyRecommendedStick.Add(level);
      } else {
        alreadyRecommendedStuff.Add(level);
      }
    }

    if (selection != null) {
      switch (tabToOpen) {
        case SelectedTab.Stick:
          lastSelectedStick = selection;
          break;
        case SelectedTab.Stuff:
          lastSelectedStuff = selection;
          break;
        case SelectedTab.Shop:
          lastSelectedShopItem = selection;
          // A shop view is reported to analytics only when a shop selection is passed in.
          AnalyticsHelper.getInstance().ViewShopScreen(openFromScene, currentSelectedLevel);
          break;
      }
    }

    // The first call wires every callback through InitializeUI; later calls only fetch the popup
    // again and switch its tab.
    if (!IsUIInitialized) {
      InitializeUI(tabToOpen);
    } else {
      EnableInventoryPopup(true, tabToOpen);
    }

    // Making the popup the last sibling draws it above the other UI under the same parent, and
    // tutorial popups are then lifted above it.
    inventoryController.transform.SetAsLastSibling();
    PopupManager_uGUI.inst.ArrangeTutorialPopupOnTop();
  }

  /// <summary>
  /// Fetches the popup from PopupManager_uGUI by name and switches its tab state machine to the
  /// requested tab.
  /// </summary>
  private void EnableInventoryPopup(bool enable, SelectedTab tabToOpen) {
    inventoryController = (PopupManager_uGUI.inst.SpawnPopup("InventoryPopup") as InventoryPopup);
    inventoryController.SetFSMTab((int)tabToOpen);
  }

  /// <summary>
  /// Reads inventoryController, which is null until InitializeUI runs, so callers test
  /// IsUIInitialized first.
  /// </summary>
  public bool IsEnabled {
    get { return inventoryController.gameObject.activeInHierarchy; }
  }

  /// <summary>
  /// Uses the object named Canvas when no canvas is assigned, spawns the popup and binds the tab,
  /// slot, sort, find, close and action-button callbacks to this manager before the popup's Init,
  /// state machine setup and tab switch. The Drop and Smelt buttons share OnAcceptDrop.
  /// </summary>
  public void InitializeUI(SelectedTab tabToOpen = SelectedTab.Unspecified) {
    if (canvas == null) {
      canvas = GameObject.Find("Canvas").GetComponent<Canvas>();
    }

    inventoryController = (PopupManager_uGUI.inst.SpawnPopup("InventoryPopup") as InventoryPopup);

    inventoryController.OnStickTabSelectedCallBack = OnStickTabSelected;
    inventoryController.OnStuffTabSelectedCallBack = OnStuffTabSelected;
    inventoryController.OnShopTabSelectedCallBack = OnShopTabSelected;
    inventoryController.SetOnUnlockSlotsCallback(OnAddSlots);
    inventoryController.SetOnSortCallback(OnSort);
    inventoryController.SetOnFindCallback(OnFind);
    inventoryController.SetOnCloseCallback(OnClose);
    inventoryController.SetActionButtonCallback("Equip", OnAcceptEquip);
    inventoryController.SetActionButtonCallback("Drop", OnAcceptDrop);
    inventoryController.SetActionButtonCallback("Smelt", OnAcceptDrop);
    inventoryController.SetActionButtonCallback("Give", OnGive);
    inventoryController.SetActionButtonCallback("Buy", OnBuy);
    inventoryController.SetActionButtonCallback("SmeltButton", OnSwitchToSmelt);

    inventoryController.Init();
    inventoryController.SetupFSM();
    inventoryController.SetFSMTab((int)tabToOpen);

    // Outside debug builds the shop tab button cannot be pressed.
    if (!Debug.isDebugBuild) {
      inventoryController.transform.FindChild("RootContainer/BgGrp/Tab/TabContainer/ShopTab").GetComponent<Button>().interactable =
        false;
    }
  }

  /// <summary>
  /// OnEquipped has already toggled each item, so accepting only closes: OnClose notifies listeners
  /// and the popup is then deactivated.
  /// </summary>
  private void OnAcceptEquip() {
    OnClose();
    inventoryController.Deactivate();
  }
  
  /// <summary>
  /// Smelting starts once the picked items free enough space or reach the drop cap. Otherwise a
  /// popup states how many more items must be picked: with 7 extra slots needed and 4 picked, the
  /// header shows 3.
  /// </summary>
  private void OnAcceptDrop() {
    if (currentSelection.Count >= playerInventory.ExtraSlotsNeeded 
        || currentSelection.Count >= MAXIMUM_DROP_CAPACITY) {
      BeginSmeltingSequence();
    } else {
      var dropConfirmationPopup = PopupManager_uGUI.inst.SpawnPopup("DropRequirePopup") as DropRequirePopup;
      dropConfirmationPopup.Init();
      var text = Localization.T("DropRequireHeader");
      text = text.Replace("{0}", (playerInventory.ExtraSlotsNeeded - currentSelection.Count).ToString());
      dropConfirmationPopup.SetText(text, Localization.T("DropRequireDesc"), "");
    }
  }

  /// <summary>
  /// OnEquippingItems is raised only while the inventory popup does not exist or is hidden.
  /// </summary>
  public void OnShowLevelBriefing() {
    if (OnEquippingItems != null) {
      if (!IsUIInitialized || !IsEnabled) {
        OnEquippingItems.Invoke();
      }
    }
  } 

  public bool IsUIInitialized {
    get { return inventoryController != null; }
  }

  /// <summary>
  /// Refreshes the counters and blink animations for the current mode, checked in this order: smelt
  /// picking, then the equip mode of the stuff tab, then plain browsing.
  /// </summary>
  public void UpdateSelectionCounter() {
    if (choosingItemToSmelt) {
      int countSelected = currentSelection.Count;
      int extraSlotsNeeded = playerInventory.ExtraSlotsNeeded;
      // In smelt mode the bag counter shows a warning while any overflow remains, and the bag
      // blinks as dropping while used slots exceed the slot count.
      inventoryController.SetCounterText(playerInventory.SlotUsed, playerInventory.SlotCount,
        extraSlotsNeeded > 0 ? "You are carrying too much!!" : string.Empty);
      if (playerInventory.SlotUsed > playerInventory.SlotCount) {
        inventoryController.PlayBlinkDrop();
      } else {
        inventoryController.PlayBlinkBag();
      }

      inventoryController.EnableSmeltCounter(true);
      inventoryController.SetSmeltCounterText(countSelected.ToString(), "Gizmos melting", true);
      // The smelt counter blinks empty at 0 picks, normal from 1 to 9 and as a warning at 10, the
      // drop cap.
      if (countSelected == 0) {
        inventoryController.PlaySmeltBlinkEmpty();
      } else if (countSelected < MAXIMUM_DROP_CAPACITY) {
        inventoryController.PlaySmeltBlinkNormal();
      } else {
        inventoryController.PlaySmeltBlinkWarning();
      }

      inventoryController.ShowAllEnabledButtons(true);
      // Item info appears and the Smelt button takes input only once at least one item is picked.
      var showActionButton = countSelected > 0;
      inventoryController.ShowItemInfo(showActionButton);
      inventoryController.DisableInputForActionButton("Smelt", !showActionButton);
    } else if (isEquippingStuff()) {
      // Only consumables are counted, because equipped sticks do not use the stuff equip slots.
      int equipped = 0;
      foreach (var item in playerInventory.EquippedItems()) {
        if (item.IsConsumable) {
          equipped++;
        }
      }

      inventoryController.SetCounterText(playerInventory.SlotUsed, playerInventory.SlotCount);
      inventoryController.SetSmeltCounterText(equipped + "/" + playerInventory.MaxEquippedConsumable,
        "Gizmos equipped", true);
      if (selectedTab == SelectedTab.Stuff) {
        inventoryController.ShowItemInfo(equipped > 0 || !isEquippingStuff());
      }
      // Full means the equipped count has reached MaxEquippedConsumable. SetUnEquipSlotButtons
      // receives whether another item can still be equipped.
      bool equippingIsFull = equipped == playerInventory.MaxEquippedConsumable;
      if (equippingIsFull) {
        inventoryController.PlaySmeltBlinkWarning();
      } else {
        inventoryController.PlaySmeltBlinkGreen();
      }

      if (isEquippingStuff()) {
        inventoryController.SetUnEquipSlotButtons(!equippingIsFull);
      }
    } else {
      // The shop and stick tabs hide the bag counter; plain stuff browsing shows used over total
      // and blinks as dropping on overflow.
      if (selectedTab == SelectedTab.Shop || selectedTab == SelectedTab.Stick) {
        inventoryController.HideCounterText();
      } else {
        if (playerInventory.SlotUsed > playerInventory.SlotCount) {
          inventoryController.PlayBlinkDrop();
        } else {
          inventoryController.PlayBlinkBag();
        }

        inventoryController.SetCounterText(playerInventory.SlotUsed, playerInventory.SlotCount);
      }
    }
  }

  /// <summary>
  /// Reverse lookup by reference through itemsLookup, linear in the number of slots; it returns
  /// null when the item has no toggle on the current tab.
  /// </summary>
  private Toggle GetToggleFromItem(Inventory.Item item) {
    foreach (var pair in itemsLookup) {
      if (pair.Value == item) {
        return pair.Key;
      }
    }

    return null;
  }

  /// <summary>
  /// Refreshes only the recommendation badge on the item's toggle; the equipped flag itself is
  /// changed elsewhere.
  /// </summary>
  private void UnequipItem(Inventory.Item item) {
    Toggle toggle = GetToggleFromItem(item);
    inventoryController.ShowRecommended(toggle, showRecommendations && IsRecommendedItem(item));
  }

  /// <summary>
  /// Acts on the last selected item of the current tab. In drop or smelt mode it adds the item to
  /// currentSelection or removes it, respecting the drop cap. Otherwise it flips IsEquipped, and
  /// for sticks it unequips every other rechargeable so one stick stays equipped. A stick that is
  /// already equipped is left alone, so tapping it never unequips it.
  /// </summary>
  public void OnEquipped() {
    if (IsConfirmDialogActive()) return;
    Inventory.Item item;
    switch (selectedTab) {
      case SelectedTab.Stick:
        item = lastSelectedStick;
        if (item.IsEquipped) {
          return;
        }

        break;
      case SelectedTab.Stuff:
        item = lastSelectedStuff;
        break;
      case SelectedTab.Shop:
        item = lastSelectedShopItem;
        break;
      default:
        throw new ArgumentOutOfRangeException();
    }
    // Drop mode comes from overflow on the stuff tab and smelt mode from choosingItemToSmelt; both
    // pick items instead of equipping them.
    var droppingItems = isDroppingItems() || choosingItemToSmelt;

    // Items that cannot be equipped can still be picked for dropping or smelting.
    if (item == null || (!item.IsEquipable && !droppingItems)) {
      return;
    }
    if (droppingItems) {
      Debug.Log("Select To Drop: " + item.Name);
      if (currentSelection.Contains(item)) {
        currentSelection.Remove(item);
      } else {
        // A pick beyond the cap is refused; the counters are refreshed and nothing is added.
        if (currentSelection.Count >= MAXIMUM_DROP_CAPACITY) {
          Debug.Log("Droping capacity is full!");
          UpdateSelectionCounter();
          return;
        }
        currentSelection.Add(item);
      }

      var selectedToggle = inventoryController.GetSelectedToggle();
      inventoryController.SetChecked(selectedToggle, currentSelection.Contains(item), true, string.Empty);
      UpdateSelectionCounter();
    } else {
      Debug.Log("Equip: " + item.Name);
      // Equipping another consumable is blocked while the consumable equip slots are full;
      // unequipping still works.
      if (selectedTab == SelectedTab.Stuff && !item.IsEquipped && playerInventory.IsEquippedConsumableFull) {
        Debug.Log("Stuff Equip Slots are full!");
        return;
      }

      item.IsEquipped = !item.IsEquipped;
      if (selectedTab == SelectedTab.Stick) {
        // The popup's equipped marks are cleared and every other rechargeable is unequipped, so
        // only the chosen stick can stay equipped.
        inventoryController.ClearEquipped();

        foreach (var rechargable in playerInventory.RechargableItems()) {
          if (rechargable != item) {
            rechargable.IsEquipped = false;
          }
        }
        if (OnEquipStick != null) {
          OnEquipStick.Invoke();
        }
      }

      var toggle = inventoryController.GetSelectedToggle();
      inventoryController.SetChecked(toggle, item.IsEquipped, false, string.Empty);
      // The badge shows only on items that are recommended and not equipped.
      inventoryController.ShowRecommended(toggle,showRecommendations &&
        !item.IsEquipped && IsRecommendedItem(item));
      UpdateSelectionCounter();
      // The popup is flagged as modified and the inventory is marked dirty so the change is saved
      // on the next Update.
      inventoryController.MarkPopupModified();
      SetDirty();
    }
  }

  /// <summary>
  /// Needs a selected stuff item and no open dialog. It spawns the drop popup, wires its buy
  /// callback to smelting on first use, and passes it the current selection.
  /// </summary>
  public void OnDrop() {
    if (lastSelectedStuff == null) return;
    if (IsConfirmDialogActive()) return;
    var popUp = PopupManager_uGUI.inst.SpawnPopup("InventoryDropPopup") as InventoryDropPopup;

    if (inventoryDropController == null) {
      inventoryDropController = popUp;
      inventoryDropController.SetOnBuyCallback(BeginSmeltingSequence);
    }
    inventoryDropController.AddIitems(currentSelection);
  }
  /// <summary>
  /// Shows the melting popup with the picked items' sprites and a gold bar running from the stored
  /// smelting progress to that progress plus the selection's value. For example, progress 0.4 with
  /// items priced 30 and 15 runs from 0.4 to 4.9.
  /// </summary>
  private void BeginSmeltingSequence() {
    var popUp = PopupManager_uGUI.inst.SpawnPopup("GizmoMeltingPopup") as GizmoMeltingPopup;

    if (gizmoSmeltingPopup == null) {
      gizmoSmeltingPopup = popUp;
      gizmoSmeltingPopup.SetOnMeltCallback(OnConfirmMelt);
      gizmoSmeltingPopup.SetOnFinishMeltCallback(OnFinishMelt);
    }
    gizmoSmeltingPopup.SetItemSprites(currentSelection);

    var smeltValue = GetSmeltValueForSelectedItems();
    gizmoSmeltingPopup.SetGoldProgressLevel(playerInventory.SmeltingProgress, playerInventory.SmeltingProgress + smeltValue);
  }

  /// <summary>
  /// Sums GetSmeltValue over the picked items; an empty selection gives 0.
  /// </summary>
  private float GetSmeltValueForSelectedItems() {
    float smeltValue = 0;
    foreach (var item in currentSelection) {
      smeltValue += GetSmeltValue(item);
    }
    return smeltValue;
  }

  /// <summary>
  /// Removes the picked items. If the bag still overflows the stuff tab is filled again so dropping
  /// can continue; otherwise the popup closes.
  /// </summary>
  public void OnConfirmDrop() {
    Debug.Log("Drop");
    inventoryDropController.ClosePopup();
    RemoveSelectedItemFromInventory();
    if (playerInventory.ExtraSlotsNeeded > 0) {
      StartCoroutine(PopulateSlotsWithStuff());
    } else {
      OnClose();
      inventoryController.Deactivate();
    }
  }

  /// <summary>
  /// Splits progress plus the selection's value into whole gold and a leftover fraction kept for
  /// the next melt. For example, 0.4 + 4.5 = 4.9 gives GoldGained 4 and stored progress 0.9.
  /// Rounding to two places before subtracting trims float noise from the stored fraction. The
  /// items stay in the inventory until OnFinishMelt.
  /// </summary>
  public void OnConfirmMelt() {
    Debug.Log("Melt");
    var smeltValue = playerInventory.SmeltingProgress + GetSmeltValueForSelectedItems();
    GoldGained = (int)smeltValue;
    playerInventory.SmeltingProgress = (float) Math.Round(smeltValue, 2) - GoldGained;
  }

  /// <summary>
  /// Reports each removed item to CollectiveManager and collects the distinct ids, so each id is
  /// sent to analytics once per call even when several copies go. It then saves collective data,
  /// clears the selection and the stuff selection, and marks the inventory dirty.
  /// </summary>
  private void RemoveSelectedItemFromInventory() {
    foreach (var item in currentSelection) {
      CollectiveManager.SendEventMessage(CollectiveEventDefinition.EventDataType.ThrownStuff, item.Id);
      if (!justDropped.Contains(item.Id)) {
        justDropped.Add(item.Id);
      }
      playerInventory.RemoveItem(item);
    }
    CollectiveManager.SaveCollectiveData();

    foreach (string dump_item in justDropped) {
      sendDumpDataToAnalytic(dump_item, openFromScene, currentSelectedLevel);
    }
    justDropped.Clear();
    currentSelection.Clear();
    lastSelectedStuff = null;
    SetDirty();
  }

  /// <summary>
  /// Gold is paid by redeeming a reward whose id is smelt followed by the amount, such as smelt4
  /// for 4 gold.
  /// </summary>
  private void RewardGoldFromSmelt(int amount) {
    var redeemId = "smelt" + amount;
    var found = CYROTO.GoldStore.RewardManager.IsRewardAvailable(redeemId);
    CYROTO.GoldStore.RewardManager.RedeemReward(redeemId);
  }

  /// <summary>
  /// Runs after the melt: leaves smelt mode, removes the melted items, pays any whole gold and
  /// fills the stuff tab again. GoldGained is reset so that a later melt with less than one whole
  /// gold pays nothing.
  /// </summary>
  public void OnFinishMelt() {
    choosingItemToSmelt = false;
    RemoveSelectedItemFromInventory();

    if (GoldGained > 0) {
      RewardGoldFromSmelt(GoldGained);
      GoldGained = 0;
    }

    StartCoroutine(PopulateSlotsWithStuff());
  }

  public void OnGive() {
    if (IsConfirmDialogActive()) return;
    Debug.Log("Give");
  }

  /// <summary>
  /// Outside debug builds, a shop item needing more stars or a higher level than the player has
  /// does nothing. Otherwise the purchase popup shows the item's icon, booster price and text, and
  /// its callbacks are set again on every opening.
  /// </summary>
  public void OnBuy() {
    if (IsConfirmDialogActive()) return;
    Debug.Log("Buy");
    if (!Debug.isDebugBuild) {
      if (lastSelectedShopItem.StarsToUnlock > GetTotalStars() || lastSelectedShopItem.LevelToUnlock > GetCurrentLevel()) {
        Debug.Log("Item Locked");
        return;
      }
    }
    var popUp = PopupManager_uGUI.inst.SpawnPopup("InventoryPurchasePopup") as InventoryPurchasePopup;

    if (inventoryPurchaseController == null) {
      inventoryPurchaseController = popUp;
    }
    inventoryPurchaseController.SetOnBuyCallback(OnConfirmPurchase);
    inventoryPurchaseController.SetOnCloseCallback(OnCancelPurchase);
    inventoryPurchaseController.SetItem(lastSelectedShopItem.IconSprite, GetItemPrice(lastSelectedShopItem));
    inventoryPurchaseController.SetText(lastSelectedShopItem.Name, lastSelectedShopItem.Description, Localization.T("PurchaseItemBuyPrefix"));
  }

  /// <summary>
  /// Calls both callback setters of the full-inventory popup with the extra true argument, as the
  /// cancel path does, then closes that popup and completes the purchase even though the bag is
  /// full.
  /// </summary>
  public void OnConfirmBuyWithFullInventory() {
    InventoryFullSlotPopup.SetOnBuyCallback(OnConfirmBuyWithFullInventory, true);
    InventoryFullSlotPopup.SetOnCloseCallback(OnCancelBuyWithFullInventory, true);
    InventoryFullSlotPopup.ClosePopup();
    CompletePurchase();
  }

  public void OnCancelBuyWithFullInventory() {
    InventoryFullSlotPopup.SetOnBuyCallback(OnConfirmBuyWithFullInventory, true);
    InventoryFullSlotPopup.SetOnCloseCallback(OnCancelBuyWithFullInventory, true);
  }

  /// <summary>
  /// selectedTab decides what was bought: on the stuff tab it is a row of slots from OnAddSlots,
  /// otherwise the selected shop item. A shop item is bought at once if the bag has room; when it
  /// is full a full-inventory popup asks first.
  /// </summary>
  public void OnConfirmPurchase() {
    inventoryPurchaseController.SetOnBuyCallback(OnConfirmPurchase, true);
    inventoryPurchaseController.SetOnCloseCallback(OnCancelPurchase, true);
    inventoryPurchaseController.ClosePopup();

    if (selectedTab == SelectedTab.Stuff) {
      ConfirmAddSlot();
    } else if (!playerInventory.IsFull) {
      CompletePurchase();
    } else {
      Debug.Log("Inventory Full");
      var popUp = PopupManager_uGUI.inst.SpawnPopup("InventoryFullPopup") as InventoryFullPopup;
      if (InventoryFullSlotPopup == null) {
        InventoryFullSlotPopup = popUp;
      }

      InventoryFullSlotPopup.SetOnBuyCallback(OnConfirmBuyWithFullInventory);
      InventoryFullSlotPopup.SetOnCloseCallback(OnCancelBuyWithFullInventory);
    }
  }
  /// <summary>
  /// Creates a fresh instance of the shop item's type to read its booster type, then asks
  /// GoldBuyHelper to charge for it. Only on success is another new copy added to the inventory and
  /// the purchase recorded in the lifetime stats.
  /// </summary>
  private void CompletePurchase() {
    QueuedTab = SelectedTab.Unspecified;
    var item = Activator.CreateInstance(lastSelectedShopItem.GetType()) as Inventory.Item;
    InitItem(item);
    Stuff stuff = (Stuff) item;

    GoldBuyHelper.BuyInGameBooster(stuff.BoosterType, (success) => {
      if (success == false) {
        return;
      }

      AddShopItemToInventory();
      saveStuffPurchaseToCollectiveData();
    });
  }
  /// <summary>
  /// Closes the popup and queues the stuff tab, so Update reopens it in smelt mode once the popup
  /// is inactive. OnClose clears choosingItemToSmelt, which is why the flag is set after it.
  /// </summary>
  private void OnSwitchToSmelt() {
    OnClose();
    inventoryController.Deactivate();
    choosingItemToSmelt = true;
    QueuedTab = SelectedTab.Stuff;
  }

  /// <summary>
  /// Adds another fresh copy, marks it earned through the Shop method (which skips the reward
  /// analytics), updates the highest-stuff-count stat, saves collective data, syncs achievements
  /// and marks the inventory dirty.
  /// </summary>
  private void AddShopItemToInventory() {
    var item = Activator.CreateInstance(lastSelectedShopItem.GetType()) as Inventory.Item;
    InitItem(item);
    MarkItemAsEarned(item, "Shop");
    playerInventory.AddItem(item);
    CollectiveManager.SendEventMessage(CollectiveEventDefinition.EventDataType.HighestStuffInInventory,
      string.Empty, playerInventory.ConsumableItems().Count(), true);
    CollectiveManager.SaveCollectiveData();
    AchievementManager.SyncAchievementStatusWithCurrentCollectiveSaveData();
    SetDirty();
  }

  /// <summary>
  /// Lets other code add an item directly; it records no stats and only marks the inventory dirty.
  /// </summary>
  public void AddItemToInventory(Inventory.Item item) {
    playerInventory.AddItem(item);
    SetDirty();
  }

  public void OnCancelPurchase() {
    inventoryPurchaseController.SetOnBuyCallback(OnConfirmPurchase, true);
    inventoryPurchaseController.SetOnCloseCallback(OnCancelPurchase, true);
  }

  /// <summary>
  /// True while the drop or purchase popup is visible. Tab switches, selection, equipping and
  /// buying return early on it, so the grid cannot change under an open dialog.
  /// </summary>
  private bool IsConfirmDialogActive() {
    return (inventoryDropController != null && inventoryDropController.gameObject.activeInHierarchy)
      || (inventoryPurchaseController != null && inventoryPurchaseController.gameObject.activeInHierarchy);
  }

  /// <summary>
  /// Tab switches start the populate coroutine; the previous tab's items stay in itemsLookup until
  /// it clears them after its delay.
  /// </summary>
  public void OnStickTabSelected() {
    if (IsConfirmDialogActive()) return;
    StartCoroutine(PopulateSlotsWithSticks());
  }

  public void OnStuffTabSelected() {
    if (IsConfirmDialogActive()) return;
    StartCoroutine(PopulateSlotsWithStuff());
  }

  public void OnShopTabSelected() {
    if (IsConfirmDialogActive()) return;
    StartCoroutine(PopulateSlotsWithShopItems());
  }
  
  /// <summary>
  /// Opens the purchase popup for one row of slots, priced by the MoreInventorySlots booster.
  /// Confirming goes through OnConfirmPurchase, which on the stuff tab calls ConfirmAddSlot.
  /// </summary>
  public void OnAddSlots() {
    var popUp = PopupManager_uGUI.inst.SpawnPopup("InventoryPurchasePopup") as InventoryPurchasePopup;

    if (inventoryPurchaseController == null) {
      inventoryPurchaseController = popUp;
    }
    inventoryPurchaseController.SetOnBuyCallback(OnConfirmPurchase);
    inventoryPurchaseController.SetOnCloseCallback(OnCancelPurchase);
    inventoryPurchaseController.SetItem("ExtraInventorySlot", GetExtraInventorySlotPrice());
    inventoryPurchaseController.SetText(Localization.T("MoreSlots").ToUpper(), Localization.T("MoreSlotsDesc"), Localization.T("PurchaseItemBuyPrefix"));
  }

  /// <summary>
  /// The popup is shown again before success is checked, so it comes back even when the gold
  /// purchase fails. On success one row of slots is added, items in overflow slots move into the
  /// larger grid, the stuff tab is filled again and the purchase is recorded in collective stats
  /// and analytics.
  /// </summary>
  public void ConfirmAddSlot() {
    GoldBuyHelper.BuyInGameBooster(BoosterTypeDef.MoreInventorySlots, (success) => {
      inventoryController.gameObject.SetActive(true);

      if (success == false) {
        return;
      }

      // For example, 12 slots become 16.
      playerInventory.SlotCount += SLOTS_PER_ROW;
      CollectiveManager.SendEventMessage(CollectiveEventDefinition.EventDataType.StorageSpace, string.Empty, playerInventory.SlotCount, true);
      inventoryController.AddSlots(SLOTS_PER_ROW);
      inventoryController.MoveExceededItemsIntoInventorySlots(playerInventory.SlotCount);
      inventoryController.SetupGeneralLayout();
      StartCoroutine(PopulateSlotsWithStuff());
      SetDirty();

      CollectiveManager.SendEventMessage(CollectiveEventDefinition.EventDataType.LifetimeTotalExtraSpaceBought, "", SLOTS_PER_ROW);
      CollectiveManager.SendEventMessage(CollectiveEventDefinition.EventDataType.LifetimeGoldItemBought, BOUGHT_INVENTORY_SPACE_ID, SLOTS_PER_ROW);
      CollectiveManager.SendEventMessage(CollectiveEventDefinition.EventDataType.LifetimeTotalGoldSpent, "", GetExtraInventorySlotPrice());
      CollectiveManager.SaveCollectiveData();
      // analytics
      sendBoughtExtraSpaceToAnalytic();
    });
  }

  /// <summary>
  /// The stick and stuff tabs both call playerInventory.SortItemsById, while the shop tab sorts its
  /// own inventory; each tab is then filled again.
  /// </summary>
  public void OnSort() {
    switch (selectedTab) {
      case SelectedTab.Stick:
        playerInventory.SortItemsById();
        StartCoroutine(PopulateSlotsWithSticks());
        break;
      case SelectedTab.Stuff:
        playerInventory.SortItemsById();
        StartCoroutine(PopulateSlotsWithStuff());
        break;
      case SelectedTab.Shop:
        shopInventory.SortItemsById();
        StartCoroutine(PopulateSlotsWithShopItems());
        break;
      default:
        throw new ArgumentOutOfRangeException();
    }
  }

  /// <summary>
  /// Searches, in this order, for where the selected stick is earned: a level reward, then an
  /// achievement, then a daily quest. When none lists the stick it logs an error and shows the
  /// out-of-range popup.
  /// </summary>
  public void OnFind() {
    Stick stick = (Stick) lastSelectedStick;
    var level = FindLevelReward(stick.Id);
    if (level > 0) {
      GoToLevel(level, stick);
    } else {
      var achievement = FindAchievementReward(stick.Id);
      if (achievement != null) {
        GoToAchievement(achievement, stick);
      } else {
        var quest = FindQuestReward(stick.Id);
        if (quest != null) {
          GoToQuest(quest, stick);
        } else {
          Debug.LogError("Unable to locate stick: " + stick.Id);
          PopupManager_uGUI.inst.SpawnPopup("StickOutOfRangePopup");
        }
      }
    }
  }

  /// <summary>
  /// Also called internally before the popup is deactivated; it leaves smelt mode and notifies the
  /// OnCloseEvent subscribers.
  /// </summary>
  public void OnClose() {
    choosingItemToSmelt = false;
    if (OnCloseEvent != null) {
      OnCloseEvent();
    }
  }

  /// <summary>
  /// Handles the silhouette toggles of sticks not owned. A selected one shows its info with the
  /// find-button text and becomes lastSelectedStick, so OnFind searches for it.
  /// </summary>
  public void OnSelectHiddenStick(bool selected) {
    if (IsConfirmDialogActive()) return;
    if (!selected) {
      return;
    }
    var toggle = inventoryController.GetSelectedToggle();
    Stick stick = (Stick) itemsLookup[toggle];
    inventoryController.SetItemInfo(stick.IconSprite, stick.Name, stick.Description,
      Localization.T("FindStick"), stick.RequiredChargesToActivate, true, true);
    lastSelectedStick = stick;
  }

  /// <summary>
  /// Levels beyond the last visible one on the level map show the out-of-range popup. Otherwise all
  /// in-scene popups close and the camera flies to the level, taking 2 seconds from more than 50
  /// units away and 0.1 seconds from nearer.
  /// </summary>
  private void GoToLevel(int level, Stick stick) {
    Debug.Log("Locating " + stick.Id + " At Level " + level);
    LevelSelect levelSelect = SceneManager.inst.currentScene.GetComponent<LevelSelect>();
    if (level > levelSelect.GetLastVisibleLevel()) {
      Debug.Log("Level not visible: " + level);
      PopupManager_uGUI.inst.SpawnPopup("StickOutOfRangePopup");
      return;
    }
    PopupInSceneManager.inst.DespawnAllPopup();
    inventoryController.Deactivate();
    OnClose();
    var flyDuration = levelSelect.GetCameraDistanceFromLevel(level) > 50f ? 2f : 0.1f;
    levelSelect.FlyToLevel(level, flyDuration);
  }

  /// <summary>
  /// Closes the inventory and opens the achievement's popup when the level select can show it,
  /// otherwise the out-of-range popup.
  /// </summary>
  private void GoToAchievement(Achievement achievement, Stick stick) {
    Debug.Log("Locating " + stick.Id + " At Achievement " + achievement.Id);
    inventoryController.Deactivate();
    OnClose();
    if (LevelSelectGUI.GetInstance().IsAchievementPopupAvailable()) {
      LevelSelectGUI.GetInstance().ShowAchievement(achievement.Id);
    } else {
      PopupManager_uGUI.inst.SpawnPopup("StickOutOfRangePopup");
    }
  }

  private void GoToQuest(DailyQuest quest, Stick stick) {
    Debug.Log("Locating " + stick.Id + " At Quest " + quest.Id);
  }

  /// <summary>
  /// Handles changes on the owned-item toggles. On the stick tab a rechargeable whose id is not
  /// among the owned rechargeables is ignored. When selected, the info panel shows the item and its
  /// new mark is cleared. Then, per tab, sticks refresh the previous stick's badge and equip the
  /// new one, stuff either toggles equip or selection in equip or smelt mode or only highlights,
  /// and shop items only highlight.
  /// </summary>
  public void OnSelectItem(bool selected) {
    if (IsConfirmDialogActive()) return;
    var toggle = inventoryController.GetSelectedToggle();
    Inventory.Item item = itemsLookup[toggle];
    if (item.IsRechargable && selectedTab == SelectedTab.Stick) {
      var found = false;
      foreach (var rechargable in playerInventory.RechargableItems()) {
        if (item.Id != rechargable.Id) continue;
        found = true;
        break;
      }
      if (!found) {
        return;
      }
    }
    if (selected) {
      inventoryController.SetItemInfo(
        item.IconSprite,
        item.Name,
        item.Description,
        item.LongDescription,
        selectedTab == SelectedTab.Stick ? ((Stick) item).RequiredChargesToActivate : -1);
      inventoryController.ShowItemInfo(selected);
      // IsNew is cleared on the item itself, so GetNewStuffCount and the next save treat it as
      // seen.
      item.IsNew = false;
      inventoryController.ShowNew(toggle, false);
    }
    switch (selectedTab) {
      case SelectedTab.Stick:
        // The previous stick's badge is refreshed before lastSelectedStick moves on.
        if (lastSelectedStick != item) {
          UnequipItem(lastSelectedStick);
        }
        lastSelectedStick = item;

        if (selected) {
          OnEquipped();
        }
        AnalyticsHelper.getInstance().BrowseStick(openFromScene, currentSelectedLevel, lastSelectedStick.Id);
        break;
      case SelectedTab.Stuff:
        lastSelectedStuff = item;
        AnalyticsHelper.getInstance().BrowseStuff(openFromScene, currentSelectedLevel, lastSelectedStuff.Id);
        if (selected) {
          if (isEquippingStuff() || choosingItemToSmelt) {
            OnEquipped();
          } else {
            OnSelected(toggle);
          }
        }
        break;
      case SelectedTab.Shop:
        lastSelectedShopItem = item;
        if (selected) {
          OnSelected(toggle);
        }
        break;
      default:
        throw new ArgumentOutOfRangeException();
    }
  }

  /// <summary>
  /// Works like a radio group: checks the given toggle and unchecks every other toggle under its
  /// group's object.
  /// </summary>
  public void OnSelected(Toggle toggle) {
    var toggles = toggle.group.gameObject.GetComponentsInChildren<Toggle>();
    foreach (var toggle2 in toggles) {
      inventoryController.SetChecked(toggle2, toggle2 == toggle, false, "shop");
    }
  }

  /// <summary>
  /// Rebuilds the grid with one slot per known stick type and sets the stick tab's buttons and
  /// header. After 0.1 seconds it fills the slots, owned sticks first and the rest as silhouettes,
  /// then updates the charge badges and raises OnOpenStickInventory.
  /// </summary>
  private IEnumerator PopulateSlotsWithSticks() {
    selectedTab = SelectedTab.Stick;
    inventoryController.ClearSlots();
    inventoryController.AddSlots(stickList.Count);
    inventoryController.EnableUnlockSlotsButton(false, GetExtraInventorySlotPrice());
    inventoryController.ResetActionButtons();
    inventoryController.EnableActionButton("Equip", true);
    inventoryController.EnableActionButton("Drop", false);
    inventoryController.EnableActionButton("Give", false);
    inventoryController.EnableActionButton("Buy", false);
    inventoryController.EnableActionButton("Smelt", false);
    inventoryController.EnableActionButton("SmeltButton", false);
    inventoryController.EnableActionButton("ShareButton", false);
    inventoryController.EnableSmeltCounter(false);
    inventoryController.SetPopupDropMode(InventoryPopup.PopupHeaderState.BagEmptyMap);
    inventoryController.ShowSortButton(true);
    yield return new WaitForSeconds(0.1f);
    PopulateInventoryItems(playerInventory.RechargableItems(), ref lastSelectedStick);
    UpdateChargeIndicator();
    if (OnOpenStickInventory != null) {
      OnOpenStickInventory.Invoke();
    }
  }

  /// <summary>
  /// Rebuilds the grid with the bag's slots plus any overflow slots, sets the buttons and header
  /// for the current mode, and after 0.1 seconds fills in the consumables.
  /// </summary>
  private IEnumerator PopulateSlotsWithStuff() {
    selectedTab = SelectedTab.Stuff;
    inventoryController.ClearSlots();
    inventoryController.AddSlots(playerInventory.SlotCount);
    // Overflow slots are rounded up to a whole row: 5 extra needed gives 5 % 4 = 1, padded by 3 to
    // 8 overflow slots, while exactly 4 needs no padding.
    var extraSlotsNeeded = playerInventory.ExtraSlotsNeeded;
    if (extraSlotsNeeded > 0) {
      var overflow = extraSlotsNeeded % SLOTS_PER_ROW;
      if (overflow != 0) {
        overflow = SLOTS_PER_ROW - overflow;
      }
      inventoryController.AddExceededSlots(extraSlotsNeeded + overflow);
    }
    // Buying slots is not offered while picking items to smelt.
    inventoryController.EnableUnlockSlotsButton(!choosingItemToSmelt, GetExtraInventorySlotPrice());

    var droppingItems = isDroppingItems();
    var equippingItems = isEquippingStuff();
    inventoryController.ResetActionButtons();
    inventoryController.EnableActionButton("Equip", equippingItems);
    inventoryController.EnableActionButton("Drop", false);
    inventoryController.EnableActionButton("Give", false);
    inventoryController.EnableActionButton("Buy", false);
    inventoryController.EnableActionButton("Smelt", choosingItemToSmelt);
    // The button that switches to smelting shows only in plain browsing, neither in equip mode nor
    // while already smelting.
    inventoryController.EnableActionButton("SmeltButton", !equippingItems && !choosingItemToSmelt);
    inventoryController.EnableActionButton("ShareButton", false);
    inventoryController.EnableSmeltCounter(equippingItems);
    inventoryController.ShowSortButton(true);
    inventoryController.ShowItemInfo(false);

    // Header choice, checked in order: furnace welcome when smelting without recommendations, then
    // bag full when overflowing, then the briefing header in equip mode, else the map header.
    if (choosingItemToSmelt && !showRecommendations) {
      inventoryController.SetPopupDropMode(InventoryPopup.PopupHeaderState.FurnaceWelcome);
    } else if (droppingItems) {
      inventoryController.SetPopupDropMode(InventoryPopup.PopupHeaderState.BagFull);
    } else if (equippingItems) {
      inventoryController.SetPopupDropMode(InventoryPopup.PopupHeaderState.BagEmptyBrief);
    } else {
      inventoryController.SetPopupDropMode(InventoryPopup.PopupHeaderState.BagEmptyMap);
    }
    yield return new WaitForSeconds(0.1f);
    PopulateInventoryItems(playerInventory.ConsumableItems(), ref lastSelectedStuff);
    // OnDroppingItems fires only when the bag overflows and smelt mode is on; in every other case
    // OnOpenStuffInventory fires.
    if (droppingItems && OnDroppingItems != null && choosingItemToSmelt) {
      OnDroppingItems.Invoke();
    } else if (OnOpenStuffInventory != null) {
      OnOpenStuffInventory.Invoke();
    }
  }

  /// <summary>
  /// Builds one slot per shop item, offers only Buy and hides sorting, then after 0.1 seconds fills
  /// the slots and raises OnOpenShopInventory.
  /// </summary>
  private IEnumerator PopulateSlotsWithShopItems() {
    selectedTab = SelectedTab.Shop;
    inventoryController.ClearSlots();
    inventoryController.AddSlots(shopInventory.AllItems().Count());
    inventoryController.EnableUnlockSlotsButton(false, GetExtraInventorySlotPrice());
    inventoryController.ResetActionButtons();
    inventoryController.EnableActionButton("Equip", false);
    inventoryController.EnableActionButton("Drop", false);
    inventoryController.EnableActionButton("Give", false);
    inventoryController.EnableActionButton("Buy", true);
    inventoryController.EnableActionButton("Smelt", false);
    inventoryController.EnableActionButton("SmeltButton", false);
    inventoryController.EnableActionButton("ShareButton", false);
    inventoryController.EnableSmeltCounter(false);
    inventoryController.SetPopupDropMode(InventoryPopup.PopupHeaderState.ShopWelcome);
    inventoryController.ShowSortButton(false);
    yield return new WaitForSeconds(0.1f);
    PopulateInventoryItems(shopInventory.AllItems(), ref lastSelectedShopItem);
    if (OnOpenShopInventory != null) {
      OnOpenShopInventory.Invoke();
    }
  }

  /// <summary>
  /// Drop mode exists only on the stuff tab while the bag overflows.
  /// </summary>
  private bool isDroppingItems() {
    return selectedTab == SelectedTab.Stuff && playerInventory.ExtraSlotsNeeded > 0;
  }

  /// <summary>
  /// The stuff tab's equip mode: recommendations were requested and the player is neither dropping
  /// nor smelting.
  /// </summary>
  private bool isEquippingStuff() {
    return (selectedTab == SelectedTab.Stuff) && showRecommendations && !isDroppingItems() && !choosingItemToSmelt;
  }

  /// <summary>
  /// Checks the item against selectedLevel, using the stick table on the stick tab and the stuff
  /// table otherwise.
  /// </summary>
  private bool IsRecommendedItem(Inventory.Item item) {
    return selectedTab == SelectedTab.Stick
      ? IsRecommendedStick(item.Id, selectedLevel)
      : IsRecommendedStuff(item.Id, selectedLevel);
  }

  /// <summary>
  /// Fills the grid from the given items. It resets the selection and lookup, forgets a remembered
  /// selection that is no longer owned, and adds one toggle per item with price and lock badges on
  /// the shop tab, charges on the stick tab, and new and recommended marks. The first item whose id
  /// matches the remembered one gets the info panel, and the first item is used when nothing is
  /// remembered. The ref parameter writes that choice back into the caller's field.
  /// </summary>
  private void PopulateInventoryItems(IEnumerable<Inventory.Item> inventoryEnumerable,
      ref Inventory.Item lastSelectedItem) {
    var droppingItems = isDroppingItems();
    var equippingItems = isEquippingStuff();
    inventoryController.EnableCloseButton(true);
    currentSelection.Clear();
    itemsLookup.Clear();
    int toggleGroupIndex = 0;
    // Makes the info panel be set only once even when several copies share the remembered id.
    bool itemShown = false;

    if (lastSelectedItem != null) {
      if ((selectedTab == SelectedTab.Stick && !HasStickInInventory(lastSelectedItem.Id)) ||
        (!HasStuffInInventory(lastSelectedItem.Id))) {
        lastSelectedItem = null;
      }
    }

    foreach (var item in inventoryEnumerable) {
      // Price and lock badges are passed only on the shop tab; a lock value of 0 means that
      // requirement is already met.
      Toggle toggle = inventoryController.AddItem(
        toggleGroupIndex++,
        item.IconSprite, OnSelectItem,
        selectedTab == SelectedTab.Shop ? GetItemPrice(item) : -1,
        selectedTab == SelectedTab.Shop && item.StarsToUnlock > GetTotalStars() ? item.StarsToUnlock : 0,
        selectedTab == SelectedTab.Shop && item.LevelToUnlock > GetCurrentLevel() ? item.LevelToUnlock : 0,
        item.IsEquipable || droppingItems, droppingItems);
      bool showCharge = selectedTab == SelectedTab.Stick;
      inventoryController.ShowCharge(toggle, showCharge,
        showCharge ? ((Stick) item).RequiredChargesToActivate : -1);
      inventoryController.ShowNew(toggle, item.IsNew);
      bool itemRecommened = showRecommendations
        && !item.IsEquipped
        && IsRecommendedItem(item)
        && equippingItems;
      inventoryController.ShowRecommended(toggle, itemRecommened);
      itemsLookup.Add(toggle, item);
      inventoryController.SilhouetteImage(false, toggle.image);
      // Checkmarks show the equipped state only for sticks, or for stuff while in equip mode.
      inventoryController.SetChecked(toggle, (equippingItems || item.IsRechargable) && item.IsEquipped, false, string.Empty);

      // When nothing is remembered, the first item listed becomes the selection.
      if (lastSelectedItem == null) {
          lastSelectedItem = item;
      }

      if (!itemShown && item.Id == lastSelectedItem.Id) {
        itemShown = true;
        inventoryController.SetItemInfo(
          item.IconSprite,
          item.Name,
          item.Description,
          item.LongDescription,
          selectedTab == SelectedTab.Stick ? ((Stick)item).RequiredChargesToActivate : -1);
        inventoryController.ShowItemInfo(true);
      }
    }

    // With an empty list no item matched, so the info panel is hidden.
    if (!itemShown) {
      inventoryController.ShowItemInfo(false);
    }

    // Silhouettes follow the owned sticks in the grid, so their toggle indexes continue from the
    // last owned item.
    if (selectedTab == SelectedTab.Stick) {
      foreach (var stick in stickList) {
        if (HasStickInInventory(stick.Id)) {
          continue;
        }
        var toggle = inventoryController.AddItem(
          toggleGroupIndex++,
          stick.IconSprite, OnSelectHiddenStick, -1, 0, 0, true, false);
        inventoryController.SilhouetteImage(true, toggle.image);
        inventoryController.ShowCharge(toggle, false, -1);
        inventoryController.SetChecked(toggle, false, false, string.Empty);
        toggle.interactable = true;
        itemsLookup.Add(toggle, stick);
      }
      // The equipped stick takes over the info panel and lastSelectedStick, even when another
      // stick was remembered.
      foreach (var rechargable in playerInventory.RechargableItems()) {
        if (!rechargable.IsEquipped) continue;
        inventoryController.SetItemInfo(
          rechargable.IconSprite,
          rechargable.Name,
          rechargable.Description,
          rechargable.LongDescription,
          selectedTab == SelectedTab.Stick ? ((Stick) rechargable).RequiredChargesToActivate : -1);
        lastSelectedStick = rechargable;
        break;
      }
    }
    // The layout is set for drop mode or not, and the counters are refreshed for the new grid.
    inventoryController.SetupGeneralLayout(droppingItems);
    UpdateSelectionCounter();
  }

  #region Stuff
  #region Stuff - Inventory Methods

  /// <summary>
  /// Loads the player inventory from the user's saved data and the shop from the ShopData app file,
  /// then grants the equip slots earned by the furthest completed level.
  /// </summary>
  public void LoadInventoryData() {
    LoadInventoryData("PlayerData", playerInventory, true);
    LoadInventoryData("ShopData", shopInventory, false);
    TryUnlockMoreStuffEquipSlot(GetFurthestLevelCompleted());
  }

  /// <summary>
  /// Closes the popup if it is shown, replaces the player inventory with an empty one, reloads the
  /// data module and fills the inventory from it. With resetData the load runs with isUserFile
  /// false, which reads the bundled PlayerData.json instead of the user's saved data. The shop
  /// inventory is left as it is.
  /// </summary>
  public void ReloadInventoryData(bool resetData = false) {
    if (IsUIInitialized && IsEnabled) {
      OnClose();
      inventoryController.Deactivate();
    }

    playerInventory = new Inventory();
    playerDataModule.Load();
    LoadInventoryData("PlayerData", playerInventory, !resetData);
    TryUnlockMoreStuffEquipSlot(GetFurthestLevelCompleted());

    // Marked dirty so the next Update saves the reloaded state.
    SetDirty();
  }

  /// <summary>
  /// Each registered type adds its id and sprite name; an item type missing here makes
  /// GetIconSpriteFromId throw KeyNotFoundException for its id.
  /// </summary>
  private void InitItemIconSpriteLookup() {
    itemIconSpriteLookupById = new Dictionary<string, string>();
    registerItemToIconSpriteLookup<GreenStick>();
    registerItemToIconSpriteLookup<VioletStick>();
    registerItemToIconSpriteLookup<RedStick>();
    registerItemToIconSpriteLookup<YellowStick>();
    registerItemToIconSpriteLookup<OrangeStick>();
    registerItemToIconSpriteLookup<BlueStick>();
    registerItemToIconSpriteLookup<PinkStick>();
    registerItemToIconSpriteLookup<MiniGemstone>();
    registerItemToIconSpriteLookup<SmallGemstone>();
    registerItemToIconSpriteLookup<MiniGrenade>();
    registerItemToIconSpriteLookup<SmallGrenade>();
    registerItemToIconSpriteLookup<SmokeBomb>();
    registerItemToIconSpriteLookup<SpiritPowder>();
    registerItemToIconSpriteLookup<PixieDust>();
    registerItemToIconSpriteLookup<PixieWing>();
    registerItemToIconSpriteLookup<StonePowder>();
    registerItemToIconSpriteLookup<ShadowDust>();
    registerItemToIconSpriteLookup<SleepingPowder>();
    registerItemToIconSpriteLookup<MiniSnack>();
    registerItemToIconSpriteLookup<Snack>();
    registerItemToIconSpriteLookup<BigSnack>();
    registerItemToIconSpriteLookup<SmallBattery>();
    registerItemToIconSpriteLookup<LargeBattery>();
    registerItemToIconSpriteLookup<PrismPowder>();
    registerItemToIconSpriteLookup<SmallBoobyTrap>();
    registerItemToIconSpriteLookup<BoobyTrap>();
    registerItemToIconSpriteLookup<TeleportStone>();
    registerItemToIconSpriteLookup<CelestialKey>();
  }

  /// <summary>
  /// The order here is the order of the silhouettes on the stick tab and of the sticks added by
  /// UnlockAllSticks.
  /// </summary>
  private void InitStickList() {
    stickList = new List<Stick>();
    registerStick<GreenStick>();
    registerStick<RedStick>();
    registerStick<VioletStick>();
    registerStick<YellowStick>();
    registerStick<OrangeStick>();
    registerStick<BlueStick>();
    registerStick<PinkStick>();
  }

  /// <summary>
  /// Adds a fresh instance of each stick type the player does not own yet.
  /// </summary>
  public void UnlockAllSticks() {
    foreach (var stick in stickList) {
      if (!HasStickInInventory(stick.Id)) {
        playerInventory.AddItem(CreateItemFromType(stick.Id));
      }
    }
  }

  public List<Stick> GetStickList() {
    return stickList;
  }

  /// <summary>
  /// Dictionary.Add throws if two registered types share an id.
  /// </summary>
  private void registerItemToIconSpriteLookup<T>() where T : Inventory.Item, new() {
    var item = new T();
    itemIconSpriteLookupById.Add(item.Id, item.IconSprite);
  }

  private void registerStick<T>() where T : Stick, new() {
    var stick = new T();
    stickList.Add(stick);
  }
  #endregion

  #region Stuff - Data Methods

  public string GetIconSpriteFromId(string id) {
    return itemIconSpriteLookupById[id];
  }

  /// <summary>
  /// Returns empty sprite names when the reward data is missing. A level without an entry falls
  /// back to the last entry's rewards, and a reward without an id gives an empty name.
  /// </summary>
  public void GetLevelRewardsIcons(int level, out string star1, out string star2, out string star3) {
    var levelRewardsData = LevelRewards;
    if (levelRewardsData == null || levelRewardsData.LevelRewards == null) {
      star1 = string.Empty;
      star2 = string.Empty;
      star3 = string.Empty;
      return;
    }
    var rewards =
      levelRewardsData.LevelRewards.Exists(x => x.Level == level)
        ? levelRewardsData.LevelRewards.Find(x => x.Level == level)
        : levelRewardsData.LevelRewards.Last();
    star1 = GetIconSpriteFromLevelReward(rewards.OneStar);
    star2 = GetIconSpriteFromLevelReward(rewards.TwoStars);
    star3 = GetIconSpriteFromLevelReward(rewards.ThreeStars);
  }

  #endregion

  #region Stuff - File Methods

  /// <summary>
  /// Item ids are type names resolved with Type.GetType, so a saved id must name a type that it can
  /// find.
  /// </summary>
  private Stick createStickFromItemData(PlayerData.RechargableItemData item) {
    Type type = Type.GetType(item.Id);
    Stick newItem = (Stick) Activator.CreateInstance(type);
    newItem.Init(item.Level, item.Charges, item.SecondsUntilNextCharge, item.IsEquipped, item.IsNew);
    return newItem;
  }

  /// <summary>
  /// Restores only the new mark; the loader sets the equipped state afterwards.
  /// </summary>
  private Stuff createStuffFromItemData(PlayerData.ConsumableItemData item, bool isNew) {
    Type type = Type.GetType(item.Id);
    Stuff newItem = (Stuff) Activator.CreateInstance(type);
    newItem.Init(isNew);
    return newItem;
  }

  /// <summary>
  /// User data comes from the data module; any other file is a bundled JSON app file read with
  /// JsonFx.
  /// </summary>
  private PlayerData GetPlayerData(string fileName, bool isUserFile) {
    if (isUserFile) {
      return playerDataModule.Data;
    }
    string json = FileManager.LoadAppFile(fileName + FILE_EXT);
    var reader = new JsonFx.Json.JsonReader(json);
    var data = reader.Deserialize<PlayerData>();
    Debug.Log("file loaded: " + fileName);
    return data;
  }

  /// <summary>
  /// Fills an inventory from player data. For the user's data it first moves any per-account XML
  /// files (player data, achievements, quests, collections) into the data module, saving and then
  /// deleting each so the move happens once. It then catches the main battery up on the time passed
  /// since the save, copies the slot and smelting values, rebuilds the sticks and stuff, and for
  /// user data hands the data to the collective, quest and achievement managers.
  /// </summary>
  private void LoadInventoryData(string fileName, Inventory inventory, bool isUserFile) {
    PlayerData playerData = null;
    if (isUserFile) {
      // start data migration
      var path = CYROTO.AccountId + "/" + fileName + ".xml";
      var encryptedData = FileManager.LoadUserFile(path);
      if (!string.IsNullOrEmpty(encryptedData)) {
        // Outside debug builds the file content goes through StringCipher.Decrypt before XML
        // deserialization; debug builds read it as plain text.
        var decryptString = Debug.isDebugBuild ? encryptedData : StringCipher.Decrypt(encryptedData, "YOUR_CIPHER_KEY");
        playerData = XML.DeserializeObject<PlayerData>(decryptString);
        playerDataModule.Data = playerData;
        playerDataModule.Save();
        FileManager.DeleteUserFile(path);
      }
      // Only the achievements are taken from this file, so the fields moved before stay as they
      // are.
      path = CYROTO.AccountId + "/AchievementUserData.xml";
      encryptedData = FileManager.LoadUserFile(path);
      if (!string.IsNullOrEmpty(encryptedData)) {
        var decryptString = Debug.isDebugBuild ? encryptedData : StringCipher.Decrypt(encryptedData, "YOUR_CIPHER_KEY");
        playerData = XML.DeserializeObject<PlayerData>(decryptString);
        playerDataModule.Data.Achievements = playerData.Achievements;
        playerDataModule.Save();
        FileManager.DeleteUserFile(path);
      }
      path = CYROTO.AccountId + "/DailyQuestUserData.xml";
      encryptedData = FileManager.LoadUserFile(path);
      if (!string.IsNullOrEmpty(encryptedData)) {
        var decryptString = Debug.isDebugBuild ? encryptedData : StringCipher.Decrypt(encryptedData, "YOUR_CIPHER_KEY");
        playerData = XML.DeserializeObject<PlayerData>(decryptString);
        playerDataModule.Data.Quests = playerData.Quests;
        playerDataModule.Save();
        FileManager.DeleteUserFile(path);
      }
      path = CYROTO.AccountId + "/CollectiveUserData.xml";
      encryptedData = FileManager.LoadUserFile(path);
      if (!string.IsNullOrEmpty(encryptedData)) {
        var decryptString = Debug.isDebugBuild ? encryptedData : StringCipher.Decrypt(encryptedData, "YOUR_CIPHER_KEY");
        playerData = XML.DeserializeObject<PlayerData>(decryptString);
        playerDataModule.Data.Collections = playerData.Collections;
        playerDataModule.Data.UserLevelStars = playerData.UserLevelStars;
        playerDataModule.Save();
        FileManager.DeleteUserFile(path);
      }
      // end migration
      playerData = playerDataModule.Data;
    } else {
      playerData = GetPlayerData(fileName, false);
    }

    // load main battery
    PlayerData.MainBatteryData mainBatteryData = playerData.MainBattery;
    // Elapsed time is measured in whole seconds from the timestamp stored with the battery.
    uint batteryTimeStamp = mainBatteryData.ChargeTimeStamp;
    uint deltaTime = GetTimeStamp() - batteryTimeStamp; // time elapse since last save

    int batteryCharges = mainBatteryData.Charges;
    // One charge is added per elapsed charge period until the timer is positive again or the
    // maximum is reached. For example, 2 charges with 30 s left, a maximum of 5, 60 s per charge
    // and 200 s elapsed gives -170, then 3 charges at -110, 4 at -50, and then 5 reaches the
    // maximum with a full 60 s timer.
    float secondsUntilNextCharge = mainBatteryData.SecondsUntilNextCharge - deltaTime;
    while (secondsUntilNextCharge <= 0) {
      batteryCharges += 1;
      if (batteryCharges >= inventory.Battery.MaxCharge) {
        // reach max charge
        batteryCharges = inventory.Battery.MaxCharge;
        secondsUntilNextCharge = inventory.Battery.SecondsPerCharge;
        break;
      }

      secondsUntilNextCharge += inventory.Battery.SecondsPerCharge;
    }

    inventory.Battery.Init(batteryCharges, secondsUntilNextCharge);
    // The next periodic save is scheduled for when the next charge is due.
    secondsUntilSavePlayerData = secondsUntilNextCharge;

    inventory.SlotCount = playerData.InventorySlotsCount;
    inventory.SmeltingProgress = playerData.SmeltingProgress;
    inventory.TimeStampEmergencyBattery = playerData.TimeStampEmergencyBattery;

    foreach (PlayerData.RechargableItemData item in playerData.Rechargables) {
      Stick newItem = createStickFromItemData(item);
      inventory.AddItem(newItem);
    }

    if (playerData.Consumables != null) {
      foreach (PlayerData.ConsumableItemData item in playerData.Consumables) {
        int equippedCount = item.EquippedCount;
        int newItemsCount = item.NewCount;
        // Each saved entry holds counts, so copies are recreated one by one: the last NewCount
        // copies are new and the first EquippedCount copies are equipped. For example, Count 5,
        // NewCount 2 and EquippedCount 1 make copies 3 and 4 new and copy 0 equipped.
        for (int i = 0; i < item.Count; i++) {
          bool isNew = i >= item.Count - newItemsCount;
          Stuff newItem = createStuffFromItemData(item, isNew);
          inventory.AddItem(newItem);
          if (equippedCount == 0) {
            continue;
          }
          newItem.IsEquipped = true;
          equippedCount--;
        }
      }
    }

    if (playerData.LevelRewardsClaimed != null) {
      inventory.AddClaimedRewards(playerData.LevelRewardsClaimed);
    }
    inventory.MaxEquippedRechargable = playerData.MaxEquippedRechargable;
    inventory.MaxEquippedConsumable = playerData.MaxEquippedConsumable;

    // Only the user's data is shared with the other managers; data read for the shop stays local.
    if (isUserFile) {
      CollectiveManager.SetPlayerData(playerData);
      DailyQuestManager.SetPlayerData(playerData);
      AchievementManager.SetPlayerData(playerData);
    }
  }

  /// <summary>
  /// Builds a fresh PlayerData from the player inventory and the achievement, quest and collective
  /// managers, then hands it to the data module with SetData. Rechargeables are stored one per item
  /// and consumables grouped by id with counts.
  /// </summary>
  public void SaveInventoryData() {
    PlayerData playerData = new PlayerData();
    // The stored timestamp lets the next load subtract the time passed from the battery timer.
    playerData.MainBattery = new PlayerData.MainBatteryData {
      Charges = playerInventory.Battery.Charges,
      SecondsUntilNextCharge = playerInventory.Battery.SecondsUntilNextCharge,
      ChargeTimeStamp = GetTimeStamp()
    };

    if (playerData.Rechargables == null) {
      playerData.Rechargables = new List<PlayerData.RechargableItemData>();
    }
    playerData.Rechargables.Clear();
    foreach (Inventory.Item item in playerInventory.RechargableItems()) {
      PlayerData.RechargableItemData data = new PlayerData.RechargableItemData {
        Id = item.Id,
        Level = item.Level,
        Charges = item.Charges,
        SecondsUntilNextCharge = item.SecondsUntilNextCharge,
        ChargeTimeStamp = GetTimeStamp(),
        IsEquipped = item.IsEquipped,
        IsNew = item.IsNew
      };
      playerData.Rechargables.Add(data);
    }

    if (playerData.Consumables == null) {
      playerData.Consumables = new List<PlayerData.ConsumableItemData>();
    }
    playerData.Consumables.Clear();
    // Copies with the same id merge into one entry that counts how many are equipped and new; the
    // inner scan is linear in the number of distinct ids. Loading reverses this grouping, keeping
    // only how many copies were equipped or new, not which ones.
    foreach (Inventory.Item item in playerInventory.ConsumableItems()) {
      bool dataAlreadyExist = false;
      foreach (PlayerData.ConsumableItemData existingData in playerData.Consumables) {
        if (existingData.Id != item.Id) continue;
        existingData.Count++;
        if (item.IsEquipped) {
          existingData.EquippedCount++;
        }
        if (item.IsNew) {
          existingData.NewCount++;
        }
        dataAlreadyExist = true;
      }
      if (dataAlreadyExist) continue;
      PlayerData.ConsumableItemData data = new PlayerData.ConsumableItemData {
        Id = item.Id,
        Count = 1,
        EquippedCount = item.IsEquipped ? 1 : 0,
        NewCount = item.IsNew ? 1 : 0
      };
      playerData.Consumables.Add(data);
    }
    // Claimed rewards are copied into a new list.
    playerData.LevelRewardsClaimed = new List<int>();
    playerData.LevelRewardsClaimed.AddRange(playerInventory.GetClaimedRewards());
    playerData.InventorySlotsCount = playerInventory.SlotCount;
    playerData.MaxEquippedConsumable = playerInventory.MaxEquippedConsumable;
    playerData.MaxEquippedRechargable = playerInventory.MaxEquippedRechargable;
    playerData.SmeltingProgress = playerInventory.SmeltingProgress;
    playerData.TimeStampEmergencyBattery = playerInventory.TimeStampEmergencyBattery;
    // achievement data
    playerData.Achievements = AchievementManager.GetPlayerAchievementData();
    // daily quest data
    playerData.Quests = DailyQuestManager.GetPlayerQuestData();
    // collective data
    playerData.Collections = CollectiveManager.GetCollectivePlayerData();
    // user levelStars data
    playerData.UserLevelStars = CollectiveManager.GetUserLevelStar();

    playerDataModule.SetData(playerData);
    
  }

  /// <summary>
  /// Reads the named JSON app file; Init calls this before the inventories load because they need
  /// the equip-slot table.
  /// </summary>
  public void LoadLevelRewardsData(string fileName) {
    string json = FileManager.LoadAppFile(fileName + FILE_EXT);
    var reader = new JsonFx.Json.JsonReader(json);
    levelRewardsData = reader.Deserialize<LevelRewardsData>();
    Debug.Log("file loaded: " + fileName);
  }

  /// <summary>
  /// Reads the recommendation table from the named JSON app file; IsRecommendedStick and
  /// IsRecommendedStuff read it.
  /// </summary>
  public void LoadItemsRecommendationData(string fileName) {
    string json = FileManager.LoadAppFile(fileName + FILE_EXT);
    var reader = new JsonFx.Json.JsonReader(json);
    itemsRecommendation = reader.Deserialize<ItemsRecommendation>();
    Debug.Log("file loaded: " + fileName);
  }

  /// <summary>
  /// Creates an item from its type-name id and runs its Init through InitItem.
  /// </summary>
  public Inventory.Item CreateItemFromType(string itemType) {
    Type type = Type.GetType(itemType);
    Inventory.Item newItem = (Inventory.Item) Activator.CreateInstance(type);
    InitItem(newItem);
    return newItem;
  }

  /// <summary>
  /// Stuff gets only its new mark. Anything else is cast to Stick and passed its own level,
  /// charges, timer, equipped and new values back into Init.
  /// </summary>
  private void InitItem(Inventory.Item item) {
    Stuff stuff = item as Stuff;
    if (stuff != null) {
      stuff.Init(item.IsNew);
    } else {
      Stick stick = (Stick) item;
      stick.Init(item.Level, item.Charges, item.SecondsUntilNextCharge, item.IsEquipped, item.IsNew);
    }
  }

  /// <summary>
  /// Counts consumables still marked new; OnSelectItem clears the mark when an item is viewed.
  /// </summary>
  public int GetNewStuffCount() {
    var stuffCount = 0;
    foreach (var item in playerInventory.ConsumableItems()) {
      if (item.IsNew) {
        stuffCount++;
      }
    }
    return stuffCount;
  }

  /// <summary>
  /// Counts owned sticks still marked new.
  /// </summary>
  public int GetNewStickCount() {
    var stickCount = 0;
    foreach (var item in playerInventory.RechargableItems()) {
      if (item.IsNew) {
        stickCount++;
      }
    }
    return stickCount;
  }

  /// <summary>
  /// LevelsToUnlockEquipSlot gives, per slot index, the level that unlocks it. Starting at the
  /// current slot count, slots are granted in order until one needs a level beyond levelCleared.
  /// For example, with [0, 5, 12, 20], a maximum of 2 and level 15 cleared, index 2 needs 12 so the
  /// maximum becomes 3, and index 3 needs 20 so it stops.
  /// </summary>
  private void TryUnlockMoreStuffEquipSlot(int levelCleared) {
    for (var i = playerInventory.MaxEquippedConsumable; i < LevelRewards.LevelsToUnlockEquipSlot.Count; i++) {
      int level = LevelRewards.LevelsToUnlockEquipSlot[i];
      if (level > levelCleared) {
        return;
      }
      playerInventory.MaxEquippedConsumable++;
      SetDirty();
    }
  }

  /// <summary>
  /// Returns -1 when the index is past the end of the table.
  /// </summary>
  public int GetLevelNeededToUnlockEquipSlot(int slotIndex) {
    if (slotIndex < LevelRewards.LevelsToUnlockEquipSlot.Count) {
      return LevelRewards.LevelsToUnlockEquipSlot[slotIndex];
    }
    return -1;
  }

  /// <summary>
  /// The index is zero-based: index 2 is unlocked once the maximum is 3 or more.
  /// </summary>
  public bool IsEquipSlotUnlocked(int index) {
    return playerInventory.MaxEquippedConsumable >= index + 1;
  }

  /// <summary>
  /// Grants one more equip slot whatever the level.
  /// </summary>
  public void UnlockExtraEquipSlot() {
    playerInventory.MaxEquippedConsumable++;
    SetDirty();
  }

  public int GetExtraEquipSlotPrice() {
    return BoosterManager.inst.GetCostFromBoosterType(BoosterTypeDef.ExtraEquipSlot);
  }

  /// <summary>
  /// Creates a new item for the reward at the given star count. Star counts outside 1 to 3 and
  /// empty reward ids return null.
  /// </summary>
  public Inventory.Item GetLevelReward(int level, int stars) {
    var reward = LevelRewards.LevelRewards.Find(x => x.Level == level);
    switch (stars) {
      case 1:
        return string.IsNullOrEmpty(reward.OneStar.Id) ? null : CreateItemFromType(reward.OneStar.Id);
      case 2:
        return string.IsNullOrEmpty(reward.TwoStars.Id) ? null : CreateItemFromType(reward.TwoStars.Id);
      case 3:
        return string.IsNullOrEmpty(reward.ThreeStars.Id) ? null : CreateItemFromType(reward.ThreeStars.Id);
      default:
        return null;
    }
  }

  /// <summary>
  /// An item counts as earned before when its earned count in the collection is above zero.
  /// </summary>
  private bool HasSeenThisStuffBefore(Inventory.Item item) {
    return CollectiveManager.CountCollectionDataById(STUFF_EARNED_EVENT_ID, item.Id) > 0;
  }

  /// <summary>
  /// First unlocks equip slots up to this level, then grants the star reward. A stick the player
  /// owns is never granted again. Any other reward is skipped once claimed, except a stick that was
  /// claimed but is not owned, which is granted again. The reward is then added as new, marked
  /// earned, recorded as claimed and as just claimed, auto-equipped if there is room, and the
  /// inventory is marked dirty.
  /// </summary>
  public void GiveLevelRewards(int level, int stars) {
    TryUnlockMoreStuffEquipSlot(level);

    if (!LevelRewards.LevelRewards.Exists(x => x.Level == level)) {
      return;
    }

    Inventory.Item item = GetLevelReward(level, stars);
    if (item == null) {
      return;
    }
    bool duplicatedStick = item.IsRechargable && !HasStickInInventory(item.Id);
    if (playerInventory.IsLevelRewardClaimed(level, stars) && !duplicatedStick || (item.IsRechargable && HasStickInInventory(item.Id))) {
      return;
    }
    // Only items never earned before join the unseen queue.
    if (!HasSeenThisStuffBefore(item)) {
      unseenItems.Add(item);
    }
    MarkItemAsEarned(item, "Level");
    item.IsNew = true;
    playerInventory.AddItem(item);
    CollectiveManager.SendEventMessage(CollectiveEventDefinition.EventDataType.HighestStuffInInventory,
      string.Empty, playerInventory.ConsumableItems().Count(), true);
    // The claim is recorded once; granting a stick again does not add a second claim.
    if (!playerInventory.IsLevelRewardClaimed(level, stars)) {
      playerInventory.ClaimLevelReward(level, stars);
    }
    justClaimedLevelRewards.Add(Inventory.GetLevelRewardId(level, stars));
    TryAutoEquipItem(item);
    SetDirty();
  }

  /// <summary>
  /// Sticks report StickEarned and, unless bought, send reward analytics and a Facebook feed post.
  /// Stuff reports StuffEarn and, unless bought, sends reward analytics with the earned count; it
  /// saves collective data first except for quest and achievement rewards.
  /// </summary>
  private void MarkItemAsEarned(Inventory.Item item, string earnedMethod) {
    if (item.IsRechargable) {
      CollectiveManager.SendEventMessage(CollectiveEventDefinition.EventDataType.StickEarned, item.Id);
      if (earnedMethod != "Shop") {
        AnalyticsHelper.getInstance().RewardedStick(item.Id, earnedMethod);
        FacebookFeedHelper.PostAcquireStick(item.Name);
      }
    } else {
      CollectiveManager.SendEventMessage(CollectiveEventDefinition.EventDataType.StuffEarn, item.Id);
      if (earnedMethod != "Shop") {
        if (earnedMethod != "Quest" && earnedMethod != "Achievement") {
          CollectiveManager.SaveCollectiveData();
        }
        var count = CollectiveManager.CountCollectionDataById(STUFF_EARNED_EVENT_ID, item.Id);
        AnalyticsHelper.getInstance().RewardedStuff(item.Id, earnedMethod, count);
      }
    }
  }

  /// <summary>
  /// Equips a new consumable only when it can be equipped and a consumable equip slot is free.
  /// </summary>
  private void TryAutoEquipItem(Inventory.Item item) {
    if (item.IsConsumable && item.IsEquipable
      && playerInventory.MaxEquippedConsumable > playerInventory.ConsumablesEquipped) {
      item.IsEquipped = true;
    }
  }

  public bool IsJustClaimedLevelReward(int level, int stars) {
    return justClaimedLevelRewards.Contains(Inventory.GetLevelRewardId(level, stars));
  }

  public void ClearJustClaimedLevelRewards() {
    justClaimedLevelRewards.Clear();
  }

  public void ClearUnseenItems() {
    unseenItems.Clear();
  }

  /// <summary>
  /// Throws ArgumentOutOfRangeException when the queue is empty, so UnseenItemCount should be
  /// checked first.
  /// </summary>
  public void PopUnseenItem() {
    unseenItems.RemoveAt(0);
  }

  public int UnseenItemCount() {
    return unseenItems.Count;
  }

  /// <summary>
  /// Iterates the live list, so changing the queue during the loop throws
  /// InvalidOperationException.
  /// </summary>
  public IEnumerable<Inventory.Item> UnseenItems() {
    foreach (var item in unseenItems) {
      yield return item;
    }
  }

  /// <summary>
  /// Same grant steps as a level reward but without the claim bookkeeping; from names the earn
  /// method passed to MarkItemAsEarned.
  /// </summary>
  public void GiveDailyAchievementRewards(string RewardId, string from) {
    Inventory.Item item = CreateItemFromType(RewardId);
    if (!HasSeenThisStuffBefore(item)) {
      unseenItems.Add(item);
    }
    MarkItemAsEarned(item, from);
    item.IsNew = true;
    playerInventory.AddItem(item);
    CollectiveManager.SendEventMessage(CollectiveEventDefinition.EventDataType.HighestStuffInInventory,
      string.Empty, playerInventory.ConsumableItems().Count(), true);
    TryAutoEquipItem(item);
  }

  /// <summary>
  /// Grants the item with the earn method Chest, adds it to the unseen queue if never earned and
  /// auto-equips it if there is room.
  /// </summary>
  public void GiveChestReward(string RewardId) {
    Inventory.Item item = CreateItemFromType(RewardId);
    if (!HasSeenThisStuffBefore(item)) {
      unseenItems.Add(item);
    }
    MarkItemAsEarned(item, "Chest");
    item.IsNew = true;
    playerInventory.AddItem(item);
    TryAutoEquipItem(item);
  }

  /// <summary>
  /// Writes the data as pretty-printed JSON through JsonFx to the user file with the given name
  /// plus .json.
  /// </summary>
  private void SaveUserDataToJson(PlayerData playerData, string fileName) {
    var settings = new JsonFx.Json.JsonWriterSettings();
    settings.PrettyPrint = true;
    System.IO.StringWriter sw = new System.IO.StringWriter();
    var writer = new JsonFx.Json.JsonWriter(sw, settings);
    writer.Write(playerData);
    string textToWrite = writer.TextWriter.ToString();
    writer.TextWriter.Flush();
    writer.TextWriter.Close();
    Debug.Log("saving: " + fileName);
    FileManager.SaveUserFile(fileName + FILE_EXT, textToWrite);
  }

  #endregion
  #endregion

  #region Stuff - Misc Methods
  /// <summary>
  /// Whole seconds since the Unix epoch in UTC, truncated; for example 90.9 seconds gives 90.
  /// </summary>
  private uint GetTimeStamp() {
    return (uint) DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;
  }

  /// <summary>
  /// The price is the booster cost of the item's booster type, so the item must be Stuff.
  /// </summary>
  public int GetItemPrice(Inventory.Item item) {
    return BoosterManager.inst.GetCostFromBoosterType(((Stuff)item).BoosterType);
  }

  /// <summary>
  /// Smelting returns a tenth of the price: a 25-gold item is worth 2.5.
  /// </summary>
  public float GetSmeltValue(Inventory.Item item) {
    int itemPrice = GetItemPrice(item);
    return itemPrice / 10f;
  }

  public int GetExtraInventorySlotPrice() {
    return BoosterManager.inst.GetCostFromBoosterType(BoosterTypeDef.MoreInventorySlots);
  }

  /// <summary>
  /// The last unlocked level, or the level before it when that level is a gate level.
  /// </summary>
  public int GetCurrentLevel() {
    var curPlayLevelId = UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId(false);
    return UserProgress.IsGateLevel(curPlayLevelId)
      ? UserProgressHandler.GetInstance().Controller.GetPreviousLevelId(curPlayLevelId)
      : curPlayLevelId;
  }

  /// <summary>
  /// The current level counts as completed once it has at least one star, otherwise the previous
  /// level does: level 8 with no stars gives 7.
  /// </summary>
  public int GetFurthestLevelCompleted() {
    var curLevelId = GetCurrentLevel();
    return UserProgressHandler.GetInstance().Controller.GetLevelStar(curLevelId) >= 1
      ? curLevelId
      : curLevelId - 1;
  }

  public int GetTotalStars() {
    return CollectiveManager.GetTotalUserStars();
  }

  public string GetIconSpriteFromLevelReward(LevelRewardsData.Reward reward) {
    return string.IsNullOrEmpty(reward.Id) ? string.Empty : GetIconSpriteFromId(reward.Id);
  }

  /// <summary>
  /// Refreshes the charge badge on every stick toggle and the info panel of the selected stick.
  /// </summary>
  private void UpdateChargeIndicator() {
    foreach (var item in itemsLookup) {
      if (!(item.Value is Stick)) {
        continue;
      }
      if (item.Value == lastSelectedStick) {
        inventoryController.SetItemInfo(
          lastSelectedStick.IconSprite,
          lastSelectedStick.Name,
          lastSelectedStick.Description,
          lastSelectedStick.LongDescription,
          ((Stick) lastSelectedStick).RequiredChargesToActivate);
      }
      // Entries that are not sticks are skipped, since the lookup can still hold another tab's
      // items while the stick tab waits to populate. Update checks selectedTab before calling it.
      inventoryController.ShowCharge(item.Key, true, ((Stick) item.Value).RequiredChargesToActivate);
    }
  }

  /// <summary>
  /// A stick reward the player no longer owns reports as unclaimed, so it can be earned again, in
  /// line with GiveLevelRewards.
  /// </summary>
  public bool IsLevelRewardClaimed(int level, int stars) {
    Inventory.Item item = GetLevelReward(level, stars);

    if (item != null && item.IsRechargable && !HasStickInInventory(item.Id)) {
      return false;
    }

    return playerInventory.IsLevelRewardClaimed(level, stars);
  }

  /// <summary>
  /// Only a successful discharge marks the inventory dirty and notifies OnStickChargeUsed.
  /// </summary>
  public bool DischargeMainBattery(int chargesToDischarge) {
    if (!playerInventory.DischargeMainBattery(chargesToDischarge)) {
      return false;
    }
    SetDirty();
    if (OnStickChargeUsed != null) {
      OnStickChargeUsed();
    }
    return true;
  }

  /// <summary>
  /// Clears lastSelectedStuff when an item with the same id is consumed, even if another copy
  /// remains, so the stuff tab picks its first item next time.
  /// </summary>
  public bool ConsumeItem(Inventory.Item item) {
    if (!playerInventory.ConsumeItem(item)) {
      return false;
    }
    if (lastSelectedStuff != null && lastSelectedStuff.Id == item.Id) {
      lastSelectedStuff = null;
    }
    SetDirty();
    return true;
  }

  /// <summary>
  /// Adds charges through the battery and marks the inventory dirty.
  /// </summary>
  public void AddChargesToMainBattery(int chargesToAdd) {
    playerInventory.Battery.AddCharge(chargesToAdd);
    SetDirty();
  }

  /// <summary>
  /// Equips unequipped items that can be equipped, in inventory order, until the equipped count
  /// reaches the maximum.
  /// </summary>
  public void AutoEquipStuff() {
    var equippedItems = playerInventory.ConsumablesEquipped;
    var maxEquip = playerInventory.MaxEquippedConsumable;
    foreach (var item in playerInventory.ConsumableItems()) {
      if (equippedItems >= maxEquip) {
        return;
      }
      if (!item.IsEquipable || item.IsEquipped) {
        continue;
      }
      item.IsEquipped = true;
      equippedItems++;
      SetDirty();
    }
  }

  /// <summary>
  /// Returns the level of the first entry with this id at any star count, or 0 when none has it.
  /// </summary>
  public int FindLevelReward(string itemId) {
    foreach (var levelReward in levelRewardsData.LevelRewards) {
      if (levelReward.OneStar.Id == itemId || levelReward.TwoStars.Id == itemId || levelReward.ThreeStars.Id == itemId) {
        return levelReward.Level;
      }
    }
    return 0;
  }

  /// <summary>
  /// Returns the first achievement with a level that rewards this id, or null.
  /// </summary>
  public Achievement FindAchievementReward(string itemId) {
    foreach (var achievement in AchievementManager.AchievementDataList.AchievementList) {
      foreach (var level in achievement.AchievementAchievementLevel) {
        if (level.RewardId == itemId) {
          return achievement;
        }
      }
    }
    return null;
  }

  /// <summary>
  /// Returns the first daily quest that rewards this id, or null.
  /// </summary>
  public DailyQuest FindQuestReward(string itemId) {
    foreach (var quest in DailyQuestManager.DailyQuestDataList.DailyQuestList) {
      if (quest.RewardId == itemId) {
        return quest;
      }
    }
    return null;
  }

  public bool HasShownStickRecommendationBefore(int level) {
    return alreadyRecommendedStick.Contains(level);
  }

  public bool HasShownStuffRecommendationBefore(int level) {
    return alreadyRecommendedStuff.Contains(level);
  }

  /// <summary>
  /// Recommends when the level comes before the current one, a recommended stick is owned and none
  /// of them is equipped, or when the level's failure count is exactly 2 and no recommended stick
  /// is equipped. Because the count must equal 2, the failure branch holds after the second failure
  /// and not after a third.
  /// </summary>
  public bool ShouldRecommendStick(int level) {
    return (GetCurrentLevel() > level && HasAnyRecommendedStick(level) && !HasAnyRecommendedStickEquipped(level))
    || (CollectiveManager.CountCollectionDataById(LEVEL_FAILED_EVENT_ID, level.ToString()) == 2 &&
      !HasAnyRecommendedStickEquipped(level));
  }

  /// <summary>
  /// Same rule as ShouldRecommendStick, using the stuff recommendations and the equipped
  /// consumables.
  /// </summary>
  public bool ShouldRecommendStuff(int level) {
    return (GetCurrentLevel() > level && HasAnyRecommendedStuff(level) && !HasAnyRecommendedStuffEquipped(level))
    || (CollectiveManager.CountCollectionDataById(LEVEL_FAILED_EVENT_ID, level.ToString()) == 2 &&
      !HasAnyRecommendedStuffEquipped(level));
  }

  public bool HasAnyRecommendedStuff(int level) {
    foreach (var item in playerInventory.ConsumableItems()) {
      if (IsRecommendedStuff(item.Id, level)) {
        return true;
      }
    }
    return false;
  }

  public bool HasAnyRecommendedStick(int level) {
    foreach (var item in playerInventory.RechargableItems()) {
      if (IsRecommendedStick(item.Id, level)) {
        return true;
      }
    }
    return false;
  }

  public bool HasAnyRecommendedStuffEquipped(int level) {
    foreach (var item in playerInventory.ConsumableItems()) {
      if (item.IsEquipped && IsRecommendedStuff(item.Id, level)) {
        return true;
      }
    }
    return false;
  }

  public bool HasAnyRecommendedStickEquipped(int level) {
    foreach (var item in playerInventory.RechargableItems()) {
      if (item.IsEquipped && IsRecommendedStick(item.Id, level)) {
        return true;
      }
    }
    return false;
  }

  /// <summary>
  /// Uses the first recommendation entry for the level. When no entry matches the level, every id
  /// counts as recommended.
  /// </summary>
  public bool IsRecommendedStick(string id, int level) {
    foreach (var recommendedItems in itemsRecommendation.Recommendations) {
      if (recommendedItems.Level != level) {
        continue;
      }
      return recommendedItems.RecommendedStick == id;
    }
    return true;
  }

  /// <summary>
  /// The first entry for the level decides through its RecommendedStuff list; with no entry for the
  /// level, every id counts as recommended.
  /// </summary>
  public bool IsRecommendedStuff(string id, int level) {
    foreach (var recommendedItems in itemsRecommendation.Recommendations) {
      if (recommendedItems.Level != level) {
        continue;
      }
      return recommendedItems.RecommendedStuff.Contains(id);
    }
    return true;
  }

  public bool HasStuffInInventory(string itemId) {
    foreach (var item in playerInventory.ConsumableItems()) {
      if (item.Id == itemId) {
        return true;
      }
    }
    return false;
  }

  /// <summary>
  /// Matches by runtime type, so subclasses of T count too.
  /// </summary>
  public bool HasItemEquipped<T>() where T : Inventory.Item {
    foreach (var item in playerInventory.EquippedItems()) {
      if (item is T) {
        return true;
      }
    }
    return false;
  }

  public bool HasItemEquipped(string itemId) {
    foreach (var item in playerInventory.EquippedItems()) {
      if (item.Id == itemId) {
        return true;
      }
    }
    return false;
  }

  public bool HasStickInInventory(string itemId) {
    foreach (var item in playerInventory.RechargableItems()) {
      if (item.Id == itemId) {
        return true;
      }
    }
    return false;
  }
  #endregion

  /// <summary>
  /// Zeroes the countdown so the next Update that subtracts a positive elapsed time sees a negative
  /// value and saves.
  /// </summary>
  public void SetDirty() {
    secondsUntilSavePlayerData = 0;
  }

  /// <summary>
  /// Returns whole seconds since the previous call and moves the mark forward; back-to-back frames
  /// usually give 0 or 1.
  /// </summary>
  private uint UpdateIdleTime() {
    uint currentTimeStamp = GetTimeStamp();
    uint idleTime = currentTimeStamp - lastActiveTimeStamp; // time elapse since last save
    lastActiveTimeStamp = currentTimeStamp;
    return idleTime;
  }

  /// <summary>
  /// Does nothing until Init has run and the data center is ready. Each frame it recharges equipped
  /// sticks and the main battery, refreshes the stick charge badges while the stick tab is visible,
  /// reopens a queued tab once the popup is hidden, and saves when the countdown runs out.
  /// </summary>
  private void Update() {
    if (!initialized || !NorneRel.Data.DataCenter.Inst.HasInitialized) {
      return;
    }

    float deltaTime = Time.deltaTime;

    uint idleTime = UpdateIdleTime();
    // For example, after a 120-second pause idleTime is 120, above both 3 and the frame time, so
    // 120 seconds of recharge are applied in one step.
    if (idleTime > IDLE_THRESHOLD && idleTime > deltaTime) {
      Debug.Log("recover last time: [idleTime: " + idleTime + "] vs [deltaTime: " + deltaTime + "]");
      // if time not elapse that much (e.g. stop the game to update data
      // then it should follow deltaTime
      // otherwise, calculate with idleTime
      deltaTime = idleTime;
    }

    bool stuffUpdated = playerInventory.RechargeEquippedItems(deltaTime);
    if (stuffUpdated && inventoryController != null && IsEnabled && selectedTab == SelectedTab.Stick &&
        lastSelectedStick != null) {
      UpdateChargeIndicator();
    }

    playerInventory.RechargeMainBattery(deltaTime);

    // activate delay inventory popup
    if (IsUIInitialized && !IsEnabled && QueuedTab != SelectedTab.Unspecified) {
      Inventory.Item item;
      switch (QueuedTab) {
        case SelectedTab.Stick:
          item = lastSelectedStick;
          break;
        case SelectedTab.Stuff:
          item = lastSelectedStuff;
          break;
        case SelectedTab.Shop:
          item = lastSelectedShopItem;
          break;
        default:
          throw new ArgumentOutOfRangeException();
      }
      OpenInventoryPopup(openFromScene, QueuedTab, item, showRecommendations, selectedLevel);
      QueuedTab = SelectedTab.Unspecified;
    }

    secondsUntilSavePlayerData -= deltaTime;
    if (secondsUntilSavePlayerData < 0) {
      SaveInventoryData();
      // After a save the countdown moves forward ten minutes from where it was: a dirty save seen
      // at -0.02 leaves 599.98.
      secondsUntilSavePlayerData += SAVE_PLAYER_DATA_INTERVAL;
    }
  }

  /// <summary>
  /// Refills the main battery and marks the inventory dirty.
  /// </summary>
  public void DebugRefillMainBattery() {
    playerInventory.Battery.Reset();
    SetDirty();
  }

  /// <summary>
  /// Records one bought stuff item and its price into the lifetime stats, saves collective data and
  /// then sends the purchase analytics.
  /// </summary>
  private void saveStuffPurchaseToCollectiveData() {
    var price = GetItemPrice(lastSelectedShopItem);
    CollectiveManager.SendEventMessage(CollectiveEventDefinition.EventDataType.LifetimeGoldSpentOnStuff,
      "", price);
    CollectiveManager.SendEventMessage(CollectiveEventDefinition.EventDataType.LifetimeAllStuffBought,
      "", 1);
    CollectiveManager.SendEventMessage(CollectiveEventDefinition.EventDataType.LifetimeTotalStuffIDBought,
      lastSelectedShopItem.Id, 1);
    CollectiveManager.SendEventMessage(CollectiveEventDefinition.EventDataType.LifetimeGoldItemBought,
      lastSelectedShopItem.Id, 1);
    CollectiveManager.SendEventMessage(CollectiveEventDefinition.EventDataType.LifetimeGoldSpentOnStuffID,
      lastSelectedShopItem.Id, price);
    CollectiveManager.SendEventMessage(CollectiveEventDefinition.EventDataType.LifetimeTotalGoldSpent,
      "", price);
    CollectiveManager.SaveCollectiveData();

    sendPurchaseStuffAnalytic(lastSelectedShopItem.Id, price);
  }

  /// <summary>
  /// Reads several lifetime counts by collection id and sends them with the purchase to analytics,
  /// along with the gold left.
  /// </summary>
  private void sendPurchaseStuffAnalytic(string stuffId, int price) {
    var lifeTimeOwned = CollectiveManager.CountCollectionDataById("CDID0075", stuffId);
    var totalGoldSpent = CollectiveManager.CountCollectionDataById("CDID0076", null);
    var totalGoldSpentOnStuffID = CollectiveManager.CountCollectionDataById("CDID0077", stuffId);
    var totalGoldSpentOnStuff = CollectiveManager.CountCollectionDataById("CDID0078", null);
    var goldLifetimeSpent = CollectiveManager.CountCollectionDataById("CDID0088", null);
    AnalyticsHelper.getInstance().BoughtStuff(openFromScene, currentSelectedLevel, stuffId, lifeTimeOwned, totalGoldSpent, price, totalGoldSpentOnStuffID, totalGoldSpentOnStuff);
    AnalyticsHelper.getInstance().SpentGold(openFromScene, currentSelectedLevel, stuffId, lifeTimeOwned, price, CYROTO.GoldStore.GetGoldLeft(), goldLifetimeSpent);
  }
  /// <summary>
  /// Sends one dump event with the item's lifetime count read from the collection.
  /// </summary>
  private void sendDumpDataToAnalytic(string itemId, string fromScene, int lv) {
    var lifeTimeOwned = CollectiveManager.CountCollectionDataById("CDID0047", itemId);
    AnalyticsHelper.getInstance().DumpStuff(fromScene, itemId, lifeTimeOwned, ""); 
  }

  /// <summary>
  /// Reads the lifetime counts for space purchases and sends them with the new slot count and the
  /// slot price to analytics.
  /// </summary>
  private void sendBoughtExtraSpaceToAnalytic() {
    var totalGoldSpentOnStuffsCount1 = CollectiveManager.CountCollectionDataById("CDID0079", null);
    var totalGoldSpentOnStuffIdCount1 = CollectiveManager.CountCollectionDataById("CDID0085", BOUGHT_INVENTORY_SPACE_ID);
    var totalStorageSpaceSize = playerInventory.SlotCount;
    var goldLifetimeSpent = CollectiveManager.CountCollectionDataById("CDID0088", null);
    AnalyticsHelper.getInstance().BoughtExtraSpace(openFromScene, currentSelectedLevel, totalGoldSpentOnStuffsCount1, totalStorageSpaceSize);
    AnalyticsHelper.getInstance().SpentGold(openFromScene, currentSelectedLevel, BOUGHT_INVENTORY_SPACE_ID, totalGoldSpentOnStuffIdCount1, GetExtraInventorySlotPrice(), CYROTO.GoldStore.GetGoldLeft(), goldLifetimeSpent); 
  }

  /// <summary>
  /// Fills each free slot with a new copy of one item type; an overflowing bag gives a negative
  /// count, so nothing is added.
  /// </summary>
  public void FillInventoryWithStuff(string itemId) {
    var slotUsed = playerInventory.SlotUsed;
    var slotsCount = playerInventory.SlotCount;

    var slotOpen = slotsCount - slotUsed;
    for (var i = 0; i < slotOpen; i++) {
      var item = CreateItemFromType(itemId);
      playerInventory.AddItem(item);
    }
  }
}
