/*
 * Shows a gold-priced offer popup in three modes (fail confirmation, quit confirmation, emergency
 * battery) and handles buying its boosters. Callers spawn choice buttons under ChoiceSpawner; each
 * is wired to a purchase handler that buys through GoldBuyHelper, records the selection, logs
 * collective and analytics events, and plays a flying-item animation that also deactivates the
 * popup. The close button's listener depends on CurrentUsePopupType: Activate and SetPopupUseType
 * add the listener stored for that type, and the Override methods replace or store it.
 * UpdateLayout recomputes the container height after every change to the choices, goal message or
 * timer. Deactivate strips the close and gold button listeners, so Activate must run again before
 * reuse.
 */
using GameScenes;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// With ExecuteInEditMode, Update also runs in the editor, so the per-frame quit-confirmation check
/// runs outside play mode as well.
/// </summary>
[ExecuteInEditMode]
public class FailConfirmationPopup : MultipleChoicePopp
{
    #region INSPECTOR
    [SerializeField] private Button AddGoldButton;
    [SerializeField] private Transform TwoGizmoButtonPrefab;
    [SerializeField] private Transform OneGizmoButtonPrefab;
    [SerializeField] private Transform ContinueButtonPrefab;
    [SerializeField] private Transform ChoiceSpawner;
    [SerializeField] private RectTransform RootContainer;
    [SerializeField] private Text CurrentGoldText;
    [SerializeField] private RectTransform ItemFlyerPrefab;
    [SerializeField] private Transform NextGoalMessage;
    [SerializeField] private Transform LeftGfxGrp;
    [SerializeField] private Transform RightGfxGrp;
    [SerializeField] private RectTransform Gauge;
    [SerializeField] private Text TimerText;
    [SerializeField] private Text TitleText;
    [SerializeField] private Text NextScoreText;
    #endregion ===========================================


    #region METHODS

    /// <summary>
    /// Used only by Activate, and only when closeButton is still null; the path is resolved
    /// relative to this popup's transform.
    /// </summary>
    protected virtual string CloseButtonPath { get { return "RootContainer/ContentGrp/Top/CloseButton"; } }

    /// <summary>
    /// Set in each purchase callback whatever its outcome, and reset to null by Activate;
    /// SelectedItem2 stays null for single-item and battery purchases.
    /// </summary>
    public string SelectedItem1 { get; private set; }
    public string SelectedItem2 { get; private set; }
    public int SelectedPackagePrice { get; private set; }
    public Inventory.Item PurchasedItem { get; private set; }

    /// <summary>
    /// Kept in fields so that a later Activate or SetPopupUseType can re-add the same action for
    /// its use type after listeners were cleared.
    /// </summary>
    private UnityEngine.Events.UnityAction onCloseEventForQuiteConfirm;
    private UnityEngine.Events.UnityAction onCloseEventForNewBatteryConfirm;
    public enum UseCaseType
    {
        FailConfirmation,
        QuiteConfirmation,
        EmergencyBattery,
    }

    /// <summary>
    /// Starts as FailConfirmation, the enum's first value, and OnClose sets it back to that value.
    /// </summary>
    FailConfirmationPopup.UseCaseType currentUseType;
    public FailConfirmationPopup.UseCaseType CurrentUsePopupType { get { return this.currentUseType; } private set { this.currentUseType = value; } }
    /// <summary>
    /// Replaces the close listeners, including the one Activate added for the type set before.
    /// </summary>
    public void SetPopupUseType(FailConfirmationPopup.UseCaseType type)    
    {        
        this.CurrentUsePopupType = type;        
        this.closeButton.onClick.RemoveAllListeners();
        // The type is assigned before this call so that the switch picks the new type's listener;
        // choosing FailConfirmation here pauses the game again.
        this.addSelectAddOnCloseEvent();
    }

    public void SetCurrentGold(int gold)
    {
        // Shows the given value directly; Activate and OnBuyGold read the value from the gold
        // store instead.
        CurrentGoldText.text = gold.ToString();
    }

    public void Add2GizmoButton(string item1Key, string item2Key, string title, string body, int price, string packageId, UnityEngine.Events.UnityAction onClick = null)
    {
        // The prefab root is a Transform whose ChoiceButtonBehaviour drives the price and item
        // display.
        var choice = ((Transform)GameObject.Instantiate(TwoGizmoButtonPrefab)).GetComponent<ChoiceButtonBehaviour>();

        // Passing false keeps the prefab's local layout under the spawner instead of its world
        // position.
        choice.transform.SetParent(ChoiceSpawner, false);
        choice.SetupButton(item1Key, item2Key, title, body, price, packageId);

        var btn = choice.GetComponent<Button>();
        // The caller's action is added first, so it runs before the purchase handler on each
        // click.
        if (onClick != null) btn.onClick.AddListener(onClick);
        btn.onClick.AddListener(() => OnSelectItem(choice));

        UpdateLayout();
    }

    public void Add1GizmoButton(string item1Key, string body, int price, string packageId, UnityEngine.Events.UnityAction onClick = null)
    {
        var choice = ((Transform)GameObject.Instantiate(OneGizmoButtonPrefab)).GetComponent<ChoiceButtonBehaviour>();

        choice.transform.SetParent(ChoiceSpawner, false);
        // The one-gizmo prefab gets empty strings for the second item key and the title.
        choice.SetupButton(item1Key, string.Empty, string.Empty, body, price, packageId);

        var btn = choice.GetComponent<Button>();
        if (onClick != null) btn.onClick.AddListener(onClick);
        btn.onClick.AddListener(() => OnSelectSingleItem(choice));
        UpdateLayout();
    }

    public void AddContinueButton(UnityEngine.Events.UnityAction onClick = null)
    {
        // The continue button has no purchase handler; clicking it runs only the caller's action.
        var choice = GameObject.Instantiate(ContinueButtonPrefab) as Transform;

        choice.SetParent(ChoiceSpawner, false);
        var btn = choice.GetComponent<Button>();
        if (onClick != null) btn.onClick.AddListener(onClick);
        UpdateLayout();
    }

    public void AddBatteryButton(string item1Key, string body, bool enable, int price, string packageId)
    {
        var choice = ((Transform)GameObject.Instantiate(OneGizmoButtonPrefab)).GetComponent<ChoiceButtonBehaviour>();

        choice.transform.SetParent(ChoiceSpawner, false);
        choice.SetupButton(item1Key, string.Empty, string.Empty, body, price, packageId);
        // The battery handler below is attached whether enable is true or false.
        choice.EnableButton(enable);

        var btn = choice.GetComponent<Button>();
        btn.onClick.AddListener(() => OnSelectBatteryItem(choice));
        UpdateLayout();
    }

    public void RemoveChoices()
    {
        // The count is read up front because each pass detaches child 0, which shifts the rest
        // down; with three children, GetChild(0) takes each of them in turn.
        int loopLimit = ChoiceSpawner.childCount;
        for (int i = 0; i < loopLimit; i++)
        {
            var child = ChoiceSpawner.GetChild(0);
            // Detaching now matters because Destroy only takes effect at the end of the frame; it
            // lets UpdateLayout below count zero children.
            child.SetParent(null);
            child.GetComponent<Button>().onClick.RemoveAllListeners();
            Destroy(child.gameObject);
        }

        UpdateLayout();
    }

    public void ShowNextGoalMessage(bool show, int percentComplete, int remainingScore = 0, int leftStar = 0, int rightStar = 0)
    {
        NextGoalMessage.gameObject.SetActive(show);

        if (!show) return;

        // remainingScore defaults to 0 when the caller omits it.
        this.NextScoreText.text = "Just " + remainingScore + " to go!";

        // Each star group needs at least three children; with leftStar = 2, slots 0 and 1 are
        // shown and slot 2 is hidden.
        for (int i = 0; i < 3; i++)
        {
            LeftGfxGrp.GetChild(i).gameObject.SetActive(i < leftStar);
        }

        for (int i = 0; i < 3; i++)
        {
            RightGfxGrp.GetChild(i).gameObject.SetActive(i < rightStar);
        }

        // Slides the gauge 3.6 units per percent: 0% puts it at x = -360, 50% at -180 and 100% at
        // 0, with y unchanged.
        Gauge.anchoredPosition = new Vector2((float)(3.6 * percentComplete) - 360, Gauge.anchoredPosition.y);
        UpdateLayout();
    }

    public void ShowBatteryTimerText(bool show)
    {
        TimerText.gameObject.SetActive(show);
        UpdateLayout();
    }
    public void SetTimerText(string time)
    {
        // The localized label sits on one line and the given time on the next.
        TimerText.text = Localization.T("EmergencyBatteryTimer") + "\n" + time;
    }

    public void SetTitleText(string text)
    {
        this.TitleText.text = text;
    }

    void Update()
    {
        // Runs every frame for as long as the popup is in quit-confirmation mode.
        if (CurrentUsePopupType == UseCaseType.QuiteConfirmation)
        {
            GUIManager.inst.PlayHighlightExtraSlot();
        }
    }

    void UpdateLayout()
    {
        // Height is 180 plus 110 per choice, plus 60 while the goal message is active and 80 while
        // the timer is; two choices with only the goal message give 180 + 220 + 60 = 460. Inactive
        // parents make activeInHierarchy false, and then neither extra is counted.
        RootContainer.sizeDelta = new Vector2(
            RootContainer.sizeDelta.x,
            180 + ChoiceSpawner.childCount * 110 + (NextGoalMessage.gameObject.activeInHierarchy ? 60 : 0) + (TimerText.gameObject.activeInHierarchy ? 80 : 0)
        );
    }

    public void OnSelectItem(ChoiceButtonBehaviour choice)
    {
        Debug.Log(choice.ToString());

        GoldBuyHelper.BuyInGameBooster(choice.GetBoosterType(), (bool success) =>
        {
            // Go back to gameplay once paid; a gold shop closed unpaid brings this offer back.
            if (success) PopupManager_uGUI.inst.ClearHideStacks();

            // The selection is recorded on failure too, so callers can read what was chosen either
            // way.
            SelectedItem1 = choice.Item1Name;
            SelectedItem2 = choice.Item2Name;
            SelectedPackagePrice = choice.PackagePrice;

            if (success)
            {
                GameSceneManager.inst.IncrementFailPackageBoughtCount();

                // Only the second item of the pair is created and added to the inventory here; the
                // first item appears only in the flyer animation.
                PurchasedItem = InventoryManager.Instance.CreateItemFromType(SelectedItem2);
                InventoryManager.Instance.AddItemToInventory(PurchasedItem);

                // Counts one purchase of this package and adds its price to the lifetime gold
                // spent, then saves the collective data.
                CollectiveManager.SendEventMessage(CollectiveEventDefinition.EventDataType.LifetimeGoldItemBought, choice.PackageID, 1);
                CollectiveManager.SendEventMessage(CollectiveEventDefinition.EventDataType.LifetimeTotalGoldSpent, string.Empty, choice.PackagePrice);
                CollectiveManager.SaveCollectiveData();

                // Must come after the Selected fields are set, because the flyer reads both item
                // keys; it also deactivates the popup, which removes the button listeners.
                SpawnItemFlyer();
                // Runs after the purchase, so the analytics event reports the gold left after
                // spending.
                sendAnalytic(choice.PackageID, choice.PackagePrice);
                GameSceneManager.inst.SetShowGoalReminder();
            }
        }, Analytics.ScreenType.GameScreen);
    }

    public void OnSelectSingleItem(ChoiceButtonBehaviour choice)
    {
        Debug.Log(choice.ToString());
        GoldBuyHelper.BuyInGameBooster(choice.GetBoosterType(), (bool success) =>
        {
            // Go back to gameplay once paid; a gold shop closed unpaid brings this offer back.
            if (success) PopupManager_uGUI.inst.ClearHideStacks();

            SelectedItem1 = choice.Item1Name;
            // Cleared so that a value left from an earlier two-item purchase is not kept.
            SelectedItem2 = null;
            SelectedPackagePrice = choice.PackagePrice;

            if (success)
            {
                this.PurchasedItem = InventoryManager.Instance.CreateItemFromType(SelectedItem1);
                InventoryManager.Instance.AddItemToInventory(PurchasedItem);

                CollectiveManager.SendEventMessage(CollectiveEventDefinition.EventDataType.LifetimeGoldItemBought, choice.PackageID, 1);
                CollectiveManager.SendEventMessage(CollectiveEventDefinition.EventDataType.LifetimeTotalGoldSpent, string.Empty, choice.PackagePrice);
                CollectiveManager.SaveCollectiveData();

                SpawnGizmoOnlyItemFlyer();
                sendAnalytic(choice.PackageID, choice.PackagePrice);
                // Gameplay resumes here only in quit-confirmation mode; in the other modes this
                // handler leaves the game state as it is.
                if (currentUseType == FailConfirmationPopup.UseCaseType.QuiteConfirmation)
                {
                    GameSceneManager.inst.Resume();
                }
            }
        }, Analytics.ScreenType.GameScreen);
    }

    public void OnSelectBatteryItem(ChoiceButtonBehaviour choice)
    {
        Debug.Log(choice.ToString());
        GoldBuyHelper.BuyInGameBooster(choice.GetBoosterType(), (bool success) =>
        {
            // Go back to gameplay once paid; a gold shop closed unpaid brings this offer back.
            if (success) PopupManager_uGUI.inst.ClearHideStacks();

            SelectedItem1 = choice.Item1Name;
            SelectedItem2 = null;
            SelectedPackagePrice = choice.PackagePrice;

            // PurchasedItem is created before the success check and is not added to the inventory
            // in this method.
            this.PurchasedItem = InventoryManager.Instance.CreateItemFromType(SelectedItem1);
            if (success)
            {
                CollectiveManager.SendEventMessage(CollectiveEventDefinition.EventDataType.LifetimeGoldItemBought, choice.PackageID, 1);
                CollectiveManager.SendEventMessage(CollectiveEventDefinition.EventDataType.LifetimeTotalGoldSpent, string.Empty, choice.PackagePrice);
                CollectiveManager.SaveCollectiveData();

                SpawnBatteyOnlyItemFlyer();
                sendAnalytic(choice.PackageID, choice.PackagePrice);
                GameSceneManager.inst.SetShowGoalReminder();
            }
        }, Analytics.ScreenType.GameScreen);
    }

    void SpawnItemFlyer()
    {
        // The flyer is created at the origin, then parented beside the popup rather than under it.
        var flyer = (RectTransform)((Transform)GameObject.Instantiate(ItemFlyerPrefab, Vector3.zero, Quaternion.identity));
        var spriteName = InventoryManager.Instance.GetIconSpriteFromId(SelectedItem1);

        flyer.FindChild("food").GetComponent<Image>().sprite = SpriteManager.GetSpriteByKey(spriteName, SpriteManager.Category.Item);

        // A separate item instance is built only to read its flow; it is cast to Stuff and never
        // added to the inventory.
        var selectedItem = InventoryManager.Instance.CreateItemFromType(SelectedItem1);
        var selectedItemFlow = ((Stuff)selectedItem).flow;

        // The default of 5 applies unless the flow is a SnackFlow; a SnackFlow with MovesToAdd = 3
        // gives the sprite key "3_Snack".
        int movesToAdd = 5;
        if (selectedItemFlow is SnackFlow)
        {
            movesToAdd = ((SnackFlow)selectedItemFlow).MovesToAdd;
        }

        var movesSprite = movesToAdd + "_Snack";
        var sprite = flyer.FindChild("food/TextGrp/1").GetComponent<SwitchSprite>();
        sprite.IsUGUI = true;
        sprite.ChangeSprite(
            movesSprite
        );
        flyer.FindChild("item").GetComponent<Image>().sprite = SpriteManager.GetSpriteByKey(InventoryManager.Instance.GetIconSpriteFromId(SelectedItem2), SpriteManager.Category.Item);
        flyer.SetParent(transform.parent, false);
        // The trigger name picks the animation for this flyer variant; the single-item and battery
        // flyers use "GizmoOnly" and "BatteryOnly".
        flyer.GetComponent<Animator>().SetTrigger("SnackGizmo");

        // Deactivating right after spawning means the popup closes as the flyer animation starts.
        Deactivate();
    }

    void SpawnGizmoOnlyItemFlyer()
    {
        var flyer = (RectTransform)((Transform)GameObject.Instantiate(ItemFlyerPrefab, Vector3.zero, Quaternion.identity));
        // Fills only the "item" image; this variant never sets the food image or its move count.
        var cSpriteName = InventoryManager.Instance.GetIconSpriteFromId(SelectedItem1);
        flyer.FindChild("item").GetComponent<Image>().sprite = SpriteManager.GetSpriteByKey(cSpriteName, SpriteManager.Category.Item);
        flyer.SetParent(transform.parent, false);
        flyer.GetComponent<Animator>().SetTrigger("GizmoOnly");

        Deactivate();
    }

    private void SpawnBatteyOnlyItemFlyer()
    {
        var flyer = (RectTransform)((Transform)GameObject.Instantiate(ItemFlyerPrefab, Vector3.zero, Quaternion.identity));
        // Same as the gizmo-only flyer apart from the trigger name.
        string cSpriteName = InventoryManager.Instance.GetIconSpriteFromId(SelectedItem1);
        flyer.FindChild("item").GetComponent<Image>().sprite = SpriteManager.GetSpriteByKey(cSpriteName, SpriteManager.Category.Item);
        flyer.SetParent(transform.parent, false);
        flyer.GetComponent<Animator>().SetTrigger("BatteryOnly");

        Deactivate();
    }

    public override void Activate()
    {
        // The base activation runs first, and the close button is looked up only once, on the
        // first activation.
        base.Activate();

        if (closeButton == null)
            closeButton = transform.Find(CloseButtonPath).GetComponent<Button>();

        // Adds the close listener for the current type; in fail-confirmation mode this also pauses
        // the game.
        addSelectAddOnCloseEvent();

        // Added on each Activate; Deactivate removes it, so the listener is not added twice.
        AddGoldButton.onClick.AddListener(OnBuyGold);
        CurrentGoldText.text = CYROTO.GoldStore.GetGoldLeft().ToString();

        // The selection is reset so that values from an earlier showing are not read back.
        SelectedItem1 = null;
        SelectedItem2 = null;
        SelectedPackagePrice = 0;
        PurchasedItem = null;
    }

    private void addSelectAddOnCloseEvent()
    {
        // Each case adds one listener; FailConfirmation also pauses the game.
        switch (CurrentUsePopupType)
        {
            case UseCaseType.EmergencyBattery:
                closeButton.onClick.AddListener(onCloseEventForNewBatteryConfirm);
                break;
            case UseCaseType.FailConfirmation:
                closeButton.onClick.AddListener(OnClose);
                GameSceneManager.inst.Pause();
                break;
            case UseCaseType.QuiteConfirmation:
                closeButton.onClick.AddListener(onCloseEventForQuiteConfirm);
                break;
        }
    }

    /// <summary>
    /// The new action replaces all close listeners but is not stored, so a later Activate or
    /// SetPopupUseType drops it.
    /// </summary>
    public void OverrideOnCloseEvent( UnityEngine.Events.UnityAction newAction)
    {
        this.closeButton.onClick.RemoveAllListeners();
        this.closeButton.onClick.AddListener(newAction);
    }

    /// <summary>
    /// The action is stored as well, so later rebuilds in quit-confirmation mode reuse it.
    /// </summary>
    public void OverrideOnCloseEventForQuiteConfirm( UnityEngine.Events.UnityAction newAction)
    {
        this.closeButton.onClick.RemoveAllListeners();
        this.onCloseEventForQuiteConfirm = newAction;
        this.closeButton.onClick.AddListener(this.onCloseEventForQuiteConfirm);
    }

    /// <summary>
    /// The action is stored as well, so later rebuilds in emergency-battery mode reuse it.
    /// </summary>
    public void OverrideOnCloseEventForNewBatteryConfirm( UnityEngine.Events.UnityAction newAction)
    {
        this.closeButton.onClick.RemoveAllListeners();
        this.onCloseEventForNewBatteryConfirm = newAction;
        this.closeButton.onClick.AddListener(this.onCloseEventForNewBatteryConfirm);
    }

    public override void Deactivate()
    {
        base.Deactivate();
        // Hiding the timer and the goal message each call UpdateLayout; spawned choices are left
        // in place for RemoveChoices.
        ShowBatteryTimerText(false);
        ShowNextGoalMessage(false, 0);
        closeButton.onClick.RemoveAllListeners();
        AddGoldButton.onClick.RemoveAllListeners();
    }
    void OnClose()
    {
        // The type is reset after deactivation, so the next showing defaults to fail-confirmation
        // mode; then the lose music plays and the fail popup opens.
        Deactivate();
        currentUseType = UseCaseType.FailConfirmation;
        AudioManager.inst.FadeOutAndPlayLoopedBGMWithIntro(BGM.LOSE_INTRO, BGM.LOSE_LOOP);
        PopupInSceneManager.inst.SpawnPopup(PopupType.FailPopup, string.Empty, null);
    }

    void OnBuyGold()
    {
        // The gold text is refreshed only when the shop popup's callback gets a non-null string.
        PopupInSceneManager.inst.SpawnPopup(PopupType.GoldShopPopup, string.Empty, (string x) => { if (x != null) CurrentGoldText.text = CYROTO.GoldStore.GetGoldLeft().ToString(); });
    }

    private void sendAnalytic(string packageId, int price)
    {
        // Gets two counts from the collective data by id, the first filtered by this package, and
        // passes them on with the level id, the price and the gold left.
        var countOfPackageId = CollectiveManager.CountCollectionDataById("CDID0085", packageId);        
        var countOfOfferId = CollectiveManager.CountCollectionDataById("CDID0088");

        AnalyticsHelper.getInstance().SpentGold
        (
            "GameplayScreen",
            GameSceneManager.inst.CurrentLevelData.id,
            packageId,
            countOfPackageId,
            price,
            CYROTO.GoldStore.GetGoldLeft(),
            countOfOfferId            
        );
    }
    #endregion

    public void SetCloseButtonForBattery()
    {
        // Stores the battery close action, so that rebuilding in emergency-battery mode reuses it;
        // closing then deactivates the popup and resumes the game.
        OverrideOnCloseEventForNewBatteryConfirm(OnCloseButtonForBattery);
    }

    void OnCloseButtonForBattery()
    {
        Deactivate();
        GameSceneManager.inst.Resume();
    }


    #region Analytic
    public void SendAnalyticOfferShown(string offerId, string itemId1, string itemId2)
    {        
        var goldLeft = CYROTO.GoldStore.GetGoldLeft();        
        // Uses the same collective id as the offer count in sendAnalytic; the last four item slots
        // are sent as empty strings.
        var milestoneCount = CollectiveManager.CountCollectionDataById("CDID0088");

        AnalyticsHelper.getInstance().OfferShown(
            goldLeft,
            offerId,
            milestoneCount,
            itemId1,
            itemId2,
            string.Empty,
            string.Empty,
            string.Empty,
            string.Empty
        );
    }
    #endregion
}
