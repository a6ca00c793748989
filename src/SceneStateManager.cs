// List SceneStateType State.
// You need to add state here whenever you add new scene. 
// If you want to add appear order to your scene (uGUI), you need to set state you can call from history stack at SwitchToPreviousScene() function.
// State should be ordered by the kind of huge layer of scene le (eg. SceneManager, WelcomeScene, AdveantureScene, GamePlayScene, EngageGameBooster)

using System.Linq;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public static class SceneStateManager
{
    // Scene control Event.
    public enum SceneEvent
    {
        Open			= 0,
        Close			= 1,
        GotoScene		= 2,
        CloseApp		= 3,
        Cancel			= 4,
        QuitMGSToLevelSelect	= (int)GameSceneEventType.QuitConfirm,
    }

    // Events on the queue for GamePlayScene: Open asks the game to open the popup of the state in Data[0].
    public enum EventType { TriggerPopup = (int)SceneEvent.Open }

    // Scene State Type.
    public enum SceneStateType
    {
        SceneManager			= 0,
        WelcomeScene			= 1,
        OptionScene				= 2,
        LanguageScene			= 3,
        HowToPlayScene			= 4,
        LoginFailScene			= 5,
        AdventureScene			= 6,
        BriefingScene			= 7,
        InstructionScene		= 8,
        BeachShopScene			= 9,
        BoosterExplanationScene	= 10,
        MessageCenterScene		= 11,
        GamePlayScene			= 12,
        EngageGameBooster		= 13,
        AdvertisementScene		= 14,
        GetGoldScene			= 15,
        Idle			        = 16,
        NoTicketScene           = 17,
        FailConfirmation        = 18,
        BoosterActive           = 19,
        WinPopupSummary         = 20,
        FailPopupSummary        = 21,             
        CreditScene             = 22,
        BoosterUnlock           = 23,
        GiveupComfirmPopup      = 24,
        AdventCalendarScene     = 25,
    }

    // MessageData List.
    public static List<MessageData> OutputMessageList { get; private set; }
    // Current Scene.
    public static SceneStateType CurrentScene { get; private set; }
    // Previous Scene.
    public static SceneStateType PreviousScene { get; private set; }

    // if scene is loading.
    public static bool IsLoading { get; set; }

    // Back(Scene) button history stack.
    private static Stack<SceneStateType> _sceneStateHistory;

    // Is Server initialized.
    private static bool _isInit = false;


    #region Public Methods
    public static void Init()
    {
        IsLoading = false;

        // Repeated calls only clear IsLoading; history, messages and scenes survive, so Init is
        // safe to call from every scene.
        if (!_isInit)
        {
            Utils.LogWarning("SceneStateManager.Init() Call");
            OutputMessageList = new List<MessageData>();
            CurrentScene = SceneStateType.SceneManager;
            PreviousScene = SceneStateType.SceneManager;
            _sceneStateHistory = new Stack<SceneStateType>();
            // The stack starts with SceneManager at the bottom, giving SwitchToPreviousScene a
            // scene to fall back to.
            _sceneStateHistory.Push(CurrentScene);
            _isInit = true;
            IsLoading = false;
        }
    }

    // Clear MessageData (When scene is opened fully, up.).
    public static void ClearMessageData()
    {
        OutputMessageList.Clear();
    }

    // Clear messagedata from Destination.
    public static void ClearMessageDataFromDestination(int messageDestination)
    {
        if (_isInit)
        {
            Utils.LogWarning("SceneStateManager.ClearMessageDataFromDestination() messageDestination: " + messageDestination);

            List<MessageData> list = GetMessageDataListFromDestination(messageDestination);
            foreach (MessageData element in list)
            {
                OutputMessageList.Remove(element);
            }
        }
    }

    /// <summary>
    /// Sets the state of the current scene.
    /// </summary>
    /// <param name="state">State.</param>
    public static void SetCurrentSceneState(SceneStateType state)
    {
        Utils.LogWarning("SceneStateManager.SetCurrentSceneState() NewState: " + state.ToString());
        PreviousScene = CurrentScene;
        CurrentScene = state;

        // Consecutive duplicates are not pushed, so setting the same scene twice does not need two
        // back steps to leave it.
        if (_sceneStateHistory.Count > 0)
        {
            if (_sceneStateHistory.Peek() != CurrentScene)
            {
                _sceneStateHistory.Push(CurrentScene);
            }
        }
        else
        {
            _sceneStateHistory.Push(CurrentScene);
        }

        // Any message still queued for the old scene is dropped on every scene change.
        ClearMessageData();
    }

    /// <summary>
    /// Sets the state of the previous scene.
    /// </summary>
    /// <param name="state">State.</param>
    public static void SetPreviousSceneState(SceneStateType state)
    {
        Utils.LogWarning("SceneStateManager.SetPreviousSceneState() NewState: " + state.ToString());
        PreviousScene = state;
    }

    /// <summary>
    /// Reset scene state.
    /// </summary>
    public static void ResetSceneState()
    {
        Utils.LogWarning("SceneStateManager.ResetSceneState()");

        // After this the stack is empty; the next SetCurrentSceneState pushes its scene as the new
        // bottom, and PreviousScene and CurrentScene are left as they were.
        _sceneStateHistory.Clear();
    }

    /// <summary>
    /// Switch to previous scene state.
    /// </summary>
    public static void SwitchToPreviousScene()
    {
        Utils.LogWarning("SceneStateManager.SwitchToPreviousScene() PreviousScene: " + PreviousScene.ToString());

        // Pops the current scene and takes the one under it. If the pop empties the stack,
        // CurrentScene keeps its old value; on an empty stack nothing changes.
        if (_sceneStateHistory.Count > 0)
        {
            _sceneStateHistory.Pop();

            if (_sceneStateHistory.Count > 0)
            {
                CurrentScene = _sceneStateHistory.Peek();
            }
            Utils.LogWarning("SceneStateManager.SwitchToPreviousScene() CurrentScene: " + CurrentScene.ToString());
        }
    }

    /// <summary>
    /// Gets the message data from Destination.
    /// </summary>
    /// <returns>The message data from destination.</returns>
    /// <param name="messageDestination">Message destination.</param>
    public static List<MessageData> GetMessageDataListFromDestination(int messageDestination)
    {
        if (_isInit)
        {
            // Returns a new list, so the caller may remove matches from OutputMessageList while
            // iterating it.
            return OutputMessageList.Where(m => m.To == messageDestination).ToList();
        }
        // Null before Init; callers other than ClearMessageDataFromDestination must check for it.
        return null;
    }

    /// <summary>
    /// Press menu button.
    /// </summary>
    public static void PressMenuButton()
    {
        if (_isInit)
        {
            Utils.LogWarning("SceneStateManager.PressMenuButton() Call ");
            Utils.LogWarning("SceneStateManager.PressMenuButton() CurrentScene: " + CurrentScene.ToString());
        }
    }

    /// <summary>
    /// Press back button.
    /// </summary>
    public static void PressBackButton()
    {
        if (_isInit)
        {
            Utils.LogWarning("SceneStateManager.PressBackButton() Call ");
            Utils.LogWarning("SceneStateManager.PressBackButton() CurrentScene: " + CurrentScene.ToString());

            // Only these three scenes react to back; every other scene ignores the key.
            switch (CurrentScene)
            {
                case SceneStateType.WelcomeScene:
                    AddMessageDataToOutputList((int)MessageDestination.WelcomeScene, SceneEvent.CloseApp, SceneStateType.WelcomeScene);
                    break;
                case SceneStateType.AdventureScene:
                    AddMessageDataToOutputList((int)MessageDestination.AdventureScene, SceneEvent.CloseApp, SceneStateType.AdventureScene);
                    break;
                case SceneStateType.GamePlayScene:
                {
                    // In gameplay, back does not leave the scene but asks it to open the give-up
                    // confirmation popup.
                    AddMessageDataToOutputList((int)MessageDestination.GamePlayScene, SceneEvent.Open, SceneStateType.GiveupComfirmPopup);
                    break;
                }
                default:
                    break;
            }
		}
    }
    #endregion

    #region Message
    public static void Update()
    {
        // Idle suspends all key handling, as does a scene load in progress.
        if (CurrentScene != SceneStateType.Idle)
        {
            if (_isInit && !IsLoading) 
            {
                if (Input.GetKeyDown(KeyCode.Escape)) 
                {
                    PressBackButton();
                }
                else if (Input.GetKeyDown(KeyCode.Menu))
                {
                    PressMenuButton();
                }

                // A and S stand in for the menu and back keys when running in the editor.
                if (Application.isEditor)
                {
                    if (Input.GetKeyDown(KeyCode.A))
                    {
                        PressMenuButton();
                    }
                    else if (Input.GetKeyDown(KeyCode.S))
                    {
                        PressBackButton();
                    }
                }
            }
        }
    }

    // Add messagedata when scene state is changed.
    private static void AddMessageDataToOutputList(int destination, SceneEvent eventType, SceneStateType sceneState)
    {
        // At most one pending message per destination; repeated presses before the scene consumes
        // it are dropped.
        if (OutputMessageList.FirstOrDefault(m => m.To == destination) == null)
        {
            Utils.LogWarning("SceneStateManager.AddMessageDataToOutputList() destination: " + destination + " event: " + eventType.ToString() + " SceneType: " + sceneState.ToString());
            MessageData tempMessageData = new MessageData();
            tempMessageData.From = (int)MessageDestination.SceneManager;
            tempMessageData.To = destination;
            tempMessageData.EventType = (int)eventType;
            List<object> tempData = new List<object>();
            // The target scene travels as the single element of Data.
            tempData.Add(sceneState);
            tempMessageData.Data = tempData;

            OutputMessageList.Add(tempMessageData);
        }
    }
    #endregion
}
