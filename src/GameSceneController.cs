/*
 * Runs one play session of a territory-capture level in Unity. Awake loads the level grid and
 * scoring rules, Start spawns the player, gas pickups, barracks, soldiers and the barbed-wire
 * borders around enemy land, and Update drives the countdown and the Escape key. The jagged
 * GameMap array of Area cells is the shared state: the capture, steal and border routines all read
 * and rewrite each cell's State flags and the prefabs it owns. When the player closes a path,
 * PlayerCapturedLand converts the path and any enclosed enemy regions with nobody on them,
 * rebuilds borders and reports to the HighScoreManager, which may lead to EndGame. EndGame settles
 * the result, plays a player animation that opens the end-level window, and saves per-level
 * progress. Its saved try count later slows soldiers in InitializePrefabs.
 */
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class GameSceneController : MonoBehaviour
{
    public GameObject Player;

    public GameObject PlayerAreaPrefab;
    public GameObject PlayerAreas;

    public GameObject BarrackPrefab;
    public GameObject SoldierPrefab;
    public GameObject SoldiersLayer;

    public GameObject EnemyAreaPrefab;
    public GameObject BarbedWireHorizontalPrefab;
    public GameObject BarbedWireVerticalPrefab;
    public GameObject EnemyAreaBorderPost;
    public GameObject EnemyAreas;

    public GameObject GasAreaPrefab;
    public GameObject GasAreasLayer;

    public HighScoreManager highScoreManager;

    public EndLevelWindow UIEndLevelMenu;
    public Button PauseMenuButton;
    public PauseMenu PauseMenu;

    public Animator TimeLabelAnimator;
    public AudioSource CountdownTimer10;

    /// <summary>
    /// Cached hash of the "PlayOnce" trigger, so Update can fire the time label animation without
    /// hashing the string again.
    /// </summary>
    private readonly int playOnce = Animator.StringToHash("PlayOnce");

    /// <summary>
    /// Holds every soldier spawned through AddNewSoldier; capture and end-of-game code iterate over
    /// it. It is created in InitializePrefabs, so it stays null until Start runs.
    /// </summary>
    private List<SoldierBehavior> soldierBehaviors;

    private PlayerBehavior playerBehavior;

    /// <summary>
    /// Level returned by LevelsProvider in InitializeMap. Start, the capture code and EndGame read
    /// it directly, so they need that lookup to have returned a level.
    /// </summary>
    private Level gameLevel;

    /// <summary>
    /// The static field keeps its value across scene loads. The getter reads any value of zero or
    /// below as level 1 and writes 1 back, so an unset field or a value of -3 both load level 1.
    /// </summary>
    private static int selectedLevel;
    public static int SelectedLevel
    {
        get
        {
            if (selectedLevel <= 0)
            {
                selectedLevel = 1;
            }
            return selectedLevel;
        }
        set
        {
            selectedLevel = value;
        }
    }

    /// <summary>
    /// Passed with SelectedLevel to LevelsProvider.GetMap to choose the level variant; being
    /// static, it keeps its value across scene loads.
    /// </summary>
    public static bool IsLevelDifficultySetToEasy { get; set; }

    private GameStatus gameStatus;
    /// <summary>
    /// Grid indexed [i][j]. The neighbour flags treat i - 1 as up, i + 1 as down, j - 1 as left and
    /// j + 1 as right. Every neighbour guard in this class requires i - 1 &gt; 0 or j - 1 &gt; 0,
    /// so cells at index 0 are never touched as neighbours.
    /// </summary>
    public Area[][] GameMap { get; set; }

    /// <summary>
    /// True only when both the project constant and Everyplay report recording support; it gates
    /// each Everyplay call in this class.
    /// </summary>
    private bool everyplaySupported;
    /// <summary>
    /// Length of the longest captured path so far in this session; a new thumbnail is taken only
    /// when a capture beats it.
    /// </summary>
    private int everyplayBestThumbnailCounter;

    /// <summary>
    /// Building the map in Awake means GameMap and the scoring setup exist before any Start method
    /// runs, including this class's own Start, which spawns objects from them.
    /// </summary>
    void Awake()
    {
        InitializeMap();

        if (Constants.EveryplayRecordingSupported() && Everyplay.IsRecordingSupported())
        {
            everyplaySupported = true;
            Everyplay.StartRecording();
        }
    }

    void Start()
    {
        InitializePrefabs();
        // Status becomes Running before the first Update, which checks it against Ended.
        gameStatus = GameStatus.Running;
        switch (gameLevel.LevelNumber)
        {
            // here we put levels in witch we want a user to start at start
            case 1:
            case 4:
            case 5:
            case 6:
            case 9:
            case 12:
            case 14:
            case 16:
            case 21:
            case 24:
            case 26:
            case 29:
            case 32:
            case 35:
                // A time scale of 0 freezes the scene at load. Time.timeSinceLevelLoad is scaled
                // time, so the countdown in Update also holds until the scale is raised elsewhere.
                Time.timeScale = 0f;
                break;
            default:
                Time.timeScale = 1f;
                break;
        }
    }

    /// <summary>
    /// Each frame, while the game is not over and the level has a time limit, refreshes the
    /// remaining-time label and ends the game at zero. It also toggles the pause menu on Escape.
    /// </summary>
    void Update()
    {
        if (gameStatus != GameStatus.Ended && highScoreManager.IsTimeEnabled)
        {
            // Remaining time is the level duration minus scaled time since load. For example, a 60
            // second level at 52.5 seconds leaves 7.5, which takes the final-ten-seconds branch
            // below.
            var remainingTime = gameLevel.GameDuration - Time.timeSinceLevelLoad;
            highScoreManager.UpdateRemaingTimeText(remainingTime);
            if (remainingTime <= 0)
            {
                // The label is clamped to zero because remainingTime can already be negative on
                // the frame it crosses. EndGame sets the status to Ended, so this branch runs
                // once.
                highScoreManager.UpdateRemaingTimeText(0);
                EndGame(GameResult.TimeOut);
            }
            else if (remainingTime < 10)
            {
                // Restarting only when the clip is not playing keeps the warning sound and the
                // label trigger from firing every frame. If the clip finishes before time runs
                // out, both fire again.
                if (!CountdownTimer10.isPlaying)
                {
                    CountdownTimer10.Play();
                    TimeLabelAnimator.SetTrigger(playOnce);
                }
            }

        }
        // Escape closes an open pause menu; otherwise it opens the menu through the same path the
        // operating system pause uses.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (PauseMenu.Canvas.enabled)
            {
                PauseMenu.Resume();
                PauseMenu.Canvas.enabled = false;
            }
            else
            {
                OnApplicationPause(true);
            }
        }
    }

    /// <summary>
    /// Stops the Everyplay recording that Awake started when the device supports it.
    /// </summary>
    void OnDestroy()
    {
        if (everyplaySupported)
        {
            Everyplay.StopRecording();
        }
    }

    /// <summary>
    /// Unity calls this with true when the app goes to the background and with false when it
    /// returns; Update also calls it with true for Escape.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        // The pause menu opens through a synthetic pointer click on the pause button, so it runs
        // whatever that button's click handler does. Nothing happens here once the game has ended.
        if (gameStatus != GameStatus.Ended && pauseStatus)
        {
            ExecuteEvents.Execute(PauseMenuButton.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
            if (everyplaySupported && Everyplay.IsRecording())
            {
                Everyplay.PauseRecording();
            }
        }
        // On resume, reports app activation to Facebook. If the SDK is not initialized yet, it
        // initializes it first and activates in the completion callback.
        if (!pauseStatus)
        {
            if (FB.IsInitialized)
            {
                FB.ActivateApp();
            }
            else
            {
                FB.Init(() => { FB.ActivateApp(); });
            }
        }
    }

    /// <summary>
    /// Loads the selected level and gives its time limit, move limit and goal values to the
    /// HighScoreManager. If GetMap returns null, gameLevel and GameMap stay unset.
    /// </summary>
    private void InitializeMap()
    {
        gameLevel = LevelsProvider.GetMap(SelectedLevel, IsLevelDifficultySetToEasy);
        if (gameLevel != null)
        {
            // The level number is stamped from SelectedLevel. Start, progress lookups and EndGame
            // all key on it.
            gameLevel.LevelNumber = SelectedLevel;
            GameMap = gameLevel.GameMap;
            highScoreManager.InitTheGame(gameLevel.GameDuration, gameLevel.GameMoves, gameLevel.GameGoal, gameLevel.GameGoalInPercentage);
        }
    }

    /// <summary>
    /// Walks every cell once in i-then-j order, spawning objects from the cell flags and counting
    /// enemy land. It then passes the star limits and that count to the HighScoreManager. It needs
    /// InitializeMap to have filled GameMap first.
    /// </summary>
    private void InitializePrefabs()
    {
        soldierBehaviors = new List<SoldierBehavior>();
        var numberOfEnemyPlayableAreas = 0;
        var progress = GameProgress.Instance.GetLevelProgress(gameLevel.LevelNumber);
        // Slows soldiers on repeated attempts. The stored try count maps 3 to 0.1, 4 to 0.2, 5 to
        // 0.3, 6 to 0.4, and 7 or more to 0.5; no saved progress or fewer than 3 tries leaves 0.
        // After three finished attempts, the fourth run gets 0.1.
        var difficultySpeedDecreaser = 0f;
        if ((progress != null) && (progress.NumberOfTries > 2))
        {
            switch (progress.NumberOfTries)
            {
                case 3:
                    difficultySpeedDecreaser = 0.1f;
                    break;
                case 4:
                    difficultySpeedDecreaser = 0.2f;
                    break;
                case 5:
                    difficultySpeedDecreaser = 0.3f;
                    break;
                case 6:
                    difficultySpeedDecreaser = 0.4f;
                    break;
                default:
                    difficultySpeedDecreaser = 0.5f;
                    break;
            }
        }

        for (var i = 0; i < GameMap.Length; i++)
        {
            for (var j = 0; j < GameMap[i].Length; j++)
            {
                // The player cell positions and activates the shared Player object, and caches its
                // PlayerBehavior for StealinCapturedLand and EndGame.
                if ((GameMap[i][j].State & AreaState.Player) == AreaState.Player)
                {
                    playerBehavior = Player.GetComponent<PlayerBehavior>();
                    Player.transform.position = GameMap[i][j].MiddlePoint;
                    Player.SetActive(true);
                }
                // One gas object covers the cell and its four orthogonal neighbours in bounds:
                // they share the GasPrefab reference and gain the Gas flag. The null check means
                // neighbours reached later in the scan do not spawn a second object, and a pickup
                // on any of those cells refers to the same object.
                if (((GameMap[i][j].State & AreaState.Gas) == AreaState.Gas) && (GameMap[i][j].GasPrefab == null))
                {
                    var gasPrefabGameObject = Instantiate(GasAreaPrefab, GameMap[i][j].MiddlePoint, Quaternion.identity) as GameObject;
                    gasPrefabGameObject.transform.parent = GasAreasLayer.gameObject.transform;
                    GameMap[i][j].GasPrefab = gasPrefabGameObject;
                    if (j - 1 > 0)
                    {
                        GameMap[i][j - 1].GasPrefab = gasPrefabGameObject;
                        GameMap[i][j - 1].State |= AreaState.Gas;
                    }
                    if (i - 1 > 0)
                    {
                        GameMap[i - 1][j].GasPrefab = gasPrefabGameObject;
                        GameMap[i - 1][j].State |= AreaState.Gas;
                    }
                    if (i + 1 < GameMap.Length)
                    {
                        GameMap[i + 1][j].GasPrefab = gasPrefabGameObject;
                        GameMap[i + 1][j].State |= AreaState.Gas;
                    }
                    if (j + 1 < GameMap[i].Length)
                    {
                        GameMap[i][j + 1].GasPrefab = gasPrefabGameObject;
                        GameMap[i][j + 1].State |= AreaState.Gas;
                    }
                }
                // Barracks use the same five-cell footprint and sharing rule as gas.
                if (((GameMap[i][j].State & AreaState.Barrack) == AreaState.Barrack) && (GameMap[i][j].BarrackPrefab == null))
                {
                    var barrackPrefabGameObject = Instantiate(BarrackPrefab, GameMap[i][j].MiddlePoint, Quaternion.identity) as GameObject;
                    barrackPrefabGameObject.transform.parent = SoldiersLayer.gameObject.transform;
                    GameMap[i][j].BarrackPrefab = barrackPrefabGameObject;
                    var barrackBehavior = barrackPrefabGameObject.GetComponent<BarrackBehavior>();
                    // SetParameters gives the barrack this controller and the indexes of its
                    // centre cell.
                    barrackBehavior.SetParameters(this, i, j);
                    if (j - 1 > 0)
                    {
                        GameMap[i][j - 1].BarrackPrefab = barrackPrefabGameObject;
                        GameMap[i][j - 1].State |= AreaState.Barrack;
                    }
                    if (i - 1 > 0)
                    {
                        GameMap[i - 1][j].BarrackPrefab = barrackPrefabGameObject;
                        GameMap[i - 1][j].State |= AreaState.Barrack;
                    }
                    if (i + 1 < GameMap.Length)
                    {
                        GameMap[i + 1][j].BarrackPrefab = barrackPrefabGameObject;
                        GameMap[i + 1][j].State |= AreaState.Barrack;
                    }
                    if (j + 1 < GameMap[i].Length)
                    {
                        GameMap[i][j + 1].BarrackPrefab = barrackPrefabGameObject;
                        GameMap[i][j + 1].State |= AreaState.Barrack;
                    }
                }
                // Each Enemy-flagged cell spawns one soldier at the cell centre. The soldier gets
                // the cell's speed, water speed, type and start direction, plus the retry
                // slowdown.
                if ((GameMap[i][j].State & AreaState.Enemy) == AreaState.Enemy)
                {
                    AddNewSoldier(
                        i,
                        j,
                        GameMap[i][j].Enemy.EnemySpeed,
                        GameMap[i][j].Enemy.EnemySpeedOnWater,
                        GameMap[i][j].Enemy.EnemyType,
                        new Vector2(
                            GameMap[i][j].Enemy.StartDirectionX,
                            GameMap[i][j].Enemy.StartDirectionY),
                        difficultySpeedDecreaser);
                    // The Enemy bit is removed from the cell's State after spawning; its other
                    // flags stay.
                    GameMap[i][j].State &= ~AreaState.Enemy;
                }
                // The gas and barrack steps above only OR their own bits into neighbours, so they
                // leave unchanged the EnemyLand bits this border step reads.
                if ((GameMap[i][j].State & AreaState.EnemyLand) == AreaState.EnemyLand)
                {
                    numberOfEnemyPlayableAreas += 1;
                    GetEnemyAreaPrefab(i, j, GameMap[i][j]);
                }
            }
        }
        // The count of EnemyLand cells found in the scan is handed over with the three star limits
        // from the level.
        highScoreManager.SetGameRules(gameLevel.StarLimitFirst, gameLevel.StarLimitSecond, gameLevel.StarLimitThird, numberOfEnemyPlayableAreas);
    }

    /// <summary>
    /// Instantiates a soldier at a cell centre under SoldiersLayer and gives it a back-reference to
    /// this controller and its movement settings. It then registers the soldier in soldierBehaviors
    /// so the capture and end-game code reach it. soldierBehaviors must already exist;
    /// InitializePrefabs creates it before its first call.
    /// </summary>
    public void AddNewSoldier(int i, int j, float enemySpeed, float enemySpeedOnWater, EnemyType enemyType, Vector2 initialDirection, float difficultySpeedDecreaser)
    {
        var enemyGameObject = Instantiate(SoldierPrefab, GameMap[i][j].MiddlePoint, Quaternion.identity) as GameObject;
        var enemyBehavior = enemyGameObject.GetComponent<SoldierBehavior>();
        enemyBehavior.gameController = this;
        enemyGameObject.transform.parent = SoldiersLayer.gameObject.transform;
        enemyBehavior.soliderSpeed = enemySpeed;
        enemyBehavior.soliderSpeedOnWater = enemySpeedOnWater;
        enemyBehavior.difficultySpeedDecreaser = difficultySpeedDecreaser;
        enemyBehavior.soldierType = enemyType;
        enemyBehavior.initialDirection = initialDirection;
        soldierBehaviors.Add(enemyBehavior);
    }

    /// <summary>
    /// Chooses the barbed-wire and post pieces for one enemy-land cell from its neighbours. The
    /// number of orthogonal EnemyLand neighbours (0 to 4) selects a case, and the diagonal flags
    /// refine which corners get a wire or a post. Pieces go at the cell's corner points WS, ES, WN
    /// and EN, and the area owns them through AddPrefabToArea.
    /// </summary>
    private void GetEnemyAreaPrefab(int i, int j, Area area)
    {
        int numberOfEnemyLandNeighbours = 0;
        bool isNeighbourUpAreaEnemyLand = false;
        bool isNeighbourDownAreaEnemyLand = false;
        bool isNeighbourRightAreaEnemyLand = false;
        bool isNeighbourLeftAreaEnemyLand = false;

        bool isNeighbourLeftUpAreaEnemyLand = false;
        bool isNeighbourRightUpAreaEnemyLand = false;
        bool isNeighbourLeftDownAreaEnemyLand = false;
        bool isNeighbourRightDownAreaEnemyLand = false;

        bool isNeighbourAnyAreaPlayerLand = false;

        // The four orthogonal checks raise numberOfEnemyLandNeighbours; the diagonal checks
        // further down only set flags.
        if (i - 1 > 0)
            if ((GameMap[i - 1][j].State & AreaState.EnemyLand) == AreaState.EnemyLand)
            {
                isNeighbourUpAreaEnemyLand = true;
                numberOfEnemyLandNeighbours += 1;
            }
            else if ((GameMap[i - 1][j].State & AreaState.PlayerLand) == AreaState.PlayerLand)
            {
                isNeighbourAnyAreaPlayerLand = true;
            }
        if (i + 1 < GameMap.Length)
            if ((GameMap[i + 1][j].State & AreaState.EnemyLand) == AreaState.EnemyLand)
            {
                isNeighbourDownAreaEnemyLand = true;
                numberOfEnemyLandNeighbours += 1;
            }
            else if ((GameMap[i + 1][j].State & AreaState.PlayerLand) == AreaState.PlayerLand)
            {
                isNeighbourAnyAreaPlayerLand = true;
            }
        if (j - 1 > 0)
            if ((GameMap[i][j - 1].State & AreaState.EnemyLand) == AreaState.EnemyLand)
            {
                isNeighbourLeftAreaEnemyLand = true;
                numberOfEnemyLandNeighbours += 1;
            }
            else if ((GameMap[i][j - 1].State & AreaState.PlayerLand) == AreaState.PlayerLand)
            {
                isNeighbourAnyAreaPlayerLand = true;
            }
        if (j + 1 < GameMap[i].Length)
            if ((GameMap[i][j + 1].State & AreaState.EnemyLand) == AreaState.EnemyLand)
            {
                isNeighbourRightAreaEnemyLand = true;
                numberOfEnemyLandNeighbours += 1;
            }
            else if ((GameMap[i][j + 1].State & AreaState.PlayerLand) == AreaState.PlayerLand)
            {
                isNeighbourAnyAreaPlayerLand = true;
            }
        // The diagonal flags keep their names as declared: LeftUp is (i - 1, j - 1), LeftDown is
        // (i - 1, j + 1), RightUp is (i + 1, j - 1) and RightDown is (i + 1, j + 1).
        if ((i - 1 > 0) && (j - 1 > 0))
            if ((GameMap[i - 1][j - 1].State & AreaState.EnemyLand) == AreaState.EnemyLand)
            {
                isNeighbourLeftUpAreaEnemyLand = true;
            }
            else if ((GameMap[i - 1][j - 1].State & AreaState.PlayerLand) == AreaState.PlayerLand)
            {
                isNeighbourAnyAreaPlayerLand = true;
            }
        if ((i - 1 > 0) && (j + 1 < GameMap[i].Length))
            if ((GameMap[i - 1][j + 1].State & AreaState.EnemyLand) == AreaState.EnemyLand)
            {
                isNeighbourLeftDownAreaEnemyLand = true;
            }
            else if ((GameMap[i - 1][j + 1].State & AreaState.PlayerLand) == AreaState.PlayerLand)
            {
                isNeighbourAnyAreaPlayerLand = true;
            }
        if ((i + 1 < GameMap.Length) && (j - 1 > 0))
            if ((GameMap[i + 1][j - 1].State & AreaState.EnemyLand) == AreaState.EnemyLand)
            {
                isNeighbourRightUpAreaEnemyLand = true;
            }
            else if ((GameMap[i + 1][j - 1].State & AreaState.PlayerLand) == AreaState.PlayerLand)
            {
                isNeighbourAnyAreaPlayerLand = true;
            }
        if ((i + 1 < GameMap.Length) && (j + 1 < GameMap[i].Length))
            if ((GameMap[i + 1][j + 1].State & AreaState.EnemyLand) == AreaState.EnemyLand)
            {
                isNeighbourRightDownAreaEnemyLand = true;
            }
            else if ((GameMap[i + 1][j + 1].State & AreaState.PlayerLand) == AreaState.PlayerLand)
            {
                isNeighbourAnyAreaPlayerLand = true;
            }
        switch (numberOfEnemyLandNeighbours)
        {
            // Enemy land on all four sides. If every diagonal is also enemy land, the cell gets no
            // pieces. Otherwise a vertical wire and a post go on the WS corner, but only when (i -
            // 1, j - 1) is not enemy land.
            case 4:
                {
                    bool areAllDiagonalsEnemyLand = (isNeighbourLeftDownAreaEnemyLand && isNeighbourLeftUpAreaEnemyLand && isNeighbourRightUpAreaEnemyLand && isNeighbourRightDownAreaEnemyLand);
                    if (!areAllDiagonalsEnemyLand)
                    {
                        AddPrefabToArea(!isNeighbourLeftUpAreaEnemyLand, GameMap[i][j].WSPoint, area, BarbedWireVerticalPrefab);
                        AddPrefabToArea(!isNeighbourLeftUpAreaEnemyLand, GameMap[i][j].WSPoint, area, EnemyAreaBorderPost);
                    }
                    break;
                }
            // Three sides. When up and down are both enemy land, exactly one of left or right is
            // missing and the first group applies. Otherwise left and right are both enemy land,
            // and the second group handles the missing up or down.
            case 3:
                {
                    bool areUpAndDownEnemyLand = isNeighbourUpAreaEnemyLand && isNeighbourDownAreaEnemyLand;
                    if (areUpAndDownEnemyLand)
                    {
                        AddPrefabToArea(isNeighbourRightAreaEnemyLand && !isNeighbourLeftUpAreaEnemyLand, GameMap[i][j].WSPoint, area, BarbedWireHorizontalPrefab);
                        AddPrefabToArea(isNeighbourRightAreaEnemyLand && isNeighbourLeftUpAreaEnemyLand, GameMap[i][j].WSPoint, area, BarbedWireVerticalPrefab);
                        AddPrefabToArea(isNeighbourRightAreaEnemyLand && isNeighbourLeftUpAreaEnemyLand, GameMap[i][j].WSPoint, area, EnemyAreaBorderPost);

                        AddPrefabToArea(isNeighbourLeftAreaEnemyLand && !isNeighbourLeftUpAreaEnemyLand, GameMap[i][j].WSPoint, area, BarbedWireVerticalPrefab);
                        AddPrefabToArea(isNeighbourLeftAreaEnemyLand && !isNeighbourLeftUpAreaEnemyLand, GameMap[i][j].WSPoint, area, EnemyAreaBorderPost);

                        AddPrefabToArea(isNeighbourLeftAreaEnemyLand && !isNeighbourLeftDownAreaEnemyLand, GameMap[i][j].WNPoint, area, BarbedWireHorizontalPrefab);
                        break;
                    }

                    AddPrefabToArea(isNeighbourDownAreaEnemyLand && !isNeighbourLeftUpAreaEnemyLand, GameMap[i][j].WSPoint, area, BarbedWireVerticalPrefab);
                    AddPrefabToArea(isNeighbourDownAreaEnemyLand && isNeighbourLeftUpAreaEnemyLand, GameMap[i][j].WSPoint, area, EnemyAreaBorderPost);

                    AddPrefabToArea(isNeighbourUpAreaEnemyLand && !isNeighbourRightUpAreaEnemyLand, GameMap[i][j].ESPoint, area, BarbedWireVerticalPrefab);
                    AddPrefabToArea(isNeighbourUpAreaEnemyLand && isNeighbourRightUpAreaEnemyLand, GameMap[i][j].ESPoint, area, EnemyAreaBorderPost);

                    AddPrefabToArea(isNeighbourUpAreaEnemyLand && !isNeighbourLeftUpAreaEnemyLand, GameMap[i][j].WSPoint, area, EnemyAreaBorderPost);
                    break;
                }
            // Two sides. Each condition names one of the six side pairs (up+down, left+right,
            // up+left, down+right, up+right, down+left), and the diagonal flags pick the corners.
            // For example, with only down and right as enemy land, the only piece placed is a post
            // on the WS corner.
            case 2:
                {
                    AddPrefabToArea(isNeighbourUpAreaEnemyLand && isNeighbourDownAreaEnemyLand && !isNeighbourLeftUpAreaEnemyLand, GameMap[i][j].WSPoint, area, BarbedWireHorizontalPrefab);
                    AddPrefabToArea(isNeighbourUpAreaEnemyLand && isNeighbourDownAreaEnemyLand && isNeighbourLeftUpAreaEnemyLand, GameMap[i][j].WSPoint, area, EnemyAreaBorderPost);

                    AddPrefabToArea(isNeighbourUpAreaEnemyLand && isNeighbourDownAreaEnemyLand && !isNeighbourLeftDownAreaEnemyLand, GameMap[i][j].WNPoint, area, BarbedWireHorizontalPrefab);

                    AddPrefabToArea(isNeighbourRightAreaEnemyLand && isNeighbourLeftAreaEnemyLand && !isNeighbourRightUpAreaEnemyLand, GameMap[i][j].ESPoint, area, BarbedWireVerticalPrefab);
                    AddPrefabToArea(isNeighbourRightAreaEnemyLand && isNeighbourLeftAreaEnemyLand && isNeighbourRightUpAreaEnemyLand, GameMap[i][j].ESPoint, area, EnemyAreaBorderPost);

                    AddPrefabToArea(isNeighbourRightAreaEnemyLand && isNeighbourLeftAreaEnemyLand && !isNeighbourLeftUpAreaEnemyLand, GameMap[i][j].WSPoint, area, BarbedWireVerticalPrefab);
                    AddPrefabToArea(isNeighbourRightAreaEnemyLand && isNeighbourLeftAreaEnemyLand && isNeighbourLeftUpAreaEnemyLand, GameMap[i][j].WSPoint, area, EnemyAreaBorderPost);

                    AddPrefabToArea(isNeighbourUpAreaEnemyLand && isNeighbourLeftAreaEnemyLand && !isNeighbourRightUpAreaEnemyLand, GameMap[i][j].ESPoint, area, BarbedWireVerticalPrefab);
                    AddPrefabToArea(isNeighbourUpAreaEnemyLand && isNeighbourLeftAreaEnemyLand && isNeighbourRightUpAreaEnemyLand, GameMap[i][j].ESPoint, area, EnemyAreaBorderPost);

                    AddPrefabToArea(isNeighbourUpAreaEnemyLand && isNeighbourLeftAreaEnemyLand && !isNeighbourLeftUpAreaEnemyLand, GameMap[i][j].WSPoint, area, EnemyAreaBorderPost);

                    AddPrefabToArea(isNeighbourUpAreaEnemyLand && isNeighbourLeftAreaEnemyLand && !isNeighbourRightDownAreaEnemyLand, GameMap[i][j].ENPoint, area, BarbedWireVerticalPrefab);
                    AddPrefabToArea(isNeighbourUpAreaEnemyLand && isNeighbourLeftAreaEnemyLand && !isNeighbourRightDownAreaEnemyLand, GameMap[i][j].ENPoint, area, EnemyAreaBorderPost);

                    AddPrefabToArea(isNeighbourUpAreaEnemyLand && isNeighbourLeftAreaEnemyLand && !isNeighbourLeftDownAreaEnemyLand, GameMap[i][j].WNPoint, area, BarbedWireHorizontalPrefab);

                    AddPrefabToArea(isNeighbourDownAreaEnemyLand && isNeighbourRightAreaEnemyLand, GameMap[i][j].WSPoint, area, EnemyAreaBorderPost);

                    AddPrefabToArea(isNeighbourUpAreaEnemyLand && isNeighbourRightAreaEnemyLand && !isNeighbourLeftUpAreaEnemyLand, GameMap[i][j].WSPoint, area, BarbedWireHorizontalPrefab);
                    AddPrefabToArea(isNeighbourUpAreaEnemyLand && isNeighbourRightAreaEnemyLand && isNeighbourLeftUpAreaEnemyLand, GameMap[i][j].WSPoint, area, BarbedWireVerticalPrefab);
                    AddPrefabToArea(isNeighbourUpAreaEnemyLand && isNeighbourRightAreaEnemyLand && isNeighbourLeftUpAreaEnemyLand, GameMap[i][j].WSPoint, area, EnemyAreaBorderPost);

                    AddPrefabToArea(isNeighbourUpAreaEnemyLand && isNeighbourRightAreaEnemyLand && !isNeighbourRightUpAreaEnemyLand, GameMap[i][j].ESPoint, area, EnemyAreaBorderPost);

                    AddPrefabToArea(isNeighbourDownAreaEnemyLand && isNeighbourLeftAreaEnemyLand && !isNeighbourLeftUpAreaEnemyLand, GameMap[i][j].WSPoint, area, BarbedWireVerticalPrefab);
                    AddPrefabToArea(isNeighbourDownAreaEnemyLand && isNeighbourLeftAreaEnemyLand && isNeighbourLeftUpAreaEnemyLand, GameMap[i][j].WSPoint, area, EnemyAreaBorderPost);

                    AddPrefabToArea(isNeighbourDownAreaEnemyLand && isNeighbourLeftAreaEnemyLand, GameMap[i][j].WNPoint, area, BarbedWireVerticalPrefab);
                    AddPrefabToArea(isNeighbourDownAreaEnemyLand && isNeighbourLeftAreaEnemyLand, GameMap[i][j].WNPoint, area, EnemyAreaBorderPost);

                    break;
                }
            // One side. For example, with only right as enemy land, a post always goes on WS, and
            // another goes on ES unless (i + 1, j - 1) is enemy land.
            case 1:
                {
                    AddPrefabToArea(isNeighbourRightAreaEnemyLand && !isNeighbourRightUpAreaEnemyLand, GameMap[i][j].ESPoint, area, EnemyAreaBorderPost);
                    AddPrefabToArea(isNeighbourRightAreaEnemyLand, GameMap[i][j].WSPoint, area, EnemyAreaBorderPost);

                    AddPrefabToArea(isNeighbourLeftAreaEnemyLand && !isNeighbourRightUpAreaEnemyLand, GameMap[i][j].ESPoint, area, BarbedWireVerticalPrefab);
                    AddPrefabToArea(isNeighbourLeftAreaEnemyLand && isNeighbourLeftUpAreaEnemyLand, GameMap[i][j].WSPoint, area, EnemyAreaBorderPost);
                    AddPrefabToArea(isNeighbourLeftAreaEnemyLand && !isNeighbourLeftUpAreaEnemyLand, GameMap[i][j].WSPoint, area, BarbedWireVerticalPrefab);

                    AddPrefabToArea(isNeighbourLeftAreaEnemyLand && !isNeighbourRightDownAreaEnemyLand, GameMap[i][j].ENPoint, area, EnemyAreaBorderPost);
                    AddPrefabToArea(isNeighbourLeftAreaEnemyLand, GameMap[i][j].WNPoint, area, EnemyAreaBorderPost);

                    AddPrefabToArea(isNeighbourUpAreaEnemyLand && !isNeighbourRightUpAreaEnemyLand, GameMap[i][j].ESPoint, area, EnemyAreaBorderPost);
                    AddPrefabToArea(isNeighbourUpAreaEnemyLand && isNeighbourLeftUpAreaEnemyLand, GameMap[i][j].WSPoint, area, EnemyAreaBorderPost);
                    AddPrefabToArea(isNeighbourUpAreaEnemyLand && !isNeighbourLeftUpAreaEnemyLand, GameMap[i][j].WSPoint, area, BarbedWireHorizontalPrefab);

                    AddPrefabToArea(isNeighbourUpAreaEnemyLand && !isNeighbourRightDownAreaEnemyLand, GameMap[i][j].ENPoint, area, EnemyAreaBorderPost);

                    AddPrefabToArea(isNeighbourUpAreaEnemyLand && isNeighbourLeftDownAreaEnemyLand, GameMap[i][j].WNPoint, area, EnemyAreaBorderPost);
                    AddPrefabToArea(isNeighbourUpAreaEnemyLand && !isNeighbourLeftDownAreaEnemyLand, GameMap[i][j].WNPoint, area, BarbedWireHorizontalPrefab);

                    AddPrefabToArea(isNeighbourDownAreaEnemyLand, GameMap[i][j].WNPoint, area, EnemyAreaBorderPost);
                    AddPrefabToArea(isNeighbourDownAreaEnemyLand, GameMap[i][j].WSPoint, area, EnemyAreaBorderPost);

                    break;
                }
            // No orthogonal enemy land. Posts always go on WS and WN; ES gets one unless (i + 1, j
            // - 1) is enemy land, and EN gets one unless (i + 1, j + 1) is enemy land.
            default:
                {
                    // numberOfEnemyLandNeighbours == 0
                    {
                        AddPrefabToArea(!isNeighbourRightUpAreaEnemyLand, GameMap[i][j].ESPoint, area, EnemyAreaBorderPost);
                        AddPrefabToArea(true, GameMap[i][j].WSPoint, area, EnemyAreaBorderPost);
                        AddPrefabToArea(!isNeighbourRightDownAreaEnemyLand, GameMap[i][j].ENPoint, area, EnemyAreaBorderPost);
                        AddPrefabToArea(true, GameMap[i][j].WNPoint, area, EnemyAreaBorderPost);
                    }
                    break;
                }
        }
    }

    /// <summary>
    /// Spawns the prefab at the point only when flag is true, parents it under EnemyAreas and
    /// registers it with the area, so ClearMapAreasPrefabs and IsContainingAnyPrefabs see it. The
    /// boolean parameter lets GetEnemyAreaPrefab pass each placement rule straight in as a call.
    /// </summary>
    private void AddPrefabToArea(bool flag, Vector2 point, Area area, Object prefab)
    {
        if (flag)
        {
            var enemyAreaPrefab = Instantiate(prefab, point, Quaternion.identity) as GameObject;
            enemyAreaPrefab.transform.parent = EnemyAreas.gameObject.transform;
            area.AddMapAreasPrefab(enemyAreaPrefab);
        }
    }

    /// <summary>
    /// Called with the cells of a closed player path. playerPath must hold at least one cell,
    /// because the last cell and the cells at one third, one half and two thirds are read by index.
    /// </summary>
    internal void PlayerCapturedLand(List<Area> playerPath, bool playerFinishedOnEmpty)
    {
        // For example, capture paths of 5, 3 and then 8 cells give thumbnails at 5 and at 8.
        if (everyplaySupported && playerPath.Count > everyplayBestThumbnailCounter)
        {
            Everyplay.TakeThumbnail();
            everyplayBestThumbnailCounter = playerPath.Count;
        }

        // When the path ended on an empty cell, that last cell keeps its state. Every other path
        // cell becomes player land and loses its border pieces.
        var endIndex = playerFinishedOnEmpty ? playerPath.Count - 1 : playerPath.Count;
        for (var i = 0; i < endIndex; i++)
        {
            playerPath[i].State = AreaState.PlayerLand;
            playerPath[i].ClearMapAreasPrefabs();
        }
        // The covered count starts at the path length, minus one when the final cell does not
        // carry EnemyLand after the loop above; a path of 6 starts at 5 or 6.
        var isOnePlayerAreaCountNeeded = !((playerPath[playerPath.Count - 1].State & AreaState.EnemyLand) == AreaState.EnemyLand);
        var numberOfAreasCoverdByPlayer = isOnePlayerAreaCountNeeded ? playerPath.Count - 1 : playerPath.Count;

        // Seed points on either side of the path; null entries mean there is no seed and are
        // skipped.
        var pointsOnEachSide = MapHelper.SerachForLeftRightPoints(GameMap, playerPath);
        // UpdateLocation runs on every soldier before any flood, and RemoveLocation runs after the
        // borders are rebuilt, bracketing the region checks below.
        foreach (var soldierBehavior in soldierBehaviors)
        {
            soldierBehavior.UpdateLocation();
        }
        foreach (var point in pointsOnEachSide)
        {
            if (point == null) continue;
            var isSomebodyOnIt = false;
            HashSet<MapPoint> floodedPoints;
            // Flood fills the EnemyLand region from the seed and reports its cells and whether
            // anything is on it; only a region with nobody on it is captured.
            FloodFill.Flood(GameMap, point, out isSomebodyOnIt, out floodedPoints, AreaState.EnemyLand, true);
            if (!isSomebodyOnIt)
            {
                foreach (var areaPoint in floodedPoints)
                {
                    // Gas and barrack flags are read before State is overwritten, because
                    // assigning PlayerLand replaces every flag. PlayerFoundGas and
                    // PlayerBarrackDestroyed keep a shared five-cell object from counting more
                    // than once.
                    if ((GameMap[areaPoint.X][areaPoint.Y].State & AreaState.Gas) == AreaState.Gas)
                    {
                        PlayerFoundGas(areaPoint.X, areaPoint.Y);
                    }
                    if ((GameMap[areaPoint.X][areaPoint.Y].State & AreaState.Barrack) == AreaState.Barrack)
                    {
                        PlayerBarrackDestroyed(areaPoint.X, areaPoint.Y);
                    }
                    GameMap[areaPoint.X][areaPoint.Y].State = AreaState.PlayerLand;
                    GameMap[areaPoint.X][areaPoint.Y].ClearMapAreasPrefabs();
                }
                // Each captured region adds its cell count; a path start of 5 plus one captured
                // region of 12 reports 17.
                numberOfAreasCoverdByPlayer += floodedPoints.Count;
            }
        }

        // Rebuilds fences on enemy land next to the path now that the path cells and the captured
        // regions have their final states.
        UpdateBorderPrefabs(playerPath);
        foreach (var soldierBehavior in soldierBehaviors)
        {
            soldierBehavior.RemoveLocation();
        }

        // Score popups use the path cells at one third, two thirds and the middle; a 9-cell path
        // gives indexes 3, 6 and 4. Both HighScoreManager calls also get a flag that is true only
        // on level 5.
        highScoreManager.IncreaseNumberOfConqueredSquares(numberOfAreasCoverdByPlayer, playerPath[playerPath.Count / 3].MiddlePoint, playerPath[(2 * playerPath.Count) / 3].MiddlePoint, playerPath[playerPath.Count / 2].MiddlePoint, gameLevel.LevelNumber == 5, Player);
        highScoreManager.ReportUserMove(gameLevel.LevelNumber == 5);
        // The goal checks run only when moves or time limits are enabled, or the level number is
        // below 5. The win check comes before the out-of-moves check, so a last move that meets
        // the goal wins.
        if (highScoreManager.IsMovesEnabled || gameLevel.LevelNumber < 5 || highScoreManager.IsTimeEnabled)
        {
            if (highScoreManager.IsPercentageGameGoalAchieved())
            {
                EndGame(GameResult.Won);
            }
            else if (highScoreManager.IsUserOutOfMoves())
            {
                EndGame(GameResult.OutOfMoves);
            }
        }
    }

    /// <summary>
    /// Returns the controller's own list, so changes made through it change the soldier set every
    /// method here iterates.
    /// </summary>
    public List<SoldierBehavior> SoldierBehaviors
    {
        get
        {
            return soldierBehaviors;
        }
    }

    /// <summary>
    /// Turns a player cell back into enemy land and refreshes the fences around it. It does nothing
    /// when the cell shares either index with the player's position: with the player at (4, 7), a
    /// cell at (4, 2) is left alone and one at (5, 2) is converted.
    /// </summary>
    internal void StealinCapturedLand(Area capturedLand)
    {
        if ((capturedLand.MapPoint.X == playerBehavior.GetX()) || (capturedLand.MapPoint.Y == playerBehavior.GetY())) return;
        capturedLand.State = AreaState.EnemyLand;
        capturedLand.ClearMapAreasPrefabs();
        var i = capturedLand.MapPoint.X;
        var j = capturedLand.MapPoint.Y;

        // Up to eight in-bounds neighbours go to UpdateBorderPrefabs. That method inspects the
        // neighbours of each listed cell, so the converted cell itself is also cleared and fenced.
        var listOfAllNearestNeighbours = new List<Area>();

        if (i - 1 > 0)
            listOfAllNearestNeighbours.Add(GameMap[i - 1][j]);
        if (i + 1 < GameMap.Length)
            listOfAllNearestNeighbours.Add(GameMap[i + 1][j]);
        if (j - 1 > 0)
            listOfAllNearestNeighbours.Add(GameMap[i][j - 1]);
        if (j + 1 < GameMap[i].Length)
            listOfAllNearestNeighbours.Add(GameMap[i][j + 1]);
        if ((i - 1 > 0) && (j - 1 > 0))
            listOfAllNearestNeighbours.Add(GameMap[i - 1][j - 1]);
        if ((i - 1 > 0) && (j + 1 < GameMap[i].Length))
            listOfAllNearestNeighbours.Add(GameMap[i - 1][j + 1]);
        if ((i + 1 < GameMap.Length) && (j - 1 > 0))
            listOfAllNearestNeighbours.Add(GameMap[i + 1][j - 1]);
        if ((i + 1 < GameMap.Length) && (j + 1 < GameMap[i].Length))
            listOfAllNearestNeighbours.Add(GameMap[i + 1][j + 1]);

        UpdateBorderPrefabs(listOfAllNearestNeighbours);
    }

    /// <summary>
    /// For each listed cell, clears the pieces of every EnemyLand cell among its eight neighbours
    /// and collects it, then regenerates pieces for the collected cells. All clearing finishes
    /// before any rebuild, so no old piece is left beside a new one.
    /// </summary>
    void UpdateBorderPrefabs(List<Area> playerPath)
    {
        var filteredEnemyLands = new List<Area>();
        for (var i = 0; i < playerPath.Count; ++i)
        {
            var pathi = playerPath[i].MapPoint.X;
            var pathj = playerPath[i].MapPoint.Y;
            if ((pathi - 1 > 0) && ((GameMap[pathi - 1][pathj].State & AreaState.EnemyLand) == AreaState.EnemyLand))
            {
                GameMap[pathi - 1][pathj].ClearMapAreasPrefabs();
                filteredEnemyLands.Add(GameMap[pathi - 1][pathj]);
            }
            if ((pathi + 1 < GameMap.Length) && ((GameMap[pathi + 1][pathj].State & AreaState.EnemyLand) == AreaState.EnemyLand))
            {
                GameMap[pathi + 1][pathj].ClearMapAreasPrefabs();
                filteredEnemyLands.Add(GameMap[pathi + 1][pathj]);
            }
            if ((pathj - 1 > 0) && ((GameMap[pathi][pathj - 1].State & AreaState.EnemyLand) == AreaState.EnemyLand))
            {
                GameMap[pathi][pathj - 1].ClearMapAreasPrefabs();
                filteredEnemyLands.Add(GameMap[pathi][pathj - 1]);
            }
            if ((pathj + 1 < GameMap[pathi].Length) && ((GameMap[pathi][pathj + 1].State & AreaState.EnemyLand) == AreaState.EnemyLand))
            {
                GameMap[pathi][pathj + 1].ClearMapAreasPrefabs();
                filteredEnemyLands.Add(GameMap[pathi][pathj + 1]);
            }
            if ((pathi - 1 > 0) && (pathj - 1 > 0) && ((GameMap[pathi - 1][pathj - 1].State & AreaState.EnemyLand) == AreaState.EnemyLand))
            {
                GameMap[pathi - 1][pathj - 1].ClearMapAreasPrefabs();
                filteredEnemyLands.Add(GameMap[pathi - 1][pathj - 1]);
            }
            if ((pathi - 1 > 0) && (pathj + 1 < GameMap[pathi].Length) && ((GameMap[pathi - 1][pathj + 1].State & AreaState.EnemyLand) == AreaState.EnemyLand))
            {
                GameMap[pathi - 1][pathj + 1].ClearMapAreasPrefabs();
                filteredEnemyLands.Add(GameMap[pathi - 1][pathj + 1]);
            }
            if ((pathi + 1 < GameMap.Length) && (pathj - 1 > 0) && ((GameMap[pathi + 1][pathj - 1].State & AreaState.EnemyLand) == AreaState.EnemyLand))
            {
                GameMap[pathi + 1][pathj - 1].ClearMapAreasPrefabs();
                filteredEnemyLands.Add(GameMap[pathi + 1][pathj - 1]);
            }
            if ((pathi + 1 < GameMap.Length) && (pathj + 1 < GameMap[pathi].Length) && ((GameMap[pathi + 1][pathj + 1].State & AreaState.EnemyLand) == AreaState.EnemyLand))
            {
                GameMap[pathi + 1][pathj + 1].ClearMapAreasPrefabs();
                filteredEnemyLands.Add(GameMap[pathi + 1][pathj + 1]);
            }
        }

        // Rebuilding in ascending X, then Y, follows the i-then-j order of InitializePrefabs. A
        // cell collected more than once is rebuilt only once when its first rebuild placed pieces,
        // because IsContainingAnyPrefabs is then true.
        foreach (var filteredEnemyLand in filteredEnemyLands.OrderBy(bp => bp.MapPoint.X).ThenBy(bp => bp.MapPoint.Y))
        {
            if (!filteredEnemyLand.IsContainingAnyPrefabs())
            {
                GetEnemyAreaPrefab(filteredEnemyLand.MapPoint.X, filteredEnemyLand.MapPoint.Y, filteredEnemyLand);
            }
        }
    }

    /// <summary>
    /// A player death ends the game as GameResult.Lost.
    /// </summary>
    internal void PlayerDied()
    {
        EndGame(GameResult.Lost);
    }

    /// <summary>
    /// EndGame is the only method here that sets the status to Ended.
    /// </summary>
    public GameStatus GetCurrentGameStatus()
    {
        return gameStatus;
    }
    /// <summary>
    /// Ends the session: it sets the status, finalizes the score, tells the soldiers, maps the
    /// result to a win or loss, plays a player animation that opens the end-level window, and saves
    /// progress. The incoming result is kept as reasonOfEndGame for the animation choice and the
    /// window, while gameResult may be rewritten.
    /// </summary>
    internal void EndGame(GameResult gameResult)
    {
        GameResult reasonOfEndGame = gameResult;
        // Setting Ended first stops the Update countdown and makes OnApplicationPause ignore pause
        // requests.
        gameStatus = GameStatus.Ended;

        var levelProgress = GameProgress.Instance.GetLevelProgress(gameLevel.LevelNumber);

        highScoreManager.RecalculateScoreOnGameEnd(gameResult);
        var numberOfStars = highScoreManager.GetNumberOfStars();
        var playerLandCoverage = highScoreManager.GetPlayerCoveragePercentage();
        var playerScore = highScoreManager.GetPlayerScore();

        // Previous bests are read before this game is merged into the record; -1 is passed when no
        // progress exists.
        var playerBestLandCoverage = levelProgress != null ? levelProgress.HighestLandCoverage : -1;
        var playerBestScore = levelProgress != null ? levelProgress.HighestScore : -1;

        // The try count shown is the stored count before this game is added: a first play shows 1,
        // and a level with 3 stored tries shows 3 and then saves 4.
        var numberOfTries = levelProgress != null ? levelProgress.NumberOfTries : 1;

        foreach (var soldierBehavior in soldierBehaviors)
        {
            soldierBehavior.GameEnded();
        }

        // Timeout and out-of-moves become a win with at least one star and the percentage goal
        // reached, and a loss otherwise. A timeout with 2 stars and the goal met counts as Won.
        if ((gameResult == GameResult.TimeOut) || (gameResult == GameResult.OutOfMoves))
        {
            if ((numberOfStars >= 1) && (highScoreManager.IsPercentageGameGoalAchieved()))
            {
                gameResult = GameResult.Won;
            }
            else
            {
                gameResult = GameResult.Lost;
            }
        }

        // Quitting, retrying or losing gives zero stars. The stored star count keeps the larger
        // value, so an earlier record is never lowered.
        if ((gameResult == GameResult.TerminatedToQuit) || (gameResult == GameResult.TerminatedToRetry) || (gameResult == GameResult.Lost))
        {
            numberOfStars = 0;
        }

        if (playerBehavior != null)
        {
            // The player animation methods receive this callback, while quit and retry call it
            // directly. It also stops time and, on a win, starts the score animation.
            System.Action showEndLevelCanvas = () =>
            {
                UIEndLevelMenu.ShowCanvas(
                                numberOfStars,
                                playerLandCoverage,
                                playerScore,
                                playerBestLandCoverage,
                                playerBestScore,
                                gameResult,
                                gameLevel.LevelNumber,
                                everyplaySupported,
                                reasonOfEndGame,
                                numberOfTries);
                Time.timeScale = 0f;
                if (gameResult == GameResult.Won)
                    highScoreManager.StartScoreIncreaseAnimation(UIEndLevelMenu);
            };
            if ((gameResult == GameResult.TerminatedToQuit) || (gameResult == GameResult.TerminatedToRetry))
            {
                showEndLevelCanvas();
            }
            else if (gameResult == GameResult.Won)
            {
                // The animation for a result that is not a win is chosen from reasonOfEndGame. A
                // timeout or out-of-moves converted to Lost still plays its own animation, while
                // one converted to Won plays the dance.
                playerBehavior.PlayPlayerDancingAndRunAction(showEndLevelCanvas);
            }
            else if (reasonOfEndGame == GameResult.OutOfMoves)
            {
                playerBehavior.PlayPlayerOutOfMovesAndRunAction(showEndLevelCanvas);
            }
            else if (reasonOfEndGame == GameResult.TimeOut)
            {
                playerBehavior.PlayPlayerOutOfTimeAndRunAction(showEndLevelCanvas);
            }
            else // losing by hitting wall or barrack or with soldier
            {
                playerBehavior.PlayPlayerExplosionAndRunAction(showEndLevelCanvas);
            }
        }
        else
        {
            Logger.LogMessage("WHY NULL?!?!!");
        }

        // The first finished play creates a record from this game alone. Later plays keep the
        // lowest game time, add to the total time, and keep the highest coverage, score and stars.
        if (levelProgress == null)
        {
            levelProgress = new LevelProgress();
            levelProgress.TotalPlayedGameTime = levelProgress.BestGameTime = Time.timeSinceLevelLoad;
            levelProgress.HighestScore = playerScore;
            levelProgress.HighestLandCoverage = playerLandCoverage;
            levelProgress.IsCompleted = gameResult == GameResult.Won;
            levelProgress.LevelNumber = gameLevel.LevelNumber;
            levelProgress.NumberOfStars = numberOfStars;
            levelProgress.NumberOfTries = 1;
            levelProgress.IsSynchronized = false;
        }
        else
        {
            // The best time keeps the smaller value: a stored 80 and this game's 65.2 give 65.2.
            levelProgress.BestGameTime = levelProgress.BestGameTime > Time.timeSinceLevelLoad ? Time.timeSinceLevelLoad : levelProgress.BestGameTime;
            levelProgress.TotalPlayedGameTime += Time.timeSinceLevelLoad;
            levelProgress.HighestLandCoverage = levelProgress.HighestLandCoverage < playerLandCoverage ? playerLandCoverage : levelProgress.HighestLandCoverage;
            levelProgress.HighestScore = levelProgress.HighestScore < playerScore ? playerScore : levelProgress.HighestScore;
            levelProgress.NumberOfStars = levelProgress.NumberOfStars < numberOfStars ? numberOfStars : levelProgress.NumberOfStars;
            // Completion is kept once reached, so a later loss leaves a completed level completed.
            levelProgress.IsCompleted = !levelProgress.IsCompleted ? gameResult == GameResult.Won : levelProgress.IsCompleted;
            // Every end adds a try, including quits and retries, which raises the soldier slowdown
            // the next time InitializePrefabs runs.
            ++levelProgress.NumberOfTries;
            levelProgress.IsSynchronized = false;
        }
        // The record is stored with IsSynchronized false, then SaveLoadManager saves the state.
        GameProgress.Instance.AddOrUpdateLevelProgress(gameLevel.LevelNumber, levelProgress);
        SaveLoadManager.SaveState();
    }

    /// <summary>
    /// Collects the gas object linked to a cell only once: AlreadyPickedUp stops the other cells
    /// that share the object from adding gas again. Cells without a GasPrefab or a GasBehavior are
    /// ignored.
    /// </summary>
    internal void PlayerFoundGas(int x, int y)
    {
        if (GameMap[x][y].GasPrefab != null)
        {
            var gasBehavior = GameMap[x][y].GasPrefab.GetComponent<GasBehavior>();
            if ((gasBehavior != null) && (!gasBehavior.AlreadyPickedUp))
            {
                gasBehavior.AlreadyPickedUp = true;
                highScoreManager.AddGas();
                gasBehavior.TurnOnMovementAnimation(highScoreManager);
            }
        }
    }

    /// <summary>
    /// Applies the same once-only rule to barracks: the first call marks the shared barrack
    /// destroyed and starts its animation, and later calls for its other cells do nothing.
    /// </summary>
    internal void PlayerBarrackDestroyed(int x, int y)
    {
        if (GameMap[x][y].BarrackPrefab != null)
        {
            var barrackBehavior = GameMap[x][y].BarrackPrefab.GetComponent<BarrackBehavior>();
            if ((barrackBehavior != null) && (!barrackBehavior.AlreadyDestroyed))
            {
                barrackBehavior.AlreadyDestroyed = true;
                barrackBehavior.TurnOnDestoryAnimation();
            }
        }
    }
}
