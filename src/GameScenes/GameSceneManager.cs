/*
 * Runs one match-3 level scene. Awake reads the selected level and user progress, Start finds the
 * GUI and board children, and Init loads the board, records start-of-level analytics and starts
 * the intro that ends in SetShowGUI(true). Each frame, Update advances the board only while
 * IsRunning and the finished intro are both set, and checks time-bomb, loss and win conditions. It
 * then routes touch input through popups, tutorial and GUI before it reaches the board, and drains
 * the scene and tutorial message queues. The end of play is a Win or Lose message addressed to
 * GAMESCENE_MANAGER, which MessageReciever turns into rewards, analytics and result or offer
 * popups, while Pause and Resume toggle IsRunning together with the item highlight timers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameScenes.Utils.Board;
using System;
using static Analytics;
using UnityEngine.Events;

namespace GameScenes{
	/// <summary>
	/// The static members are shared by every instance, so the static properties below report the
	/// board that the most recent Start assigned.
	/// </summary>
	public class GameSceneManager:BaseScene {
        /// <summary>
        /// Seconds SetShowGUI waits after starting the boss-level cube entering animation, before
        /// it marks the brief finished.
        /// </summary>
        private const float DELAY_PLAY_CUBES_SCARING = 1f; //1s
        
        /// <summary>
        /// Seconds of counting between gizmo highlight plays. The stick uses a 10 s interval, so
        /// with both running the stick plays at 10, 20 and 30 s and the gizmo at 15 and 30 s.
        /// </summary>
        private const float INTERVALTIME_FOR_GIZMO_HIGHTLIGHT = 15f;
        private const float INTERVALTIME_FOR_STICK_HIGHTLIGHT = 10f;

        private const int MAX_ITEMSLOT = 7;

        /// <summary>
        /// Invoked by SetShowGUI(true) after the intro and any level tutorial start, once the brief
        /// is marked finished.
        /// </summary>
        public UnityEvent OnEnterGameSceneEvent;

        /// <summary>
        /// Both counters advance only while startCountHightLightGizmo is set, and both are zeroed
        /// each time it is changed.
        /// </summary>
        private float timeCountForHighLightGizmo = 0.0f;
        private float timeCountForHighLightStick = 0.0f;

        private bool startCountHightLightGizmo= false;

        /// <summary>
        /// Registers this instance in the static inst field as soon as the object is constructed.
        /// </summary>
        public GameSceneManager() {
            inst = this;
        }

        /// <summary>
        /// Score and the other static properties below read the static boardManager, which Start
        /// assigns; reading them before that dereferences null.
        /// </summary>
        public  static int Score {
            get {
                return boardManager.Score;
            }
        }

        public static float PercentComplete {
            get {
                return boardManager.GetPercentageOfCompletion();
            }
        }
        
        /// <summary>
        /// Set from the user's stored high score for the level in Awake and again in Init;
        /// summaryQuiteGameAnalytic treats 0 as no earlier win.
        /// </summary>
        public static int CurrentHiScore { get; private set ; }
		
		public Transform[] BackgroundPrefabs;

        public static List<int> GameTarget {
            get {
                return boardManager.GameTarget;
            }
        }
		public static int JellyCount{
			get{
				return boardManager.JellyCount;	
			}
		}
		
		public static int JellyMaxCount{
			get{
				return boardManager.JellyMaxCount;	
			}
		}

        /// <summary>
        /// Moves or seconds left, depending on the level's constraint type. updateBoardManager
        /// truncates it to int, so 0.9 s of time left already counts as spent.
        /// </summary>
        public static float GameConstraint {
            get {
                return boardManager.GameConstraint;
            }
        }

        /// <summary>
        /// Gates board updates and board input. Pause clears it; Resume, StartGame and
        /// AddMovesFromFailConfirmation set it.
        /// </summary>
        public static bool IsRunning { get; private set; }

        public static BoardManager CurrentBoardManager {
            get {
                return boardManager;
            }
        }

        /// <summary>
        /// When set, a drag that moves past SWIPE_THRESHOLD pixels is reduced to one step in its
        /// dominant direction. The GoldIdol start booster turns it off for the level.
        /// </summary>
        public bool SmartSwipe = true;
        private const float SWIPE_THRESHOLD_FACTOR = 0.1f;
        /// <summary>
        /// In pixels. Awake recomputes it as 10% of the screen dpi when SmartSwipe is on: dpi 440
        /// gives 44, and an unknown dpi of 0 uses 306, giving 30.
        /// </summary>
        private int SWIPE_THRESHOLD = 30;

        public TALLANOR.HeartMainPanel HeartPanel;
        public TALLANOR.Button2D GoldButton;

        public static GUIManager mGUIManager = null;

        public static BoardManager boardManager;

        public static GameSceneManager inst;

        // Addresses and events some popups use for the game screen: the info popup has closed, play goes on.
        public enum SceneState { Null = 0 }
        public enum EventTypeGame { CloseInforPopup = (int)GameSceneEventType.Resume }
	
        public TextCtrl GoldTextTop;

		public TextCtrl StarCountTop;

		/// <summary>
		/// StartGame sets OnTutorial and isShowTutorial for tutorial levels; Resume clears
		/// OnTutorial.
		/// </summary>
		public bool OnTutorial = false;
		public bool IsTriggerBonusTime = false;
		
        private UserProgressController userDataController;
		
		/// <summary>
		/// The intro flyer popup spawned by FlyBoard. SetShowGUI waits for it to finish destroying
		/// before play can begin.
		/// </summary>
		private BasePopup flyingPopup;

        public TALRORALevelData CurrentLevelData { get; private set; }
        private bool GUIShowing = false;

        /// <summary>
        /// Moves through Start, LoadLevel, Play, Pause, Win and Lose. Resume shows the goal
        /// reminder only when it finds Pause here.
        /// </summary>
        public GameSceneState GameSceneCurrentState { get; set; }

        /// <summary>
        /// Number of fail packages bought this level. It is used as the price index into the offer
        /// price lists and is reset by LoadLevel.
        /// </summary>
        public int FailPackageBoughtCount { get; private set; }

        public void IncrementFailPackageBoughtCount() {
            FailPackageBoughtCount++;
        }

        public void ResetFailPackageBoughtCount() {
            FailPackageBoughtCount = 0;
        }

        //Helper for Updating Board
        private float FinalDelay =0;
        /// <summary>
        /// FinalDelay counts up toward BonusDelay in processEndGameBonus, and a value of 0 marks
        /// that the end-game bonus has not started. BonusDelay becomes 5 on boss levels and stays
        /// there.
        /// </summary>
        private float BonusDelay = 2;
        /// <summary>
        /// Seconds accumulated in tryEndGame before EndGame may fire. It is reset whenever more
        /// moves or time are added.
        /// </summary>
        private float EndGameDelay=0;

        /// <summary>
        /// True from a press that hit a tile until the next release, or until a move-limit overflow
        /// forces the drag to end.
        /// </summary>
        private bool pressedTile=false;
        
        private bool isStartGameBooster = false;
        /// <summary>
        /// Stays false until SetShowGUI(true) has played the intro, so updateBoardManager does
        /// nothing during the brief.
        /// </summary>
        private bool isFinishBrief = false;
        private bool isShowTutorial=false;

        /// <summary>
        /// Filled in Init from the booster manager, then used and cleared by
        /// spawnStartGameBoosterIntoBoard.
        /// </summary>
        private List<BoosterTypeDef> startGameBoosterList;
        
        private bool isTutorialDone = false;

        /// <summary>
        /// Screen position captured on each tile press; the swipe direction is measured from here
        /// for as long as the drag lasts.
        /// </summary>
        protected Vector2 swipeStartPoint;
        
		/// <summary>
		/// Finds the GUIManager and GameScreenElements children by name, so those child objects
		/// must exist. The static mGUIManager and boardManager set here are used by almost every
		/// other method. Input axes are reset on both sides of disabling multi-touch, which clears
		/// any held input state.
		/// </summary>
		public override void Start () {
			base.Start ();
            mGUIManager = transform.FindChild("GUIManager").GetComponent<GUIManager>();
            boardManager=transform.FindChild("GameScreenElements").GetComponent<BoardManager>();

            SubscribeGoldChangedEvent();
            updateGoldText();

            SceneStateManager.SetCurrentSceneState(SceneStateManager.SceneStateType.GamePlayScene);

            Input.ResetInputAxes();
            Debug.LogWarning("GameSceneManager.Start() : ResetInput");
            Input.multiTouchEnabled = false;
            Input.ResetInputAxes();

            isFinishBrief = false;
            GameSceneCurrentState = GameSceneState.Start;
            IsTriggerBonusTime = false;

            TutorialEventManager.Instance.BindGameSceneManagerEvents();
		}

        /// <summary>
        /// Static and only ever set in this class, so the first-action analytics event fires once
        /// per run of the app rather than once per level.
        /// </summary>
        private static bool isActivedSinceGameStated = false;
		
		private void setUpBackground(string name){
			// First throws InvalidOperationException when no prefab has the level's background
			// name. The copy is placed at the screen centre converted by Main.APP_SCALE, at depth
			// 900, and then ExpandBG lays it out.
			Transform selectedBackground = BackgroundPrefabs.First(m => m.name == name);
			Vector3 BGPosition = new Vector3(Screen.width / 2 / Main.APP_SCALE, Screen.height / 2 / Main.APP_SCALE, 900);
			Transform bg = Instantiate(selectedBackground) as Transform;
			bg.transform.parent = this.transform;
			bg.transform.position = BGPosition;
			bg.GetComponent<ExpandBG>().UpdateLayout();
		}

		/// <summary>
		/// The order matters. The start analytics snapshot reads the equipped items before play
		/// changes them, LoadLevel clears and rebuilds the board, and FinishBriefTutorial starts
		/// the intro coroutine. isFinishBrief is cleared again after that call, so board updates
		/// stay blocked until SetShowGUI(true) completes.
		/// </summary>
		public override void Init () {
            Input.ResetInputAxes();
            Debug.LogWarning("GameSceneManager.Init() : ResetInput");

            defineLevelStartAnalyticDetail();
            LoadLevel();
            FinishBriefTutorial();
            isFinishBrief = false;
            CurrentHiScore = userDataController.GetLevelHighScore(CurrentLevelData.id);
            // Score and the end-game wait are zeroed for the new attempt.
            boardManager.Score = 0;
            EndGameDelay = 0;

            // Stored here for spawnStartGameBoosterIntoBoard, which runs later, when the tutorial
            // queue emits StartSpawnBriefBooster.
            startGameBoosterList = BoosterManager.inst.GetStartGameBooster();

            boardManager.ScanBoardForObjectiveTile();

            GUIManager.inst.ShowBoosterIcon();
            GUIManager.inst.SetupDisplayTargetPanelNumber();
            setUpBackground(CurrentLevelData.backgroundName);
            
            // StarCountTop is optional. When present it shows the user's total stars as x followed
            // by the count, for example x42.
            if (StarCountTop != null) {
                StarCountTop.Text = "x" + CollectiveManager.GetTotalUserStars();
            }
        }

        /// <summary>
        /// Only schedules the intro: FlyBoard spawns the flyer popup half a second later.
        /// </summary>
        public void FinishBriefTutorial() {
            StartCoroutine(FlyBoard());
        }

        /// <summary>
        /// The show branch runs only when the GUI is hidden, and it starts the show coroutine after
        /// 0.5 s. Every other call, including show while already shown, clears GUIShowing and hides
        /// at once.
        /// </summary>
        public void SetShowGUI(bool show) {
            if (show && !GUIShowing) {
                GUIShowing = true;
                StartCoroutine(SetShowGUI(true, 0.5f));
            }
            else {
                GUIShowing = false;
                StartCoroutine(SetShowGUI(false, 0));
            }
        }
		
		/// <summary>
		/// The show path is a sequence that play depends on. It slides the side bar in, lets the
		/// character enter, waits for the intro flyer popup, and plays the cube animation on boss
		/// levels. It then marks the brief finished so updateBoardManager may run, and only after
		/// that starts any level tutorial and shows the goal reminder. The hide path only hides the
		/// GUI and plays the slide-out.
		/// </summary>
		public IEnumerator SetShowGUI(bool show, float delay){
            yield return new WaitForSeconds(delay);
            if (show){
                mGUIManager.SetShowGUI(show);
                transform.FindChild("GameScreenElements").animation.Play("BARRight-In");

                // Polls once per frame until the slide-in animation stops; the board character
                // enters only after that.
                while (transform.FindChild("GameScreenElements").animation.IsPlaying("BARRight-In")) {
                    yield return null;
                }

                boardManager.TriggerEnteringCharacter();

                // When flyingPopup is still null, for example because FlyBoard has not spawned it
                // yet, this wait is skipped.
                while (flyingPopup != null && !flyingPopup.IsFinishedDestroy()) {
                    yield return null;
                }

                flyingPopup = null;

                if (CurrentLevelData.objective == TALRORALevelData.OBJECTIVE.DefeatBoss) {
                    boardManager.TriggerEnteringAnimAllCubes();
                    yield return new WaitForSeconds(DELAY_PLAY_CUBES_SCARING);
                }

                isFinishBrief = true;
                // Starts a tutorial named Level followed by the id and GamePlay, for example
                // Level12GamePlay, with Resume as its callback. When StartTutorial returns false
                // and the scene is still gameplay, Resume is called directly instead.
                if(isShowTutorial){
                    boardManager.SetparentGlobalPositionToBoardData();
                    if (!TutorialManager.inst.StartTutorial("Level" + CurrentLevelData.id + "GamePlay", boardManager.GetCurrentBoardData(), Resume) && SceneStateManager.CurrentScene == SceneStateManager.SceneStateType.GamePlayScene)
						Resume();
            		isShowTutorial=false;
                }
                OnEnterGameSceneEvent.Invoke();

                GUIManager.inst.SetupDisplayTargetPanelNumber();

                SetShowGoalReminder();
                SetEnableTimeCountForItemPanelHighlight(true);
            }else{
                mGUIManager.SetShowGUI(show);
                transform.FindChild("GameScreenElements").animation.Play("BARRight-Out");
            }
            if(isStartGameBooster==false){
                isStartGameBooster=true;
            }
            
        }
		
		/// <summary>
		/// Waits half a second, then spawns the intro flyer popup and keeps it in flyingPopup for
		/// SetShowGUI to wait on.
		/// </summary>
		IEnumerator FlyBoard(){
			yield return new WaitForSeconds (0.5f);
			flyingPopup = PopupInSceneManager.inst.SpawnPopup (PopupType.IntroFlyerPopup, string.Empty, null);
		}
		
		/// <summary>
		/// Clears the targets and board data before checking CurrentLevelData, so a null level
		/// leaves an empty board and returns false. Otherwise it loads the named board and its move
		/// budget, applies an optional gift of five extra moves and refreshes the move gauge. For
		/// target-based objectives it then adds one zero counter to GameTarget for each entry of
		/// targetNumber; other objectives return true with GameTarget empty.
		/// </summary>
		public bool LoadLevel(){
			AudioManager.inst.FadeOutAndPlayLoopedBGMWithIntro(BGM.GAMEPLAY_INTRO, BGM.GAMEPLAY_LOOP);
            boardManager.GameTarget.Clear();
            boardManager.ClearAllBoardData();
			
            GameSceneCurrentState = GameSceneState.LoadLevel;
            IsTriggerBonusTime = false;
			if (CurrentLevelData == null){
				return false;
			}
            ResetFailPackageBoughtCount();

            boardManager.LoadBoardData(CurrentLevelData.boardName);
            boardManager.SetTotalMovesAvailable(CurrentLevelData.objConfig);
			
			TutorialEventManager.Instance.ResetEnableInGameTutorial();
			
			// There is no break here, so when several rechargeable items report IsEquipped, the
			// icon of the last one is kept.
			foreach(var item in InventoryManager.Instance.PlayerInventory.RechargableItems()){
				if(!item.IsEquipped) continue;
                CurrentEquipStick = item.IconSprite;
            }

            UpdateEquipGizmoStatus();
			
			var countEquipedGizmoAndStick = CollectiveManager.CountCollectionDataById("CDID0062", null);
			var countUseGizmoAndStick = CollectiveManager.CountCollectionDataById("CDID0063", null);
			
			// Each flag becomes true when its collection count is nonzero.
			IsAlreadyUseStick = (countEquipedGizmoAndStick == 0) ? false : true;
			IsAlreadyUseGizmo = (countUseGizmoAndStick == 0) ? false : true;

			// The gift is used only for a logged-in player, and it adds 5 to GameConstraint when
			// UseGift returns true.
			if(PPLSDK.IsLoggedIn){
				bool giftWhenPlayPlusFiveMove = PPLSDK.GiftManager.UseGift("five_more_move",CurrentLevelData.id);
				if(giftWhenPlayPlusFiveMove){
					boardManager.GameConstraint+=5;
				}
			}
            mGUIManager.DisplayMoveCountInGuage1();
			
			if(CurrentLevelData.objective!=TALRORALevelData.OBJECTIVE.DropToBottom && CurrentLevelData.objective!=TALRORALevelData.OBJECTIVE.DestroyCube && CurrentLevelData.objective!=TALRORALevelData.OBJECTIVE.DefeatBoss && CurrentLevelData.objective!=TALRORALevelData.OBJECTIVE.Multiple){
				return true;
			}
			
			for (int i=0; i<CurrentLevelData.targetNumber.Count; i++) {
				boardManager.GameTarget.Add(0);
			}
			return true;
		}
		
		/// <summary>
		/// Stops the gold listener and releases the board's pool; OnDestroy also unsubscribes.
		/// </summary>
		public override void Destroy () {
			UnsubscribeGoldChangedEvent();
			boardManager.DestroyPool();
		}
		
        /// <summary>
        /// Unity runs Awake before Start, so the level data, the user progress controller and the
        /// swipe threshold are ready before Start uses them.
        /// </summary>
        void Awake()
        {
            if (SmartSwipe) {
                SWIPE_THRESHOLD = (int)(SWIPE_THRESHOLD_FACTOR * (Screen.dpi == 0 ? 306 : Screen.dpi));
            }

            // The cast requires the selected level data to be a TALRORALevelData; any other type
            // throws InvalidCastException.
            CurrentLevelData = (TALRORALevelData)LevelDataManager.GetSelectedLevelData();
            userDataController = UserProgressHandler.GetInstance().Controller;
            
            Input.multiTouchEnabled = false;
            IsRunning = false;
            BoardSymbolUtil.InitialBoardSymbolData();
            CurrentHiScore = userDataController.GetLevelHighScore(CurrentLevelData.id);
        }
		
		/// <summary>
		/// Levels the user has no stars on, or every level when TutorialManager.IsAlwaysShow is
		/// set, defer running. In that case isShowTutorial makes SetShowGUI start the level
		/// tutorial, whose callback resumes. Otherwise the game resumes now. FinalDelay is zeroed
		/// so the end-game bonus starts afresh.
		/// </summary>
		public void StartGame(){
            SceneStateManager.SetCurrentSceneState(SceneStateManager.SceneStateType.GamePlayScene);

            if(TutorialManager.IsAlwaysShow||CollectiveManager.GetLevelStar(CurrentLevelData.id)==0){
				OnTutorial = true;
				isShowTutorial=true;
			}else if(SceneStateManager.CurrentScene == SceneStateManager.SceneStateType.GamePlayScene){
				Resume();	
			}else{
				IsRunning = true;
				GameSceneCurrentState = GameSceneState.Play;
			}
			FinalDelay = 0;
		}
		
		/// <summary>
		/// Stops board updates and board input and halts the highlight timers. The state becomes
		/// Pause, so the next Resume shows the goal reminder.
		/// </summary>
		public void Pause(){
			IsRunning = false;
            GameSceneCurrentState = GameSceneState.Pause;
            SetEnableTimeCountForItemPanelHighlight(false);
		}

        /// <summary>
        /// Polls once per frame until the popup manager allows the given popup type, then calls
        /// Resume, which makes its own check against OptionPopup.
        /// </summary>
        public IEnumerator WaitForResumeBoardGame(string popupType) {
            while (!PopupInSceneManager.inst.CheckIsGameCanPause(popupType)) {
                yield return 0;
            }
            Resume();
        }
		
		/// <summary>
		/// Returns without any change while the popup manager reports the option popup case as
		/// blocking. WaitForResumeBoardGame is the path that retries by polling.
		/// </summary>
		public void Resume(){
            Debug.LogWarning("GameSceneManager:Resume START");
            if (!PopupInSceneManager.inst.CheckIsGameCanPause(PopupType.OptionPopup))
                return;

            OnTutorial = false;
			IsRunning = true;
			AudioManager.inst.StartFadeInBGM();
            Debug.LogWarning("GameSceneManager:Resume ");
            Debug.LogWarning("Current GameSceneState : " + GameSceneCurrentState );
            // Only a resume from Pause resets the reminder type count and shows the goal reminder;
            // a resume from any other state skips both.
            if (GameSceneCurrentState == GameSceneState.Pause) {
                Debug.LogWarning("GameSceneManager:Resume : SetShowGoalReminder ");
                GoalRemindingUtil.ResetShowGoalRemindingTypeCount();
                SetShowGoalReminder();
            }
            GameSceneCurrentState = GameSceneState.Play;
            SetEnableTimeCountForItemPanelHighlight(true);
		}

        /// <summary>
        /// True for every objective except ReachScore. For ReachScore it is true once Score reaches
        /// scoreTarget[0], the one-star mark.
        /// </summary>
        private bool isPassScoreRequirement() {
            if (CurrentLevelData.objective != TALRORALevelData.OBJECTIVE.ReachScore || boardManager.Score >= CurrentLevelData.scoreTarget[0])
                return true;
            return false;
        }

        /// <summary>
        /// Per-frame order: board logic and end checks come first, then the highlight timers, then
        /// input, then the scene and tutorial message queues.
        /// </summary>
        public override void Update () {
            base.Update();
            updateBoardManager();
            updateHightLightTimeForItem();

            bool isGameInputActive = ProcessInput();

            //Send action event of dragging after game had stated upon on checking active state every frame
            if(isGameInputActive && !isActivedSinceGameStated) {
                AnalyticsHelper.getInstance().FirstAction();
                isActivedSinceGameStated = true;
            }

            CheckSceneStateMessage();
            checkTutorialMessage();
		}

        /// <summary>
        /// Runs only while playing and after the brief, and only on frames where
        /// boardManager.UpdateData() returns true. It then picks an end path: time-bomb loss,
        /// ReachScore out of constraint, constraint spent without a win, or the normal win check.
        /// Each path may take many frames, because the helpers below return early while they wait.
        /// </summary>
        private void updateBoardManager() {
            if (!IsRunning || !isFinishBrief) {
                return;
            }

            if (!boardManager.UpdateData()) {
                return;
            }

            // A time bomb that has counted down to 0 goes off once the board has settled, and the
            // level is lost.
            if (CubeManager.inst.IsTimeBombRunOut() && !WinConditionChecker(true)) {
                Pause();
                MessageData msgData = new MessageData();
                msgData.To = MessageDefinition.GAMESCENE_MANAGER;
                msgData.EventType = (int)GameSceneEventType.AllTimeBombsTrigger;
                SceneManager.inst.PushMessageData(msgData);
                return;
            }

            bool passedScoreRequirement = isPassScoreRequirement();
            // Truncated to int, so a time limit with 0.4 s left already counts as spent.
            bool isConstraintSpent = (int)GameConstraint == 0;

            // ReachScore levels end only here. WinConditionChecker(true) always returns false for
            // ReachScore, so checkEndGame never gets past its first check for them.
            if (isConstraintSpent && CurrentLevelData.objective == TALRORALevelData.OBJECTIVE.ReachScore) {
                updateReachScoreGameOver(passedScoreRequirement);
                return;
            }

            // Out of moves or time without meeting the objective: go straight to the end-game
            // wait. It reports a loss unless WinConditionChecker(false) and the score check pass
            // by the time the wait is over.
            if (isConstraintSpent && !WinConditionChecker(true)) {
                tryEndGame(passedScoreRequirement);
                return;
            }

            checkEndGame(passedScoreRequirement);
        }

        /// <summary>
        /// Each guard returns early so the check repeats next frame. In order: the objective is
        /// met, the end-game delay is over, cubes are done falling, collect effects are done, and
        /// the bonus sequence has finished.
        /// </summary>
        private void checkEndGame(bool passedScoreRequirement) {
            if (!WinConditionChecker(true))
                return;

            if (boardManager.IsWaitingForEndGameDelay())
                return;

            if (boardManager.IsWaitingForCubeFall())
                return;

            if (boardManager.IsWaitingForColectFx())
                return;

            if (!processEndGameBonus())
                return;

            tryEndGame(passedScoreRequirement);
        }

        /// <summary>
        /// Returns false while the bonus is still playing and true once it is done. On first entry,
        /// with FinalDelay at 0, it triggers the board's end game and stops the level stats count.
        /// Boss levels then wait 5 s for the winning animation, levels with moves or time left wait
        /// BonusDelay (2 s), and levels with nothing left skip the wait by jumping FinalDelay to
        /// BonusDelay. After the wait, the board's bonus sequence and, if constraint remains, move
        /// compensation must both report done.
        /// </summary>
        private bool processEndGameBonus() {
            // Runs on every call, not only the first, so double score and double collect stay
            // cleared while the bonus plays.
            boardManager.ClearDoubleScoreAndDoubleCollect();

            //Execute Once at the beginning
            if (FinalDelay == 0) {
                boardManager.TriggerEndGame(true);
                LevelStatUtil.StopCount();

                if (CurrentLevelData.objective == TALRORALevelData.OBJECTIVE.DefeatBoss) {
                    StartCoroutine(boardManager.TriggerWinningAnimAllCubes());
                    BonusDelay = 5;
                } else if (GameConstraint <= 0) {
                    FinalDelay = BonusDelay;
                }
            }

            if (FinalDelay < BonusDelay) {
                FinalDelay += Time.deltaTime;
                return false;
            }

            if (!boardManager.ProcessBonusSequence())
                return false;

            // ProcessMoveCompensation returning true means it is still working. The bonus is done
            // only when it returns false or no constraint remains.
            if (GameConstraint > 0 && boardManager.ProcessMoveCompensation())
                return false;

            return true;
        }

        /// <summary>
        /// With bonus time triggered and unprocessed tile bombs still on the board, the bonus must
        /// finish before the game can end; otherwise the end-game wait starts at once.
        /// </summary>
        private void updateReachScoreGameOver(bool passedScoreRequirement) {
            if (IsTriggerBonusTime && boardManager.HasUnprocessedTileBombs() && !processEndGameBonus()) {
                return;                
            }

            tryEndGame(passedScoreRequirement);
        }

        /// <summary>
        /// Counts deltaTime up to GameConfig's EndGameDelay, then waits while an item is in use,
        /// and finally ends the game. For example, with EndGameDelay 1.5 at 60 fps this returns
        /// early for about 90 frames. A win needs both the full win check and the score
        /// requirement.
        /// </summary>
        private void tryEndGame(bool passedScoreRequirement) {
            if (EndGameDelay < GameConfig.inst.EndGameDelay) {
                EndGameDelay += Time.deltaTime;
                return;
            }

            if (boardManager.IsUsingItem())
                return;

            EndGame(WinConditionChecker(false) && passedScoreRequirement);
        }

        /// <summary>
        /// Offers input to layers in priority order: the gold button, then a blocking tutorial
        /// popup, the tutorial manager, in-scene popups and the GUI. The first layer that takes the
        /// input wins, and the method returns true. Board dragging happens only while running, in a
        /// board state that accepts input and before the objective is met, and that path returns
        /// false.
        /// </summary>
        public override bool ProcessInput (bool pressed, bool hold, bool released, Vector2 inputPosition, int fingerId){
            Ray ray = GetRay(inputPosition);

            if(GoldButton != null && GoldButton.ProcessInput(pressed, hold, released, ray)) {
                AnalyticsHelper.getInstance().ViewGoldScreen(ScreenType.GameScreen.ToString(),CurrentLevelData.id);
                PopupInSceneManager.inst.SpawnPopup(PopupType.GoldShopPopup, ScreenType.GameScreen.ToString(), x => { });
                return true;
            }

            //Forbid Input while tutorial is on
			if(PopupManager_uGUI.inst.IsTutorialPopupActive()){
				return false;
			}
			else if(TutorialManager.inst.ProcessInput(pressed, hold, released, ray)){
				return true;
			}
			
			if (PopupInSceneManager.inst.ProcessInput(pressed, hold, released, ray)) {
                return true;
            }
			
			if(!IsRunning){
				return false;
			}
            
            if (!IsBoardStateUserInput()) {
                return false;
            }
			
            if (mGUIManager.ProcessInput(pressed, hold, released, ray)) {
                return true;
            }

            // Once the objective is met no new drag steps are taken, though the release handling
            // below still runs.
            bool shouldProcessInput=!WinConditionChecker(true);
            bool cubeMoving = boardManager.IsCubeMoving;
            if (shouldProcessInput){
                // Smart swipe while holding a pressed tile: a path longer than the current move
                // limit is force-released and the press ends. Otherwise a swipe past the threshold
                // is passed on as a direction, and a short drag is hit-tested at the touch point.
                // Nothing happens while cubes are moving.
                if (SmartSwipe && !pressed && hold && pressedTile) {
                    Vector2 swipeDirection = postProcessInputPosForSwipeBehaviour();
                    if (!cubeMoving) {
                        if (boardManager.PathList.Count > boardManager.GetCurrentMoveLimitation()) {
                            boardManager.ReleaseDragMouse(false);
                            boardManager.EnableForceReleaseInput = true;
                            pressedTile = false;
                        }
                        else if (swipeDirection != Vector2.zero) {
                            boardManager.HitTest(inputPosition, ray, swipeDirection);
                        }
                        else {
                            boardManager.HitTest(inputPosition, ray);
                        }
                    }
                } else if (hold && boardManager != null && pressedTile) {
                    boardManager.HitTest(inputPosition, ray);
                    if (boardManager.PathList.Count > boardManager.GetCurrentMoveLimitation() && !cubeMoving) {
                        boardManager.ReleaseDragMouse(false);
                        boardManager.EnableForceReleaseInput = true;
                    }
                } else if (pressed && !pressedTile) {
                    resetStartSwipePosition();
                    pressedTile = boardManager.HitTest(inputPosition, ray);
                    if (!pressedTile) {
                        boardManager.ReleaseDragMouse(false);
                    }
                }
            }

			// A release ends the press. Without smart swipe, or once cubes have stopped, the drag
			// is released, subject to the tile-limit rule below. pressedTile and the force-release
			// flag are cleared in every case.
			if(released && pressedTile){
                if (!SmartSwipe || (SmartSwipe && !cubeMoving)) {
                    // On right-angle levels, a path is cancelled on release only if it holds no more
                    // than the picked-up cube or is longer than moveLimitationConfig. Other paths are
                    // left for the board to resolve.
                    if (CurrentLevelData.moveLimitation == TALRORALevelData.LIMITATION_CONSTRAINT.TileLimitation) {
                        // Example: with moveLimitationConfig 4, paths of 1 or 5 cubes are released
                        // here, while paths of 2 to 4 are left.
                        if (boardManager.PathList.Count > CurrentLevelData.moveLimitationConfig || boardManager.PathList.Count <= 1)
                            boardManager.ReleaseDragMouse(false);
                    }
                    else {
                        boardManager.ReleaseDragMouse(false);
                    }
                }
				boardManager.EnableForceReleaseInput = false;
				pressedTile=false;
            } else if (released && !pressedTile) {
                bool hasNoTimeLimitationBoosterSelected = boardManager.CheckNoTimeLimitationBooster();
                if (!hasNoTimeLimitationBoosterSelected) {
                    GUIManager.inst.UnSelectAllBooster();
                }
			}

            // The tutorial guide hides while a finger is down and comes back on release.
            if (pressed) {
                TutorialManager.inst.HideGuide();
            }

            if (released) {
                TutorialManager.inst.ShowGuide();
            }
			
			// A frame with no touch at all clears any leftover drag by the same rules as a
			// release. On tile-limited levels, pressedTile is also cleared when that happens.
			if(!SmartSwipe || (SmartSwipe && !cubeMoving)){
				if(!pressed && !released && !hold ){
                    if (CurrentLevelData.moveLimitation == TALRORALevelData.LIMITATION_CONSTRAINT.TileLimitation) {
                        if (boardManager.PathList.Count > CurrentLevelData.moveLimitationConfig || boardManager.PathList.Count <= 1) {
                            boardManager.ReleaseDragMouse(false);
                            pressedTile = false;
                        }
                    }
                    else {
                        boardManager.ReleaseDragMouse(false);
                    }
                    boardManager.EnableForceReleaseInput = false;
                }
            }
            return false;
        }

        /// <summary>
        /// Handler for the gold store's change event. The balance is read again from the store
        /// rather than taken from goldLeft.
        /// </summary>
        private void onCurrencyBalanceChanged(int goldLeft) {
            updateGoldText();
        }
        
        public void SubscribeGoldChangedEvent() {
            PPLSDK.GoldStore.OnGoldChanged += onCurrencyBalanceChanged;
        }

        public void UnsubscribeGoldChangedEvent() {
            PPLSDK.GoldStore.OnGoldChanged -= onCurrencyBalanceChanged;
        }

        void OnDestroy() {
            UnsubscribeGoldChangedEvent();
        }

        /// <summary>
        /// GoldTextTop is optional. A NullReferenceException while reading the store or setting the
        /// text is caught and logged, and the old text stays.
        /// </summary>
        private void updateGoldText() {
            if (GoldTextTop != null) {
                try {
                    GoldTextTop.Text = PPLSDK.GoldStore.GetGoldLeft().ToString();
                }
                catch (NullReferenceException) {
                    Debug.Log("Trying to access deleted Level Select GUI");
                }
            }
        }
        
        /// <summary>
        /// Handles only messages addressed to GAMESCENE_MANAGER, and returns true for each of them,
        /// even for an event type with no case. Win and Lose arrive here from EndGame; both pause
        /// first, so the board stops updating before results are shown.
        /// </summary>
        public override bool MessageReciever(MessageData data){
			if(data.To!= MessageDefinition.GAMESCENE_MANAGER)
				return false;
			switch(data.EventType){
                // Esc pauses the game and opens the option popup.
                case (int)GameSceneEventType.Esc:
                    Pause();
                    PopupInSceneManager.inst.SpawnSpecialPopup(PopupType.OptionPopup, string.Empty, null);
				    break;
                // No-move plays the GUI's no-move effect and pauses.
                case (int)GameSceneEventType.NoMoveRemain:
                    mGUIManager.PlayNoMove();
			        Pause();
				    break;
                case (int)GameSceneEventType.Start:
                    StartGame();
                    break;
                // Resume is deferred until the option popup no longer blocks it.
                case (int)GameSceneEventType.Resume:
				    StartCoroutine(WaitForResumeBoardGame(PopupType.OptionPopup));
				    break;
                case (int)GameSceneEventType.AllTimeBombsTrigger:
                    StartCoroutine(boardManager.PlayTimeBombSequence());
                    break;
                // Win saves the high score. When this level is the last unlocked node, it also
                // unlocks the next one, posts the feed and reports the achievement. Rewards are
                // granted once per star earned, so two stars call GiveLevelRewards with 1 and then
                // 2. Stats, the debrief popup and analytics follow.
                case (int)GameSceneEventType.Win:
					Pause();
                    GameSceneCurrentState = GameSceneState.Win;
                    userDataController.SetLevelHighScore(CurrentLevelData.id, boardManager.Score);

                    // Runs only when this level's id equals the last unlocked node id, so a win on
                    // any other level skips the unlock, the feed post and the ads event.
                    if (CurrentLevelData.id == userDataController.GetLastUnlockedNodeId(false)) {
                        UserItemHandler.GetInstance().Controller.IsJustPassLevel = true;

                        if (UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId(false) == 8) {
                            DailyQuestManager.IsFirstTimeOfTheDay = true;
                        }

                        CollectiveManager.SendEventMessage(CollectiveEventDefinition.EventDataType.AmountOfLevelUnlocked, string.Empty, userDataController.GetLastUnlockedNodeId(true), true, true);
                        userDataController.UnlockNextLevel(CurrentLevelData.id);
                        
                        if (CurrentLevelData.objective == TALRORALevelData.OBJECTIVE.DefeatBoss)
							FacebookFeedHelper.PostCompleteBossLevel(CurrentLevelData.id);
						else
							FacebookFeedHelper.PostCompleteLevel(CurrentLevelData.id, userDataController.GetLevelStar(CurrentLevelData.id));

                        //Send Event for Ads Manage
                        AdsEventCenter.GetInstance().AchievedLevel(CurrentLevelData.id.ToString());
					}

					// Every win sets ReturnHeart, except the first play of level 1.
					if (CurrentLevelData.id != 1 || userDataController.GetLevelPlayCount(1) != 1) {
						GameSetting.inst.ReturnHeart = true;
                        GameSetting.Save();
					}

                    int starEarned = GetStarEarned();
                    for (int i = 1; i <= starEarned; i++) {
                        InventoryManager.Instance.GiveLevelRewards(CurrentLevelData.id, i);
                    }

                    CollectiveManager.SendEventMessage(CollectiveEventDefinition.EventDataType.TotalTimeSucceeded, CurrentLevelData.id.ToString(), 1, false, true);
                    CollectiveManager.SendEventMessage(CollectiveEventDefinition.EventDataType.LevelSuccess, CurrentLevelData.objective.ToString(), 1, false, true);

                    // Only the first equipped rechargeable item is reported, then the loop stops.
                    foreach(var item in InventoryManager.Instance.PlayerInventory.RechargableItems()){
						if(item.IsEquipped){
                            CollectiveManager.SendEventMessage(CollectiveEventDefinition.EventDataType.SuceededWithStickEquipped, item.Id, 1, false, true);
                            if(boardManager.IsStickChargeUsedInLevel){
                                CollectiveManager.SendEventMessage(CollectiveEventDefinition.EventDataType.SuceededWithStickEquippedUsed, item.Id, 1, false, true);
                            }

                            break;
						} 
					}

                    PopupInSceneManager.inst.SpawnPopup(PopupType.DebriefPopup,"Win",null);

                    DefineLevelConcludeAnalyticDetail();

                    AnalyticsHelper.getInstance().LevelSuccess(CurrentLevelData.id,boardManager.Score,boardManager.MoveUsed,
                                                                starEarned,
                                                                userDataController.GetLevelPlayCount(CurrentLevelData.id),
                                                                LevelStatUtil.GetCountValue(LevelStatUtil.CountType.HorizontalBombUsp),
                                                                LevelStatUtil.GetCountValue(LevelStatUtil.CountType.VerticalBombUsp),
                                                                LevelStatUtil.GetCountValue(LevelStatUtil.CountType.SuperBombUsp),
                                                                LevelStatUtil.GetCountValue(LevelStatUtil.CountType.TimeBombUsed),
                                                                LevelStatUtil.GetCountValue(LevelStatUtil.CountType.FerrisWheelUsed),
                                                                LevelStatUtil.GetMoveMediantValue());

                    LevelStatUtil.GetMoveMediantValue();

					break;
	            // Lose pauses, records failure analytics and ends the board, then offers a way to
	            // go on. An equipped snack opens the snack popup. Otherwise the board's fail
	            // offer, if there is one, opens a two-choice confirmation; with no offer the plain
	            // fail popup appears.
	            case (int)GameSceneEventType.Lose:
					Pause();

                    GameSceneCurrentState = GameSceneState.Lose;

                    string constraintType = CurrentLevelData.constraint == TALRORALevelData.CONSTRAINT.MoveCount ? "Move" : "Time";

                    AnalyticsHelper.getInstance().LevelFailed(CurrentLevelData.id,boardManager.Score,boardManager.GetPercentageOfCompletion(),
                                                                LevelStatUtil.GetCountValue(LevelStatUtil.CountType.HorizontalBombUsp),
                                                                LevelStatUtil.GetCountValue(LevelStatUtil.CountType.VerticalBombUsp),
                                                                LevelStatUtil.GetCountValue(LevelStatUtil.CountType.SuperBombUsp),
                                                                LevelStatUtil.GetCountValue(LevelStatUtil.CountType.TimeBombUsed),
                                                                LevelStatUtil.GetCountValue(LevelStatUtil.CountType.FerrisWheelUsed),
                                                                LevelStatUtil.GetMoveMediantValue());

					boardManager.TriggerEndGame(false);

                    if (InventoryManager.Instance.HasItemEquipped<BigSnack>() || InventoryManager.Instance.HasItemEquipped<Snack>() || InventoryManager.Instance.HasItemEquipped<MiniSnack>()) {
                        PopupManager_uGUI.inst.SpawnPopup("UseSnackPopup");
                    }
                    else {
                        FailConfirmationData.Offer offer = CurrentBoardManager.GetFailConfirmationOffer();
                        if (offer != null) {
                            FailConfirmationPopup confirmPopup = (FailConfirmationPopup)PopupManager_uGUI.inst.SpawnPopup("FailConfirmationPopup");
                            confirmPopup.SetTitleText(Localization.T("FailConfirmationTitle"));
                            confirmPopup.RemoveChoices();

                            string itemName1 = offer.CheapChoice.MoveReplenishItem;
                            string specialItemName1 = offer.CheapChoice.SpecialItem;
                            // The price tier follows how many fail packages were bought, clamped
                            // to the last tier. With 3 prices and 5 purchases, index 2 is used.
                            int idx = FailPackageBoughtCount;
                            if (idx >= offer.CheapChoice.Prices.Count) {
                                idx = offer.CheapChoice.Prices.Count - 1;
                            }

                            confirmPopup.SetPopupUseType(FailConfirmationPopup.UseCaseType.FailConfirmation);
                            confirmPopup.Add2GizmoButton(itemName1, specialItemName1, offer.CheapChoice.OfferName, offer.CheapChoice.OfferText, offer.CheapChoice.Prices[idx], offer.CheapChoice.PackageID, null);

                            string itemName2 = offer.PowerfulChoice.MoveReplenishItem;
                            string specialItemName2 = offer.PowerfulChoice.SpecialItem;
                            idx = FailPackageBoughtCount;
                            if (idx >= offer.PowerfulChoice.Prices.Count) {
                                idx = offer.PowerfulChoice.Prices.Count - 1;
                            }
                            confirmPopup.Add2GizmoButton(itemName2, specialItemName2, offer.PowerfulChoice.OfferName, offer.PowerfulChoice.OfferText, offer.PowerfulChoice.Prices[idx], offer.PowerfulChoice.PackageID, null);

                            confirmPopup.SendAnalyticOfferShown(offer.OfferID, offer.CheapChoice.PackageID, offer.PowerfulChoice.PackageID);
                        } else {
                            PopupInSceneManager.inst.SpawnPopup(PopupType.FailPopup, string.Empty, null);
                        }
                    }

					break;
                // Out of moves pauses and opens the fail popup with Shuffle as its argument.
                case (int)GameSceneEventType.OutOfMoves:
                    Pause();
                    PopupInSceneManager.inst.SpawnPopup(PopupType.FailPopup, "Shuffle", null);
                    break;
                // Adds constraint, pauses, and resumes once the fail confirm popup no longer
                // blocks; the GUI plays the plus-five animation.
                case (int)GameSceneEventType.AddMoreConstraint:
                    AddMoreConstrain();
                    Pause();
                    StartCoroutine(WaitForResumeBoardGame(PopupType.FailConfirmPopup));
                    GUIManager.inst.ShowPlusFiveMoveAnimation();
                    break;
                // This event hides the GUI, because SetShowGUI(false) always takes the hide
                // branch.
                case (int)GameSceneEventType.ShowGUI:
                    SetShowGUI(false);
                    break;
                case (int)GameSceneEventType.QuitConfirm:
                    getQuiteConfirmOffer();
                    break;
			}
			return true;
		}

        /// <summary>
        /// Counts stars by comparing Score with the selected level's three score targets, from the
        /// highest down. Example: targets 1000, 2000 and 3000 with a score of 2500 give 2 stars,
        /// and any score below 1000 gives 0. scoreTarget must have at least three entries.
        /// </summary>
        public static int GetStarEarned() {
            LevelData levelData = LevelDataManager.GetSelectedLevelData();

			int starEarned = 0;

			if(Score >= levelData.scoreTarget[2])
				starEarned = 3;
			else if(Score >= levelData.scoreTarget[1])
				starEarned = 2;
			else if(Score >= levelData.scoreTarget[0])
				starEarned = 1;

            return starEarned;
        }
        
        /// <summary>
        /// The amount depends on the constraint type and the source. Move levels get 5 from a fail
        /// purchase or 2 from the permanent booster; time levels get 10 from a purchase and 0 from
        /// the booster. Move levels also pass the amount to the boss setup. Both end-game timers
        /// are reset, so the bonus and end-game waits start over if the level ends again.
        /// </summary>
        private void AddMoreConstrain(bool isPermanantBooster = false) {
            int addAmmount = 0;

            if (CurrentLevelData.constraint == TALRORALevelData.CONSTRAINT.MoveCount) {
                if(isPermanantBooster) {
                    addAmmount = 2;
                } else {
                    addAmmount = 5;
                }
            } else {
                if(!isPermanantBooster) {
                    addAmmount = 10;	
                }
            }
            
            boardManager.GameConstraint += addAmmount;

            if (CurrentLevelData.constraint == TALRORALevelData.CONSTRAINT.MoveCount) {
                boardManager.SetupNewConstraintForBoss(addAmmount);
            }

            FinalDelay = 0;
            EndGameDelay = 0;
        }

        /// <summary>
        /// Adds 5 moves, unless the first item selected in the fail confirmation converts to an
        /// item whose flow is a SnackFlow; then that flow's MovesToAdd is used. IsRunning is set
        /// directly, without Resume's popup check, and both end-game timers restart.
        /// </summary>
        public void AddMovesFromFailConfirmation() {
            FailConfirmationPopup confirmPopup = (FailConfirmationPopup)PopupManager_uGUI.inst.GetPopup("FailConfirmationPopup");
            Inventory.Item convertedItem = InventoryManager.Instance.CreateItemFromType(confirmPopup.SelectedItem1);
            int movesToAdd = 5;
            if (convertedItem is ItemWithFlow && ((ItemWithFlow)convertedItem).flow is SnackFlow) {
                movesToAdd = ((SnackFlow)((ItemWithFlow)convertedItem).flow).MovesToAdd;
            }

            CurrentBoardManager.AddMoveWithItem(movesToAdd);

            IsRunning = true;
            FinalDelay = 0;
            EndGameDelay = 0;
        }

        /// <summary>
        /// Turns on the extra item slot for the item bought in the fail confirmation popup, then
        /// shows the goal reminder again.
        /// </summary>
        public void EnableExtraItem() {
            FailConfirmationPopup confirmPopup = (FailConfirmationPopup)PopupManager_uGUI.inst.GetPopup("FailConfirmationPopup");
            GUIManager.inst.EnableExtraItemSlot(confirmPopup.PurchasedItem);
            SetShowGoalReminder();
        }

        public void BuyEmergencyBattery() {
            GUIManager.inst.RefillBattery();
        }

        /// <summary>
        /// Sends Win or Lose to this manager's own address through the scene manager, then passes
        /// blast data to the collective stats and stops the board's idle animations.
        /// </summary>
        private void EndGame(bool win){
            MessageData msgData = new MessageData();
            msgData.To = MessageDefinition.GAMESCENE_MANAGER;
            msgData.From = (int)SceneStateManager.SceneStateType.GamePlayScene;
            msgData.EventType = (win) ? (int)GameSceneEventType.Win : (int)GameSceneEventType.Lose;
            
            SceneManager.inst.PushMessageData(msgData);
            boardManager.SendCollectiveBlastData();

            if(boardManager != null) {
                boardManager.StopRandomActiveIdleSubState();
            }
        }

        /// <summary>
        /// ignoreScoreRequirement matters only for ReachScore: with false the score must reach
        /// scoreTarget[0], and with true ReachScore falls through to false. DestroyGel needs no
        /// jelly left. Target objectives need every GameTarget count to reach its targetNumber,
        /// except TargetTile1 entries, which need a jelly count of 0 instead. DefeatBoss defers to
        /// the board, and any other objective returns false.
        /// </summary>
        public bool WinConditionChecker (bool ignoreScoreRequirement){
            if (!ignoreScoreRequirement && CurrentLevelData.objective == TALRORALevelData.OBJECTIVE.ReachScore) {
                return boardManager.Score >= CurrentLevelData.scoreTarget[0];
            }

			if(CurrentLevelData.objective == TALRORALevelData.OBJECTIVE.DestroyGel) {
				return boardManager.JellyCount <= 0;
			}
			
			if(CurrentLevelData.objective == TALRORALevelData.OBJECTIVE.DropToBottom 
                || CurrentLevelData.objective == TALRORALevelData.OBJECTIVE.DestroyCube
                || CurrentLevelData.objective == TALRORALevelData.OBJECTIVE.Multiple) {
				bool isAllTargetReach=true;
				// Iterates over GameTarget, so targetType and targetNumber must have at least as
				// many entries. With an empty GameTarget the check passes at once.
				for (int i=0; i<GameTarget.Count; i++) {
                    if (CurrentLevelData.targetType[i] == TALRORALevelData.TARGET_TYPE.TargetTile1) {
                        if (boardManager.JellyCount > 0) {
                            isAllTargetReach = false;
                        }
                    } else if (GameTarget[i] < CurrentLevelData.targetNumber[i]) {
						isAllTargetReach=false;
					}
				}
				return isAllTargetReach;
			}
            if (CurrentLevelData.objective == TALRORALevelData.OBJECTIVE.DefeatBoss) {
                return boardManager.ObjectiveCleared();
            }
            return false;
        }
        /// <summary>
        /// Builds one GoalObjectiveData for each unmet target, plus a jelly entry on DestroyGel
        /// levels, and lets GoalRemindingUtil pick what to show. It reads GameTarget by index for
        /// every targetType, so GameTarget must be at least that long. The board's idle animation
        /// and position data are refreshed whether or not a reminder is shown.
        /// </summary>
        public void SetShowGoalReminder() {
            if(boardManager==null)
                return;

            List<GoalObjectiveData> goalObjectiveList = new List<GoalObjectiveData>();

            bool hasDisplayGoal = true;

            GoalObjectiveData goalObjectiveData;
            List<CubeType> relateCubeTypeList;
            for (int i = 0; i < CurrentLevelData.targetType.Count; i++) {
                if (CurrentLevelData.targetNumber[i] <= GameTarget[i]) {
                    continue;
                }

                // Maps the target type to CubeType by its enum name. Enum.Parse throws
                // ArgumentException when CubeType has no member with that name.
                CubeType cubeType = (CubeType)Enum.Parse(typeof(CubeType), CurrentLevelData.targetType[i].ToString());

                goalObjectiveData = new GoalObjectiveData();
                goalObjectiveData.ObjectiveType = GoalRemindingUtil.GetRelateCubeTypeForGoalReminding(cubeType);
                goalObjectiveData.CurrentNumber = GameTarget[i];
                goalObjectiveData.TargetNumber = CurrentLevelData.targetNumber[i];
                goalObjectiveData.RemainTarget = CurrentLevelData.targetNumber[i] - GameTarget[i];
                goalObjectiveList.Add(goalObjectiveData);
            }

            GoalObjectiveData jellyGoalObjectiveData;

            switch (CurrentLevelData.objective) {
                case TALRORALevelData.OBJECTIVE.DestroyGel:
                    jellyGoalObjectiveData = new GoalObjectiveData();
                    jellyGoalObjectiveData.ObjectiveType = new List<CubeType>();
                    jellyGoalObjectiveData.ObjectiveType.Add(CubeType.TargetTile1);
                    jellyGoalObjectiveData.ObjectiveType.Add(CubeType.TargetTile2);
                    // Example: 20 jelly at the start and 5 left give a CurrentNumber of 15 out of
                    // 20.
                    jellyGoalObjectiveData.CurrentNumber = JellyMaxCount - JellyCount;
                    jellyGoalObjectiveData.TargetNumber = JellyMaxCount;
                    jellyGoalObjectiveData.RemainTarget = boardManager.GetCurrentBoardData().GetTotalMudAndTarInBoard();

                    goalObjectiveList.Add(jellyGoalObjectiveData);

                    // With 10 or more mud and tar cells left, no reminder is shown at all, not
                    // even for other unmet targets.
                    if (jellyGoalObjectiveData.RemainTarget >= 10) {
                        hasDisplayGoal = false;
                    }
                    break;
            }

            if (hasDisplayGoal) {
                GoalObjectiveData goalObjReminderObject = GoalRemindingUtil.ShowGoalObjectiveForPauseMenu(goalObjectiveList, boardManager.GetCurrentBoardData());
                GUIManager.inst.ShowGoalReminder(goalObjReminderObject);
            }

            boardManager.StartPlayRandomActiveIdleSubState();
            boardManager.SetparentGlobalPositionToBoardData();
        }

        /// <summary>
        /// Reads the messages aimed at the gameplay scene and acts on them only when no tutorial is
        /// on and the game is running. The queue is cleared in every case, so messages that arrive
        /// during a pause or a tutorial are dropped rather than kept.
        /// </summary>
        private void CheckSceneStateMessage() {
            List<MessageData> msgList = SceneStateManager.GetMessageDataListFromDestination((int)SceneStateManager.SceneStateType.GamePlayScene);

            if (msgList == null || msgList.Count<=0) {
                return;
            }

            if (!TutorialManager.inst.IsOn() && IsRunning) {
                List<MessageData>.Enumerator msgListEnumerator = msgList.GetEnumerator();
                MessageData messageData;
                while (msgListEnumerator.MoveNext()) {
                    messageData = msgListEnumerator.Current;

                    switch (messageData.EventType) {
                        case (int)SceneStateManager.EventType.TriggerPopup:
                            List<object> dataList = messageData.Data;
                            // dataList[0] carries the target popup as a boxed int scene state.
                            SceneStateManager.SceneStateType popupToSpawn = (SceneStateManager.SceneStateType)(int)dataList[0];
                            switch (popupToSpawn) {
                                case SceneStateManager.SceneStateType.GiveupComfirmPopup:
                                    // The give-up popup opens only when the board accepts input
                                    // and the popup manager allows it; the game pauses first.
                                    if (IsBoardStateUserInput()) {
                                        if (PopupInSceneManager.inst.CheckIsGameCanPause(PopupType.GiveupConfirmPopup)) {
                                            Pause();
                                            PopupInSceneManager.inst.SpawnSpecialPopup(PopupType.GiveupConfirmPopup, string.Empty, null);
                                        }
                                    }
                                    break;
                            }
                            break;
                    }
                }
            }

            SceneStateManager.ClearMessageDataFromDestination((int)SceneStateManager.SceneStateType.GamePlayScene);
        }

        /// <summary>
        /// Handles tutorial commands: turning cube combining off or on, and spawning the start
        /// boosters followed by any pending booster-unlock tutorial. The tutorial queue is cleared
        /// after every pass.
        /// </summary>
        private void checkTutorialMessage() {
            if (TutorialManager.inst == null) {
                return;
            }

            List<MessageData> msgList = TutorialManager.inst.OutputMessageList;

            if (msgList == null || msgList.Count <= 0) {
                return;
            }

            List<MessageData>.Enumerator msgListEnumerator = msgList.GetEnumerator();
            MessageData messageData;
            while (msgListEnumerator.MoveNext()) {
                messageData = msgListEnumerator.Current;

                switch ((GameSceneCommandEvent)messageData.EventType) {
                    //Cube Combine
                    case GameSceneCommandEvent.DisableCubeCombine:
                        if (boardManager != null) {
                            boardManager.EnableCubeCombine = false;
                        }
                        break;
                    case GameSceneCommandEvent.EnableCubeCombine:
                        if (boardManager != null) {
                            boardManager.EnableCubeCombine = true;
                        }
                        break;
                    //Booster
                    case GameSceneCommandEvent.StartSpawnBriefBooster:
                        if (boardManager != null) {
                            spawnStartGameBoosterIntoBoard();
                        }
                        startUnlockBoosterTutorial();
                        break;
                    default:
                        break;
                }
            }

            TutorialManager.inst.ClearTutorialMessage();
        }

        /// <summary>
        /// Turns each chosen start booster into bombs or effects. Color adds one super bomb, line
        /// adds one horizontal and one vertical bomb, and surround adds two surround bombs.
        /// DiamondIdol adds the permanent-booster amount (2 moves on move levels, nothing on time
        /// levels), and GoldIdol turns smart swipe off. A board coroutine creates the bombs and the
        /// booster list is then cleared, so a repeated command passes an empty list.
        /// </summary>
        private void spawnStartGameBoosterIntoBoard() {
            List<CubeType> bombTypeList = new List<CubeType>();
            foreach (BoosterTypeDef boosterType in startGameBoosterList) {
                switch (boosterType) {
                    case BoosterTypeDef.Random_Color_Tilebombs:
                        bombTypeList.Add(CubeType.SuperTileBomb);
                        break;
                    case BoosterTypeDef.Random_Line_Tilebombs:
                        bombTypeList.Add(CubeType.HorizontalTilebomb);
                        bombTypeList.Add(CubeType.VerticalTilebomb);
                        break;
                    case BoosterTypeDef.Random_Surround_Tilebombs:
                        bombTypeList.Add(CubeType.SurroundTileBomb);
                        bombTypeList.Add(CubeType.SurroundTileBomb);
                        break;
                    case BoosterTypeDef.DiamondIdol:
                        AddMoreConstrain(true);
                        GUIManager.inst.ShowPlusFiveMoveAnimation();
                        break;
                    case BoosterTypeDef.GoldIdol:
                        SmartSwipe = false;
                        break;
                    default:
                        break;
                }
            }

            StartCoroutine(boardManager.CreateBombForStartBooster(bombTypeList));
            startGameBoosterList.Clear();
        }

        /// <summary>
        /// Consumes the latest in-game booster unlock, resetting it to NoBooster first, and starts
        /// the tutorial named after that booster value.
        /// </summary>
        private void startUnlockBoosterTutorial() {
            BoosterTypeDef boosterType = BoosterManager.inst.LatestInGameBoosterUnlock;
            if (boosterType != BoosterTypeDef.NoBooster) {
                BoosterManager.inst.LatestInGameBoosterUnlock = BoosterTypeDef.NoBooster;
                TutorialManager.inst.StartTutorial(boosterType.ToString(), boardManager.GetCurrentBoardData());
            }
        }

        /// <summary>
        /// Turns the drag since the press into a unit step. Below the threshold on both axes, or
        /// with smart swipe off, it returns zero. Otherwise the larger axis wins, a tie goes to y,
        /// and y is negated. Example with threshold 30: a drag of (50, -10) gives (1, 0), and (10,
        /// -40) gives (0, 1).
        /// </summary>
        protected Vector2 postProcessInputPosForSwipeBehaviour() {
            if (SmartSwipe) {
                int swipeDirectionX = 0;
                int swipeDirectionY = 0;

                Vector2 screenInputPosition = M3InputManager.GetInstance().GetScreenInputPosition();
                Vector2 diffVec = screenInputPosition - swipeStartPoint;

                if (Math.Abs(diffVec.x) > SWIPE_THRESHOLD || Math.Abs(diffVec.y) > SWIPE_THRESHOLD) {
                    if (Math.Abs(diffVec.x) > Math.Abs(diffVec.y)) {
                        swipeDirectionX = Math.Sign(diffVec.x);
                    }
                    else {
                        swipeDirectionY = Math.Sign(-diffVec.y);
                    }
                }
                else {
                    return Vector2.zero;
                }

                return new Vector2(swipeDirectionX, swipeDirectionY);
            }
            else {
                return Vector2.zero;
            }
        }

        protected void resetStartSwipePosition() {
            swipeStartPoint = M3InputManager.GetInstance().GetScreenInputPosition();
        }

        /// <summary>
        /// True only when the board exists and is ready, and is either waiting for or processing
        /// input, or resolving a booster while an item is active.
        /// </summary>
        public bool IsBoardStateUserInput() {
            if (boardManager == null) {
                return false;
            }

            Match3Flow.GameState boardGameState = boardManager.GetCurrentGameState();
            return boardManager.IsBoardReady()
                && (boardGameState == Match3Flow.GameState.WaitForUserInput
                || boardGameState == Match3Flow.GameState.ProcessInput
                || (boardGameState == Match3Flow.GameState.ResolveBooster && boardManager.HasActiveItem));
        }

        /// <summary>
        /// Start-of-level snapshot kept for DefineLevelConcludeAnalyticDetail, which compares the
        /// end-of-level slots against it.
        /// </summary>
        private Inventory.Item[] itemsInSlotsStartGame;
        private int startGameChargeAmount;
        private string[] startSlotStatus;

        /// <summary>
        /// Sends level-start analytics with counts from several collective ids and the equipped
        /// loadout. Array slot 0 takes the first equipped rechargeable item, and the following
        /// slots take the equipped consumables. Report values 1 to 6 come from array indexes 1 to
        /// 6: up to MaxEquippedConsumable they hold the item id or Empthy, and the rest stay
        /// Locked. Example: with a rechargeable item equipped, 2 consumable slots and one gizmo,
        /// the six values are that gizmo's id, Empthy, then four Locked.
        /// </summary>
        private void defineLevelStartAnalyticDetail() {
            int selectedLevelID = CurrentLevelData.id;
            int dragScreenCount = CollectiveManager.CountCollectionDataById("CDID0005", selectedLevelID.ToString());
            int undoBoardCount = CollectiveManager.CountCollectionDataById("CDID0006", selectedLevelID.ToString());
            int undoSelectingGemCount = CollectiveManager.CountCollectionDataById("CDID0009", selectedLevelID.ToString());
            int equipGizmoAndStickCount = CollectiveManager.CountCollectionDataById("CDID0061", selectedLevelID.ToString());

            string equippedStick = string.Empty;
            itemsInSlotsStartGame = new Inventory.Item[7];
            int itemsSlotCount = 0;

            foreach(var item in InventoryManager.Instance.PlayerInventory.RechargableItems()) {
                if(!item.IsEquipped) continue;
                equippedStick = item.Name;
                itemsInSlotsStartGame[itemsSlotCount] = item;
                itemsSlotCount++;
                break;
            }

            foreach(var item in InventoryManager.Instance.PlayerInventory.ConsumableItems()) {
                if(!item.IsEquipped) continue;
                itemsInSlotsStartGame[itemsSlotCount] = item;
                itemsSlotCount++;
            }

            startGameChargeAmount = InventoryManager.Instance.MainBatteryCharges;

            startSlotStatus = new string[] { "Locked", "Locked", "Locked", "Locked", "Locked", "Locked" };
            int equippedGizmoSlotAmt = InventoryManager.Instance.PlayerInventory.MaxEquippedConsumable;
            for (int i = 1; i < itemsInSlotsStartGame.Count(); i++) {
                if (i <= equippedGizmoSlotAmt) {
                    if (itemsInSlotsStartGame[i] != null) {
                        startSlotStatus[i - 1] = itemsInSlotsStartGame[i].Id;
                    }
                    else {
                        startSlotStatus[i - 1] = "Empthy";
                    }
                }
            }

            AnalyticsHelper.getInstance().LevelStarted(selectedLevelID, 
                                                        dragScreenCount,
                                                        undoBoardCount, 
                                                        undoSelectingGemCount,
                                                        equipGizmoAndStickCount,
                                                        equippedStick,
                                                        startGameChargeAmount,
                                                        startSlotStatus[0],
                                                        startSlotStatus[1],
                                                        startSlotStatus[2],
                                                        startSlotStatus[3],
                                                        startSlotStatus[4],
                                                        startSlotStatus[5]);
        }

        /// <summary>
        /// Mirrors the start snapshot at level end, after saving collective data. Any slot whose
        /// value differs from startSlotStatus becomes the start value plus -Spent; for example, a
        /// slot that held X at the start and is Empthy now reports X-Spent. It reads
        /// startSlotStatus, so defineLevelStartAnalyticDetail must have run in this scene first.
        /// </summary>
        public void DefineLevelConcludeAnalyticDetail() {
            CollectiveManager.SaveCollectiveData();

            int selectedLevelID = CurrentLevelData.id;
            int dragScreenCount = CollectiveManager.CountCollectionDataById("CDID0005", selectedLevelID.ToString());
            int undoBoardCount = CollectiveManager.CountCollectionDataById("CDID0006", selectedLevelID.ToString());
            int undoSelectingGemCount = CollectiveManager.CountCollectionDataById("CDID0009", selectedLevelID.ToString());
            int equipGizmoAndStickCount = CollectiveManager.CountCollectionDataById("CDID0061", selectedLevelID.ToString());

            string equippedStick = string.Empty;
            Inventory.Item[] itemsInSlotsEndGame = new Inventory.Item[7];
            int itemsSlotCount = 0;
            foreach (var item in InventoryManager.Instance.PlayerInventory.RechargableItems()) {
                if (!item.IsEquipped) continue;
                equippedStick = item.Name;
                itemsInSlotsEndGame[itemsSlotCount] = item;
                itemsSlotCount++;
                break;
            }

            foreach (var item in InventoryManager.Instance.PlayerInventory.ConsumableItems()) {
                if (!item.IsEquipped) continue;
                itemsInSlotsEndGame[itemsSlotCount] = item;
                itemsSlotCount++;
            }

            int chargeAmountEnd = InventoryManager.Instance.MainBatteryCharges;

            string[] chargeName = new string[] { "Locked", "Locked", "Locked", "Locked", "Locked", "Locked" };
            int equippedGizmoSlotAmt = InventoryManager.Instance.PlayerInventory.MaxEquippedConsumable;
            for (int i = 1; i < itemsInSlotsEndGame.Count(); i++) {
                if (i <= equippedGizmoSlotAmt) {
                    if (itemsInSlotsEndGame[i] != null) {
                        chargeName[i - 1] = itemsInSlotsEndGame[i].Id;
                    }
                    else {
                        chargeName[i - 1] = "Empthy";
                    }
                }
                if (startSlotStatus[i - 1] != chargeName[i - 1]) {
                    chargeName[i - 1] = startSlotStatus[i - 1] + "-Spent";
                }
            }

            AnalyticsHelper.getInstance().LevelConcluded(selectedLevelID,
                                                        dragScreenCount,
                                                        undoBoardCount,
                                                        undoSelectingGemCount,
                                                        equipGizmoAndStickCount,
                                                        equippedStick,
                                                        startGameChargeAmount,
                                                        chargeAmountEnd,
                                                        chargeName[0],
                                                        chargeName[1],
                                                        chargeName[2],
                                                        chargeName[3],
                                                        chargeName[4],
                                                        chargeName[5]);
        }

        private void resetHightLightTimeForGizmoAndStick(bool resetGizmo, bool resetStick) {
            if(resetGizmo) {
                timeCountForHighLightGizmo = 0.0f;
            }

            if(resetStick) {
                timeCountForHighLightStick = 0.0f;
            }
        }

        /// <summary>
        /// Adds the frame time to both counters and plays each highlight when its interval passes,
        /// resetting only that counter.
        /// </summary>
        private void updateHightLightTimeForItem() {
            if(!startCountHightLightGizmo) {
                return;
            }

            timeCountForHighLightGizmo +=Time.deltaTime;
            timeCountForHighLightStick += Time.deltaTime;

            if (timeCountForHighLightGizmo >= INTERVALTIME_FOR_GIZMO_HIGHTLIGHT) {
                resetHightLightTimeForGizmoAndStick(true,false);
                GUIManager.inst.PlayGizmoHighLight();
            }

            if (timeCountForHighLightStick >= INTERVALTIME_FOR_STICK_HIGHTLIGHT) {
                resetHightLightTimeForGizmoAndStick(false,true);
                GUIManager.inst.PlayStickHighLight();
            }
        }

        /// <summary>
        /// Enabling or disabling always restarts both counters from zero.
        /// </summary>
        public void SetEnableTimeCountForItemPanelHighlight(bool enable) {
            startCountHightLightGizmo = enable;
            resetHightLightTimeForGizmoAndStick(true,true);
        }

        /// <summary>
        /// LoadLevel sets CurrentEquipStick to the icon of the equipped rechargeable item and also
        /// fills the IsAlready flags, IsAlreadyEquipGizmo through UpdateEquipGizmoStatus.
        /// </summary>
        public string CurrentEquipStick = string.Empty;
        public bool IsAlreadyUseStick = false;
        public bool IsAlreadyEquipGizmo = false;
        public bool IsAlreadyUseGizmo = false;

        /// <summary>
        /// The quit confirmation popup while it is open. Its callbacks return early when this is
        /// null.
        /// </summary>
        private FailConfirmationPopup quiteConfirmPopup;

        /// <summary>
        /// Opens the quit confirmation only when the board has a quit offer. It shows one choice at
        /// the first price and a progress message toward the next star. Example with targets 1000,
        /// 2000 and 3000 and a score of 1500: 1 star, the next star at 2000, 500 to go and progress
        /// 75. With all 3 stars the index is clamped to the last target, so scoreToGo is 0 and
        /// progress is capped at 100. Closing the popup runs closeCallbackFromQuiteConfirm.
        /// </summary>
        private void getQuiteConfirmOffer() {
            var offer = CurrentBoardManager.GetQuitConfirmationOffer();
            if (offer != null) {
                Debug.LogWarning("getQuiteConfirmOffer : offer != NULL");
                quiteConfirmPopup = (FailConfirmationPopup)PopupManager_uGUI.inst.SpawnPopup("FailConfirmationPopup");
                quiteConfirmPopup.SetTitleText(Localization.T("QuiteConfirmation"));
                quiteConfirmPopup.RemoveChoices();

                quiteConfirmPopup.SetPopupUseType(FailConfirmationPopup.UseCaseType.QuiteConfirmation);

                int starEarned = GetStarEarned();
                int starLeftToEarn = 3 - starEarned;
                int scoreEarned = Score;
                int starIndex = starEarned;

                if (starIndex == CurrentLevelData.scoreTarget.Count) {
                    starIndex = CurrentLevelData.scoreTarget.Count-1;
                }

                int scoreToNextStar = CurrentLevelData.scoreTarget[starIndex];
                int scoreToGo = scoreToNextStar - scoreEarned;
                scoreToGo = System.Math.Max(
                    0,
                    scoreToGo
                    );

                string specialItemName1 = offer.CheapChoice.SpecialItem;

                quiteConfirmPopup.Add1GizmoButton(specialItemName1, offer.CheapChoice.OfferText
                    , offer.CheapChoice.Prices[0],
                    offer.CheapChoice.PackageID,
                    null);


                int progress = (scoreEarned * 100) / scoreToNextStar;
                progress = System.Math.Min(100, progress);

                quiteConfirmPopup.ShowNextGoalMessage(
                    true,
                    progress,
                    scoreToGo,
                    starEarned,
                    starLeftToEarn);

                quiteConfirmPopup.OverrideOnCloseEventForQuiteConfirm(
                    new UnityEngine.Events.UnityAction(closeCallbackFromQuiteConfirm)
                    );

                quiteConfirmPopup.SendAnalyticOfferShown(offer.OfferID, offer.CheapChoice.PackageID, string.Empty);
            }
        }

        // Return to game after quit confirmation
        private void resumeGameFromQuitConfirmCallback() {
            if(quiteConfirmPopup==null)
                return;
            // Deactivates and forgets the popup, then resumes once the option popup case allows
            // it.
            quiteConfirmPopup.Deactivate();
            quiteConfirmPopup = null;

            StartCoroutine(WaitForResumeBoardGame(PopupType.OptionPopup));
        }

        // Final quit confirmation
        private void closeCallbackFromQuiteConfirm() {
            if (quiteConfirmPopup == null)
                return;
            quiteConfirmPopup.Deactivate();

            // Lose music starts and the fail popup opens with Quit as its argument.
            AudioManager.inst.FadeOutAndPlayLoopedBGMWithIntro(BGM.LOSE_INTRO, BGM.LOSE_LOOP);
            PopupInSceneManager.inst.SpawnPopup(PopupType.FailPopup, "Quit", null);
        }

        /// <summary>
        /// Reports a quit as a failure to the collective stats. It always sends the total and quit
        /// failure counts and the objective's fail count. It adds a near-win failure when
        /// completion is above 0.93, and a before-first-win failure when the high score is 0
        /// (otherwise a fail-except-quit event). It also reports the first equipped rechargeable
        /// item, then saves and sends the level-conclude analytics.
        /// </summary>
        private void summaryQuiteGameAnalytic() {
            CollectiveManager.SendEventMessage(CollectiveEventDefinition.EventDataType.TotalTimeFailed, inst.CurrentLevelData.id.ToString(), 1, false, true);

            if (CurrentBoardManager.GetPercentageOfCompletion() > 0.93f) {
                CollectiveManager.SendEventMessage(CollectiveEventDefinition.EventDataType.TotalTimeFailedNearWin, inst.CurrentLevelData.id.ToString(), 1, false, true);
            }

            if (CurrentHiScore == 0) {
                CollectiveManager.SendEventMessage(CollectiveEventDefinition.EventDataType.TotalTimeFailedBeforeFirstWin, inst.CurrentLevelData.id.ToString(), 1, false, true);
            } else {
                CollectiveManager.SendEventMessage(CollectiveEventDefinition.EventDataType.LevelFailedExceptQuit, inst.CurrentLevelData.id.ToString(), 1, false, true);
            }
            CollectiveManager.SendEventMessage(CollectiveEventDefinition.EventDataType.TotalTimeFailedQuit, inst.CurrentLevelData.id.ToString(), 1, false, true);

            CollectiveManager.SendEventMessage(CollectiveEventDefinition.EventDataType.LevelFail, inst.CurrentLevelData.objective.ToString(), 1, false, true);
            foreach (var item in InventoryManager.Instance.PlayerInventory.RechargableItems()) {
                if (item.IsEquipped) {
                    CollectiveManager.SendEventMessage(CollectiveEventDefinition.EventDataType.FailedWithStickEquipped, item.Id, 1, false, true);
                    break;
                }
            }
            CollectiveManager.SaveCollectiveData();

            DefineLevelConcludeAnalyticDetail();
        }

        /// <summary>
        /// Sets IsAlreadyEquipGizmo when any consumable item is equipped. LoadLevel calls it.
        /// </summary>
        public void UpdateEquipGizmoStatus() {
            IsAlreadyEquipGizmo = false;
            foreach (var item in InventoryManager.Instance.PlayerInventory.ConsumableItems()) {
                if (item.IsEquipped) {
                    IsAlreadyEquipGizmo = true;
                    break;
                }
            }
        }
	}
}
