/*
 * Tracks a level's land coverage, score, fuel moves and time, and drives the matching HUD widgets
 * and floating popups. A caller sets it up with InitTheGame and SetGameRules. It then reports each
 * capture through IncreaseNumberOfConqueredSquares and each move through ReportUserMove, and the
 * popups it spawns are handed this manager. On a win, RecalculateScoreOnGameEnd adds a bonus for
 * fuel and time left. StartScoreIncreaseAnimation then makes Update count that bonus up on the HUD
 * and the end-level window in steps of unscaled time. gameMoves and gameDuration use -1 to mean
 * that fuel or time is off.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class HighScoreManager : MonoBehaviour
{
   private const float PercentageSliderMin = 0f;
   /// <summary>
   /// Anchored y at which a threshold equal to maxScore is drawn; lower thresholds sit
   /// proportionally lower.
   /// </summary>
   private const float PercentageSliderMax = 280f;
   /// <summary>
   /// The bonus for each move of fuel left at a win.
   /// </summary>
   private const float ScorePerMoveLeft = 10f * 9.8f;
   /// <summary>
   /// The level's conquerable area, set by SetGameRules; it is the denominator of every coverage
   /// percentage.
   /// </summary>
   private float totalNumberOfSquares;
   private float numberOfConqueredSquares;
   /// <summary>
   /// Fuel left, or -1 when fuel is off. ReportUserMove lowers it, AddGas raises it, and Update
   /// drains it one move at a time during the end-of-level count-up.
   /// </summary>
   private int gameMoves;
   /// <summary>
   /// Set by AddGas and cleared by AnimateAddGas. While it is set, UpdateUI hides the added moves
   /// from the fuel text.
   /// </summary>
   private bool gameMovesComingFromGasAnimation;
   /// <summary>
   /// Level time limit in seconds of scaled time since level load, or -1 when there is no limit.
   /// </summary>
   private float gameDuration;
   private GameGoal gameGoal;
   /// <summary>
   /// Coverage percentage the player must reach; it is only set for the StarPoints goal.
   /// </summary>
   private float landGoal;
   /// <summary>
   /// Hashed once, so each SetTrigger call skips the string lookup.
   /// </summary>
   private readonly int playOnce = Animator.StringToHash("PlayOnce");

   public Slider GameScoreProgressSlider;
   public Slider GameScore3StarsSlider;

   public RectTransform ScoresPanel;
   public RectTransform Stars1;
   public RectTransform Stars2;
   public RectTransform Stars3;
   public Image Star1aFull;
   public Image Star2aFull;
   public Image Star2bFull;
   public Image Star3aFull;
   public Image Star3bFull;
   public Image Star3cFull;
   public RectTransform Triangle1;
   public RectTransform Triangle2;
   public RectTransform Triangle3;
   public AudioSource FuelWarningSound;
   public AudioSource LandPercentageIncreased;
   public AudioSource PointsIncreased;
   public AudioSource NewStarEarned;

   public Slider GameGoalSlider;
   public Slider GameGoalProgressSlider;
   public Text GameGoalPercentage;
   public Text GameGoalProgressPercentage;
   public Text ScoreText;

   public GameObject TimeLabel;
   public Text TimeText;

   public GameObject FuelInditcator;
   public Text FuelText;

   public Animator GameGoalLabelAnimator;
   public GameObject GameGoalOnMapOnMapTextPrefab;
   public GameObject HighscoreOnMapTextPrefab;
   public Animator ScoresLabelAnimator;
   public GameObject HighscoreConversionOnMapTextPrefab;
   public GameObject GasDecreaseTextPrefab;
   public Animator GasOnMapAnimator;
   public GameObject GasYellowImage;
   public GameObject GasRedImage;
   public Animator GasLabelAnimator;
   private float star1;
   private float star2;
   private float star3;
   /// <summary>
   /// Score for capturing the whole area at once (GetScore of the total). Slider values and star
   /// marker heights are ratios against it.
   /// </summary>
   private float maxScore;
   private float currentScore;
   /// <summary>
   /// Score before the end-of-game bonus, taken as a snapshot by RecalculateScoreOnGameEnd and zero
   /// until then. During the count-up it grows step by step toward currentScore.
   /// </summary>
   private float currentScoreWithoutBonusMovesTime;
   /// <summary>
   /// While this is true, Update advances the bonus count-up each time a step interval of unscaled
   /// time passes. The last step sets it false.
   /// </summary>
   private bool animatedScoresFromMovesTime;
   private float scoreStep;
   private float timeScoreStep;
   /// <summary>
   /// Unscaled seconds between fuel ticks. remainingTimeStepTime is the same interval for time
   /// ticks, and timeToDecrease is the seconds taken off the shown clock per tick.
   /// </summary>
   private float gasStepTime;
   private float remainingTimeStepTime;
   private float timeToDecrease;
   private float currentGameTime;
   /// <summary>
   /// Unscaled time of the last count-up tick, shared by the fuel and time phases.
   /// </summary>
   private float lastUpdateTime;
   private EndLevelWindow uiEndLevelMenu;
   public bool IsTimeEnabled
   {
      get
      {
         return gameDuration != -1f;
      }
   }

   public bool IsMovesEnabled
   {
      get
      {
         return gameMoves != -1;
      }
   }

   // Use this for initialization
   void Start()
   {
      // Shows the fuel warning images for whatever fuel value is held when the scene starts;
      // SetGameRules refreshes them again.
      UpdateUIGasStatus();
   }

   /// <summary>
   /// Stores the limits and lays out the HUD. landGoal is only kept when gameGoal is StarPoints;
   /// otherwise it keeps its earlier value (0 on a fresh component), which
   /// IsPercentageGameGoalAchieved then compares against.
   /// </summary>
   internal void InitTheGame(float gameDuration, int gameMoves, GameGoal gameGoal, float landGoal)
   {
      this.gameMoves = gameMoves;
      this.gameDuration = gameDuration;

      this.gameGoal = gameGoal;

      InitTimeAndMoves();
      InitGameGoal(gameGoal, landGoal);

   }

   private void InitGameGoal(GameGoal gameGoal, float landGoal)
   {
      if (gameGoal == GameGoal.StarPoints)
      {
         this.landGoal = landGoal;
         GameGoalSlider.value = landGoal;
         GameGoalProgressSlider.value = 0;
         GameGoalProgressPercentage.text = string.Empty;
         // The goal is truncated before formatting, so 62.7 reads as 62.
         GameGoalPercentage.text = landGoal.ToRoundStringNoFloat().ToStringPercentage();
         GameGoalSlider.gameObject.SetActive(true);
         GameGoalProgressSlider.gameObject.SetActive(true);
      }
   }

   private void InitTimeAndMoves()
   {
      if (IsTimeEnabled)
      {
         TimeText.text = gameDuration.ToRoundString();
         TimeLabel.SetActive(true);
         TimeText.enabled = true;
      }

      if (IsMovesEnabled)
      {
         FuelText.text = gameMoves.ToString();
         FuelInditcator.SetActive(true);
      }

      // With neither fuel nor time shown, the scores panel takes the fuel indicator's height. With
      // only one of them shown, nothing moves.
      if (!IsTimeEnabled && !IsMovesEnabled)
      {
         ScoresPanel.anchoredPosition = new Vector2(ScoresPanel.anchoredPosition.x, FuelInditcator.GetComponent<RectTransform>().anchoredPosition.y);
      }
      else if (IsTimeEnabled && IsMovesEnabled)
      {
         var fuelTransform = FuelInditcator.GetComponent<RectTransform>();
         var timeTransform = TimeLabel.GetComponent<RectTransform>();
         fuelTransform.anchoredPosition = new Vector2(fuelTransform.anchoredPosition.x, ScoresPanel.anchoredPosition.y);

         var verticalDiff = Mathf.Abs(fuelTransform.anchoredPosition.y - timeTransform.anchoredPosition.y);
         ScoresPanel.anchoredPosition = new Vector2(ScoresPanel.anchoredPosition.x, ScoresPanel.anchoredPosition.y - verticalDiff);
      }
   }

   /// <summary>
   /// Sets the thresholds for one to three stars and the area total, and resets coverage and score.
   /// areasToConquer must be above zero; otherwise maxScore is 0 and every ratio against it is
   /// infinite or NaN.
   /// </summary>
   internal void SetGameRules(float star1, float star2, float star3, float areasToConquer)
   {
      totalNumberOfSquares = areasToConquer;
      numberOfConqueredSquares = 0;

      maxScore = GetScore(areasToConquer);
      currentScore = 0;
      this.star1 = star1;
      this.star2 = star2;
      this.star3 = star3;

      // Marker height is the threshold's share of maxScore times 280, so star1 250 against a
      // maxScore of 1000 gives 70.
      SetTopPosition(Stars1, (star1 / maxScore) * PercentageSliderMax);
      SetTopPosition(Stars2, (star2 / maxScore) * PercentageSliderMax);
      SetTopPosition(Stars3, (star3 / maxScore) * PercentageSliderMax);
      SetTopPosition(Triangle1, (star1 / maxScore) * PercentageSliderMax);
      SetTopPosition(Triangle2, (star2 / maxScore) * PercentageSliderMax);
      SetTopPosition(Triangle3, (star3 / maxScore) * PercentageSliderMax);

      Star1aFull.enabled = false;
      Star2aFull.enabled = false;
      Star2bFull.enabled = false;
      Star3aFull.enabled = false;
      Star3bFull.enabled = false;
      Star3cFull.enabled = false;

      // On easy the third star is hidden, and star2 becomes the top mark shown by the 3-stars
      // slider, in percent of maxScore.
      if (GameSceneController.IsLevelDifficultySetToEasy)
      {
         Stars3.gameObject.SetActive(false);
         Triangle3.gameObject.SetActive(false);
         GameScore3StarsSlider.value = 100f * (this.star2 / maxScore);
      }
      else
      {
         GameScore3StarsSlider.value = 100f * (this.star3 / maxScore);
      }

      UpdateUIGasStatus();
   }

   private static void SetTopPosition(RectTransform trans, float newValue)
   {
      trans.anchoredPosition = new Vector2(trans.anchoredPosition.x, newValue);
   }

   /// <summary>
   /// Sum of an arithmetic series: the first square of a capture is worth 10 and each next one
   /// USER_SCORE_INCREASE_R more. For example, 3 squares give 10 + (10+R) + (10+2R) = 30+3R, and
   /// zero areas give 0. When R is positive, one big capture scores more than the same squares
   /// taken in pieces.
   /// </summary>
   private float GetScore(float numberOfAreas)
   {
      return ((20f + (numberOfAreas - 1f) * Constants.GameScene.USER_SCORE_INCREASE_R) / 2f) * numberOfAreas;
   }

   internal float GetPlayerCoveragePercentage()
   {
      return GetPlayerCoveragePercentage(numberOfConqueredSquares);
   }

   private float GetPlayerCoveragePercentage(float conqueredSquares)
   {
      // For example, 30 of 120 squares gives 25.
      return 100 * (conqueredSquares / totalNumberOfSquares);
   }

   /// <summary>
   /// Scores one capture with GetScore on this capture's squares alone, then spawns popups along
   /// the player's path. The score popup goes at the middle point, the multiplier popup at the
   /// one-third point and the coverage gain at the two-thirds point.
   /// </summary>
   internal void IncreaseNumberOfConqueredSquares(float squares, Vector2 oneThirdOfPlayerWay, Vector2 twoThirdOfPlayerWay, Vector2 middlePlayerWay,
      bool showGasDecrease, GameObject player)
   {
      numberOfConqueredSquares += squares;

      var score = GetScore(squares);
      // Flat value of the same squares; the ratio between the two scores is what the multiplier
      // popup shows.
      var scoreWithoutBonus = squares * Constants.GameScene.USER_SCORE_PER_SQUARE;

      currentScore += score;

      InitializeHighscoreOnMapText(middlePlayerWay, score);
      InitializeHighscoreConversionOnMapText(oneThirdOfPlayerWay, score, scoreWithoutBonus);
      InitializeGameGoalOnMapText(squares, twoThirdOfPlayerWay);

      // No gas popup is made when fuel is off (-1) or at one move or less.
      if (showGasDecrease && gameMoves > 1)
      {
         InitializeGasDecreaseText(player);
      }
   }

   /// <summary>
   /// Popups start at scale (0,0,1) under this object, and their Animator's PlayOnce trigger is
   /// then set.
   /// </summary>
   private void InitializeGameGoalOnMapText(float squares, Vector2 twoThirdOfPlayerWay)
   {
      var scoreTextPrefab = Instantiate(GameGoalOnMapOnMapTextPrefab, Vector2.zero, Quaternion.identity) as GameObject;
      scoreTextPrefab.transform.parent = gameObject.transform;
      RectTransform scoreRectTransform = scoreTextPrefab.GetComponent<RectTransform>();
      scoreRectTransform.localScale = new Vector3(0, 0, 1);
      var positionInUIWorld = twoThirdOfPlayerWay.ToUIWorld();
      scoreRectTransform.anchoredPosition = positionInUIWorld + new Vector2(Constants.GameScene.CURRENT_UI_GAME_WIDTH / 2f,
         -Constants.GameScene.CURRENT_UI_GAME_HEIGHT / 2f);
      GameGoalBehavior behaviorControl = scoreTextPrefab.GetComponent<GameGoalBehavior>();
      var percent = GetPlayerCoveragePercentage(squares);
      // Gains under 1 percent keep two decimals, so 0.45 shows as +0.45. Larger gains are
      // truncated, so 12.8 shows as +12, and small captures never read +0.
      if (percent < 1)
      {
         behaviorControl.TextObject.text = "+" + percent.ToStringPercentage();
      }
      else
      {
         behaviorControl.TextObject.text = "+" + percent.ToRoundStringNoFloat().ToStringPercentage();
      }
      behaviorControl.SetHighScoreManager(this);
      Animator anim = scoreTextPrefab.GetComponent<Animator>();
      anim.SetTrigger(playOnce);
   }

   private void InitializeHighscoreOnMapText(Vector2 oneThirdOfPlayerWay, float scoreForNewSquares)
   {
      var scoreTextPrefab = Instantiate(HighscoreOnMapTextPrefab, Vector2.zero, Quaternion.identity) as GameObject;
      RectTransform scoreRectTransform = scoreTextPrefab.GetComponent<RectTransform>();
      scoreRectTransform.localScale = new Vector3(0, 0, 1);
      scoreTextPrefab.transform.parent = gameObject.transform;
      var positionInUIWorld = oneThirdOfPlayerWay.ToUIWorld();
      scoreRectTransform.anchoredPosition = positionInUIWorld + new Vector2(Constants.GameScene.CURRENT_UI_GAME_WIDTH / 2f,
         -Constants.GameScene.CURRENT_UI_GAME_HEIGHT / 2f);
      ScoreBehavior behaviorControl = scoreTextPrefab.GetComponent<ScoreBehavior>();
      behaviorControl.TextObject.text = "+" + scoreForNewSquares.ToRoundStringNoFloat();
      behaviorControl.SetHighScoreManager(this);
      Animator anim = scoreTextPrefab.GetComponent<Animator>();
      anim.SetTrigger(playOnce);
   }

   private void InitializeHighscoreConversionOnMapText(Vector2 middlePlayerWay, float scoreForNewSquares, float scoreForNewSquaresWithoutBonus)
   {
      // A score of 135 against a flat 100 gives 1.35, shown as x1.35. A capture of zero squares
      // gives 0/0, which is NaN; NaN fails the check below, so no popup is made.
      var multiplier = scoreForNewSquares / scoreForNewSquaresWithoutBonus;

      if (multiplier > 1.1)
      {
         var scoreTextPrefab = Instantiate(HighscoreConversionOnMapTextPrefab, Vector2.zero, Quaternion.identity) as GameObject;
         RectTransform scoreRectTransform = scoreTextPrefab.GetComponent<RectTransform>();
         scoreRectTransform.localScale = new Vector3(0, 0, 1);
         scoreTextPrefab.transform.parent = gameObject.transform;
         var positionInUIWorld = middlePlayerWay.ToUIWorld();
         scoreRectTransform.anchoredPosition = positionInUIWorld + new Vector2(Constants.GameScene.CURRENT_UI_GAME_WIDTH / 2f,
            -Constants.GameScene.CURRENT_UI_GAME_HEIGHT / 2f);
         ScoreConversionBehavior behaviorControl = scoreTextPrefab.GetComponent<ScoreConversionBehavior>();
         behaviorControl.TextObject.text = "x" + multiplier.ToRoundString();
         Animator anim = scoreTextPrefab.GetComponent<Animator>();
         anim.SetTrigger(playOnce);
      }
   }

   private void InitializeGasDecreaseText(GameObject player)
   {
      // A null player gives no popup.
      if (player != null)
      {
         var scoreTextPrefab = Instantiate(GasDecreaseTextPrefab, Vector2.zero, Quaternion.identity) as GameObject;
         scoreTextPrefab.transform.parent = gameObject.transform;
         RectTransform scoreRectTransform = scoreTextPrefab.GetComponent<RectTransform>();

         scoreRectTransform.localScale = new Vector3(0, 0, 1);
         ScoreBehaviorForGasDecrease behaviorControl = scoreTextPrefab.GetComponent<ScoreBehaviorForGasDecrease>();
         behaviorControl.SetHighScoreManagerAndPlayer(this, player);
         Animator anim = scoreTextPrefab.GetComponent<Animator>();
         anim.SetTrigger(playOnce);
      }
   }

   internal void ReportUserMove(bool animateGasDecrease)
   {
      // Fuel stops at zero: below it, -1 would read as unlimited fuel.
      if (IsMovesEnabled && gameMoves > 0)
      {
         gameMoves--;
         UpdateUIGasStatus();
         // With animation on, the fuel text waits for a later UpdateUI call, except at zero fuel,
         // where it is refreshed at once.
         if (!animateGasDecrease || gameMoves == 0)
         {
            UpdateUI();
         }
      }
   }

   /// <summary>
   /// 2 moves left shows the yellow gauge, 1 the red gauge, and 0 hides both; all three play the
   /// warning sound. Any other value, including -1 and anything above 2, hides both with no sound.
   /// The on-map gas animation fires on every call.
   /// </summary>
   private void UpdateUIGasStatus()
   {
      if (gameMoves == 2)
      {
         GasYellowImage.SetActive(true);
         GasRedImage.SetActive(false);
         FuelWarningSound.Play();
      }
      else if (gameMoves == 1)
      {
         GasYellowImage.SetActive(false);
         GasRedImage.SetActive(true);
         FuelWarningSound.Play();
      }
      else if (gameMoves == 0)
      {
         GasYellowImage.SetActive(false);
         GasRedImage.SetActive(false);
         FuelWarningSound.Play();
      }
      else
      {
         GasYellowImage.SetActive(false);
         GasRedImage.SetActive(false);
      }
      GasOnMapAnimator.SetTrigger(playOnce);
   }

   public int GetGameMoves()
   {
      return gameMoves;
   }

   internal bool IsUserOutOfMoves()
   {
      if (IsMovesEnabled)
      {
         // ReportUserMove stops fuel at zero, so this is zero moves left.
         return gameMoves <= 0;
      }
      // With fuel off, the player can never run out.
      return false;
   }

   internal void UpdateRemaingTimeText(float remaining)
   {
      TimeText.text = remaining.ToRoundString();
   }

   /// <summary>
   /// The goal is reached at equality, for example a goal of 60 and coverage of exactly 60.
   /// </summary>
   internal bool IsPercentageGameGoalAchieved()
   {
      var playerCoveragePercentage = GetPlayerCoveragePercentage();
      return playerCoveragePercentage >= landGoal;
   }

   public void UpdateUI()
   {
      // If there were 3 moves before AddGas added G, this still shows 3 until AnimateAddGas shows
      // 3+G.
      FuelText.text = gameMovesComingFromGasAnimation ? (gameMoves - Constants.GameScene.GAS_GIVES_MOVES).ToString() : gameMoves.ToString();
      GasLabelAnimator.SetTrigger(playOnce);
   }

   /// <summary>
   /// Uses currentScore, which includes the end bonus once RecalculateScoreOnGameEnd has run.
   /// </summary>
   public int GetNumberOfStars()
   {
      return GetNumberOfStarsWithoutBonus(currentScore);
   }

   /// <summary>
   /// Thresholds are strict: with star1 100, star2 200 and star3 300, a score of 200 earns one star
   /// and 201 earns two. On easy the result is capped at 2.
   /// </summary>
   private int GetNumberOfStarsWithoutBonus(float score)
   {
      if (score > star3 && !GameSceneController.IsLevelDifficultySetToEasy)
      {
         return 3;
      }
      else if (score > star2)
      {
         return 2;
      }
      else if (score > star1)
      {
         return 1;
      }
      else
      {
         return 0;
      }
   }

   internal float GetPlayerScore()
   {
      return currentScore;
   }

   /// <summary>
   /// Only a win earns a bonus. Call this once per game end, because a second call would take the
   /// raised score as the new base and add the bonus again.
   /// </summary>
   internal void RecalculateScoreOnGameEnd(GameResult gameResult)
   {
      currentScoreWithoutBonusMovesTime = currentScore;
      if (gameResult == GameResult.Won)
      {
         if (IsMovesEnabled && gameMoves > 0)
         {
            // 98 points per move left, so 3 moves add 294.
            currentScore = currentScore + gameMoves * ScorePerMoveLeft;
         }
         if (IsTimeEnabled)
         {
            // Measured in scaled time since level load, so spans with timeScale at 0 do not use up
            // the limit.
            var remainingTime = gameDuration - Time.timeSinceLevelLoad;
            if (remainingTime > 0)
            {
               // 20 points per second left, so 12.5 s adds 250.
               currentScore = currentScore + remainingTime * 10f * 2f;
            }
         }
      }
   }

   /// <summary>
   /// Must come before AnimateAddGas, which shows the new total and clears the flag.
   /// </summary>
   internal void AddGas()
   {
      if (IsMovesEnabled)
      {
         gameMovesComingFromGasAnimation = true;
         gameMoves = gameMoves + Constants.GameScene.GAS_GIVES_MOVES;
      }
   }

   internal void AnimateAddGas()
   {
      if (IsMovesEnabled)
      {
         FuelText.text = gameMoves.ToString();
         gameMovesComingFromGasAnimation = false;
         GasLabelAnimator.SetTrigger(playOnce);
      }
   }

   internal void AnimateScoresIncrease()
   {
      // Before the game-end snapshot this field is 0, so the live score is shown. After the
      // snapshot, the pre-bonus score is shown so the bonus can count up separately. A pre-bonus
      // score of exactly 0 also takes the first case.
      if (currentScoreWithoutBonusMovesTime == 0)
      {
         AnimateAddScores(currentScore);
      }
      else
      {
         AnimateAddScores(currentScoreWithoutBonusMovesTime);
      }
   }

   /// <summary>
   /// Each star is filled only once, so the new-star sound plays once per star even though the
   /// count-up calls this many times.
   /// </summary>
   private void AnimateAddScores(float score)
   {
      ScoreText.text = score.ToRoundStringNoFloat();
      // For example, 450 of 1000 gives 45.
      GameScoreProgressSlider.value = 100f * (score / maxScore);
      int numberOfStars = GetNumberOfStarsWithoutBonus(score);
      if (numberOfStars > 0 && !Star1aFull.enabled)
      {
         Star1aFull.enabled = true;
         NewStarEarned.Play();
      }
      if (numberOfStars > 1 && !Star2aFull.enabled)
      {
         Star2aFull.enabled = true;
         Star2bFull.enabled = true;
         NewStarEarned.Play();
      }
      if (numberOfStars > 2 && !Star3aFull.enabled)
      {
         Star3aFull.enabled = true;
         Star3bFull.enabled = true;
         Star3cFull.enabled = true;
         NewStarEarned.Play();
      }
      ScoresLabelAnimator.SetTrigger(playOnce);
      PointsIncreased.Play();
   }

   internal void AnimateAddGameGoal()
   {
      float playerLandPercentage = GetPlayerCoveragePercentage();
      if (gameGoal == GameGoal.StarPoints)
      {
         GameGoalProgressSlider.value = playerLandPercentage;
         // The progress figure appears only above 23 percent.
         if (playerLandPercentage > 23f)
         {
            GameGoalProgressPercentage.text = playerLandPercentage.ToRoundStringNoFloat().ToStringPercentage();
         }

         // The goal figure is cleared once progress is within 15 points of it, for example a goal
         // of 60 with progress at 46, and it is not put back.
         if (playerLandPercentage > landGoal - 15)
         {
            GameGoalPercentage.text = string.Empty;
         }
         GameGoalLabelAnimator.SetTrigger(playOnce);
         LandPercentageIncreased.Play();
      }
   }

   /// <summary>
   /// RecalculateScoreOnGameEnd must run first, because this splits the gap between the two scores
   /// into steps. It then raises the flag Update polls. Nothing starts when neither fuel nor time
   /// is left.
   /// </summary>
   internal void StartScoreIncreaseAnimation(EndLevelWindow uiEndLevelMenu)
   {
      this.uiEndLevelMenu = uiEndLevelMenu;
      // Fuel left is counted up first, a move's bonus a step; the time left then counts up the
      // rest of the bonus, with a step of its own.
      float bonusScore = currentScore - currentScoreWithoutBonusMovesTime;
      if (IsMovesEnabled && gameMoves > 0)
      {
         scoreStep = ScorePerMoveLeft;
         bonusScore -= gameMoves * scoreStep;
         // The fuel phase lasts about 0.8 s of unscaled time whatever the count, so 4 moves tick
         // every 0.2 s.
         gasStepTime = 0.8f / gameMoves;
         lastUpdateTime = Time.unscaledTime;
         animatedScoresFromMovesTime = true;
      }
      if (IsTimeEnabled)
      {
         var remainingTime = gameDuration - Time.timeSinceLevelLoad;
         if (remainingTime > 0)
         {
            // At least 15 ticks are used, and 30 s left gives 30 ticks. For example, 6 s left
            // makes 15 ticks of 0.4 s off the clock, one every 0.053 s, each adding 8 of the
            // 120-point time bonus.
            remainingTime = Math.Max(remainingTime, 15f);
            timeScoreStep = bonusScore / remainingTime;
            remainingTimeStepTime = 0.8f / remainingTime;
            timeToDecrease = (gameDuration - Time.timeSinceLevelLoad) / remainingTime;
            currentGameTime = gameDuration - Time.timeSinceLevelLoad;
            lastUpdateTime = Time.unscaledTime;
            animatedScoresFromMovesTime = true;
         }
      }
   }

   /// <summary>
   /// Runs the bonus count-up on unscaled time, so it advances even while timeScale is 0. The fuel
   /// phase runs first, one move per tick, and the time phase takes over when fuel reaches 0.
   /// </summary>
   private void Update()
   {
      if (animatedScoresFromMovesTime)
      {
         // When time is off, one more tick after fuel runs out lands in the else branch, which
         // sets the exact final score and stops.
         if (IsMovesEnabled && (gameMoves > 0 || !IsTimeEnabled) && lastUpdateTime + gasStepTime < Time.unscaledTime)
         {
            lastUpdateTime = Time.unscaledTime;
            if (gameMoves > 0)
            {
               gameMoves--;
               UpdateUI();
               currentScoreWithoutBonusMovesTime += scoreStep;
               AnimateAddScores(currentScoreWithoutBonusMovesTime);
               uiEndLevelMenu.UpdateScoreText(currentScoreWithoutBonusMovesTime);
               uiEndLevelMenu.UpdateStarsNumber(GetNumberOfStarsWithoutBonus(currentScoreWithoutBonusMovesTime));
            }
            else
            {
               AnimateAddScores(currentScore);
               uiEndLevelMenu.UpdateScoreText(currentScore);
               uiEndLevelMenu.UpdateStarsNumber(GetNumberOfStarsWithoutBonus(currentScore));
               animatedScoresFromMovesTime = false;
            }
         }
         else if (IsTimeEnabled && (!IsMovesEnabled || gameMoves == 0) && lastUpdateTime + remainingTimeStepTime < Time.unscaledTime)
         {
            lastUpdateTime = Time.unscaledTime;
            currentGameTime -= timeToDecrease;
            if (currentGameTime > 0)
            {
               UpdateRemaingTimeText(currentGameTime);
               currentScoreWithoutBonusMovesTime += timeScoreStep;
               AnimateAddScores(currentScoreWithoutBonusMovesTime);
               uiEndLevelMenu.UpdateScoreText(currentScoreWithoutBonusMovesTime);
               uiEndLevelMenu.UpdateStarsNumber(GetNumberOfStarsWithoutBonus(currentScoreWithoutBonusMovesTime));
            }
            else
            {
               // The last tick shows 0 and sets the exact currentScore, absorbing any rounding
               // left by the per-tick steps.
               UpdateRemaingTimeText(0);
               AnimateAddScores(currentScore);
               uiEndLevelMenu.UpdateScoreText(currentScore);
               uiEndLevelMenu.UpdateStarsNumber(GetNumberOfStarsWithoutBonus(currentScore));
               animatedScoresFromMovesTime = false;
            }
         }
      }
   }
}
