/*
 * Drives the scrollable level map for one world. It builds the level node buttons from saved
 * progress, scrolls the view by drag with inertia, and routes taps to level nodes, friend markers
 * and the portal buttons that fly to the neighbouring worlds. Init, the login handler and the
 * message handler all call initial, which reads the last unlocked node and chooses what runs next
 * by setting stageScene. The coroutines (avatar move, chapter reveal, fly-in and fly-out) hold the
 * scene while they run and then hand it back in STAGE_NORMAL, the only stage in which Update
 * applies inertia, routes input, polls the lotto and reads scene messages. The static
 * approachMapType carries the direction of a world transition across the scene load, so the next
 * map's initial can play the matching arrival.
 */
using UnityEngine;
using TALLANOR;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

public class LevelSelect : BaseScene
{
    /// <summary>
    /// How this scene was entered. It is kept in a static field so the value survives the scene
    /// load: Forth and FirstForth mean the player arrived from the previous world, Back means they
    /// arrived from the next world, and None means a plain entry.
    /// </summary>
    public enum ApproachMapType
    {
        None,
        FirstForth,
        Forth,
        Back
    }

    /// <summary>
    /// The stageScene values. Only STAGE_NORMAL lets Update route map input. The other stages mark
    /// a running sequence, and Update uses them only to keep the bundle icon hidden.
    /// </summary>
    private const uint STAGE_NOT_READY = 0;
    private const uint STAGE_NORMAL = 1;
    private const uint STAGE_UNLOCKING_LEVEL = 2;
    private const uint STAGE_UNLOCKING_CHAPTER = 3;
    private const uint STAGE_WORLD_TRANSITION = 4;
    
    private const string GATENOTE_REWARD_ID = "firstGate";

    private BasePopup popup;

    private ButtonWithStar[] levelButtons;
    /// <summary>
    /// currentLevel is the button of the last unlocked node. prevLevel is the node that was
    /// unlocked before it, which is where the avatar starts when a level has just been passed.
    /// </summary>
    private ButtonWithStar currentLevel, prevLevel;

    private Transform userIndicator;
    private Transform sunray;
    private Transform map;
    public Transform UserIndPrefab;
    public Transform FriendIndPrefab;
    public Transform Sunray;
    /// <summary>
    /// An empty child of the map, created in Start and named MapFocusTarget.
    /// </summary>
    private Transform focusTarget;
    
    /// <summary>
    /// Current stage, one of the STAGE_ constants. It starts at STAGE_NOT_READY until initial or a
    /// transition coroutine sets another value.
    /// </summary>
    private uint stageScene;
    /// <summary>
    /// Highest unlocked node id found by the last full run of initial. initial compares it with
    /// fresh progress and returns early when the two match. It starts at 0, so the first call does
    /// the work.
    /// </summary>
    private int lastUnlockedLevel;

    private ChapterData currentChapter;
    private ChapterData lastLevelChapter;
    private Transform unlockingChapter;

    /// <summary>
    /// Half the screen size divided by Main.APP_SCALE. Multiplying it back by APP_SCALE gives
    /// roughly half the screen in map units, which is used to centre the view on a target.
    /// </summary>
    private Vector3 halfScreen;

    /// <summary>
    /// True from a finger-0 press until its release. While it is set, Update applies no inertia.
    /// </summary>
    private bool pressed;
    /// <summary>
    /// Cleared when a drag gets fast enough. Once cleared, the press and release flags are
    /// suppressed for the rest of that gesture so a fling does not also tap a node or portal.
    /// </summary>
    private bool validClick;

    public float IndicatorMovingTime;
    
    /// <summary>
    /// Velocity at the last drag sample. The inertia step uses it together with moveVelocity. A
    /// bounce at a map edge resets both to the reversed value.
    /// </summary>
    private Vector2 startMoveVelocity = Vector2.zero;
    private Vector2 moveVelocity = Vector2.zero;
    public float   MoveFriction;
    
    public MapFrame MapFrame;
    public LevelSelectGUI MapGUI;
    public ButtonMapPortal ButtonGoForth;
    public ButtonMapPortal ButtonGoBack;
    
    /// <summary>
    /// Counts near-still drag samples since the last release. Up to five of them reuse the previous
    /// velocity instead of dropping it, so a short pause at the end of a fling does not kill the
    /// inertia.
    /// </summary>
    private int dragStopCount = 0;
    
    private UserProgressController userDataController;
    
    List<Transform> BoosterChests;
    public Transform BoosterChestPrefab;
    /// <summary>
    /// Static, so it outlives scene reloads. The first-action analytics event is sent only once per
    /// run of the app, not once per map visit.
    /// </summary>
    private static bool isActivedSinceGameStated = false;
    
    public Transform FingerPrefab;
    
    private BriefPopup brieftPopupRef;
    /// <summary>
    /// Guards checkBundlePromotionAndShowPopup so the bundle popup appears at most once per
    /// instance of this scene.
    /// </summary>
    private bool isAlreadyShowBundlePopup = false; // Make sure that the popup is showed once.

    private Transform fingerPrefabtransform;
    private Transform fingerPrefabForIcontransform;
    
    private int currentMapNo = 1;
    /// <summary>
    /// Next time the lotto result may be polled. Update moves it 30 seconds ahead after each poll.
    /// </summary>
    private DateTime lottoCheckerTime = DateTime.Now;

    private bool achievementPopupDisplay = false;

    private AlterEgoPath alterEgo;

    /// <summary>
    /// The node chosen by OnClickLevelNode. It is kept in a field because Invoke cannot pass
    /// arguments to InvokePopup.
    /// </summary>
    private Button2D clickBtn;

    /// <summary>
    /// Last finger position while dragging. Vector2.zero means there is no previous sample, so the
    /// first hold frame after a release moves nothing.
    /// </summary>
    private Vector2 oldInputPosition;

    private StuffDescriptionPopup stuffDescPopup;

    public static ApproachMapType approachMapType = ApproachMapType.None;
    /// <summary>
    /// Reads the world number from the scene name: "LevelSelect2" gives 2, and that number then
    /// selects chapters, friend ranges and portal targets. It also finds the map, creates the
    /// avatar indicator, and scales the map to the screen width. It then resets the scene state to
    /// the adventure scene and grants any pending returned heart. stageScene is left at
    /// STAGE_NOT_READY until initial runs.
    /// </summary>
    public override void Start()
    {
        // Subscribed here and removed in OnDestroy, so a destroyed map scene is not called back
        // after a login.
        LoginHelper.OnLoginSucessEvent += onLoginSuccess;

        BoosterChests = new List<Transform>();
        currentMapNo = int.Parse(SceneManager.inst.currentSceneName.Replace("LevelSelect", string.Empty));        
        userDataController = UserProgressHandler.GetInstance().Controller;
        levelButtons = new ButtonWithStar[0];
        
        Input.ResetInputAxes();
        Input.multiTouchEnabled = true;
        Input.ResetInputAxes();
        halfScreen = new Vector3(Screen.width / 2 / Main.APP_SCALE, Screen.height / 2 / Main.APP_SCALE, 0f);
        map = GameObject.Find("Map").transform;

        focusTarget = new GameObject().transform;
        focusTarget.name = "MapFocusTarget";
        focusTarget.parent = map;

        MapFrame = map.FindChild("MapFrame").GetComponent<MapFrame>();
        // Collects every node button under the map, in all chapters. findNodeButton, the input
        // loop and the chest setup all search this array.
        levelButtons = map.GetComponentsInChildren<ButtonWithStar>();        
        
        userIndicator = Instantiate(UserIndPrefab, Vector3.zero, Quaternion.identity) as Transform;
        userIndicator.parent = map;
        
        updateUserAvatar();
        renderFriendsProgress();
        
        stageScene = STAGE_NOT_READY;
        
        float scale = 1;
        // Tablets scale to the frame's MaxWidth, other devices to its Width. For example, a
        // 1440-pixel screen on a frame width of 720 gives a uniform x/y scale of 2.
        if (Main.IS_TABLET)
        {
            scale = (Screen.width) / MapFrame.MaxWidth;
        }
        else
        {
            scale = (Screen.width) / MapFrame.Width;
        }
        
        map.localScale = new Vector3(scale, scale, 1f);
        base.Start();

        SceneStateManager.IsLoading = false;
        SceneStateManager.ResetSceneState();
        SceneStateManager.SetCurrentSceneState(SceneStateManager.SceneStateType.AdventureScene);
	    
        Input.ResetInputAxes();
        Input.multiTouchEnabled = true;
        // The flag is cleared and saved before the heart is added, so the pending heart is granted
        // only once.
        if (GameSetting.inst.ReturnHeart)
        {
            GameSetting.inst.ReturnHeart = false;
            GameSetting.Save();
            UserItemHandler.GetInstance().Controller.AddHeart(1);
        }
        
        initHolidayEventSystem();
        alterEgo = GameObject.Find("AlterEgoMap").GetComponent<AlterEgoPath>();
    }

    public void OnDestroy()
    {
        LoginHelper.OnLoginSucessEvent -= onLoginSuccess;
    }

    /// <summary>
    /// Until a stage is set, only input is handled, and only while in-scene popups are open. In
    /// STAGE_NORMAL it runs inertia, input, the 30-second lotto poll, the comeback brief popup, the
    /// scene messages and the bundle timer. Debug builds also get the keypad level jump after all
    /// of that.
    /// </summary>
    public override void Update()
    {                
        if (stageScene == STAGE_NOT_READY)
        {            
            if (!PopupInSceneManager.inst.IsClean()) ProcessInput();

            return;
        }
        
        // The C key wipes every PlayerPrefs entry, but only in debug builds.
        if (Debug.isDebugBuild && Input.GetKey(KeyCode.C))
        {
            PlayerPrefs.DeleteAll();
            PlayerPrefs.Save();
        }
        
        //main MAP logic
        if (stageScene == STAGE_NORMAL && SceneManager.inst.state == SceneManager.ScenceState.Normal)
        {
            //inertia
            if (!pressed && !moveVelocity.Equals(Vector2.zero))
            {
                // One inertia step. With both velocities equal to (0, 1000) and deltaTime 0.02,
                // movement is (0, 20). With MoveFriction 0.5, moveVelocity drops to (0, 990). The
                // view is then translated by minus movement.
                Vector2 movement = (2 * moveVelocity - startMoveVelocity) * Time.deltaTime;
                moveVelocity -= movement * MoveFriction;

                // A step that would carry the view past the top limit (MapFrame.Top minus the
                // screen height) or below MapFrame.Bottom is cancelled. The velocity is reversed
                // at a tenth of its size, which gives a small bounce back.
                if (moveVelocity.y < 0)
                {
                    if (transform.position.y - movement.y > MapFrame.Top - Screen.height)
                    {
                        startMoveVelocity = moveVelocity = -moveVelocity * 0.1f;
                        movement = new Vector2(0f, 0f);
                    }
                }
                else if (moveVelocity.y > 0)
                {
                    if (transform.position.y - movement.y < MapFrame.Bottom)
                    {
                        startMoveVelocity = moveVelocity = -moveVelocity * 0.1f;
                        movement = new Vector2(0f, 0f);
                    }
                }

                SceneManager.inst.TranslateCamera(-movement);

                // Inertia stops once the squared speed falls below 250, which is a speed of about
                // 15.8 units per second.
                if (moveVelocity.sqrMagnitude < 250)
                {
                    moveVelocity = Vector2.zero;
                }
            }

            bool hasCallFirstAction = ProcessInput();
            if (hasCallFirstAction && !isActivedSinceGameStated)
            {
                AnalyticsHelper.getInstance().FirstAction();
                isActivedSinceGameStated = true;
            }

            // Polled only when no in-scene popup is open. A finished lotto on a gate node reopens
            // that gate node. A finished lotto on any other node is cleared.
            if (lottoCheckerTime < DateTime.Now && PopupInSceneManager.inst.IsClean())
            {
                LottoResult lottoRes = userDataController.GetLottoResult();
                if (lottoRes.Status == LottoResult.LottoStatus.Finished)
                {
                    int levelId = userDataController.GetLastUnlockedNodeId();
                    if (UserProgress.IsGateLevel(levelId))
                    {
                        ButtonWithStar levelButton = findNodeButton(levelId);
                        if (levelButton != null)
                        {
                            OnClickLevelNode(levelButton);
                        }
                    }
                    else
                    {
                        userDataController.ClearLotto();
                    }
                }
                lottoCheckerTime = DateTime.Now.AddSeconds(30);
            }

            openBriefPopupFromComeback();
            
            CheckSceneStateMessage();
            if (MapGUI != null)
            {
                MapGUI.UpdateTimeBundleCount();
            }
        }
        else if (stageScene == STAGE_UNLOCKING_CHAPTER)
        {
            if(MapGUI != null)
            {
                MapGUI.HideBundleIconDuringAdventureSceneSequence();
            }
        }
        else if (stageScene == STAGE_WORLD_TRANSITION)
        {
            if(MapGUI != null)
            {
                MapGUI.HideBundleIconDuringAdventureSceneSequence();
            }    
        }
        else if (stageScene == STAGE_UNLOCKING_LEVEL)
        {
            if(MapGUI != null)
            {
                MapGUI.HideBundleIconDuringAdventureSceneSequence();
            }    
        }        
        
        if (!Debug.isDebugBuild)
            return;
        
        // Debug builds only. Keypad digits (Unity's "[0]" to "[9]" key names) build up a node id,
        // Return opens that node through OnClickLevelNode, and Backspace discards the typed
        // digits.
        for (int i = 0; i < 10; i++)
        {
            if (Input.GetKeyDown("["+i+"]"))
            {
                debugLevelJump += i.ToString();
            }
        }
        
        if (Input.GetKeyDown(KeyCode.Return))
        {
            Debug.Log("Current debugLevelJump :: " + debugLevelJump);
            OnClickLevelNode(findNodeButton(int.Parse(debugLevelJump)));
            debugLevelJump = string.Empty;
        }

        if (Input.GetKeyDown(KeyCode.Backspace))
        {
            debugLevelJump = string.Empty;
        }     
    }

    private string debugLevelJump = string.Empty;

    public override void Init()
    {
        initial();
        Input.ResetInputAxes();
        Input.multiTouchEnabled = true;
    }

    /// <summary>
    /// Runs only when the last unlocked node id has changed since the previous run. It enables or
    /// disables each node, seeds collectives, chests and ribbons, clears the clouds of reached
    /// chapters, and then picks a sequence. After a passed level it plays a chapter reveal or the
    /// avatar walk. On a plain entry it focuses the selected node and sets STAGE_NORMAL. On a
    /// transition entry it starts the matching fly-in. isToMoveCamera false leaves the view where
    /// it is on a plain entry.
    /// </summary>
    private void initial(bool isToMoveCamera = true)
    {        
        int prevLevelId = 0;
        
        int newLastUnlokcedLevel = userDataController.GetLastUnlockedNodeId();
        
        Debug.Log("LevelSelect: last " + lastUnlockedLevel + " : new last " + newLastUnlokcedLevel);
		
        bool initFlag = lastUnlockedLevel != newLastUnlokcedLevel;
        if(!initFlag)
        {
            return;
        }
        
        Debug.Log("LevelSelect Really init");

        // Chapters are scanned in order, with nodes sorted by id inside each chapter. The last
        // unlocked node seen becomes lastUnlockedLevel, and the unlocked node before it becomes
        // prevLevelId. With nodes 1, 2 and 3 unlocked, that gives 3 and 2. For the first unlocked
        // node, prevLevelId takes the value left from the previous run.
        for (int j = 1; j <= LevelDataManager.ChapterCount; j++)
        {
            string name = "Chapter" + j;
            Debug.Log("Chapter Name " + name);
            Transform chapter = map.FindChild(name);
            if (chapter != null)
            {
                ButtonWithStar[] nodes = map.FindChild("Chapter" + j).GetComponentsInChildren<ButtonWithStar>();                
                Array.Sort(nodes, (b1, b2) => { return b1.NodeId - b2.NodeId; });
                
                foreach (ButtonWithStar node in nodes)
                {
                    bool isUnlocked = userDataController.IsNodeUnlocked(node.NodeId);
                    // Collective start data is added only for unlocked ids below 10000.
                    if (isUnlocked && node.NodeId < 10000)
                    {
                        CollectiveManager.AddStartCollectiveForPrevVersionUser(node.NodeId);
                    }	
                    
                    node.Initialize();
                    node.SetStar(true);
                    if (!isUnlocked)
                    {
                        node.disabled = true;
                    }
                    else
                    {
                        node.disabled = false;
                        prevLevelId = lastUnlockedLevel;
                        lastUnlockedLevel = node.NodeId;
                    }
                    
                }
            }
        }

        // if first 
        if(CollectiveManager.IsFirstUserForCollectiveData)
        {
            CollectiveManager.IsFirstUserForCollectiveData = false;
            CollectiveManager.SaveCollectiveData();
        }
        
        AchievementManager.SyncAchievementStatusWithCurrentCollectiveSaveData();
        setupGiftChests();
       
        drawMoreMoveIndicator();
        
        currentChapter = LevelDataManager.GetChapterData(lastUnlockedLevel);
        // After a passed level, the chapter of the previous node decides which clouds stay. This
        // lets the newly reached chapter keep its cloud until ShowingChapter removes it with an
        // animation.
        lastLevelChapter = UserItemHandler.GetInstance().Controller.IsJustPassLevel ? LevelDataManager.GetChapterData(prevLevelId) : currentChapter;
        
        SetFogScale();
        foreach(int chapterId in LevelDataManager.GetChapterIdsByWorldId(currentMapNo))
        {
            // Every chapter of this world whose id is above that chapter keeps its cloud. The
            // others are shown already cleared, without a transition.
            SetChapterForbidden(chapterId, chapterId > lastLevelChapter.ChapterId);
        }        
        
        currentLevel = findNodeButton(lastUnlockedLevel);
        prevLevel = findNodeButton(prevLevelId);

        if (UserItemHandler.GetInstance().Controller.IsJustPassLevel)
        {
            MapGUI.SetShowGUI(true);
            FocusToObject(prevLevel.transform, false, 2f);
            alterEgo.SetPosition(prevLevel.transform.name, 0);
            alterEgo.JumpOut(.5f);
            
            // The new node stays disabled, and the indicator waits on the previous node, until
            // MoveAvatarToNextLevel walks there and enables it.
            currentLevel.disabled = true;
            userIndicator.localPosition = new Vector3(prevLevel.transform.localPosition.x, prevLevel.transform.localPosition.y, 350f);
            
            bool hasBossFight = lastLevelChapter.HasBoss && prevLevelId == lastLevelChapter.LastLevelId;
            // A changed chapter object means the passed level was the last one of its chapter.
            bool hasUnlockChapter = lastLevelChapter != currentChapter;
            
            if (ButtonGoForth != null)
            {
                ButtonGoForth._disabled = true;
            }

            if (hasBossFight)
            {
            }            
            else if (hasUnlockChapter)
            {
                // The cloud animator path has the form "Map Obj/Chapter<n> Cloud/Anim". If it is
                // missing, only an error is logged and no sequence starts.
                Transform chapter = map.FindChild("Map Obj/Chapter" + currentChapter.ChapterId + " Cloud/Anim");
                if (chapter != null)
                {
                    unlockingChapter = chapter;
                    stageScene = STAGE_UNLOCKING_CHAPTER;
                    SetFogScale();
                    StartCoroutine(ShowingChapter(unlockingChapter));
                }
                else Debug.LogError("No Chapter Object");
            }
            else
            {
                AudioManager.inst.PlaySound(SFXSource.LEVEL_SELECT_JUST_PASSED_LEVEL);
                StartCoroutine(MoveAvatarToNextLevel());
                if(MapGUI != null)
                {
                    MapGUI.UpdateTimeBundleCount();
                }
            }
        }
        else
        {
            if (approachMapType == ApproachMapType.None)
            {
                MapGUI.SetShowGUI(true);

                // The player's selected level wins over the last unlocked node, so the avatar
                // returns to the node they last opened.
                Button2D foundLevel = LevelDataManager.GetSelectedLevelData() != null ? findNodeButton(LevelDataManager.GetSelectedLevelData().id) : currentLevel;

                alterEgo.SetPosition(foundLevel.transform.name, 0);
                alterEgo.JumpOut(1f);

                if (isToMoveCamera)
                {
                    FocusToObject( foundLevel.transform , false);
                }
                checkAndSpawnSocialReengagementPopup();

                stageScene = STAGE_NORMAL;
            }
            else {
                if (approachMapType == ApproachMapType.Forth || approachMapType == ApproachMapType.FirstForth)
                {
                    stageScene = STAGE_WORLD_TRANSITION;
                    if (approachMapType == ApproachMapType.Forth)
                        StartCoroutine(FlyInFromPreviousMap());
                    else StartCoroutine(FirstFlyInFromPreviousMap());
                }
                else if (approachMapType == ApproachMapType.Back)
                {
                    stageScene = STAGE_WORLD_TRANSITION;
                    StartCoroutine(FlyInFromNextMap());
                }
            }

            // The indicator and sunray are placed only when this map holds the last unlocked node
            // and this is not a first arrival. FirstFlyInFromPreviousMap positions the indicator
            // itself. On an earlier map, the forward portal is enabled and the indicator sprite is
            // hidden.
            if (LevelDataManager.GetWorldIdByLevelId(userDataController.GetLastUnlockedNodeId()) == currentMapNo && approachMapType != ApproachMapType.FirstForth)
            {
                userIndicator.localPosition = new Vector3(currentLevel.transform.localPosition.x, currentLevel.transform.localPosition.y, 350f);

                // The numeric part of the name decides the sunray. "Level123" leaves "123", which
                // is under 5 characters, so it gets a sunray. Names with 5 or more digits get
                // none, and an existing sunray is destroyed.
                if (currentLevel.name.Replace("Level", "").Length < 5)
                {
                    if (sunray == null) sunray = Instantiate(Sunray, Vector3.zero, Quaternion.identity) as Transform;
                    sunray.parent = currentLevel.transform;
                    sunray.localPosition = Vector3.zero;
                    sunray.localScale = Vector3.one;
                }
                else if (sunray != null) DestroyObject(sunray.gameObject);
                
                if (ButtonGoForth != null) 
                {
                    ButtonGoForth._disabled = true;
                }
            }
            else
            {
                if (ButtonGoForth != null)
                {
                    ButtonGoForth._disabled = false;
                }

                userIndicator.FindChild("Anim").FindChild("Sprite").gameObject.SetActive(false);
                if (sunray != null) DestroyObject(sunray.gameObject);
            }
        }

        SceneManager.inst.OnChangeCameraPosition();
        SceneStateManager.SetCurrentSceneState(SceneStateManager.SceneStateType.AdventureScene);
    }

    /// <summary>
    /// Handles finger 0 only. Input is ignored while logging in, during a tutorial, under a
    /// blocking popup, or while the avatar walks. In-scene popups get the input first, then the map
    /// GUI. Whatever is left drives dragging and then the portal buttons, level nodes and friend
    /// groups. Returns true when something took the input; Update counts that as the first player
    /// action.
    /// </summary>
    public override bool ProcessInput(bool pressed, bool hold, bool released, Vector2 inputPosition, int fingerId)
    {
        if (fingerId != 0)
        {
            return false;
        }

        if (!pressed && !hold && !released)
        {
            return false;
        }

        if (LoginHelper.GetInstance().IsLoggingIn())
        {
            return false;
        }

        if (MapGUI.IsOnTutorial || PopupManager_uGUI.inst.IsBlockingPopupActive())
        {
            return false;
        }

        if (alterEgo.isMoving())
        {
            return false;
        }

        Ray ray = GetRay(inputPosition);
        
        if (PopupInSceneManager.inst.ProcessInput(pressed, hold, released, ray))
        {
            return true;
        }

        if (MapGUI != null && MapGUI.ProcessInput(pressed, hold, released, ray))
        {
            return true;
        }
        
        if(pressed)
        {
            validClick = true;
            oldInputPosition = inputPosition;
            
            this.pressed = true;
            moveVelocity = startMoveVelocity = Vector2.zero;
        }
        //check if user release, follow by inertia
        else if (released && fingerId == 0)
        {
            this.pressed = false;
            oldInputPosition = Vector2.zero;
            dragStopCount = 0;
        }

        //if the user press and move, with a velocity
        if (hold)
        {
            if (!oldInputPosition.Equals(Vector2.zero))
            {
                Vector2 movement = inputPosition - oldInputPosition;
                // Dragging past either limit snaps the view to that limit, and no velocity is
                // recorded for that frame.
                if (transform.position.y - movement.y > MapFrame.Top - Screen.height)
                {
                    SceneManager.inst.SetCameraPosition(new Vector3(transform.position.x, MapFrame.Top - Screen.height, transform.position.z));
                }
                else
                {
                    if (transform.position.y - movement.y < MapFrame.Bottom)
                    {
                        SceneManager.inst.SetCameraPosition(new Vector3(transform.position.x, MapFrame.Bottom, transform.position.z));
                    }
                    else 
                    {
                        // Only vertical drag speed is kept. A near-still sample (squared speed
                        // under 10) reuses the previous velocity for up to five samples per
                        // gesture.
                        Vector2 velocity = movement / Time.deltaTime;
                        velocity.x = 0;
                        if (velocity.sqrMagnitude < 10 && dragStopCount < 5)
                        {
                            velocity = moveVelocity;
                            dragStopCount++;
                        }
                        moveVelocity = startMoveVelocity = velocity;
                        float distToMove = moveVelocity.SqrMagnitude();

                        // A squared speed over 50000, about 224 units per second, marks the
                        // gesture as a drag. For example, 10 units in a 0.02 s frame is 500 per
                        // second, well past the limit, so the release will not click.
                        if (distToMove > 50000)//THIS IS TO SOLVE THE ISSUE OF MOVE CAMERA OUT OF NOWHERE :)
                        {
                            validClick = false;
                        }
                        SceneManager.inst.TranslateCamera(new Vector3(0f, -movement.y, 0f));
                    }
                }

                oldInputPosition = inputPosition;
            }
        }

        // These locals shadow the fields. Clearing them only hides the press and release from the
        // buttons below, so a drag still reaches them as a hold.
        if (!validClick)
        {
            pressed = false;
            released = false;
        }
        
        if(ButtonGoForth != null && ButtonGoForth.ProcessInput(pressed, hold, released, ray))
        {
            // The popup gets the current world plus "|f" or "|b" to show the direction. Its
            // callback returns the chosen world number as a string, which is parsed and flown to.
            PopupInSceneManager.inst.SpawnPopup(PopupType.WorldTransitionPopup, currentMapNo + "|f", delegate(string targetMap)
            {
                int ctMap = int.Parse(targetMap);
                StartCoroutine(FlyToNextMap(ctMap));
                AudioManager.inst.PlaySound(SFXSource.LEVEL_SELECT_TRANSITION);
            });
        }
        if(ButtonGoBack != null && ButtonGoBack.ProcessInput(pressed, hold, released, ray))
        {
            PopupInSceneManager.inst.SpawnPopup(PopupType.WorldTransitionPopup, currentMapNo + "|b" , delegate(string targetMap)
            {
                int ctMap = int.Parse(targetMap);
                StartCoroutine(FlyBackToPreviuosMap(ctMap));
                AudioManager.inst.PlaySound(SFXSource.LEVEL_SELECT_TRANSITION);
            });
        }

        // The first node button that takes the input stops the search. Only buttons whose names
        // contain "Level" open a node, but any matching button still consumes the tap.
        foreach (Button2D level in levelButtons)
        {
            if (level.ProcessInput(pressed, hold, released, ray))
            {
                if (level.name.Contains("Level"))
                {
                    OnClickLevelNode(level);                
                }

                return true;
            }
        }
        foreach (FriendIndGroup tt in friendIndGroupList) {
            if (tt.ProcessInput(pressed,hold, released,ray)) {
                return true;
            }
        }
        return false;
    }

    public void HideUserIndicator()
    {
        // Plays the indicator's "jumpin" trigger. ShowUserIndicator re-enables the sprite and
        // plays "jumpout".
        userIndicator.FindChild("Anim").GetComponent<Animator>().SetTrigger("jumpin");
    }
    
    public void ShowUserIndicator()
    {
        userIndicator.FindChild("Anim").FindChild("Sprite").gameObject.SetActive(true);
        userIndicator.FindChild("Anim").GetComponent<Animator>().SetTrigger("jumpout");
    }

    /// <summary>
    /// Sets the heart timer and slot count from the permanent boosters the player owns. With the
    /// fast-cooldown booster the cooldown is 15 * 60 = 900 instead of 1800. With the extra-heart
    /// booster the slot count comes from ExtraTicketSlot instead of HeartSlot.
    /// </summary>
    public void CheckAndSetupPermanantBooster()
    {
        List<string> permanentBoosterList = UserProgressHandler.GetInstance().Controller.GetPermanentBoosters().ToList();

        string boosterName = BoosterData.PermanentBoosterDict[BoosterTypeDef.FastHeartCooldown];
        if (permanentBoosterList.Exists(p => p == boosterName))
        {
            PPLSDKConfig.inst.HeartCooldown = 15 * 60;
        }
        else
        {
            PPLSDKConfig.inst.HeartCooldown = 30 * 60;
        }

        boosterName = BoosterData.PermanentBoosterDict[BoosterTypeDef.PlusMaxHeart];
        if (permanentBoosterList.Exists(p => p == boosterName))
        {
            PPLSDKConfig.inst.HeartSlot = GameConfig.inst.ExtraTicketSlot;
        }
        else
        {
            PPLSDKConfig.inst.HeartSlot = GameConfig.inst.HeartSlot;
        }
    }

    /// <summary>
    /// Runs each normal frame, but the flag is cleared right after the popup spawns, so a pending
    /// comeback request opens one brief popup. The play button waits 2 s when the heart bar is
    /// animating in, and 0.1 s otherwise.
    /// </summary>
    private void openBriefPopupFromComeback()
    {
        if (Main.IsGoToBriefPopupExist)
        {
            brieftPopupRef = PopupInSceneManager.inst.SpawnPopup(PopupType.BriefPopup, "AdventureScreen", null) as BriefPopup;
            Main.IsGoToBriefPopupExist = false;

            if (MapGUI.ShowHeartBarWithDelay())
            {
                brieftPopupRef.ShowPlayButtonWithDelay(2f);
            }
            else
            {
                brieftPopupRef.ShowPlayButtonWithDelay(0.1f);
            }
        }
    }

    /// <summary>
    /// Shows the popup for the first finished event bundle not yet visited, but only when no popup
    /// is open. It returns without marking anything when that bundle's data is missing.
    /// </summary>
    private void checkBundlePromotionAndShowPopup()
    {
        if (PopupInSceneManager.inst.IsNoPopupOpen() && !isAlreadyShowBundlePopup)
        {
            List<BundlePackagemanager.AlreadyFinishEvenBundle> lastFinishedEventList = BundlePackagemanager.GetAllFinishEvenBundleWithoutLastVisit();
            if (lastFinishedEventList.Count > 0)
            {
                BundleEventData eventData = BundlePackagemanager.GetExistBundleFromType(lastFinishedEventList[0]);
                if (eventData == null) return;
                PopupInSceneManager.inst.SpawnPopup(eventData.PopupName, eventData.BundlePackageType.ToString(), null);
                isAlreadyShowBundlePopup = true;
            }
        }
    }

    /// <summary>
    /// The avatar walks first. The popup opens 0.2 s after the walk time that MoveAlterEgo returns.
    /// </summary>
    private void OnClickLevelNode(Button2D level)
    {
        float walkTime = alterEgo.MoveAlterEgo(level.name, true);

        clickBtn = level;
        Invoke("InvokePopup", walkTime + 0.2f);
    }

    private void InvokePopup()//When trying to move camera, adding delay before opening the next popup
    {
        Input.ResetInputAxes();//This to solve the additional touch after invoking popup from LA
        Input.multiTouchEnabled = true;
        Input.ResetInputAxes();

        // The node id comes from the button name: "Level42" gives 42. The name is parsed here, not
        // read from NodeId.
        int levelId = Convert.ToInt32(clickBtn.name.Replace("Level", string.Empty));        
        LevelDataManager.SelectLevelById(levelId);  
        
        // The coming-soon node gets its own popup. A gate node opens the star gate popup. Any
        // other node opens the brief popup with a delayed play button and removes the guide
        // finger.
        if(levelId == LevelDataManager.ComingSoonNodeId)
        {
            ComingSoonPopup comingsoonPopup = PopupInSceneManager.inst.SpawnPopup(PopupType.ComingSoonPopup, "completed", null) as ComingSoonPopup;             
            MapGUI.SetShowGUI(true);
            return;
        }
        
        if(UserProgress.IsGateLevel(levelId))
        {            
            StarUnlockGatePopup tmpPopup = PopupManager_uGUI.inst.SpawnPopup("UnlockChapterGatePopup") as StarUnlockGatePopup;
            tmpPopup.SetGateId(levelId);
            MapGUI.SetShowGUI(false);
        }
        else
        {    
            hideFinger();
            brieftPopupRef = PopupInSceneManager.inst.SpawnPopup(PopupType.BriefPopup, "AdventureScreen", null) as BriefPopup;
            MapGUI.SetShowGUI(false);
            if (MapGUI.ShowHeartBarWithDelay())
            {
                brieftPopupRef.ShowPlayButtonWithDelay(2f);
            }
            else
            {
                brieftPopupRef.ShowPlayButtonWithDelay(0.1f);
            }
        }
    }
    
    /// <summary>
    /// Looks up a camera pan for the last unlocked node. If the target node exists, it switches to
    /// STAGE_UNLOCKING_CHAPTER and starts MoveCamera. The sequence's wait time is returned even
    /// when the target is missing, and 0 is returned when there is no sequence. The caller uses
    /// that value as its wait.
    /// </summary>
    private float playPanCameraSequence()
    {
        PanCameraSequenceData panCameraSeqData = SequenceManager.GetCameraSequence(UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId());
        if (panCameraSeqData != null)
        {
            string parentName = "Chapter" + panCameraSeqData.TargetChapterNode + "/Level" + panCameraSeqData.TargetLevelNode;
            Transform target = map.FindChild(parentName);
            if (target != null)
            {
                unlockingChapter = target;
                stageScene = STAGE_UNLOCKING_CHAPTER;
                StartCoroutine(MoveCamera(unlockingChapter));                                            
            }
            return panCameraSeqData.WaitTime;
        }
        return 0;
    }
    
    /// <summary>
    /// The full sequence after a passed level. It waits for blocking popups and the daily quest
    /// prompt, shows the star on the passed node, and plays any camera pan. It then walks the
    /// avatar and indicator to the new node and reveals it, opens a reward chest if one is there,
    /// and ends with one of the follow-up prompts or by opening the new node. stageScene is
    /// STAGE_UNLOCKING_LEVEL during the walk and STAGE_NORMAL at the end.
    /// </summary>
    private IEnumerator MoveAvatarToNextLevel()
    {
        if (prevLevel != null)
        {
            prevLevel.SetStarSprite(0);
        }
        // Polls once per second while a blocking popup is up, or while the daily quest popup may
        // still be shown for the day's first visit.
        while (PopupManager_uGUI.inst.IsBlockingPopupActive() ||
               DailyQuestManager.IsFirstTimeOfTheDay && DailyQuestManager.IsCanPromptQuestPopup())
        {
            yield return new WaitForSeconds(1f);
        }
        
        if (prevLevel != null && !UserProgress.IsGateLevel(prevLevel.NodeId))
        {
            prevLevel.ShowingStar();
            yield return new WaitForSeconds(1.5f);
        }
        
        yield return new WaitForSeconds(playPanCameraSequence());
        stageScene = STAGE_UNLOCKING_LEVEL;

        // The view jumps to the indicator first, then pans to the new node over half of
        // IndicatorMovingTime.
        FocusToObject(userIndicator.transform, false, movingTime: 2f);
        FocusToObject(currentLevel.transform, true, movingTime: (IndicatorMovingTime / 2));
        
        if (PPLSDK.IsLoggedIn && prevLevel != null)
        {
            // Asks for friends on the passed node only (the same id twice as the range). Each such
            // friend gets a pass post, and their count is recorded in collectives and analytics.
            List<FriendProgress> friendList = FriendProgressHandler.GetInstance().Controller.GetFriendProgress(prevLevel.NodeId, prevLevel.NodeId, null);
            if (friendList != null && friendList.Count > 0)
            {
                foreach (String friend in friendList[0].FriendSocialIds)
                {
                    FriendData fd = PPLSDK.FriendStore.GetFriendDataBySocialId(friend);
                    FacebookFeedHelper.PostPassPlayer(fd.Name, friend);
                }
                
                CollectiveManager.SendEventMessage(CollectiveEventDefinition.EventDataType.LifetimeAmountOfFriendLeftBehind, string.Empty, friendList[0].FriendSocialIds.Count(), false, true);
                CollectiveManager.SaveCollectiveData();

                setupAnalyticDataForPassFriend(friendList[0].FriendSocialIds.Count());
            }
        }
        
        //try to create movement
        Vector3 pos = new Vector3(currentLevel.transform.localPosition.x, currentLevel.transform.localPosition.y, 350);
        BezierSpline spline = GameObject.Find("MovementPath").GetComponent<BezierSpline>();
        
        AudioManager.inst.PlaySound(SFXSource.LEVEL_SELECT_AVATAR_TRANSITION);
        float moveTime = alterEgo.MoveAlterEgo(currentLevel.name, true);
        if (prevLevel != null)
        {
            // With a previous node, the indicator follows the named path between the two nodes.
            // Without one, it slides straight to the new node's position. In both cases it is
            // given IndicatorMovingTime, which the next wait matches.
            userIndicator.GetComponent<UserIndPath>().Move(prevLevel.name, currentLevel.name, IndicatorMovingTime);
        }
        else
        {
            AnimationDriver.SetupMovingSprite(userIndicator.GetComponent<Transition>(), pos, IndicatorMovingTime);
        }
        
        //MOVING HAS FINISHED. TIME TO UNLOCK
        yield return new WaitForSeconds(IndicatorMovingTime);

        if (currentLevel.name.Replace("Level", "").Length < 5)
        {
            if (sunray == null) sunray = Instantiate(Sunray, Vector3.zero, Quaternion.identity) as Transform;
            sunray.parent = currentLevel.transform;
            sunray.localPosition = Vector3.zero;
            sunray.localScale = Vector3.one;
        }

        currentLevel.disabled = false;
        currentLevel.SetStar (true);
        currentLevel.PlayNodeRevealAnimation();

        Transform text = currentLevel.transform.FindChild ("Anim/Sprite/Text");
        if (text) {
            text.renderer.enabled = true;
        }

        AudioManager.inst.PlaySound(SFXSource.LEVEL_SELECT_REVEAL_LEVEL_NODE);        
        UserItemHandler.GetInstance().Controller.IsJustPassLevel = false;
        
        string rewardId = BoosterChestUtil.GetGiftFromLevelID(userDataController.GetLastUnlockedNodeId());

        // Waits while more than one finger is on the screen before the reward and prompts
        // continue.
        while (Input.touches.Length > 1)
        {
            //locked the touch input for multi touch
            yield return new WaitForSeconds(1f);
        }

        if (currentLevel.IsBossLevelNode())
        {
            //wait for the boss battle level passed animation done
            yield return new WaitForSeconds(1.5f);
        }

        // Only nodes with a gift reward id open a chest. The chest animation is polled every frame
        // until it reaches its PopupSpawn state, and then the chest popup opens.
        if (rewardId != string.Empty)
        {        
            currentLevel.BoosterChestAnim.SetTrigger("OpenChest");

            while (!currentLevel.BoosterChestAnim.GetCurrentAnimatorStateInfo(0).IsName("PopupSpawn"))
            {
                yield return null;
            }

            BoosterChestPopup popup = (BoosterChestPopup)PopupManager_uGUI.inst.SpawnPopup("BoosterChestPopup");
            popup.SetupSprite(rewardId);

            // stageScene is set to STAGE_NORMAL while the chest popup is open so map input and
            // scene messages run. The sequence then goes back to STAGE_UNLOCKING_LEVEL.
            stageScene = STAGE_NORMAL;
            while (PopupManager_uGUI.inst.IsPopupActive("BoosterChestPopup"))
            {
                yield return new WaitForSeconds(0.1f);
            }

            stageScene = STAGE_UNLOCKING_LEVEL;

            // Shows a description for only the first unseen item. OnCloseStuffDescription handles
            // that item when the popup closes.
            foreach (Inventory.Item item in InventoryManager.Instance.UnseenItems())
            {
                stuffDescPopup = (StuffDescriptionPopup)PopupManager_uGUI.inst.SpawnPopup("StuffDescriptionPopup");
                
                stuffDescPopup.SetOnBuyCallback(OnCloseStuffDescription, false);
                stuffDescPopup.SetItem(item);

                stuffDescPopup.ShowNewStuffSign(false);

                break;
            }

            while (PopupManager_uGUI.inst.IsBlockingPopupActive())
            {
                yield return new WaitForSeconds(1f);
            }

            yield return new WaitForSeconds(0.25f);
        }

        while (PopupManager_uGUI.inst.IsBlockingPopupActive())
        {
            yield return new WaitForSeconds(1f);
        }
        
        int levelId = Convert.ToInt32(currentLevel.name.Replace("Level", string.Empty));

        BoosterManager.inst.GetInGameBoosterUnlockAtCurrentLevelId(levelId);

        // After a chest, specific node ids trigger the login prompt or the rating prompt, the
        // latter only if "RatingShown" is not stored. Otherwise a level bundle popup, or the event
        // intro when its campaign is active and unvisited, takes priority. When none of these
        // apply, the new node is opened directly.
        if (!PPLSDK.IsLoggedIn && levelId == 7)
        {
            BasePopup tmpPopup = PopupInSceneManager.inst.SpawnPopup(PopupType.FirstFacebookPromptPopup, string.Empty, null);
            if (tmpPopup is FirstFacebookPromptPopup)
            {
                FirstFacebookPromptPopup fbprompt = tmpPopup as FirstFacebookPromptPopup;
                fbprompt.LevelId = levelId;
                fbprompt.LevelGuiRegerence = MapGUI;
            }
        }
        else 
        {
            if (PersistentStorage.Exists("RatingShown") == false && (levelId == 21 || levelId == 96))
            {
                PopupInSceneManager.inst.SpawnPopup( PopupType.RateUsPopup, string.Empty, null );
            }
            else
            {
                var bundleData = BundlePackagemanager.GetExistBundleFromCurrentLevel(UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId());
                int lastUnlockLVId = UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId();
                if (bundleData == null)
                {
                    if ( lastUnlockLVId >= Main.START_CAMPAIGN_LV && !HolidayVisitRecordManager.IsEventAlreadyVisit("Holloween") && Main.inst.HolidayEventtRewardManager.IsCampaignActive("Holloween") )
                    {
                        PopupInSceneManager.inst.SpawnPopup( PopupType.AdventIntroInAdventurePopup, string.Empty, null );
                        spawnFingerToAdventIcon();
                    }
                    else
                    {
                        OnClickLevelNode(currentLevel);
                    }
                }
                else
                {
                    PopupInSceneManager.inst.SpawnPopup( bundleData.PopupName , bundleData.BundlePackageType.ToString() , null );
                    MapGUI.ShowBundleIcon(true);
                    MapGUI.SetupBundleData( bundleData );
                }
            }
        }
        stageScene = STAGE_NORMAL;
    }

    /// <summary>
    /// Removes one unseen item if any remain. It re-registers the callback with the flag set to
    /// true before closing the popup, then drops the reference.
    /// </summary>
    private void OnCloseStuffDescription()
    {
        if (InventoryManager.Instance.UnseenItemCount() > 0)
        {
            InventoryManager.Instance.PopUnseenItem();
        }

        stuffDescPopup.SetOnBuyCallback(OnCloseStuffDescription, true);
        stuffDescPopup.ClosePopup();

        stuffDescPopup = null;
    }

    private void spawnFingerToAdventIcon()
    {
    }

    /// <summary>
    /// Creates a guide finger on the map at the given chapter and level node. hideFinger destroys
    /// it. If the node is not found, the finger stays at the origin and is not parented to the map.
    /// </summary>
    private void setupFingerAndPlayAnimation(int chapterId, int levelId)
    {
        fingerPrefabtransform = Instantiate(FingerPrefab, Vector3.zero, Quaternion.identity) as Transform;

        string parentName = "Chapter" + chapterId + "/Level" + levelId;
        Transform target = map.FindChild(parentName);

        if (target != null)
        {
            fingerPrefabtransform.position = target.position;
            fingerPrefabtransform.parent = map.transform;
            fingerPrefabtransform.localScale = Vector3.one;
        }
    }

    private void hideFinger()
    {
        if (fingerPrefabtransform != null)
        {
            DestroyObject(fingerPrefabtransform.gameObject);
            fingerPrefabtransform = null;
        }

        if (fingerPrefabForIcontransform != null)
        {
            DestroyObject(fingerPrefabForIcontransform.gameObject);
            fingerPrefabForIcontransform = null;
        }
    }

    /// <summary>
    /// Sets the cloud animator's "DestroyedNoTransition" flag to the opposite of forbid, so a
    /// cleared chapter shows without animation. Chapters without a cloud object are skipped.
    /// Clearing a chapter also refits the fog.
    /// </summary>
    private void SetChapterForbidden(int chapterId, bool forbid, bool disableAllNode = false)
    {        
        Transform chapter = map.FindChild("Map Obj/Chapter" + chapterId + " Cloud/Anim");
        if (chapter == null)
        {
            return;
        }

        chapter.GetComponent<Animator>().SetBool("DestroyedNoTransition", !forbid);

        if (!forbid)
        {
            SetFogScale();
        }
    }
    
    /// <summary>
    /// Plays the cloud's "Destroyed" animation and pans to its Focus child. It holds for 3 s, pans
    /// back to the previous node over 2 s, and then starts MoveAvatarToNextLevel, about 5 s in
    /// total.
    /// </summary>
    private IEnumerator ShowingChapter(Transform chapter)
    {    
        chapter.GetComponent<Animator>().SetBool("Destroyed", true);
        Transform attraction = chapter.FindChild("Focus");
        FocusToObject(attraction, true, movingTime: 2f);
        yield return new WaitForSeconds(2f);
        yield return new WaitForSeconds(1f);
        FocusToObject(prevLevel.transform, true, 2f);
        yield return new WaitForSeconds(2f);
        StartCoroutine(MoveAvatarToNextLevel());
    }
    /// <summary>
    /// Same 2 s pan, 1 s hold and 2 s return as ShowingChapter, but with no cloud animation and no
    /// follow-up. The caller waits out the time it returned while this runs.
    /// </summary>
    private IEnumerator MoveCamera(Transform chapter)
    {
        Transform attraction = chapter;
        FocusToObject(attraction, true, 2f);
        yield return new WaitForSeconds(2f);
        yield return new WaitForSeconds(1f);
        FocusToObject(prevLevel.transform, true, 2f);
        yield return new WaitForSeconds(2f);
    }

    /// <summary>
    /// Used when a passport opens a gate into the next world. The view and indicator move onto the
    /// forward portal, the indicator jumps in, and approachMapType is set to FirstForth before the
    /// flight so the next map's initial plays the first-arrival sequence.
    /// </summary>
    private IEnumerator FirstFlyToNextMap()
    {
        int nextMapNo = currentMapNo + 1;

        stageScene = LevelSelect.STAGE_WORLD_TRANSITION;
        
        FocusToPosition(ButtonGoForth.transform.position, true, IndicatorMovingTime);        
        AnimationDriver.SetupMovingSprite(
            userIndicator.GetComponent<Transition>(), 
            new Vector3 (ButtonGoForth.transform.localPosition.x, ButtonGoForth.transform.localPosition.y, 350f), 
            IndicatorMovingTime);
        
        yield return new WaitForSeconds(IndicatorMovingTime);
        
        HideUserIndicator();
        
        LevelSelect.approachMapType = LevelSelect.ApproachMapType.FirstForth;
        StartCoroutine(FlyToNextMap(nextMapNo));
    }

    /// <summary>
    /// Hides the GUI and waits for the portal's fly-out animation before loading the target map.
    /// Forth is set only when FirstForth was not already chosen, so a first arrival keeps its own
    /// sequence.
    /// </summary>
    private IEnumerator FlyToNextMap(int targetMapNo)
    {
        stageScene = STAGE_WORLD_TRANSITION;

        MapGUI.SetShowGUI(false);
        yield return StartCoroutine(ButtonGoForth.PlayFlyOutAnimation());
        
        if (LevelSelect.approachMapType != LevelSelect.ApproachMapType.FirstForth)
            LevelSelect.approachMapType = LevelSelect.ApproachMapType.Forth;
        
        SceneManager.inst.LoadScene("LevelSelect" + targetMapNo, false, false);
    }

    private IEnumerator FlyBackToPreviuosMap(int targetMapNo)
    {
        stageScene = STAGE_WORLD_TRANSITION;

        MapGUI.SetShowGUI(false);
        yield return StartCoroutine(ButtonGoBack.PlayFlyOutAnimation());
        LevelSelect.approachMapType = LevelSelect.ApproachMapType.Back;
        SceneManager.inst.LoadScene("LevelSelect" + targetMapNo, false, false);
    }

    /// <summary>
    /// Runs the normal fly-in without returning to STAGE_NORMAL. It then places the indicator on
    /// the back portal, shows it, and after 1 s walks the avatar to the newly unlocked node.
    /// </summary>
    private IEnumerator FirstFlyInFromPreviousMap()
    {
        yield return StartCoroutine(FlyInFromPreviousMap(false));

        userIndicator.position = ButtonGoBack.transform.position;
        ShowUserIndicator();

        yield return new WaitForSeconds(1f);

        stageScene = STAGE_UNLOCKING_CHAPTER;
        
        StartCoroutine(MoveAvatarToNextLevel());
    }

    /// <summary>
    /// Focuses the back portal, waits for its fly-in animation, shows the GUI and resets
    /// approachMapType to None so a later plain entry is not taken for a transition.
    /// </summary>
    private IEnumerator FlyInFromPreviousMap(bool isPlayableAfterFinish = true)
    {
        FocusToObject(ButtonGoBack.transform, false, 2f);
        yield return StartCoroutine(ButtonGoBack.PlayFlyInAnimation());
        MapGUI.SetShowGUI(true);
        LevelSelect.approachMapType = LevelSelect.ApproachMapType.None;
        
        if (isPlayableAfterFinish)
            stageScene = STAGE_NORMAL;
        AudioManager.inst.PlaySound(SFXSource.LEVEL_SELECT_PLANET_LAND);
    }

    private IEnumerator FlyInFromNextMap()
    {
        FocusToObject(ButtonGoForth.transform, false, 2f);
        yield return StartCoroutine(ButtonGoForth.PlayFlyInAnimation());
        MapGUI.SetShowGUI(true);
        LevelSelect.approachMapType = LevelSelect.ApproachMapType.None;
        stageScene = STAGE_NORMAL;
        AudioManager.inst.PlaySound(SFXSource.LEVEL_SELECT_PLANET_LAND);
    }
    
    /// <summary>
    /// Vertical distance between the current view and where FocusToPosition would centre this node,
    /// before clamping. It is 0 when the node is already centred.
    /// </summary>
    public float GetCameraDistanceFromLevel(int level)
    {
        return Mathf.Abs(transform.position.y - (findNodeButton(level).transform.position.y - halfScreen.y * Main.APP_SCALE));
    }
    
    private void FocusToObject(Transform target, bool doAnimation = false, float movingTime = 2f)
    {
        FocusToPosition(target.position, doAnimation, movingTime);
    }

    /// <summary>
    /// The x position always comes from the frame, so only y follows the target. newY is the target
    /// minus half a screen, clamped to between MapFrame.Bottom and Top minus the screen height.
    /// Example: a target at 2000 on a 1280-tall screen gives 1360. With Bottom 0 and Top 4000, the
    /// allowed range is 0 to 2720, so 1360 stays.
    /// </summary>
    private void FocusToPosition(Vector3 position, bool doAnimation = false, float movingTime = 2f)
    {
        float newX = MapFrame.transform.position.x - halfScreen.x * Main.APP_SCALE;

        float newY = position.y - halfScreen.y * Main.APP_SCALE;
        if (newY < MapFrame.Bottom)
        {
            newY = MapFrame.Bottom;
        }
        else if (newY > MapFrame.Top - Screen.height)
        {
            newY = MapFrame.Top - Screen.height;
        }

        Vector3 focusedPos = new Vector3(newX, newY, transform.position.z);
        
        if (doAnimation)
        {
            StartCoroutine(AnimateFocus(focusedPos, movingTime));
        }
        else
        {
            SceneManager.inst.SetCameraPosition(focusedPos);
        }
    }

    /// <summary>
    /// Eases x and y with EaseInOutQuad each frame. t is computed before timer advances, so the
    /// first frame sits at the start position and the loop ends one frame after t reaches 1. A
    /// duration of 0 or less jumps to the target in one frame.
    /// </summary>
    private IEnumerator AnimateFocus(Vector3 target, float duration)
    {
        float timer = 0f;
        Vector3 _start = transform.position;
        float t = 0f;
        while (t < 1f)
        {
            t = duration > 0f ? timer / duration : 1f;		
            SceneManager.inst.SetCameraPosition(new Vector3(
                MathUtils.EaseInOutQuad(_start.x, target.x, t),
                MathUtils.EaseInOutQuad(_start.y, target.y, t),
                target.z));
            timer += Time.deltaTime;
            yield return null;
        }
    }

    /// <summary>
    /// Returns false without changes when the gate cannot be passed. Otherwise it clears the lotto
    /// and unlocks the level after the gate. A level on this map reveals its chapter cloud, with
    /// the gate as prevLevel. A level on another map starts the first flight to the next world.
    /// </summary>
    private bool UnlockNewChapterByPassport(int levelId)
    {
        ChapterData crntChapterData = LevelDataManager.GetChapterData(levelId);
        
        // If the gate cannot be passed here, then return false.
        if (!userDataController.CanPassGate(levelId))
        {
            return false;
        }
        
        userDataController.ClearLotto();  

        // Set the new next level to be unlocked (after the gate).
        int newUnlockedLevelId = userDataController.UnlockNextLevel(levelId);
        AudioManager.inst.PlaySound(SFXSource.GATE_OPEN_PASSPORT);

        // If the new unlocked level stays on the same world/map, then unlock chapter via cloud stuffs.
        // Otherwise, this becomes a world transition sequence.
        if (LevelDataManager.GetWorldIdByLevelId(newUnlockedLevelId) == currentMapNo)     
        {
            int chapterNo = LevelDataManager.GetChapterNo(newUnlockedLevelId);
            Transform chapter = map.FindChild("Map Obj/Chapter" + chapterNo + " Cloud/Anim");

            prevLevel = findNodeButton(levelId);
            prevLevel.SetStar(true);
            currentLevel = findNodeButton(newUnlockedLevelId);

            unlockingChapter = chapter;
            stageScene = STAGE_UNLOCKING_CHAPTER;
            SetFogScale(chapterNo);
            StartCoroutine(ShowingChapter(unlockingChapter));            
        }
        else
        {
            StartCoroutine(FirstFlyToNextMap());
        }
        return true;
    }

    private void updateUserAvatar()
    {
        if (PPLSDK.IsLoggedIn)
        {
            PPLSDK.SocialHelper.LoadProfilePicture(PPLSDK.SocialUserId, userIndicator.FindChild("Anim").FindChild("Sprite").FindChild("holder"));
        }
    }
    
    /// <summary>
    /// Array.Find returns null when no button has that id. Callers that use the result without a
    /// check expect the id to be on this map.
    /// </summary>
    private ButtonWithStar findNodeButton(int levelId)
    {
        return Array.Find(levelButtons, element => element.NodeId == levelId);
    }

    public int GetLastVisibleLevel()
    {
        return currentChapter.LastLevelId;
    }
    
    public void FlyToLevel(int level, float movingTime)
    {
        ButtonWithStar node = findNodeButton(level);
        FocusToObject(node.transform, true, movingTime: movingTime);
        StartCoroutine(ClickLevelNodeWithDelay(level, movingTime));
    }
    
    /// <summary>
    /// Opens the node after the same delay the camera pan was given, so the walk and popup start
    /// once the view has arrived.
    /// </summary>
    private IEnumerator ClickLevelNodeWithDelay(int level, float delay)
    {
        yield return new WaitForSeconds(delay);
        OnClickLevelNode(findNodeButton(level));
    }

    private List<FriendIndGroup> friendIndGroupList = new List<FriendIndGroup>();

    /// <summary>
    /// Destroys the markers of every existing group, then rebuilds one group per level of this
    /// world that has friends. Each group has at most 3 markers. On the player's own last node, an
    /// invisible "FakeInd" with a 50 by 50 collider fills one of those slots, leaving room for two
    /// friend pictures. Each new group is switched once, so it starts collapsed.
    /// </summary>
    private void renderFriendsProgress(string message = "")
    {
        if (friendIndGroupList != null && friendIndGroupList.Count > 0)
        {
            foreach (FriendIndGroup tempGroup in friendIndGroupList)
            {
                if (tempGroup.FriendIndList != null && tempGroup.FriendIndList.Count > 0)
                {
                    foreach (Transition tmp1 in tempGroup.FriendIndList)
                    {
                        DestroyObject(tmp1.gameObject);
                    }
                    tempGroup.FriendIndList.Clear();
                }
            }
            friendIndGroupList.Clear();
        }
        
        if (PPLSDK.IsLoggedIn)
        {
            int minLevelId = LevelDataManager.GetMinLevelIdByWorldId(currentMapNo);
            int maxLevelId = LevelDataManager.GetMaxLevelIdByWorldId(currentMapNo);                        
            int[] gateLevels = LevelDataManager.GetGateIdsByWorldId(currentMapNo);
            List<FriendProgress> fprogress = FriendProgressHandler.GetInstance().Controller.GetFriendProgress(minLevelId, maxLevelId, gateLevels);
            
            foreach (FriendProgress fp in fprogress)
            {
                if( fp.FriendSocialIds.Length > 0)
                {
                    int chapter = LevelDataManager.GetChapterNo(fp.LevelId);
                    Transform chapterBox = map.FindChild("Chapter" + chapter);
                    
                    if (chapterBox != null)
                    {
                        Transform levelBox = chapterBox.FindChild("Level" + fp.LevelId);
                        FriendIndGroup tmpGroup = new FriendIndGroup();
                        int counter = 0;
                        if( fp.LevelId == userDataController.GetLastUnlockedNodeId())
                        {
                            GameObject fakeFriend = new GameObject("FakeInd");
                            fakeFriend.transform.parent = levelBox;
                            fakeFriend.transform.localPosition = Vector3.zero;
                            fakeFriend.transform.localScale = Vector3.one;
                            BoxCollider2D coll = fakeFriend.AddComponent<BoxCollider2D>();
                            coll.size = new Vector2 (50,50);
                            Transition trans = fakeFriend.AddComponent<Transition>();
                            
                            tmpGroup.FriendIndList.Add(trans);
                            counter ++;
                        }
                        
                        foreach (string friend in fp.FriendSocialIds)
                        {
                            if(counter < 3 )
                            {
                                Transform tmp = Instantiate(FriendIndPrefab, Vector3.zero, Quaternion.identity) as Transform;
                                tmp.parent = levelBox;
                                tmp.localPosition = Vector3.zero;
                                tmp.localScale = FriendIndPrefab.localScale;
                            
                                PPLSDK.SocialHelper.LoadProfilePicture(friend, tmp.FindChild("holder"));
                                tmpGroup.FriendIndList.Add(tmp.GetComponent<Transition>());
                                counter ++;
                            }
                        }
                        
                        tmpGroup.Switch();
                        friendIndGroupList.Add(tmpGroup);
                        
                    }
                }
            }
        }
    }
    /// <summary>
    /// A stack of friend markers on one node. Tapping any marker on release toggles between spread
    /// and stacked layouts.
    /// </summary>
    internal class FriendIndGroup
    {
        public List<Transition> FriendIndList = new List<Transition>();
        private bool isExpanded = true;
        private float gap = 50f;
        /// <summary>
        /// Hits are tested with the ray origin's x and y against each marker's 2D collider, and
        /// only on release.
        /// </summary>
        public bool ProcessInput(bool pressed, bool hold , bool released, Ray ray)
        {
            foreach (Transition item in FriendIndList)
            {
                if (released)
                {
                    if (item.transform.collider2D.OverlapPoint(new Vector2(ray.origin.x,ray.origin.y)))                        
                    {
                        Switch();
                        return true;
                    }
                }
            }
            return false;
        }
        
        /// <summary>
        /// Expanded places the markers at y = 90 + 50 per index, for example 90, 140 and 190.
        /// Collapsed stacks them at 90, 95 and 100. z is set to the index in both cases. Every move
        /// takes 0.3 s.
        /// </summary>
        public void Switch()
        {
            isExpanded = !isExpanded;
            if (isExpanded)
            {
                int counter = 0;
                int baseY = 90;
                
                Vector3 tmp = Vector3.zero;
                foreach (Transition item in FriendIndList)
                {
                    tmp = new Vector3(0f, baseY + (gap * counter), (float)counter);
                    AnimationDriver.SetupMovingSprite(item, tmp, 0.3f);
                    counter++;
                }
            }
            else
            {
                Vector3 start = new Vector3(0, 0, 0);
                int counter = 0;
                foreach (Transition item in FriendIndList)
                {
                    start.y = 90 + counter * 5;
                    start.z = (float)counter;
                    AnimationDriver.SetupMovingSprite(item,start , 0.3f);
                    counter++;
                }
            }
        }
    }

    /// <summary>
    /// Does nothing unless the stored "lastSocialPopupShown" time parses. The popup is then shown 3
    /// s later only if the last unlocked node is above 100 and at least 3 days have passed.
    /// </summary>
    private void checkAndSpawnSocialReengagementPopup()
    {
        string lastPopupExecute = PlayerPrefs.GetString("lastSocialPopupShown", string.Empty);
        DateTime dateTimeLastPopupExecute;
        if (DateTime.TryParse(lastPopupExecute, out dateTimeLastPopupExecute)) 
        {
            double daysAgo = (DateTime.Now - dateTimeLastPopupExecute).TotalDays;
            List<IdleFriend> idleFriendList = IdleFriendManager.GetInstance().Controller.GetIdleFriends(daysAgo);
            int currentLevel = UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId();
            if (currentLevel > 100 && daysAgo >= 3)
            {
                StartCoroutine(delaySpawnSocialReengagementPopup());
            }
        }
    }
    
    private IEnumerator delaySpawnSocialReengagementPopup()
    {
        yield return new WaitForSeconds(3f);
        PopupInSceneManager.inst.SpawnPopup(PopupType.SocialReengagementPopup, string.Empty, null);    
    }
    
    /// <summary>
    /// Shows a ribbon on each node where the logged-in player has received at least one
    /// "five_more_move" gift.
    /// </summary>
    private void drawMoreMoveIndicator()
    {
        if (PPLSDK.IsLoggedIn)
        {
            foreach (ButtonWithStar level in levelButtons)
            {
                int moreMoveAwardedCount = PPLSDK.GiftManager.GetGiftCount("five_more_move", level.NodeId);
                level.SetRibbonShown(moreMoveAwardedCount > 0);
            }
        }
    }

    /// <summary>
    /// -1 means the current chapter. The fog's x scale is set to the value its scaler gives for
    /// that chapter, and its y scale is kept.
    /// </summary>
    private void SetFogScale(int chapterID = -1)
    {
        Transform fog = map.FindChild("Fog");
        float chapterScaleX = fog.GetComponent<LevelSelectFogScaler>().GetScaleXByChapter(chapterID == -1 ? currentChapter.ChapterId : chapterID);
        fog.localScale = new Vector3(chapterScaleX, fog.localScale.y, 1f);
    }

    /// <summary>
    /// Returns false only for a passport unlock request when the last unlocked node is not a gate.
    /// That request resets the gate node's star and, when the gate can be passed, starts the
    /// unlock. All other messages return true.
    /// </summary>
    public override bool MessageReciever(MessageData data)
    {
        if (data.EventType == MessageDataDef.SHOW_GUI_IN_MAP)
        {
            MapGUI.SetShowGUI(true);
        }
        else if (data.EventType == MessageDataDef.HIDE_GUI_IN_MAP)
        {
            MapGUI.SetShowGUI(false);
        }
        else if(data.EventType == MessageDataDef.START_MOVE_AVATAR_AND_UNLOCK_CHAPTER)
        {
            initial(true);
        }
        else if (data.EventType == MessageDataDef.UNLOCK_CHAPTER_VIA_PASSPORT)
        {
            int currentNodeId = userDataController.GetLastUnlockedNodeId();
            if (!UserProgress.IsGateLevel(currentNodeId))
            {
                return false;
            }
            prevLevel = findNodeButton(currentNodeId);
            prevLevel.SetStar(false);
            if (userDataController.CanPassGate(currentNodeId))
            {
                UnlockNewChapterByPassport(currentNodeId);
            }
        }
        else if (data.EventType == MessageDataDef.SETUP_INVENTORY_BUTTON_ON_GUI_IN_MAP)
        {
        }
        else if (data.EventType == MessageDataDef.SETUP_LEADERBOARD_BUTTON_ON_GUI_IN_MAP)
        {
        }
        else if (data.EventType == MessageDataDef.SETUP_FRIENDS_PROGRESS)
        {
            renderFriendsProgress();
            checkAndSpawnSocialReengagementPopup();
        }
        else if (data.EventType == MessageDataDef.SETUP_MORE_MOVE_GIFT_ICON)
        {
            drawMoreMoveIndicator();
        }            
        return true;
    }


    /// <summary>
    /// If no in-scene popup is open and the player's progress is on another world, the selected
    /// level is cleared and the map scene reloads. Otherwise the scene re-initialises in place,
    /// moving the view only when no popup is open, and refreshes the GUI, avatar and friend
    /// markers.
    /// </summary>
    private void onLoginSuccess()
    {
        int mapId = UserProgressHandler.GetInstance().Controller.GetLastUnlocedkWorldId();
        bool isPopupClean = PopupInSceneManager.inst.IsClean();

        if (isPopupClean && mapId != currentMapNo)
        {
            LevelDataManager.ClearSelectedLevleData();
            SceneManager.inst.LoadScene("LevelSelect", false, true);
        }
        else
        {
            if (isPopupClean)
            {
                LevelDataManager.ClearSelectedLevleData();
            }

            initial(isPopupClean);
            MapGUI.Initialize();
            updateUserAvatar();
            renderFriendsProgress();
        }
    }
    
    /// <summary>
    /// Replaces any chests from an earlier run with one chest per entry whose node is on this map.
    /// Each chest is offset, placed at its world z, mirrored with an x scale of -1 unless it faces
    /// right, and tinted.
    /// </summary>
    private void setupGiftChests()
    {
        if (BoosterChests.Count > 0)
        {
            foreach (Transform trf in BoosterChests)
            {
                Destroy(trf.gameObject);
            }
            BoosterChests.Clear();
        }

        List<BoosterChestUtil.BoosterChestData> dataList = BoosterChestUtil.GetDataList();

        foreach (BoosterChestUtil.BoosterChestData data in dataList)
        {
            ButtonWithStar node = Array.Find(levelButtons, (ButtonWithStar btn) => { return btn.NodeId == data.LevelID; });

            if (node != null)
            {
                Transform chest = Instantiate(BoosterChestPrefab) as Transform;
                BoosterChests.Add(chest);
                chest.parent = node.transform;
                chest.localPosition = new Vector3(data.Offset.x, data.Offset.y, 0f);
                chest.position = new Vector3(chest.position.x, chest.position.y, data.ZWorldPos);
                chest.localScale = Vector3.one;
                chest.localRotation = Quaternion.identity;
                Transform chestNodeTrf = chest.FindChild("Anim/Chest");
                int direction = data.ChestDirection == BoosterChestUtil.BoosterChestDirection.Right ? 1 : -1;
                chestNodeTrf.localScale = new Vector3(chestNodeTrf.localScale.x * direction, chestNodeTrf.localScale.y, 1f);
                chestNodeTrf.FindChild("ChestNorm").GetComponent<SpriteRenderer>().color = new Color(data.TintColor.x,data.TintColor.y,data.TintColor.z);
                
                chest.GetComponent<BoosterChest>().SetupSprite(data.RewardId,200);

                node.BoosterChestAnim = chest.FindChild("Anim").GetComponent<Animator>();
                //set the chest anim to the latest state based on user progress
                if (userDataController.GetLastUnlockedNodeId(true) > data.LevelID)
                {
                    //the user passed this node
                    node.BoosterChestAnim.SetTrigger("Opened");
                }
                else if (userDataController.GetLastUnlockedNodeId(true) == data.LevelID && !UserItemHandler.GetInstance().Controller.IsJustPassLevel)
                {
                    //the use just reach the node, not play the chest unlock anim yet
                    node.BoosterChestAnim.SetTrigger("Opened");
                }
            }
        }
    }

    /// <summary>
    /// The event icon is shown once the last unlocked node reaches Main.START_CAMPAIGN_LV and the
    /// "Holloween" campaign is active. It is hidden otherwise.
    /// </summary>
    private void initHolidayEventSystem()
    {
        if (MapGUI == null) return;
        int targetLevelCondition = UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId();
        if ( targetLevelCondition >= Main.START_CAMPAIGN_LV && Main.inst.HolidayEventtRewardManager.IsCampaignActive("Holloween") )
        {
            MapGUI.ShowHolloweenEventIcon(true);
        }
        else//campaign is offline
        {
            MapGUI.ShowHolloweenEventIcon(false);
        }
    }

    /// <summary>
    /// Acts on messages only when the map is in STAGE_NORMAL and the scene manager is idle, but
    /// clears them in every stage. A message that arrives during a sequence is dropped.
    /// </summary>
    private void CheckSceneStateMessage()
    {
        List<MessageData> msgDataList = SceneStateManager.GetMessageDataListFromDestination((int)SceneStateManager.SceneStateType.AdventureScene);
        if (msgDataList != null && msgDataList.Count > 0)
        {
            if (stageScene == STAGE_NORMAL && SceneManager.inst.state == SceneManager.ScenceState.Normal)
            {
                foreach (MessageData msgData in msgDataList)
                {
                    if (msgData.EventType == MessageDataDef.GO_TO_WELCOME_SCENE)
                    {
                        if (SceneManager.inst != null && !SceneManager.inst.IsFading())
                        {
                            SceneManager.inst.LoadScene("WelcomeScreen", false, true);
                            SceneStateManager.ResetSceneState();
                        }
                    }
                    else if(msgData.EventType == MessageDataDef.GO_TO_OPTION_SCENE)
                    {
                        MapGUI.SetShowGUI(false);
                        PopupInSceneManager.inst.SpawnSpecialPopup("OptionPopup", string.Empty, null);
                    }
                    else if(msgData.EventType == MessageDataDef.EXIT_CONFIRNAMTION_POPUPS)
                    {
                        // The handler is registered just before the native alert is shown. Both
                        // the OK and Cancel paths unregister it.
                        EtceteraAndroidManager.alertButtonClickedEvent += onEtceteraExitOkCancelPressed;
                        EtceteraAndroid.showAlert("Warning","Do you want to exit the game?","OK","Cancel");
                    }
                }
            }
            SceneStateManager.ClearMessageDataFromDestination((int)SceneStateManager.SceneStateType.AdventureScene);
        }
    }

    /// <summary>
    /// Compares case-insensitively with "ok". On OK it stops all coroutines, starts the local
    /// notifications and quits the app.
    /// </summary>
    private void onEtceteraExitOkCancelPressed(string msg)
    {
        if (msg.ToLowerInvariant() == "ok")
        {            
            StopAllCoroutines();
            
            LocalNotificationSlim.StartNotification();
            Application.Quit();
            System.Diagnostics.Process.GetCurrentProcess().Kill();
            EtceteraAndroidManager.alertButtonClickedEvent -= onEtceteraExitOkCancelPressed;
        }
        else
        {
            EtceteraAndroidManager.alertButtonClickedEvent -= onEtceteraExitOkCancelPressed;
        }
    }

    /// <summary>
    /// Adds up the friend social ids on all nodes from 1 to the current node. friendsLeftBehind is
    /// the full friend list count minus that sum; for example, 40 friends with 25 counted gives 15.
    /// </summary>
    private void setupAnalyticDataForPassFriend(int amountOfFriendFromPreviousLV)
    {
        List<FriendProgress> friendProgList = FriendProgressHandler.GetInstance().Controller.GetFriendProgress(1, currentLevel.NodeId, null);
        int fbAmountFriends = 0;
        int friendsLeftBehind = 0;
        int lifeTimeLeftBehind = CollectiveManager.CountCollectionDataById("CDID0084", null);
        int mobileAmountFriends = PPLSDK.FriendStore.GetFriendList().Count;


        for (int i = 0; i < friendProgList.Count; i++ )
        {
            fbAmountFriends += friendProgList[i].FriendSocialIds.Count();
        }
        
        friendsLeftBehind = mobileAmountFriends - fbAmountFriends;
        sendPassFriendAnalytic(amountOfFriendFromPreviousLV, fbAmountFriends, lifeTimeLeftBehind, friendsLeftBehind);
    }

    /// <summary>
    /// Passes the values to GotAhead, putting the lifetime count before the per-level total.
    /// </summary>
    private void sendPassFriendAnalytic(int amountOfFriendsFromPrevious, int amountFriendsLeftBehind, int lifeTimeLeftBehind,int friendsAhead)
    {
        AnalyticsHelper.getInstance().GotAhead(amountOfFriendsFromPrevious, lifeTimeLeftBehind, amountFriendsLeftBehind, friendsAhead);
    }
}
