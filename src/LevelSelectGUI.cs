/*
 * Runs the level-select HUD. Start pins the top, left and right panels to the screen edges using
 * Main.APP_SCALE, reveals them through SequenceManager or an intro animation, then calls
 * Initialize to fill the gold, star, mail, battery and stick displays. A caller passes touch rays
 * into ProcessInput or ProcessInputForHeartBar, which test buttons in a fixed order and stop at
 * the first that consumes the input. Update refreshes the stick slot and new-item badges about
 * once a second, and the gold text follows CYROTO.GoldStore.OnGoldChanged. The daily achievement
 * popup is spawned and opened either at once or through the mini loader's remove callback.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System;

public class LevelSelectGUI : MonoBehaviour
{

    public delegate void FinishShowDelayHeartBar();

    private const float UPDATE_STICK_GUI_DELAY = 1f; //replacement for Update() with a 1s interval

    public Transform TopPanel;
    public Transform RightPanel;
    public Transform LeftPanel;

    public System.Collections.Generic.List<TALLANOR.Button2D> sideBarBtns;
    public TALLANOR.Button2D BtnMail;
    public TALLANOR.Button2D BtnOption;
    public TALLANOR.Button2D BtnSound;
    public TALLANOR.Button2D BtnMusic;
    public TALLANOR.Button2D BtnHow;
    public TALLANOR.Button2D BtnDebug;

    public TALLANOR.Button2D BtnShop;
    public TALLANOR.Button2D BtnGold;
    public TALLANOR.Button2D BtnStaff;
    public TALLANOR.Button2D BtnBuy;
    public TALLANOR.Button2DSwitch BtnFacebook;

    [SerializeField]
    private DailyAchievementPopup dailyAchievementPopupPrefab;
    [SerializeField]
    private SunTimer sunTimer;

    public TextCtrl TxtGoldCount;
    public TextCtrl TxtMessageCount;
    public TextCtrl TxtStarCount;
    public Transform ShowGoldTutorialPerfab;
    public Transform MailDisplay;
    public SpriteRenderer MailBG;

    public bool IsOnTutorial = false;
    public bool IsWaitForHeartBarSequence = false;

    private InventoryManager inventoryManager = null;
    private bool isGUIShowing = false;
    private bool isSideBarShowing = true;
    /// <summary>
    /// Static, so the last known mail count outlives this component; Initialize shows it straight
    /// away while a fresh count is requested.
    /// </summary>
    private static int mailCountCache = 0;

    private FinishShowDelayHeartBar showHeartBarCallback = null;

    private int lastBundleSecondTime = -1;
    private bool isUpdateTimeForBundleIcon = false;
    private BundleEventData currentBundleEventData;


    // bottom panel
    public Transform stickIndicator;
    public SpriteRenderer stickIcon;

    /// <summary>
    /// Counts down in Update; starting at zero makes the first frame run a refresh.
    /// </summary>
    private float updateStickGUITimer = 0f;


    [HideInInspector]
    public bool achievementPopupDisplay = false;

    /// <summary>
    /// Set in Start and returned by GetInstance, so it holds the most recently started instance.
    /// </summary>
    static LevelSelectGUI instance = null;

    private Transform newStuffIndicator;
    private Transform newStickIndicator;
    private TextCtrl newStuffIndicatorText;

    public ChargeStuffPanel chargePanel;

    public Animation starIcon;

    //System
    void Start()
    {
        instance = this;

        // The right panel's origin sits at the right screen edge in scaled units: with a
        // 1280-pixel-wide screen and an APP_SCALE of 2 it lands at x = 640.
        RightPanel.localPosition = new Vector3(Screen.width / Main.APP_SCALE, 0, RightPanel.transform.localPosition.z);

        // The mail button keeps its own x and z and sits 170 scaled units below the top edge.
        BtnMail.transform.localPosition = new Vector3(BtnMail.transform.localPosition.x
                                                        , Screen.height / Main.APP_SCALE - 170
                                                        , BtnMail.transform.localPosition.z);
        // Screen.width / 2 is integer division done before the scale divides; the top panel's
        // origin ends up at the top centre of the screen.
        TopPanel.localPosition = new Vector3(Screen.width / 2 / Main.APP_SCALE, Screen.height / Main.APP_SCALE, TopPanel.localPosition.z);
        LeftPanel.localPosition = new Vector3(0, 0, LeftPanel.transform.localPosition.z);
        
        // showHeartBar may set IsWaitForHeartBarSequence, which a later ShowHeartBarWithDelay call
        // consumes.
        showHeartBar();
        showGUI();

        if (DailyQuestManager.IsUserUnlockingQuestSystem())
        {
            JungleMiniLoader miniLoader = SceneManager.inst.GetMiniloader();
            if (miniLoader != null)
            {
                // This is registered before Initialize runs. If Initialize also adds
                // showAchievementDailyPopup, the loader invokes the spawn first, so the popup
                // exists when the show step looks it up.
                miniLoader.OnRemoveCallback += spawnAchievementDailyPopup;
            }
        }

        // hide debug btn on release build
        if (!Debug.isDebugBuild)
        {
            // Nulling the field makes ProcessInput's null check skip the debug button in release
            // builds; in debug builds it joins sideBarBtns so ToggleOption animates it with the
            // rest.
            BtnDebug = null;
        }
        else
        {
            sideBarBtns.Add(BtnDebug);
        }
        // Paired with the unsubscribe in OnDestroy; the Facebook login path in ProcessInput also
        // drops and restores this subscription.
        SubscribeGoldChangedEvent();
        Initialize();
    }
    private void Update()
    {
        // This is a roughly one-second tick: on reaching zero the timer gains one second rather
        // than being set, so any overshoot carries over, and a timer at -0.2 becomes 0.8.
        updateStickGUITimer -= Time.deltaTime;

        if (updateStickGUITimer <= 0f)
        {
            updateStickGUITimer++; //reset time;
            // The timer is already reset, so while no inventory manager has been captured, the
            // refresh is retried on the next tick.
            if (inventoryManager == null) return;
            updateStickGUI();  // update the charge status and the item slot in LevelSelect
            int newStuffCount = InventoryManager.Instance.GetNewStuffCount();
            // The shop badge is shown only for a positive count, and its text is written only
            // while the badge is active in the hierarchy.
            newStuffIndicator.gameObject.SetActive(newStuffCount > 0);
            if (newStuffIndicator.gameObject.activeInHierarchy)
            {
                newStuffIndicatorText.Text = newStuffCount.ToString();
            }
            newStickIndicator.gameObject.SetActive(InventoryManager.Instance.GetNewStickCount() > 0);
        }
    }
    private void OnGUI()
    {
        // These buttons exist in debug builds only and are stacked down the left edge 50 pixels
        // apart, for changing inventory and battery state by hand.
        if (Debug.isDebugBuild)
        {
            if (GUI.Button(new Rect(10, 80, 120, 40), "recharge stick"))
            {
                InventoryManager.Instance.AddChargesToMainBattery(10);
                sunTimer.ForcePlayGainChargeAnimation();
            }

            if (GUI.Button(new Rect(10, 130, 120, 40), "unlock all sticks"))
            {
                InventoryManager.Instance.UnlockAllSticks();
            }

            if (GUI.Button(new Rect(10, 180, 120, 40), "reset inventory"))
            {
                // Reloading the scene after reloading inventory data rebuilds this screen from the
                // new data.
                InventoryManager.Instance.ReloadInventoryData(true);
                SceneManager.inst.LoadScene(SceneID.LevelSelect, false, true);
            }

            if (GUI.Button(new Rect(10, 230, 120, 40), "fill up bag"))
            {
                InventoryManager.Instance.FillInventoryWithStuff("LargeBattery");
            }

            if (GUI.Button(new Rect(10, 280, 120, 40), "Reset Battery"))
            {
                // Stores the current UTC time, as a Windows file time, in the emergency battery
                // timestamp.
                InventoryManager.Instance.PlayerInventory.TimeStampEmergencyBattery = DateTime.UtcNow.ToFileTime();
            }
        }
    }

    //Business logic
    public void Initialize()
    {
        // Gold and stars are read once here; later gold changes arrive through
        // onCurrencyBalanceChanged.
        updateGold();

        if (TxtStarCount != null)
        {
            TxtStarCount.Text = CollectiveManager.GetTotalUserStars().ToString();
        }

        if (CYROTO.IsLoggedIn)
        {
            // The cached count is shown first, then GetMessageCount calls setupMailCount again
            // with the server's value.
            setupMailCount(mailCountCache);
            CYROTO.RequestCenter.GetMessageCount(setupMailCount);
        }
        else
        {
            setupMailCount(0);
        }

        // isSideBarShowing starts true, so the first call flips it to false and collapses the
        // sidebar; either way Initialize leaves the sidebar hidden.
        if (isSideBarShowing)
        {
            ToggleOption();
        }
        UpdateMaxHeartNumber();
        setupBundleIcon();

        // Until this captures the manager, Update's refresh returns early and getChargePercent has
        // nothing to read.
        if (InventoryManager.Instance != null)
        {
            inventoryManager = InventoryManager.Instance;
        }

        // Inspector references take priority: the path lookups run only when a field was left
        // empty, and GetComponent on the icon relies on that path existing.
        if (this.stickIndicator == null)
        {
            this.stickIndicator = this.transform.Find("TopGUI/Anim/ItemSlotHolder/Anim/Sprite");
        }

        if (this.stickIcon == null)
        {
            Transform icon = this.transform.Find("TopGUI/Anim/ItemSlotHolder/Anim/Sprite/Image");
            this.stickIcon = icon.GetComponent<SpriteRenderer>();
        }
        
        // Both badges start hidden and are switched on by Update's next tick when their counts are
        // positive.
        newStuffIndicator = BtnShop.transform.Find("Anim/Sprite/Notification");
        newStuffIndicatorText = newStuffIndicator.Find("Text").GetComponent<TextCtrl>();
        newStuffIndicator.gameObject.SetActive(false);

        newStickIndicator = TopPanel.Find("Anim/StickSlotHolder/Anim/Notification");
        newStickIndicator.gameObject.SetActive(false);

        
        JungleMiniLoader miniLoader = SceneManager.inst.GetMiniloader();

        // With no loader, the popup is spawned and opened now. With a loader, only the open step
        // is queued on OnRemoveCallback, after the spawn step queued in Start, so both run once
        // the loader reaches its Destroy state.
        if(miniLoader == null)
        {
            if (DailyQuestManager.IsUserUnlockingQuestSystem()) {
                spawnAchievementDailyPopup();
            }
            // The open step needs a first visit of the day, an unlocked quest system, no active
            // tutorial popup and DailyQuestManager's permission; opening clears
            // IsFirstTimeOfTheDay so it does not repeat.
            if (DailyQuestManager.IsFirstTimeOfTheDay && DailyQuestManager.IsUserUnlockingQuestSystem() && !PopupManager_uGUI.inst.IsTutorialPopupActive() && DailyQuestManager.IsCanPromptQuestPopup())
            {
                showAchievementDailyPopup();
            }
        }
        else
        {
            if (DailyQuestManager.IsFirstTimeOfTheDay && DailyQuestManager.IsUserUnlockingQuestSystem() && !PopupManager_uGUI.inst.IsTutorialPopupActive() && DailyQuestManager.IsCanPromptQuestPopup())
            {
                miniLoader.OnRemoveCallback += showAchievementDailyPopup;
            }
        }

        // If the popup already exists, its quest slots and notification are refreshed.
        DailyAchievementPopup dailyAchievementPopup = (DailyAchievementPopup)PopupManager_uGUI.inst.GetPopup("DailyAchievementPopup");
        if (dailyAchievementPopup != null) 
        {
            dailyAchievementPopup.SetUpNewQuestToSlot();
            dailyAchievementPopup.UpdateNotification();
        }
        // Runs last because it reads inventoryManager, which is captured above.
        UpdateBatteryCharge();
    }

    public void UpdateBatteryCharge()
    {
        // Converts the charge ratio into a whole number of bars out of ten, truncating: 7 of 10
        // charges gives 0.7, then 70, then 7.0 and 7 bars; 45 of 100 gives 4.5 and so 4 bars.
        float percentage = getChargePercent() * 100;
        float chargeCompletedValue = percentage / 10.0f;
        chargePanel.setShowbar((int)chargeCompletedValue);
    }

    public void updateStickGUI()
    {
        UpdateBatteryCharge();
        chargePanel.setText();

        // The first equipped rechargeable item wins: its icon is shown, every child of the
        // indicator is turned on and the method returns. With none equipped, the loop falls
        // through and all children are hidden.
        foreach (Inventory.Item curItem in inventoryManager.PlayerInventory.RechargableItems())
        {
            if (curItem.IsEquipped)
            {
                // Enumerating a Transform visits its direct children only.
                foreach (Transform g in this.stickIndicator)
                {
                    g.gameObject.SetActive(true);
                }

                // update the stick here.
                this.stickIcon.sprite = SpriteManager.GetSpriteByKey(curItem.IconSprite, SpriteManager.Category.Item);

                return;
            }
        }

        // if the player don't have any stick
        foreach (Transform g in this.stickIndicator)
        {
            g.gameObject.SetActive(false);
        }
    }

    public float getChargePercent()
    {
        // Both counts are cast to float so the ratio keeps its fraction instead of using integer
        // division; it reads the inventoryManager captured by Initialize.
        return (float)inventoryManager.MainBatteryCharges / (float)inventoryManager.MainBatteryMaxCharge;
    }

    public void SubscribeGoldChangedEvent()
    {
        CYROTO.GoldStore.OnGoldChanged += onCurrencyBalanceChanged;
    }

    public void UnsubscribeGoldChangedEvent()
    {
        CYROTO.GoldStore.OnGoldChanged -= onCurrencyBalanceChanged;
    }

    void OnDestroy()
    {
        UnsubscribeGoldChangedEvent();
    }


    /// <summary>
    /// True only when a manager was captured and its UI is both initialized and enabled.
    /// </summary>
    public bool IsInventoryScreenActive
    {
        get { return inventoryManager != null && inventoryManager.IsUIInitialized && inventoryManager.IsEnabled; }
    }

    /// <summary>
    /// Buttons are tested in a fixed order, and the first that reports consumption ends the method
    /// with true; false means no button here used the input.
    /// </summary>
    public bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
    {
        // While a login is in progress, every button is skipped and the input is reported as
        // unused.
        if (LoginHelper.GetInstance().IsLoggingIn())
            return false;

        // sidebar
        if (BtnOption != null && BtnOption.ProcessInput(pressed, hold, released, ray))
        {
            ToggleOption();
            return true;
        }

        if (BtnMail != null && BtnMail.ProcessInput(pressed, hold, released, ray))
        {
            // A valid session opens the message center, whose result string updates the mail badge
            // through messageCenterCallback; otherwise the Facebook prompt opens with
            // "MessageCenter" as its argument.
            if (CYROTO.IsLoggedInWithValidSession)
            {
                PopupInSceneManager.inst.SpawnPopup(PopupType.MessageCenterPopup, string.Empty, messageCenterCallback);
            }
            else
            {
                PopupInSceneManager.inst.SpawnPopup(PopupType.FirstFacebookPromptPopup, "MessageCenter", null);
            }

            return true;
        }

        if (BtnDebug != null && BtnDebug.ProcessInput(pressed, hold, released, ray))
        {
            PopupInSceneManager.inst.SpawnPopup(PopupType.DebugPopup);
            return true;
        }

        // Sound and music consume the input but need no further work here.
        if (BtnSound != null && BtnSound.ProcessInput(pressed, hold, released, ray))
        {
            return true;
        }

        if (BtnMusic != null && BtnMusic.ProcessInput(pressed, hold, released, ray))
        {
            return true;
        }

        if (BtnHow != null && BtnHow.ProcessInput(pressed, hold, released, ray))
        {
            PopupInSceneManager.inst.SpawnPopup(PopupType.HowToPlayPopup);
            return true;
        }

        // top panel
        if (BtnShop != null && BtnShop.ProcessInput(pressed, hold, released, ray))
        {
            // Shop, stick and buy open the same inventory popup on different tabs; shop and stick
            // also log a view event.
            inventoryManager.OpenInventoryPopup(SceneID.AdventureScreen.ToString(), InventoryManager.SelectedTab.Stuff, null, false, 0);
            AnalyticsHelper.getInstance().ViewStuffScreen(SceneID.AdventureScreen.ToString(), 0);
            return true;
        }

        if (BtnStaff != null && BtnStaff.ProcessInput(pressed, hold, released, ray))
        {
            inventoryManager.OpenInventoryPopup(SceneID.AdventureScreen.ToString(), InventoryManager.SelectedTab.Stick, null, false, 0);
            AnalyticsHelper.getInstance().ViewStickScreen(SceneID.AdventureScreen.ToString(), 0);
            return true;
        }

        if (BtnGold != null && BtnGold.ProcessInput(pressed, hold, released, ray))
        {
            AnalyticsHelper.getInstance().ViewGoldScreen(SceneID.AdventureScreen.ToString(), 0);
            // The gold shop is opened with a callback that ignores its result.
            PopupInSceneManager.inst.SpawnPopup(PopupType.GoldShopPopup, string.Empty, (string x) => {
            });

            return true;
        }

        if (BtnFacebook != null && BtnFacebook.ProcessInput(pressed, hold, released, ray))
        {
            // With a valid session the button offers logout; otherwise it starts login.
            if (CYROTO.IsLoggedInWithValidSession)
            {
                PopupInSceneManager.inst.SpawnPopup(PopupType.LogoutPopup);
                BoosterManager.inst.ClearCurrentStarGameBoosterStatueToList();
            }
            else
            {
                // we need to disconnect the event handler before facebook login
                // because it could take facebook quite a while to sync data during login
                // then the gold shop might attemp to update data that have not arrive yet
                // unsubscribe now then resubscribe after the login process is completed.
                UnsubscribeGoldChangedEvent();
                // The callback resubscribes whether login succeeded or failed, and the login
                // analytics are sent in both cases; the collective sync steps run only on success.
                LoginHelper.GetInstance().Login((bool success) => {
                    SubscribeGoldChangedEvent();

                    if (success)
                    {
                        // Facebook login event
                        AdsEventCenter.GetInstance().GetTracker<AppsFlyerAdsEventTracker>().FacebookLogin();
                        // Collective event: Sync to Facebook
                        CollectiveManager.SendEventMessage(CollectiveEventDefinition.EventDataType.SyncToFacebook, string.Empty, 1, true);
                        CollectiveManager.SaveCollectiveData();
                        AchievementManager.SyncAchievementStatusWithCurrentCollectiveSaveData();
                        UpdateMaxHeartNumber();
                    }

                    sendLogInToAnalytic();
                });
            }
            return true;
        }

        if (BtnBuy != null && BtnBuy.ProcessInput(pressed, hold, released, ray))
        {
            inventoryManager.OpenInventoryPopup(SceneID.AdventureScreen.ToString(), InventoryManager.SelectedTab.Shop, null, false, 0);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Applies one enabled setting to the sidebar, shop and gold buttons, logging it as a warning;
    /// BtnStaff, BtnBuy and BtnFacebook are not included.
    /// </summary>
    void setEnableForAllRightPanelButton(bool enable)
    {
        Debug.LogWarning("LevelSelectGUI:setEnableForAllRightPanelButton :" + enable);
        BtnMail.EnableButton(enable);
        BtnOption.EnableButton(enable);
        BtnSound.EnableButton(enable);
        BtnMusic.EnableButton(enable);
        BtnHow.EnableButton(enable);
        BtnDebug.EnableButton(enable);
        BtnShop.EnableButton(enable);
        BtnGold.EnableButton(enable);
    }

    /// <summary>
    /// Handles only the gold button in the heart-bar context, returning true when that button
    /// consumed the input.
    /// </summary>
    public bool ProcessInputForHeartBar(bool pressed, bool hold, bool released, Ray ray)
    {
        if (BtnGold != null && BtnGold.ProcessInput(pressed, hold, released, ray))
        {
            // When the game cannot pause for a brief popup, the gold text runs from the temporary
            // booster gold to the store's real gold over one second, and BriefPopup is passed as
            // the gold shop's second argument.
            if (!PopupInSceneManager.inst.CheckIsGameCanPause(PopupType.BriefPopup))
            {
                int curAchievementGold = CYROTO.GoldStore.GetGoldLeft();
                AnimationDriver.SetupRunningTextForTextCtrl(TxtGoldCount.gameObject,
                                                                BoosterManager.inst.CurrentTemporaryGold,
                                                                curAchievementGold, 1.0f);
            }

            PopupInSceneManager.inst.SpawnPopup(PopupType.GoldShopPopup,
                                                !PopupInSceneManager.inst.CheckIsGameCanPause(PopupType.BriefPopup) ? PopupType.BriefPopup : string.Empty,
                                                (string x) =>
                                                {
                                                    // The last dot-separated segment of a non-null
                                                    // result is read as gold: "a.b.250" gives 250. A
                                                    // non-numeric segment makes Convert.ToInt32 throw.
                                                    if (x != null)
                                                    {
                                                        string[] path = x.Split('.');
                                                        int finishGold = Convert.ToInt32(path[path.Length - 1]);
                                                        // The temporary maximum is refreshed from the store
                                                        // before the purchase is added; the text then runs
                                                        // from real gold to the new temporary total.
                                                        BoosterManager.inst.UpdateMaxTmpGold(CYROTO.GoldStore.GetGoldLeft());
                                                        BoosterManager.inst.AddTemporaryGold(finishGold);

                                                        if (!PopupInSceneManager.inst.CheckIsGameCanPause(PopupType.BriefPopup))
                                                        {
                                                            int finishBoosterGold = CYROTO.GoldStore.GetGoldLeft();
                                                            AnimationDriver.SetupRunningTextForTextCtrl(TxtGoldCount.gameObject,
                                                                                                           finishBoosterGold,
                                                                                                            BoosterManager.inst.CurrentTemporaryGold,
                                                                                                            1.0f);
                                                        }
                                                    };
                                                });
            return true;
        }
        return false;
    }

    /// <summary>
    /// Showing acts only on a hidden-to-shown change: the top panel is activated, and the right
    /// panel is either handed to SequenceManager or activated. Hiding only clears the flag and
    /// leaves the panels as they are.
    /// </summary>
    public void SetShowGUI(bool show)
    {
        if (show)
        {
            if (!isGUIShowing)
            {
                isGUIShowing = true;

                // top panel
                TopPanel.gameObject.SetActive(true);
                
                if (SequenceManager.IsAssetShouldPlayFromSequenceEvent(RightPanel.transform, ClassNameHolder.LEVEL_SELECT_GUI, UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId()))
                {
                    // right panel
                    SequenceManager.SetDisplayForAsset(RightPanel.transform, ClassNameHolder.LEVEL_SELECT_GUI, UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId());
                }
                else
                {
                    RightPanel.gameObject.SetActive(true);
                }
            }
        }
        else
        {
            if (isGUIShowing)
            {
                isGUIShowing = false;
            }
        }
    }

    public static LevelSelectGUI GetInstance()
    {
        return instance;
    }

    /// <summary>
    /// Shows store gold plus amount without touching the store; ClearFakeGold or the next gold
    /// change restores the real value.
    /// </summary>
    public void AddFakeGold(int amount)
    {
        TxtGoldCount.Text = (CYROTO.GoldStore.GetGoldLeft() + amount).ToString();
    }

    public void ClearFakeGold()
    {
        TxtGoldCount.Text = CYROTO.GoldStore.GetGoldLeft().ToString();
    }

    public void StartShowGoldTutorial()
    {
        StartCoroutine(startShowGold());
    }

    public void UpdateMaxHeartNumber()
    {
    }

    public void UpdateSwitchHeartBar()
    {
        var boosters = UserProgressHandler.GetInstance().Controller.GetPermanentBoosters().ToList();
        if (boosters.Contains(BoosterData.PermanentBoosterDict[BoosterTypeDef.PlusMaxHeart]))
        {
        }
    }

    // bundle
    public void ShowBundleIcon(bool isShow)
    {
    }

    public void ShowHolloweenEventIcon(bool isShow)
    {
    }

    
    public void UpdateTimeBundleCount()
    {
    }

    public void HideBundleIconDuringAdventureSceneSequence()
    {
    }

    public void SetupBundleData(BundleEventData bundleData)
    {
        this.currentBundleEventData = bundleData;
    }

    private void selectHaloweenIconAnimation()
    {
    }

    private void setupBundleIcon()
    {
    }

    private IEnumerator startShowGold()
    {
        // IsOnTutorial stays true through the one-second wait and is cleared once the gate popup
        // for id 10001 is spawned.
        IsOnTutorial = true;

        yield return new WaitForSeconds(1.0f);

        StarUnlockGatePopup popup = PopupManager_uGUI.inst.SpawnPopup(PopupType.UnlockChapterGatePopup) as StarUnlockGatePopup;
        popup.SetGateId(10001);

        IsOnTutorial = false;
    }

    // Event handler
    private void onCurrencyBalanceChanged(int goldLeft)
    {
        updateGold();
    }

    private void updateGold()
    {
        // A NullReferenceException while writing the text is logged rather than propagated.
        try {
            TxtGoldCount.Text = CYROTO.GoldStore.GetGoldLeft().ToString();
        }
        catch (NullReferenceException)
        {
            Debug.Log("Trying to access deleted Level Select GUI");
        }
    }

    private void messageCenterCallback(string countString)
    {
        // Null or empty results leave the badge unchanged; otherwise the text must parse as an
        // int, or int.Parse throws.
        if (!string.IsNullOrEmpty(countString))
        {
            setupMailCount(int.Parse(countString));
        }
    }

    private void setupMailCount(int count)
    {
        // With a valid session, the badge is shown only for a positive count, capped at 99, so 250
        // displays as 99. Without one, the badge is always shown with the blue icon and no text.
        if (CYROTO.IsLoggedInWithValidSession)
        {
            MailDisplay.gameObject.SetActive(count > 0);
            if (count > 99)
            {
                count = 99;
            }
            if (count > 0)
            {
                MailBG.sprite = SpriteManager.GetSpriteByKey("mail_icon_red");
                TxtMessageCount.Text = count.ToString();
            }
        }
        else
        {
            MailDisplay.gameObject.SetActive(true);
            MailBG.sprite = SpriteManager.GetSpriteByKey("fb_icon_blue");
            TxtMessageCount.Text = string.Empty;
        }

        // The cached value is the capped count when logged in, or the raw argument otherwise; the
        // next Initialize replays it.
        mailCountCache = count;
    }

    /// <summary>
    /// Flips the sidebar and staggers the buttons 0.1 s apart. With five buttons, showing uses
    /// delays 0 to 0.4 from the first button on; hiding reverses this, so the last button goes at 0
    /// and the first at 0.4. Colliders follow visibility, so hidden buttons cannot be hit.
    /// </summary>
    private void ToggleOption()
    {
        isSideBarShowing = !isSideBarShowing;
        if (isSideBarShowing)
        {
            // The Facebook switch is on while there is no valid session.
            BtnFacebook.IsOn = !CYROTO.IsLoggedInWithValidSession;
            // sequence of buttons animation
            for (int i = 0; i < sideBarBtns.Count; i++)
            {
                sideBarBtns[i].SetShow(true, i * .1f);
                sideBarBtns[i].GetComponent<BoxCollider2D>().enabled = true;
            }
        }
        else
        {
            // sequence of buttons animation
            for (int i = 0; i < sideBarBtns.Count; i++)
            {
                sideBarBtns[i].SetShow(false, (sideBarBtns.Count - i - 1) * .1f);
                sideBarBtns[i].GetComponent<BoxCollider2D>().enabled = false;
            }
        }
    }

    public void HeartBarShowCallBack()
    {
    }

    /// <summary>
    /// Starts the delayed reveal only if showHeartBar left the wait flag set, and clears the flag
    /// so later calls return false without starting another.
    /// </summary>
    public bool ShowHeartBarWithDelay()
    {
        if (IsWaitForHeartBarSequence)
        {
            StartCoroutine(startShowHeartbarWithDelay());
            IsWaitForHeartBarSequence = false;
            return true;
        }
        else
        {
            return false;
        }
    }

    private IEnumerator startShowHeartbarWithDelay()
    {
        // After a 1.3 s wait, the top panel is handed to SequenceManager only if the sequence
        // still claims it.
        yield return new WaitForSeconds(1.3f);

        if (SequenceManager.IsAssetShouldPlayFromSequenceEvent(TopPanel.transform, ClassNameHolder.LEVEL_SELECT_GUI, UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId()))
        {
            SequenceManager.SetDisplayForAsset(TopPanel.transform, ClassNameHolder.LEVEL_SELECT_GUI, UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId());
        }
    }

    /// <summary>
    /// When the sequence controls the top panel, it is either given to SequenceManager now or
    /// force-hidden, with IsWaitForHeartBarSequence set for ShowHeartBarWithDelay. Otherwise its
    /// Anim child is moved up 400 units and slides back in with the BARtop-In clip.
    /// </summary>
    private void showHeartBar()
    {
        if (SequenceManager.IsAssetShouldPlayFromSequenceEvent(TopPanel.transform, ClassNameHolder.LEVEL_SELECT_GUI, UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId()))
        {
            if (!SequenceManager.IsAssetShouldDisplay(TopPanel.transform, ClassNameHolder.LEVEL_SELECT_GUI, UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId()))
            {
                SequenceManager.SetDisplayForAsset(TopPanel.transform, ClassNameHolder.LEVEL_SELECT_GUI, UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId());
            }
            else
            {
                SequenceManager.ForceHideAsset(TopPanel.transform, ClassNameHolder.LEVEL_SELECT_GUI, UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId());
                IsWaitForHeartBarSequence = true;
            }
        }
        else
        {
            IsWaitForHeartBarSequence = false;
            TopPanel.FindChild("Anim").Translate(0, 400, 0);
            TopPanel.FindChild("Anim").GetComponent<Animation>().Play("BARtop-In");
        }
    }

    /// <summary>
    /// Each side panel is handed to SequenceManager only if the sequence claims it; otherwise it is
    /// left in its current state.
    /// </summary>
    private void showGUI()
    {
        if (SequenceManager.IsAssetShouldPlayFromSequenceEvent(RightPanel.transform, ClassNameHolder.LEVEL_SELECT_GUI, UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId()))
        {
            SequenceManager.SetDisplayForAsset(RightPanel.transform, ClassNameHolder.LEVEL_SELECT_GUI, UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId());
        }

        if (SequenceManager.IsAssetShouldPlayFromSequenceEvent(LeftPanel.transform, ClassNameHolder.LEVEL_SELECT_GUI, UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId()))
        {
            SequenceManager.SetDisplayForAsset(LeftPanel.transform, ClassNameHolder.LEVEL_SELECT_GUI, UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId());
        }
    }

    private void spawnAchievementDailyPopup()
    {
        DailyAchievementPopup dailyAchievementPopup = PopupManager_uGUI.inst.SpawnPopup(PopupType.DailyAchievementPopup) as DailyAchievementPopup;
        // Registering the show/hide callback keeps achievementPopupDisplay in step with the
        // popup's visibility.
        dailyAchievementPopup.OnShowHidePopUpCallBack = OnDailyAchievementShowHide;

    }

    private void showAchievementDailyPopup()
    {
        // Expects the popup to exist already, spawned by spawnAchievementDailyPopup; clearing
        // IsFirstTimeOfTheDay stops Initialize from prompting again.
        DailyAchievementPopup dailyAchievementPopup = (DailyAchievementPopup)PopupManager_uGUI.inst.GetPopup("DailyAchievementPopup");
        dailyAchievementPopup.ForceOpenDailyQuest();

        DailyQuestManager.IsFirstTimeOfTheDay = false;
    }

    public bool IsAchievementPopupAvailable()
    {
        DailyAchievementPopup dailyAchievementPopup = (DailyAchievementPopup)PopupManager_uGUI.inst.GetPopup("DailyAchievementPopup");
        return dailyAchievementPopup != null && dailyAchievementPopup.gameObject.activeInHierarchy;
    }

    public void ShowAchievement(string id)
    {
        // Like showAchievementDailyPopup, but opens one achievement by id and plays its slot
        // animation.
        DailyAchievementPopup dailyAchievementPopup = (DailyAchievementPopup)PopupManager_uGUI.inst.GetPopup("DailyAchievementPopup");
        dailyAchievementPopup.ForceOpenAchievement(id);
        dailyAchievementPopup.PlayLocatorSlotAnimation(id);

        DailyQuestManager.IsFirstTimeOfTheDay = false;
    }

    private void openInventoryPopup()
    {
        InventoryManager.Instance.OpenInventoryPopup(SceneID.AdventureScreen.ToString(), InventoryManager.SelectedTab.Stuff);
    }

    void OnDailyAchievementShowHide(bool show)
    {
        achievementPopupDisplay = show;
    }

    public void PlayReceivedStarAnimation()
    {
        //Play the animation on star icon
        starIcon.Stop();
        // Stopping first makes Play restart the clip from the beginning even if it is already
        // running.
        starIcon.Play();
    }

    private void sendLogInToAnalytic()
    {
        // Runs after every login attempt: the lifetime login event is sent and saved before the
        // collection count is read and passed to analytics.
        CollectiveManager.SendEventMessage(CollectiveEventDefinition.EventDataType.LifetimeAmountOfFacebookLogin, string.Empty, 1, false);
        CollectiveManager.SaveCollectiveData();

        int currentTimeLogin = CollectiveManager.CountCollectionDataById("CDID0082");
        AnalyticsHelper.getInstance().FBLogIn(SceneID.AdventureScreen.ToString(), currentTimeLogin);
    }
}
