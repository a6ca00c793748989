/*
 * Runs the in-game options side bar: it pauses the background music, stacks the side-bar buttons
 * above a close button, and animates them in and out with staggered delays. Start reads the anchor
 * position from the string that Init stored, and input is ignored until the open animation is
 * playing and the buttons are shown. Close and Quit each push a message to the game scene manager
 * and step the scene state back. Update also polls the scene-state queue for a Close addressed to
 * the options scene, so the popup can be shut from outside. The gold-change subscription made in
 * Start is removed again in DespawnPopup.
 */
using UnityEngine;
using System.Collections.Generic;
using TALLANOR;
using static SceneStateManager;
using static PPLSDK;

public class OptionInGamePopup : BasePopup
{
    /// <summary>
    /// Seconds added per button index when the side-bar buttons start to show or hide, giving a
    /// cascade; with 0.1 the third button waits 0.2 s.
    /// </summary>
    public float ButtonMovingDelayGap = 0.1f;
    public Button2D buttonClose;
    public Button2D buttonMore;
    /// <summary>
    /// Its visibility is managed by showQuitButton, and IsReady tolerates it being hidden.
    /// </summary>
    public Button2D buttonQuit; //Quit on game play screen.
    public Button2D buttonLanguage;
    public Button2D buttonDebug;
    public Button2D buttonMusic;
    public Button2D buttonSound;
    public Button2D buttonAds;
    public Button2D buttonHow;

    private TextCtrl titleText;
    private TextCtrl musicText;
    private TextCtrl soundText;
    private TextCtrl followUsText;
    private TextCtrl versionText;

    /// <summary>
    /// Anchor for the close button and the bottom bar; every side-bar button is placed at a fixed
    /// vertical offset above it.
    /// </summary>
    private Vector3 closeOrigin;
    /// <summary>
    /// Raw '|'-separated string saved by Init and parsed in Start; its first field is the x
    /// coordinate of the anchor.
    /// </summary>
    private string param;

    /// <summary>
    /// Inspector-filled list whose order sets the stacking, from index 0 just above the close
    /// button upward, and the show and hide delays.
    /// </summary>
    public List<Button2D> sideBarBtns;

    private Transform sideBar;

    private FailConfirmationPopup failConfirmationPopup;


    void Start()
    {
		// The music is paused as soon as the popup starts; nothing in this class resumes it.
		AudioManager.inst.PauseBGM();
        //--------------------------------------------------
        // Find nodes
        //--------------------------------------------------
        node = transform.FindChild("TransformNode");
		sideBar = transform.FindChild("Bottom");
        versionText = sideBar.FindChild("Version").GetComponent<TextCtrl>();
        versionText.Text = "v 2.06.04, SDK v " + PPLSDKBundleData.CoreVersion;
        
        //--------------------------------------------------
        SetAllText();

		// param must already be set by Init; if it is null, Split throws and the rest of Start
		// never runs.
		string[] sp = param.Split('|');

		// x comes from the first param field, y is fixed at 40 scaled units, and z keeps the close
		// button's depth. Example: param "120|x" with APP_SCALE 1 gives (120, 40).
		closeOrigin = new Vector3(float.Parse(sp[0]), 40 * Main.APP_SCALE, buttonClose.transform.position.z);
		sideBar.transform.position = closeOrigin;

        // Subscribes to a static event, which keeps a reference to this popup until
        // UnsubscribeGoldChangedEvent removes it in DespawnPopup.
        PPLSDK.GoldStore.OnGoldChanged += new PPLSDK.GoldStore.GoldChangeHandler(onCurrencyBalanceChanged);

        // Only debug builds add the debug button to the side bar, so it is stacked and animated
        // like the others. In other builds it is nulled so that ProcessInput skips it.
        if (UnityEngine.Debug.isDebugBuild)
        {
            sideBarBtns.Add(buttonDebug);
        }
        else
        {
            buttonDebug = null;
        }

		buttonClose.transform.position = new Vector3(closeOrigin.x, closeOrigin.y, buttonClose.transform.position.z);

        for (int i = 0; i < sideBarBtns.Count; i++)
        {
            // Button i sits (i + 1) × 80 scaled units above the anchor. With APP_SCALE 1 and
            // anchor y 40, buttons 0, 1 and 2 land at y 120, 200 and 280.
            sideBarBtns[i].transform.position = new Vector3(closeOrigin.x, closeOrigin.y + (i + 1) * 80 * Main.APP_SCALE, buttonClose.transform.position.z);
            // Shows the buttons bottom-up: button i waits i × ButtonMovingDelayGap seconds.
            sideBarBtns[i].SetShow(true, i * ButtonMovingDelayGap);
        }

        buttonAds.gameObject.SetActive(false);

        updateGold();
		
		
		toShow = true;
		// Pins the version label 10 scaled units from the right and bottom screen edges, whatever
		// its layout position.
		versionText.transform.position = new Vector3(Screen.width - 10*Main.APP_SCALE , 10*Main.APP_SCALE, versionText.transform.position.z);
        SceneStateManager.SetCurrentSceneState(SceneStateManager.SceneStateType.OptionScene);

        showQuitButton();
    }
    //--------------------------------------------------------------
    // Overriding functions
    //--------------------------------------------------------------

    public override void Init(string param)
    {
        base.Init(param);
        // Stored for Start, which parses it later.
        this.param = param;
    }

    public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
    {
        // Input is swallowed while the popup closes, or before the open animation and the side-bar
        // buttons are ready.
        if (toDestroy || !IsReady()) return false;

        if (buttonClose != null && buttonClose.ProcessInput(pressed, hold, released, ray))
        {
            // The Close event goes to the game scene manager, and the scene state is stepped back
            // so it no longer reports the options scene.
            PopupInSceneManager.inst.DespawnPopup(this, false, false);
            MessageData msg = new MessageData() { To = MessageDefinition.GAMESCENE_MANAGER, From = MessageDefinition.POPUP_MANAGER, EventType = (int)SceneEvent.Close };

            SceneManager.inst.PushMessageData(msg);
            
            SceneStateManager.SwitchToPreviousScene();
            return true;
        }

        // The debug, how-to-play and language branches do not return, so the buttons checked after
        // them still receive the same input in this call.
        if (buttonDebug != null && buttonDebug.ProcessInput(pressed, hold, released, ray))
        {
            PopupInSceneManager.inst.DespawnPopup(this, false, false);
            PopupInSceneManager.inst.SpawnPopup("DebugPopup", string.Empty);
        }

        if (buttonHow != null && buttonHow.ProcessInput(pressed, hold, released, ray))
        {
            PopupInSceneManager.inst.DespawnPopup(this, false, false);
            PopupInSceneManager.inst.SpawnPopup(PopupType.HowToPlayPopup);
        }

        if (buttonMore != null && buttonMore.ProcessInput(pressed, hold, released, ray))
        {
            return true;
        }

        if (buttonQuit != null && buttonQuit.ProcessInput(pressed, hold, released, ray))
        {
            PopupInSceneManager.inst.DespawnPopup(this, false, false);
            // Same sequence as Close, but with the QuitMGSToLevelSelect event so the game scene
            // leaves the level instead of resuming.
            MessageData msg = new MessageData() { To = MessageDefinition.GAMESCENE_MANAGER, From = MessageDefinition.POPUP_MANAGER, EventType = (int)SceneEvent.QuitMGSToLevelSelect };
            SceneManager.inst.PushMessageData(msg);

            SceneStateManager.SwitchToPreviousScene();
            return true;
        }

        if (buttonLanguage != null && buttonLanguage.ProcessInput(pressed, hold, released, ray))
        {
            PopupInSceneManager.inst.SpawnPopup("LanguagePopup");
        }

        if (buttonAds != null && buttonAds.ProcessInput(pressed, hold, released, ray))
        {
        }

        // Music and sound buttons are fed input for their own toggling; their result does not stop
        // the method from returning false.
        if (buttonMusic != null)
        {
            buttonMusic.ProcessInput(pressed, hold, released, ray);
        }
        if (buttonSound != null)
        {
            buttonSound.ProcessInput(pressed, hold, released, ray);
        }

        return false;
    }

    public override void DespawnPopup()
    {
        base.DespawnPopup();
        // Unsubscribes first so a gold change during the hide animation no longer reaches this
        // popup.
        UnsubscribeGoldChangedEvent();
        // Hides the buttons top-down, the reverse of Start. With 3 buttons the delays are 0.2, 0.1
        // and 0 s for indices 0, 1 and 2, and the close button follows at 0.3 s, so it disappears
        // last.
        for (int i = sideBarBtns.Count - 1; i >= 0; i--)
        {
            sideBarBtns[i].SetShow(false, (sideBarBtns.Count - i - 1) * ButtonMovingDelayGap);
        }
        buttonClose.SetShow(false, ((sideBarBtns.Count) * ButtonMovingDelayGap));
        toDestroy = true;
    }

    public override void SetAllText()
    {
    }

    /// <summary>
    /// Reports destruction finished only when the base popup is done and every side-bar button and
    /// the close button report hidden, so the hide cascade is not cut short.
    /// </summary>
    public override bool IsFinishedDestroy()
    {
        if (!base.IsFinishedDestroy())
        {
            return false;
        }

        for (int i = sideBarBtns.Count - 1; i >= 0; i--)
        {
            if (!sideBarBtns[i].IsHidden())
            {
                return false;
            }
        }

        if (!buttonClose.IsHidden())
        {
            return false;
        }

        return true;
    }
    /// <summary>
    /// Ready means layer 0 of the node's Animator is in the "Open" state and every side-bar button
    /// is shown. The quit button is allowed to stay hidden, because showQuitButton may leave its
    /// display to a sequence event.
    /// </summary>
    private bool IsReady()
    {

        if (!node.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Open"))
        {
            return false;
        }
        for (int i = 0; i < sideBarBtns.Count; i++)
        {
            if (sideBarBtns[i].IsHidden())
            {
                if (sideBarBtns[i].transform != buttonQuit.transform)
                {
                    return false;
                }
            }
        }
        return true;
    }

    private void CheckSceneStateMessage()
    {
        // Reads messages addressed to the options scene state; this runs every frame from Update.
        List<MessageData> messageList = SceneStateManager.GetMessageDataListFromDestination((int)SceneStateManager.SceneStateType.OptionScene);

        if (messageList != null && messageList.Count > 0)
        {
            Utils.LogWarning("OptionPopup.CheckSceneStateMessage() MSG.Count: " + messageList.Count);

            foreach (MessageData msg in messageList)
            {
                if (msg.EventType == (int)SceneEvent.Close)
                {
                    Utils.LogWarning("OptionPopup.CheckSceneStateMessage() msg.EventType: SceneEvent.Close");

					// Resume is only called when a game scene manager instance exists, so the
					// popup also closes outside gameplay.
					if (GameScenes.GameSceneManager.inst != null)
					{
                        GameScenes.GameSceneManager.inst.Resume();
                    }
                    
                    PopupInSceneManager.inst.DespawnPopup(this, false, true);
                    SceneStateManager.SwitchToPreviousScene();
                }
            }

            // The queue is cleared after the loop, so each message is handled in one frame only.
            SceneStateManager.ClearMessageDataFromDestination((int)SceneStateManager.SceneStateType.OptionScene);
        }
    }

    public override void Update()
    {
        base.Update();
        CheckSceneStateMessage();
    }

    private void updateGold()
    {
        try
        {
        }
        catch (System.NullReferenceException)
        {
            Debug.Log("Trying to access deleted Level Select GUI");
        }
    }

    private void onCurrencyBalanceChanged(int goldLeft)
    {
        updateGold();
    }

    public void UnsubscribeGoldChangedEvent()
    {
        PPLSDK.GoldStore.OnGoldChanged -= onCurrencyBalanceChanged;
    }

    private void showQuitButton()
    {
        // Checks whether the quit button should be driven by a sequence event for this popup type
        // at the player's last unlocked node; if so, the sequence sets its display, otherwise it
        // is simply enabled.
        if (SequenceManager.IsAssetShouldPlayFromSequenceEvent(buttonQuit.transform, GetType().Name, UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId()))
        {
            SequenceManager.SetDisplayForAsset(buttonQuit.transform, GetType().Name, UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId());
        }
        else
        {
            buttonQuit.EnableButton(true);
        }
    }

    private void getQuiteConfirmOffer()
    {
        FailConfirmationData.Offer offer = GameScenes.GameSceneManager.CurrentBoardManager.GetQuitConfirmationOffer();
        if (offer != null)
        {

            failConfirmationPopup = (FailConfirmationPopup)PopupManager_uGUI.inst.SpawnPopup("FailConfirmationPopup");
            failConfirmationPopup.RemoveChoices();
            
            string boostertype = offer.CheapChoice.SpecialItem;

            string boosterImagePath = InventoryManager.Instance.GetIconSpriteFromId(boostertype);
            
            int starsEarnedSoFar = GameScenes.GameSceneManager.GetStarEarned();
            int starsRemaining = 3 - starsEarnedSoFar;
            int currentScore = GameScenes.GameSceneManager.Score;
            int nextStarGoal = GameScenes.GameSceneManager.inst.CurrentLevelData.scoreTarget[2];

            int scoreToNextStar = nextStarGoal - currentScore;

            if (scoreToNextStar <= 0)
            {
                scoreToNextStar = 0;
            }
            
            failConfirmationPopup.AddContinueButton(resumeGame);
            failConfirmationPopup.Add1GizmoButton(offer.CheapChoice.SpecialItem, offer.CheapChoice.OfferText, offer.CheapChoice.Prices[0], offer.CheapChoice.PackageID);

            failConfirmationPopup.ShowNextGoalMessage(true, scoreToNextStar, starsEarnedSoFar, starsRemaining);

        }
    }

    private void resumeGame()
    {
        failConfirmationPopup.Deactivate();
        PopupInSceneManager.inst.DespawnPopup(this, false, false);
        AudioManager.inst.PlaySound((int)COMMON_SOUNDS.MainPopUpOut);
        GameScenes.GameSceneManager.inst.Resume();
    }
}
