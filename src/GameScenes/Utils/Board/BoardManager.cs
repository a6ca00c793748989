/*
 * Loads a level's board from a named file, builds the tile grid over that data, and registers the
 * update and transition callbacks of a Match3Flow state machine that drives play. It also connects
 * the GUI, booster, SFX, character and boss managers that the rest of the partial class works
 * with. Awake allocates the working lists and flags, and LoadBoardData allocates most of them
 * again so each loaded level starts from fresh state. Update advances three timers that the
 * private isDelay properties read, and builds cube objects once the tile objects exist. The move
 * limitation and the time-limit flag are static, so every instance shares them.
 */
using GameScenes.Data.Board;
using GameScenes.Data.Board.Interface;
using GameScenes.Data.GameObject.Cubes;
using GameScenes.Utils.GameObject;
using PathologicalGames;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Events;

namespace GameScenes.Utils.Board
{
    public partial class BoardManager : MonoBehaviour
    {
        public const float MAXTIME_CALL_TO_ACTION = 4f;

        public const int MINIMUM_MUD_TOSHOW_GOALREMINDER = 10;

        public List<int> GameTarget = new List<int>();

        /// <summary>
        /// Threshold in seconds for currentDelayCount: isDelayAfterDestroyPathLine stays true until
        /// Update has added 0.15 s of deltaTime after the counter was set back to 0.
        /// </summary>
        private const float MAXRESET_COUNT = 0.15f;

        /// <summary>
        /// Threshold for currentBeachballCount; isDelayBeachBallDrop is true for one second after
        /// that counter is set back to 0.
        /// </summary>
        private const float MAXRESET_BEACHBALLDROP = 1f;

        private float moveCompensationDelayTime = -1f;

        private const float MAX_MOVECOMPENSATION_TIME = 5f;

        /// <summary>
        /// Threshold for currentBombSequenceCount; while that counter is below 0.05 s, Update also
        /// holds currentDelayCount at 0, so the path-line delay only starts once this window ends.
        /// </summary>
        private const float MAXRESET_BOMBSEQUENCECOUNT = 0.05f;

        private const int MOVE_COMPENSATION_SCORE = 3000;

        private const int RANDOMCUBEMAXATTEMP_COUNT = 30;

        private const int MAXIMUM_SHUFFLE_RETRY_COUNT = 3;

        private const int MAXIMUM_BOARD_RESOLVE_AFTER_MOVE_COMPENSATION = 5;

        /// <summary>
        /// Five escalation steps, stored in order from the first step to the fifth.
        /// </summary>
        private static readonly GAMEPLAY_SOUNDS[] cubeCombineEscalationSounds = new GAMEPLAY_SOUNDS[] { GAMEPLAY_SOUNDS.EscalationStep01, GAMEPLAY_SOUNDS.EscalationStep02, GAMEPLAY_SOUNDS.EscalationStep03, GAMEPLAY_SOUNDS.EscalationStep04, GAMEPLAY_SOUNDS.EscalationStep05 };

        /// <summary>
        /// Static, so it is read once from Main.BOARD_SCALE when the type initializes and all
        /// instances share it; CenterBoard uses it to scale tile distances.
        /// </summary>
        private static float shareScale = Main.BOARD_SCALE;

        /// <summary>
        /// The four boundaries start at -1, meaning "not yet set", and ScanBoardBoundary widens
        /// them to the smallest and largest scanned coordinates.
        /// </summary>
        private int leftBoundary = -1;

        private int rightBoundary = -1;

        private int topBoundary = -1;

        private int bottomBoundary = -1;

        /// <summary>
        /// Half the scaled height of an object image, that is image size × 0.5 × object scale.
        /// </summary>
        private float halfHeightOffset = Main.BOARD_OBJECTIMAGESIZE * 0.5f * Main.BOARD_OBJECTSCALE;

        private int boardTileZPos = 850;

        private int cubeZPos = 700;

        private int linePathZPos = 775;

        private int consequenceZPos = 830;

        public SendInputEvent SendBoardInput;

        public UnityEvent OnMoveConstraintChangeEvent;

        private const float END_GAME_DELAY = 2.5f;

        private const float JEWEL_BLAST_DELAY_DELAY = 0.5f;

        private float currentDelayCount;

        private float currentBeachballCount;

        private float currentBombSequenceCount;

        private List<MessageData> boardMessageData = new List<MessageData>();

        private GameScenes.Data.Board.BoardData boardData;

        private GameBoard<GenericBoardTileData> gameBoard;

        private Match3Flow gameFlow;

        private BossManager boss;

        private CharacterManager character;

        private bool isInitTile;

        private bool isInitCube;

        private bool isInitObstacle;

        private Dictionary<int, int> cubeDropPointDictionary;

        private Dictionary<int, int> cubeButtomPointDictionary;

        private List<int> totalDropForEachColumn;

        private Vector2 lastPathtilePosition;

        /// <summary>
        /// Returns a cached flag rather than checking the cubes, so its value is only as current as
        /// the last time isCubeMovingCache was written.
        /// </summary>
        public bool IsCubeMoving
        {
            get
            {
                return isCubeMovingCache;
            }
        }

        /// <summary>
        /// True for MAXRESET_COUNT seconds after currentDelayCount is reset to 0; Update stops
        /// adding to the counter once it reaches the threshold.
        /// </summary>
        private bool isDelayAfterDestroyPathLine
        {
            get
            {
                return currentDelayCount < MAXRESET_COUNT;
            }
        }

        private bool isDelayBeachBallDrop
        {
            get
            {
                return currentBeachballCount < MAXRESET_BEACHBALLDROP;
            }
        }

        private bool isDelayForBombSequence
        {
            get
            {
                return currentBombSequenceCount < MAXRESET_BOMBSEQUENCECOUNT;
            }
        }

        public bool EnableRecieveTouchInput { get; private set; }

        public bool EnableForceReleaseInput { get; set; }

        /// <summary>
        /// Static and shared by every instance. Awake and LoadBoardData both set it back to false.
        /// </summary>
        public static bool EnableCountTimeForTimeLimitation { get; private set; }

        public static float TimeLimitationCount { get; set; }

        public Transform[] TilePrefab;

        public Transform[] PortalPrefab;

        public Transform LinePrefab;

        public Transform LineAnchorPrefab;

        public Transform ConsequencePrefab;

        public Transform FingerIndicator;

        public SpriteRenderer ValidTargetMainOverlay;

        public DropAISettings dropAiSettings;

        private BoardAnalyzer<GameScenes.Data.Board.GenericBoardTileData> boardAnalyzer;
        /// <summary>
        /// Both arrays are indexed by the integer cube type. Types that are missing from the drop
        /// list keep a chance of 0; see initBoardAnalyzer.
        /// </summary>
        private int[] cubeTypesForBoardAnalyzer;
        private float[] cubeChanceForBoardAnalyzer;

        private FailConfirmationManager failConfirmationManager;

        private FailConfirmationManager quiteConfirmationManager;

        public bool EnableCubeCombine { get; set; }

        /// <summary>
        /// Allocated in Awake as a fixed 9×9 grid, the same bounds that getTileUserDataCallback
        /// accepts.
        /// </summary>
        public bool[,] ItemValidTileCoord;

        private bool isShowingValidTarget = false;

        public int TurnsForDoubleScore { get; set; }

        public int TurnsForDoubleCollect { get; set; }

        private int turnsForDoubleScoreToSet;

        private int turnsForDoubleCollectToSet;

        /// <summary>
        /// Indexed [y, x]. An entry is true when that cell's comma-separated entry in the loaded
        /// tile data contains the token "rc".
        /// </summary>
        private bool[,] randomCubeTiles;

        private float offsetX;

        private float offsetY;

        private SpawnPool tilePool;

        private SpawnPool fingerPool;

        private int _score;

        public int Score;

        public float GameConstraint;

        public int JellyCount;

        public int JellyMaxCount;

        public int FreeJellyCount;
        public List<GenericBoardTileData> PathList { get; private set; }

        public List<GenericBoardTileData> TileDrawRadiantList { get; private set; }

        public List<GenericBoardTileData> TilePathBombSequenceList { get; private set; }

        public List<GenericBoardTileData> TilePathBombNoneSequenceList { get; private set; }

        private List<GameTile<GenericBoardTileData>> hintList;

        private bool isProcessMoveConsation = false;

        private bool hasMoveCompensationStarted = false;

        private bool isRemoveingCubeBooster = false;

        private bool isSwapingCubeBooster = false;

        private bool isShuffleBoardBooster = false;

        private bool isDestroyObstacleBooster = false;

        private bool isDestroyBombLastTurn = false;

        public float TimeSpent = 0f;

        public int MoveUsed = 0;

        public int resetBoardCount = 0;

        public bool IsStickChargeUsedInLevel;

        private List<GenericCube> cubeAnimList;

        private List<GenericCube> flyingCubeList;

        private Dictionary<GenericCube, GenericBoardTileData> flyingShadowMinionList;

        private Dictionary<Vector2, CubeType> ChangingCubeTypeList;

        private SpawnPool pathPool;

        private SpawnPool consequencePool;

        private GenericBoardTileData _previousSwaptileData;

        private GenericBoardTileData _currentHoldTileData;

        private GenericBoardTileData _lastHoldTileData;

        private GenericBoardTileData _lastHoldTileForSwapBooster;

        private GenericCube _currentHoldCubeData;

        private List<CombinePatternData> _bombPatternList;

        private Vector2? _origianlCubePickupPoint;

        private float _currentTimeCount;

        private List<GenericBoardTileData> _previousPathList;

        private List<GenericBoardTileData> _newAutoPathLine;

        private List<CombineCubeData> _combineListForDestroy = new List<CombineCubeData>();

        private List<GenericBoardTileData> _revertPathLine = new List<GenericBoardTileData>();

        public MoveRangeData CurrentMoveRange { get; set; }

        private bool isBoosterTrigger = false;

        private System.Random rand = new System.Random();

        /// <summary>
        /// Built once per instance from the enum values, so loops over directions and layers avoid
        /// calling Enum.GetValues again.
        /// </summary>
        private List<WallManager.DirectionFromBoardPosition> directionFromBoardPositions = Enum.GetValues(typeof(WallManager.DirectionFromBoardPosition)).Cast<WallManager.DirectionFromBoardPosition>().ToList();

        private List<TileLayer> allTileLayers = Enum.GetValues(typeof(TileLayer)).Cast<TileLayer>().ToList();

        private bool isProcessEaterShadowMinion = true;

        protected bool noMoreMoves = false;

        private bool isCubeMovingCache;

        private int highestAmountBlastBeforeBonus;

        private int highestAmountBlastDuringBonus;

        private bool isProcessBonusSequence;

        private int totalMovesAvailable;

        private int afterMoveCompensationResolveCount;

        private List<GenericBoardTileData> chargeCubesCombineTile;

        public bool EmergencyBatteryReady;

        /// <summary>
        /// Keyed by board position, so each tile can hold at most one pending bomb sequence in each
        /// pool.
        /// </summary>
        public Dictionary<Vector2, IBombSequence> BombSequencePool;

        public Dictionary<Vector2, IBombSequence> TempBombSequencePool;

        public IBombSequence TempStartTileBlast { get; private set; }

        public List<IBombSequence> ProcessBombList;

        public List<GenericBoardTileData> TileBlastList { get; private set; }

        public List<GenericBoardTileData> AllBlastListForCheck { get; private set; }

        public Dictionary<Vector2, Transform> ConsequenceList;

        private int defaultLevelMoveLimitation;

        /// <summary>
        /// Static, so it is shared across instances. LoadBoardData copies it from the current
        /// level, and GetCurrentMoveLimitation reads it.
        /// </summary>
        private static int currentMoveLimitation;

        private bool isNoTimeLimitBoosterUsed = false;

        private Dictionary<CubeType, bool> targetCubeIsMetRequirement;

        private FingerIndicator fingerIndicator;

        private int overAllCombo;

        private int collectCubeFXCount;

        public float CustomCombinationDelay { get; set; }

        public bool ShowBoardAnalyzerDebugInfo = false;

        private int cubeSpawnCount;

        private List<CombinationData> combinationList;

        private List<GenericBoardTileData> _destroyTileList;

        private List<GameTile<GenericBoardTileData>> processedTiles;

        private int combinationCount;

        private BoosterFlow currentBooster;

        public UnityAction OnBoosterComplete;

        private bool isReceivingInput;

        private bool justSpentMove;

        private float endGameDelay;

        private int combineEscalation;

        private float timeSinceLastCubeFell;

        private int framesSinceLastCubeFell;

        private Inventory.Item activeItem;

        private float itemActivateDelay;

        public BossManager GetBoss()
        {
            return boss;
        }

        /// <summary>
        /// Allocates every working collection and sets the input and time-limit flags, so these
        /// members are non-null before any board is loaded. LoadBoardData creates many of the same
        /// objects again for each level. PortalManager is initialized first.
        /// </summary>
        private void Awake()
        {
            PortalManager.InitPortalManager();
            PathList = new List<GenericBoardTileData>();
            TileDrawRadiantList = new List<GenericBoardTileData>();
            TilePathBombSequenceList = new List<GenericBoardTileData>();
            TilePathBombNoneSequenceList = new List<GenericBoardTileData>();
            cubeDropPointDictionary = new Dictionary<int, int>();
            cubeButtomPointDictionary = new Dictionary<int, int>();
            TileBlastList = new List<GenericBoardTileData>();
            cubeAnimList = new List<GenericCube>();
            flyingCubeList = new List<GenericCube>();
            flyingShadowMinionList = new Dictionary<GenericCube, GenericBoardTileData>();
            BombSequencePool = new Dictionary<Vector2, IBombSequence>();
            TempBombSequencePool = new Dictionary<Vector2, IBombSequence>();
            ConsequenceList = new Dictionary<Vector2, Transform>();
            ProcessBombList = new List<IBombSequence>();
            AllBlastListForCheck = new List<GenericBoardTileData>();
            _destroyTileList = new List<GenericBoardTileData>();
            ItemValidTileCoord = new bool[9, 9];
            EnableRecieveTouchInput = true;
            EnableForceReleaseInput = false;
            EnableCountTimeForTimeLimitation = false;
            TimeLimitationCount = 0f;
            _bombPatternList = new List<CombinePatternData>();
            CurrentMoveRange = new MoveRangeData();
            _combineListForDestroy = new List<CombineCubeData>();
            _currentTimeCount = 0f;
            _previousPathList = new List<GenericBoardTileData>();
            _newAutoPathLine = new List<GenericBoardTileData>();
            hintList = new List<GameTile<GenericBoardTileData>>();
            EnableCubeCombine = true;
            isBoosterTrigger = false;
            isNoTimeLimitBoosterUsed = false;
            SendBoardInput = new SendInputEvent();
        }

        /// <summary>
        /// Widens the four boundary fields to include one tile coordinate. Left and top keep the
        /// minimum and right and bottom keep the maximum, with -1 treated as unset. For example,
        /// scanning (3,2) and then (6,5) gives left 3, top 2, right 6, bottom 5. Scanning (1,7)
        /// next moves left to 1 and bottom to 7.
        /// </summary>
        private void ScanBoardBoundary(int x, int y)
        {
            if (x < leftBoundary || leftBoundary == -1) leftBoundary = x;
            if (topBoundary == -1) topBoundary = y;
            else if (topBoundary >= y) topBoundary = y;

            if (x > rightBoundary) rightBoundary = x;

            // The else branch only runs when y equals bottomBoundary, so it leaves the value
            // unchanged.
            if (y > bottomBoundary) bottomBoundary = y;
            else if (bottomBoundary <= y) bottomBoundary = y;
        }

        /// <summary>
        /// The parameters hide the boundary fields of the same names, so the values the caller
        /// passes are the ones used.
        /// </summary>
        private void CenterBoard(int topBoundary, int bottomBoundary, int leftBoundary, int rightBoundary)
        {
            float horizontalCenter = ((leftBoundary + rightBoundary) * 0.5f);
            float verticalCenter = ((topBoundary + bottomBoundary) * 0.4f);

            offsetX += (4 - horizontalCenter) * (Main.BOARD_TILESIZE * shareScale);
            offsetY += (verticalCenter - 4) * (Main.BOARD_TILESIZE * shareScale);

            // Sets the base offset so that a 9-tile grid, which is 4.5 tiles on each side of its
            // middle, is centered on a screen measured in APP_SCALE units.
            offsetX = -Main.BOARD_TILESIZE * 4.5f * shareScale + Screen.width / (2f * Main.APP_SCALE);
            offsetY = -Main.BOARD_TILESIZE *4.5f * shareScale + Screen.height / (2f * Main.APP_SCALE);

            // Shifts the board by how far the used area's center lies from row or column 4, the
            // middle of 0..8. With left 0 and right 6, horizontalCenter is 3, so offsetX moves one
            // tile right. The vertical center uses a factor of 0.4: with top 0 and bottom 8 it is
            // 3.2, so offsetY moves by -0.8 tiles.
            offsetX += (4 - horizontalCenter) * (Main.BOARD_TILESIZE * shareScale);
            offsetY += (verticalCenter - 4) * (Main.BOARD_TILESIZE * shareScale);
        }

        public static bool GetTimeLimitationEnableStatus()
        {
            return EnableCountTimeForTimeLimitation;
        }

        public int GetCurrentMoveLimitation()
        {
            return currentMoveLimitation;
        }
        /// <summary>
        /// Becomes true once LoadBoardData has assigned boardData; OnGUI checks it before drawing
        /// the analyzer.
        /// </summary>
        public bool IsBoardReady()
        {
            return boardData != null;
        }

        /// <summary>
        /// Labels a tile for LogBoardData: it uses the tile data's board position when user data is
        /// set, and otherwise the raw "x,y".
        /// </summary>
        private string printTileDataCallback(GameTile<GenericBoardTileData> tile)
        {
            if (tile.UserData != null)
            {
                return tile.UserData.PositionInBoard.ToString();
            }
            return tile.X + "," + tile.Y;
        }

        /// <summary>
        /// Supplies each GameBoard tile's data from boardData.TileList, where y is the row and x
        /// the column. The parameters are unsigned, so only x or y of 9 and above can be out of
        /// range, and those return null.
        /// </summary>
        private GenericBoardTileData getTileUserDataCallback(uint x, uint y)
        {
            if (x >= 9u || y >= 9u) return null;
            GenericBoardTileData tmpData = boardData.TileList[(int)y][(int)x];
            return tmpData;
        }

        /// <summary>
        /// Reads the average elapsed time from the flow's state object; gameFlow exists only after
        /// LoadBoardData.
        /// </summary>
        public float GetElapsedTimeForGameState(Match3Flow.GameState gameState)
        {
            return gameFlow.GetState(gameState).GetAverageElapsedTime();
        }

        public bool CheckNoTimeLimitationBooster()
        {
            return isNoTimeLimitBoosterUsed;
        }

        /// <summary>
        /// Stores the count both as the total available and as the current GameConstraint, then
        /// checks whether to play the move reminder.
        /// </summary>
        public void SetTotalMovesAvailable(int moveCount)
        {
            totalMovesAvailable = moveCount;
            GameConstraint = moveCount;
            CheckAndPlayMoveReminder();
        }

        /// <summary>
        /// Converts the level's drop chances into arrays indexed by cube type, then initializes the
        /// analyzer with them. It needs gameBoard to exist already.
        /// </summary>
        private void initBoardAnalyzer()
        {
            int highestCubeType = 0;
            int totalCubeChance = 0;
            // First pass: finds the highest type index, which sets the array length, and sums all
            // chances.
            foreach (var cubeChance in boardData.DropCubeChanceList)
            {
                if (cubeChance.Type > highestCubeType)
                {
                    highestCubeType = cubeChance.Type;
                }
                totalCubeChance += cubeChance.GenerateChance;
            }
            cubeTypesForBoardAnalyzer = new int[highestCubeType + 1];
            for (int i = 0; i < cubeTypesForBoardAnalyzer.Length; i++)
            {
                cubeTypesForBoardAnalyzer[i] = i;
            }

            cubeChanceForBoardAnalyzer = new float[highestCubeType + 1];
            foreach (var cubeChance in boardData.DropCubeChanceList)
            {
                // Scales each chance to a percentage of the total. For example, types 0 and 2 with
                // chances 30 and 10 give a total of 40 and arrays of length 3, with chances [75,
                // 0, 25]. An empty list leaves one slot at 0 and never divides. If a type appears
                // twice, its later entry overwrites the slot, while the total counts both entries.
                cubeChanceForBoardAnalyzer[cubeChance.Type] = cubeChance.GenerateChance * (100f / totalCubeChance);
            }

            boardAnalyzer = new BoardAnalyzer<GenericBoardTileData>();
            boardAnalyzer.Init(
                gameBoard,
                cubeTypesForBoardAnalyzer,
                cubeChanceForBoardAnalyzer
                );
        }

        /// <summary>
        /// Debug drawing made of two GUI boxes: a 120-wide box listing the cube types whose chance
        /// is above zero, and to its right a 500-wide box with the analyzer's text.
        /// initBoardAnalyzer must have run first.
        /// </summary>
        public void DrawBoardAnalyzerData(int x = 0, int y = 0)
        {
            var cubeChanceText = new StringBuilder();
            for (int i = 0; i < cubeTypesForBoardAnalyzer.Length; i++)
            {
                if (cubeChanceForBoardAnalyzer[i] <= float.Epsilon) continue;

                cubeChanceText.Append((CubeType)cubeTypesForBoardAnalyzer[i]);
                cubeChanceText.Append("\n");
            }

            GUI.Box(new Rect(x, y, 120, 100), cubeChanceText.ToString());
            GUI.Box(new Rect(x + 120, y, 500, 100), boardAnalyzer.ToString());
        }

        public void LoadBoardData(string boardName)
        {
            // Resets the global managers, GUI and boosters before loading the board file, so
            // nothing from a previous level carries over.
            WallManager.Init();
            EmergencyBatteryReady = true;

            GUIManager.inst.ResetStarGaugeVariables();
            GUIManager.inst.HideAllObjective();
            GUIManager.inst.StopHourGlass(100f);
            GUIManager.inst.SetupItemButtons();
            BoosterManager.inst.SetupSelectedInGameBoosterCallBack(triggerSelectedBoosterCallBack, triggerDeSelectedBoosterCallBack);
            GUIManager.inst.UpdateBoosterDataAndGui();
            BoosterManager.inst.EnableAllBooster();

            List<List<string>> tileSequenceData;
            // The out parameter returns the raw per-cell strings, which the loop below scans into
            // randomCubeTiles.
            boardData = BoardDataFilesUtil.LoadBoardDataFromFile(boardName, out tileSequenceData);
            // Lets the board data ask this manager for random cube types through
            // getRandomCubeType.
            boardData.GetRandomCubeTypeDelegate = getRandomCubeType;
            // Always 9×9, whatever the loaded data's size; each cell's entry is split on commas
            // before the token is looked up.
            randomCubeTiles = new bool[9, 9];
            for (int y = 0; y < tileSequenceData.Count; y++)
            {
                for (int x = 0; x < tileSequenceData[y].Count; x++)
                {
                    var stringData = tileSequenceData[y][x].Split(',');
                    randomCubeTiles[y, x] = stringData.Contains("rc");
                }
            }

            CubeManager.inst.TimeBombCountDown = boardData.TimeBombCountDown;

            fingerIndicator = new FingerIndicator();
            chargeCubesCombineTile = new List<GenericBoardTileData>();
            // generate the board, tile positions
            gameBoard = new GameBoard<GenericBoardTileData>();

            // set use defined value
            uint boardRows = (uint)boardData.TileList.Count;
            // The column count comes from the first row, so the grid takes the width of row 0.
            uint boardColumns = (uint)boardData.TileList[0].Count;

            // Takes columns first and rows second; user data is then pulled per tile through
            // getTileUserDataCallback.
            gameBoard.CreateSquareBoard(boardColumns, boardRows);
            gameBoard.SetTilesUserData(getTileUserDataCallback);
            gameBoard.LogBoardData(printTileDataCallback);

            // remain game logic
            gameFlow = new Match3Flow();
            // Callbacks are registered before Start. The InitializeBoard start state has no
            // delegate registered here.
            gameFlow.SetUpdateDelegate(updateWaitForUserInputCallback, Match3Flow.GameState.WaitForUserInput);

            gameFlow.SetUpdateDelegate(updateProcessInputCallback, Match3Flow.GameState.ProcessInput);
            gameFlow.SetUpdateDelegate(updateResolveBoosterCallback, Match3Flow.GameState.ResolveBooster);

            gameFlow.SetTransitionDelegate(waitForUserInputTransitionCallback, Match3Flow.GameState.WaitForUserInput);
            gameFlow.SetTransitionDelegate(transitionToResolveBoosterCallback, Match3Flow.GameState.ResolveBooster);

            gameFlow.SetUpdateDelegate(updateResolveCombinationCallback, Match3Flow.GameState.ResolveCombination);
            gameFlow.SetUpdateDelegate(updateRefillBoardCallback, Match3Flow.GameState.RefillBoard);
            gameFlow.Start(Match3Flow.GameState.InitializeBoard);

            setupBoss();

            failConfirmationManager = new FailConfirmationManager();
            failConfirmationManager.LoadOffersData("FailConfirmationData.json");

            quiteConfirmationManager = new FailConfirmationManager();
            quiteConfirmationManager.LoadOffersData("QuiteConfirmationData.json");

            CheckIsCubeCombineInBoardExist(true);

            // The start board is set up before its scene objects and the finger indicator are
            // generated from it.
            SetupStartBoard();
            GenerateBoardTranformInScene();
            generateBoardFingerIndicator();

            setupObjectiveCubeDropControl();

            // Runs after gameBoard is created and boardData is loaded, since the analyzer needs
            // both the grid and the drop chances.
            initBoardAnalyzer();
            // reset all graphic background list
            PathList = new List<GenericBoardTileData>();
            TilePathBombSequenceList = new List<GenericBoardTileData>();
            TilePathBombNoneSequenceList = new List<GenericBoardTileData>();
            cubeDropPointDictionary = new Dictionary<int, int>();
            cubeButtomPointDictionary = new Dictionary<int, int>();
            // The drop-point and bottom-point dictionaries are allocated empty just above, then
            // filled here.
            InitialiseCubeDropPoint();
            InitialiseCubeButtomPoint();
            TurnsForDoubleScore = 0;
            turnsForDoubleScoreToSet = 0;
            TurnsForDoubleCollect = 0;
            turnsForDoubleCollectToSet = 0;
            currentDelayCount = 0f;
            justSpentMove = false;
            TileBlastList = new List<GenericBoardTileData>();
            BombSequencePool = new Dictionary<Vector2, IBombSequence>();
            TempBombSequencePool = new Dictionary<Vector2, IBombSequence>();
            ProcessBombList = new List<IBombSequence>();
            AllBlastListForCheck = new List<GenericBoardTileData>();
            _destroyTileList = new List<GenericBoardTileData>();
            EnableRecieveTouchInput = true;
            EnableForceReleaseInput = false;
            EnableCountTimeForTimeLimitation = false;
            TimeLimitationCount = 0f;
            _bombPatternList = new List<CombinePatternData>();
            CurrentMoveRange = new MoveRangeData();
            _combineListForDestroy = new List<CombineCubeData>();
            _currentTimeCount = 0f;
            _previousPathList = new List<GenericBoardTileData>();
            _newAutoPathLine = new List<GenericBoardTileData>();
            EnableCubeCombine = true;
            isBoosterTrigger = false;
            // Copies the level's move limitation into the shared static field and keeps the
            // original in defaultLevelMoveLimitation.
            currentMoveLimitation = GameSceneManager.inst.CurrentLevelData.moveLimitationConfig;
            GUIManager.inst.HideAllIdolBoosterIcon();
            defaultLevelMoveLimitation = currentMoveLimitation;
            GUIManager.inst.ResetDefaultValue();
            deActivateNoTimeLimitBooster();
            isNoTimeLimitBoosterUsed = false;
            targetCubeIsMetRequirement = new Dictionary<CubeType, bool>();
            overAllCombo = 0;
            noMoreMoves = false;
            resetBoardCount = 0;
            JellyMaxCount = 0;
            FreeJellyCount = 0;
            afterMoveCompensationResolveCount = 0;
            // Sets the end-game countdown back to its full 2.5 seconds.
            endGameDelay = END_GAME_DELAY;

            ComboManager.Init();

            BuyGoldPopup.SetupReleaseMouseCallBack(ReleaseDragMouse);
            LevelStatUtil.Init();

            // setup daily rewards
            if (DailyQuestManager.IsUserUnlockingQuestSystem())
            {
                DailyQuestManager.StartRecordCollective();
            }

            // These callbacks send effect events from the SFX manager back into board methods.
            SFXManager.inst.SetupCollectCubeDestroyCallBack(CollectCubeDestroyCallback);
            SFXManager.inst.SetupFireballHitCallBack(fireballhitBossCallback);
            SFXManager.inst.SetupBombCreateCallBack(generateBombTileForCallBack);
            SFXManager.inst.SetupCompensationBombCreateCallBack(spawnMoveCompensationBombCallback);
            SFXManager.inst.SetupBossAttackFxCallback(replaceRamdomCubeWithObstableCallBack);
            // GetComponent requires a CharacterManager on the same GameObject; the next line calls
            // into it directly.
            character = GetComponent<CharacterManager>();
            character.Reset();
            character.SetupResetCompensation(resetTimeCountForMoveCompensation);
            character.SetStickSprite();
            InventoryManager.Instance.OnStickChargeUsed += OnStickChargeUsed;
            IsStickChargeUsedInLevel = false;
            // Tells the character whether this is a boss level, based on the DefeatBoss objective.
            character.SetLevelType(GameSceneManager.inst.CurrentLevelData.objective == TALRORALevelData.OBJECTIVE.DefeatBoss);
            isProcessBonusSequence = false;

            ResetBeacons();
        }

        /// <summary>
        /// Visits every tile in row order and resets the BeaconBehaviour of any beacon cube on the
        /// Bottom layer; tiles with no cube there, or a non-beacon cube, are skipped.
        /// </summary>
        public void ResetBeacons()
        {
            foreach (var tile in gameBoard.AllTilesByRow())
            {
                GenericBoardTileData tileData = tile.UserData;
                GenericCube cube = tileData.GetCubeData(TileLayer.Bottom);
                if (cube == null || !CubeManager.IsBeacon(cube.Type)) continue;
                BeaconBehaviour tempBeacon = cube.SceneObject.GetComponent<BeaconBehaviour>();
                tempBeacon.Reset();
            }
        }

        private void Update()
        {
            // Builds the cube objects once the tile objects exist but the cubes do not; both flags
            // are set outside this method.
            if (isInitTile && !isInitCube)
            {
                GenerateAllCubeTranformInScene();
            }

            // Each timer only climbs until it reaches its threshold, so it stops there. Setting a
            // timer back to 0 elsewhere starts its delay window again.
            if (currentDelayCount < MAXRESET_COUNT)
            {
                currentDelayCount += Time.deltaTime;
            }

            if (currentBeachballCount < MAXRESET_BEACHBALLDROP)
            {
                currentBeachballCount += Time.deltaTime;
            }

            if (currentBombSequenceCount < MAXRESET_BOMBSEQUENCECOUNT)
            {
                currentBombSequenceCount += Time.deltaTime;
                // Runs after the path-line timer was advanced in the same frame, so it holds that
                // timer at 0 for the whole bomb sequence window.
                currentDelayCount = 0f;
            }

            if (fingerIndicator != null)
            {
                fingerIndicator.Update();
            }

            // Counts the item delay down by frame time; it can end slightly below 0.
            if (itemActivateDelay > 0f)
            {
                itemActivateDelay -= Time.deltaTime;
            }
        }

        private void OnGUI()
        {
            // Draws nothing outside debug builds; otherwise it draws only when a board is loaded
            // and the debug flag is set.
            if (!Debug.isDebugBuild) return;

            if (IsBoardReady() && ShowBoardAnalyzerDebugInfo == true)
            {
                DrawBoardAnalyzerData();
            }
        }

        /// <summary>
        /// Only boss levels give the boss the extra constraint. The character always receives the
        /// added amount through UsedMove, and then AddMoreConstraint.
        /// </summary>
        public void SetupNewConstraintForBoss(int newConstraint)
        {
            if (GameSceneManager.inst.CurrentLevelData.objective == TALRORALevelData.OBJECTIVE.DefeatBoss)
            {
                boss.AddMoreConstraint(newConstraint);
            }
            character.UsedMove(newConstraint);
            character.AddMoreConstraint();
        }

        /// <summary>
        /// Adds moves to GameConstraint and, on boss levels, to the boss. The character receives
        /// the new total rather than the added amount: with 5 moves left and 3 added,
        /// GameConstraint becomes 8, the boss gets 3 and UsedMove gets 8.
        /// </summary>
        public void AddMoveWithItem(int movesToAdd)
        {
            GameConstraint += movesToAdd;
            if (GameSceneManager.inst.CurrentLevelData.objective == TALRORALevelData.OBJECTIVE.DefeatBoss)
            {
                boss.AddMoreConstraint(movesToAdd);
            }
            character.UsedMove((int)GameConstraint);
            character.AddMoreConstraint();
            CheckAndPlayMoveReminder();
        }
    }
}
