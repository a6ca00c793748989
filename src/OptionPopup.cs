/*
 * Runs the general options popup, whose layout is found by child names under "TransformNode" and
 * whose texts depend on the current scene name. In Start, the quit button is hidden outside
 * "GameScreen" and the scene state is set to the options scene. The quit button's action also
 * depends on the scene: in gameplay it opens a debrief popup, elsewhere it loads the welcome
 * screen. Each frame, Update polls the scene-state queue, and a Close message there resumes the
 * game if one is running and closes the popup.
 */
using UnityEngine;
using TALLANOR;
using static SceneStateManager;

public class OptionPopup : BasePopup
{
    private Button2D buttonClose;
    private Button2D buttonMore;
    private Button2D buttonQuit;
    private Button2D buttonLanguage;

    private Switch swMusic;
    private Switch swSFX;

    private TextCtrl titleText;
    private TextCtrl musicText;
    private TextCtrl soundText;
    private TextCtrl followUsText;
    private TextCtrl versionText;

    void Start()
    {
        //--------------------------------------------------
        // Find nodes
        //--------------------------------------------------
        node = transform.FindChild("TransformNode");

        // Without a "TransformNode" child nothing is looked up, the texts are not set and toShow
        // stays false.
        if (node != null)
        {
            buttonClose = node.FindChild("ButtonClose").gameObject.GetComponent<Button2D>();

            // Language and quit buttons are optional children; the close button, "Title" and
            // "Version" children must exist or the lookups throw.
            if (node.FindChild("ButtonLanguage") != null)
                buttonLanguage = node.FindChild("ButtonLanguage").gameObject.GetComponent<Button2D>();

            if (node.FindChild("ButtonQuit") != null)
            {
                buttonQuit = node.FindChild("ButtonQuit").gameObject.GetComponent<Button2D>();
                // The quit button exists only for the gameplay screen; in every other scene it is
                // deactivated.
                if (SceneManager.inst.currentSceneName != "GameScreen")
                {
                    buttonQuit.gameObject.SetActive(false);
                }
            }

            titleText = node.FindChild("Title").GetComponent<TextCtrl>();
            versionText = node.FindChild("Version").GetComponent<TextCtrl>();
            versionText.Text = "v 2.06.04, SDK v " + PPLSDK.PPLSDKBundleData.CoreVersion;
            //--------------------------------------------------
            SetAllText();

            toShow = true;

            SceneStateManager.SetCurrentSceneState(SceneStateManager.SceneStateType.OptionScene);
        }
    }

    //--------------------------------------------------------------
    // Overriding functions
    //--------------------------------------------------------------

    public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
    {
        // Unlike the in-game options, this only blocks input while closing, not during the open
        // animation.
        if (toDestroy) return false;

        if (buttonClose != null && buttonClose.ProcessInput(pressed, hold, released, ray))
        {
            PopupInSceneManager.inst.DespawnPopup(this, false, false);
            // Close notifies the game scene manager and steps the scene state back, the same
            // sequence the in-game options popup uses.
            MessageData msg = new MessageData() { To = MessageDefinition.GAMESCENE_MANAGER, From = MessageDefinition.POPUP_MANAGER, EventType = (int)SceneEvent.Close };
            SceneManager.inst.PushMessageData(msg);
            SceneStateManager.SwitchToPreviousScene();
            return true;
        }

        if (buttonMore != null && buttonMore.ProcessInput(pressed, hold, released, ray))
        {
            return true;
        }

        if (buttonQuit != null && buttonQuit.ProcessInput(pressed, hold, released, ray))
        {
            if (SceneManager.inst.currentSceneName == "GameScreen")
            {
                // In gameplay, Quit sets IsLoading and hands over to a debrief popup with the
                // "Quit" parameter instead of loading a scene directly.
                PopupInSceneManager.inst.DespawnPopup(this, false, true);
                SceneStateManager.IsLoading = true;
                PopupInSceneManager.inst.SpawnPopup("DebriefMGSPopup", "Quit");
            }
            else
            {
                SceneManager.inst.LoadScene("WelcomeScreen", false, true);
            }
            return true;
        }

        if (buttonLanguage != null && buttonLanguage.ProcessInput(pressed, hold, released, ray))
        {
            PopupInSceneManager.inst.SpawnPopup("LanguagePopup");
        }

        if (swMusic != null) swMusic.ProcessInput(pressed, hold, released, ray);
        if (swSFX != null) swSFX.ProcessInput(pressed, hold, released, ray);

        return false;
    }

    public override void SetAllText()
    {
        if (buttonQuit != null)
        {
            // Level-select scenes are matched by substring, so any scene name containing
            // "LevelSelect" gets the same texts; "GameScreen" must match exactly.
            if (SceneManager.inst.currentSceneName.Contains("LevelSelect"))
            {
                buttonQuit.SetText(Localization.T("OptionQuitOnLevelSelect").ToUpper());
            }
            else if (SceneManager.inst.currentSceneName == "GameScreen")
            {
                buttonQuit.SetText(Localization.T("OptionQuitOnMGS").ToUpper());
            }
        }

        if (buttonLanguage != null)
        {
            buttonLanguage.SetText(Localization.T("Languages").ToUpper());
        }

        Debug.Log(SceneManager.inst.currentSceneName);
        // A scene name matching none of the three cases leaves the title text as it was.
        if (SceneManager.inst.currentSceneName == "WelcomeScreen")
        {
            titleText.Text = Localization.T("OptionTitleOnWelcomeScreen").ToUpper();
        }
        else if (SceneManager.inst.currentSceneName == "GameScreen")
        {
            titleText.Text = Localization.T("OptionTitleOnMGS").ToUpper();
        }
        else if (SceneManager.inst.currentSceneName.Contains("LevelSelect"))
        {
            titleText.Text = Localization.T("OptionTitle").ToUpper();
        }
    }

    private void CheckSceneStateMessage()
    {
        System.Collections.Generic.List<MessageData> messageList = SceneStateManager.GetMessageDataListFromDestination((int)SceneStateManager.SceneStateType.OptionScene);

        // Same polling as the in-game options: handle Close messages for the options scene state,
        // then clear them so they are handled only once.
        if (messageList != null && messageList.Count > 0)
        {
            Utils.LogWarning("OptionPopup.CheckSceneStateMessage() MSG.Count: " + messageList.Count);

            foreach (MessageData msg in messageList)
            {
                if (msg.EventType == (int)SceneEvent.Close)
                {
                    Utils.LogWarning("OptionPopup.CheckSceneStateMessage() msg.EventType: SceneEvent.Close");

                    if (GameScenes.GameSceneManager.inst != null)
                    {
                        GameScenes.GameSceneManager.inst.Resume();
                    }

                    PopupInSceneManager.inst.DespawnPopup(this, false, true);
                    SceneStateManager.SwitchToPreviousScene();
                }
            }

            SceneStateManager.ClearMessageDataFromDestination((int)SceneStateManager.SceneStateType.OptionScene);
        }
    }

    public override void Update()
    {
        base.Update();
        CheckSceneStateMessage();
    }
}
