/*
 * Drives the end-of-level window. ShowCanvas fills it with the result, best values, stars and
 * localized button labels, reports the score and, when recording is supported, tags the gameplay
 * video and may share it. The canvas stays hidden from Start until ShowCanvas runs, and ShowCanvas
 * relies on Start having already cached the canvas and the thumbnail pool. The left button retries
 * the level or opens the easy-difficulty prompt instead, and the right button returns to the level
 * map. Sharing goes through the Facebook feed when the SDK is initialized, otherwise through the
 * Everyplay modal or the leaderboard; the button and overlay paths each log a custom event.
 */
using Facebook.Unity;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EndLevelWindow : MonoBehaviour, IUniqueName
{
    /// <summary>
    /// Cached in Start and hidden there; ShowCanvas enables it, and ReloadTheSameLevel hides it
    /// again when it swaps to the easy prompt.
    /// </summary>
    private Canvas canvas;
    private int currentLevelNumber;
    /// <summary>
    /// Stored by ShowCanvas; it picks the title and button texts there and is read again by the
    /// button handlers.
    /// </summary>
    private GameResult gameResult;

    public Image FullStar1;
    public Image FullStar2;
    public Image FullStar3;
    public Text ReclaimedValue;
    public Text BestReclaimedValue;
    public Text ScoreValue;
    public Text BestScoreValue;
    public Text LevelValue;
    public Text WindowTitle;
    public Text RightLevelButtonText;
    public Text LeftLevelButtonText;

    /// <summary>
    /// Makes StopRecording stop the recorder only once, even if sharing is opened several times.
    /// </summary>
    private bool recordingStopped;
    private bool everyplaySupported;
    private EveryplayThumbnailPool thumbnailPool;
    /// <summary>
    /// Position in thumbnailTextures for UpdateThumbnail; ShowCanvas first displays texture 0,
    /// which matches this start value.
    /// </summary>
    private int currentIndex = 0;
    public Image EveryplayThumbnailImage;
    public RectTransform EveryplayThumbnailOverlayTransform;
    public Canvas uiSwitchToEasyDifficultyLevelWindow;

    private bool animatedScoresFromMovesTime;
    private float scoreStep;
    private float gasStepTime;
    private float remainingTimeStepTime;
    private float timeToDecrease;
    private float currentGameTime;
    private float lastUpdateTime = 0;

    void Start()
    {
        canvas = GetComponent<Canvas>();
        canvas.enabled = false;
        // Only a starting value; ShowCanvas overwrites it with its levelNumber argument.
        currentLevelNumber = GameSceneController.SelectedLevel;

        // Null when the scene has no pool; ShowCanvas and UpdateThumbnail then skip the thumbnail
        // entirely.
        thumbnailPool = (EveryplayThumbnailPool)FindObjectOfType(typeof(EveryplayThumbnailPool));
    }

    public void LeftButtonClick()
    {
        LeftLevelButtonText.horizontalOverflow = HorizontalWrapMode.Wrap;
        // The label shows loading text while the retry or prompt takes effect.
        LeftLevelButtonText.text = LocalizationProvider.GetString("LoadingText");
        switch (this.gameResult)
        {
            case GameResult.Won:
                break;
            case GameResult.Lost:
                break;
            case GameResult.TerminatedToQuit:
                break;
            case GameResult.TerminatedToRetry:
                break;
        }
        ReloadTheSameLevel();
    }

    public void RightButtonClick()
    {
        RightLevelButtonText.horizontalOverflow = HorizontalWrapMode.Wrap;
        RightLevelButtonText.text = LocalizationProvider.GetString("LoadingText");
        switch (this.gameResult)
        {
            case GameResult.Won:
                break;
            case GameResult.Lost:
                break;

            case GameResult.TerminatedToQuit:
                break;
            case GameResult.TerminatedToRetry:
                break;
        }
        GoBackToMap();
    }

    private void ReloadTheSameLevel()
    {
        LevelProgress levelProgress = GameProgress.Instance.GetLevelProgress(currentLevelNumber);

        // Offers easy mode instead of a retry only past level 3, with fewer than 2 stars, when the
        // try count is a multiple of four and easy is not already on. For example, level 5 with 1
        // star on try 8 opens the prompt, and try 9 reloads the level.
        if (levelProgress != null &&
            currentLevelNumber > 3 &&
            levelProgress.NumberOfStars < 2 &&
            levelProgress.NumberOfTries%4 == 0 &&
            !GameSceneController.IsLevelDifficultySetToEasy)
        {
            // Only swaps the visible window; no scene is loaded on this path.
            canvas.enabled = false;
            uiSwitchToEasyDifficultyLevelWindow.enabled = true;
        }
        else
        {
            Application.LoadLevel("GameScene");
        }
    }

    private void GoBackToMap()
    {
        GameSceneController.SelectedLevel = -1;
        LoadingSceneController.NavigateTo("LevelsScene");
    }

    public void Leaderboard()
    {
        // Opens the leaderboard for the level this window was shown for, then logs the click.
        GameCenterIntegration.ShowLeaderboardUI(currentLevelNumber);

        CustomEventsLogger.LogCustomEvent(CustomEventsLogger.CustomEventType.Leaderboard, new Dictionary<string, object>
                {
                    { "Leaderboard", "Clicked" }
                });
    }

    public void ShareVideoFromButton()
    {
        // With the SDK ready, it posts a feed share built from the score and reclaimed labels
        // exactly as they are displayed, logs it and returns without going to Everyplay.
        if (FB.IsInitialized)
        {
            Uri contentURL = new Uri("http://game.example/");
            FB.FeedShare(
                string.Empty,
                contentURL,
                "Check out my score!",
                "Stealin - Level " + currentLevelNumber,
                ScoreValue.text + " points and " + ReclaimedValue.text + " of land reclaimed in level " + currentLevelNumber,
                new Uri("http://game.example/images/Stealin_logo_sygnet_192.png"),
                string.Empty,
                ShareCallback);

            CustomEventsLogger.LogCustomEvent(CustomEventsLogger.CustomEventType.ShareVideo, new Dictionary<string, object>
                {
                    { "SharedFrom", "FacebookButton" }
                });
            return;
        }

        ShareVideo();
        CustomEventsLogger.LogCustomEvent(CustomEventsLogger.CustomEventType.ShareVideo, new Dictionary<string, object>
                {
                    { "SharedFrom", "Button" }
                });
    }

    /// <summary>
    /// Error is checked before Cancelled, so a result carrying both is logged as an error;
    /// everything else counts as success.
    /// </summary>
    private void ShareCallback(IShareResult result)
    {
        if (!string.IsNullOrEmpty(result.Error))
        {
            CustomEventsLogger.LogCustomEvent(CustomEventsLogger.CustomEventType.ShareVideo, new Dictionary<string, object>
                {
                    { "FacebookShared", "Error" }
                });
        }
        else if (result.Cancelled)
        {
            CustomEventsLogger.LogCustomEvent(CustomEventsLogger.CustomEventType.ShareVideo, new Dictionary<string, object>
                {
                    { "FacebookShared", "Cancelled" }
                });
        }
        else
        {
            CustomEventsLogger.LogCustomEvent(CustomEventsLogger.CustomEventType.ShareVideo, new Dictionary<string, object>
                {
                    { "FacebookShared", "Success" }
                });
        }
    }

    public void ShareVideoFromOverlay()
    {
        ShareVideo();
        CustomEventsLogger.LogCustomEvent(CustomEventsLogger.CustomEventType.ShareVideo, new Dictionary<string, object>
                {
                    { "SharedFrom", "Overlay" }
                });
    }

    /// <summary>
    /// Stops recording at most once, then opens the sharing modal; without Everyplay support it
    /// shows the level leaderboard instead.
    /// </summary>
    private void ShareVideo()
    {
        if (everyplaySupported)
        {
            StopRecording();
            Everyplay.ShowSharingModal();
        }
        else
        {
            GameCenterIntegration.ShowLeaderboardUI(currentLevelNumber);
        }
    }

    /// <summary>
    /// A best value of -1 hides the matching best label. gameResult chooses the title, and
    /// reasonOfEndGame only adds a loss reason when gameResult is Lost.
    /// </summary>
    internal void ShowCanvas(
                int numberOfStars,
                float playerLandCoverage,
                float playerScore,
                float playerBestLandCoverage,
                float playerBestScore,
                GameResult gameResult,
                int levelNumber,
                bool everyplaySupported,
                GameResult reasonOfEndGame,
                int numberOfTries)
    {
        currentLevelNumber = levelNumber;
        this.everyplaySupported = everyplaySupported;
        this.gameResult = gameResult;

        // Uses the first pooled thumbnail and keeps the overlay's width while matching the
        // texture's aspect ratio: a 640x360 texture gives 1.78, so a 320-wide overlay becomes 180
        // high.
        if (thumbnailPool != null && thumbnailPool.availableThumbnailCount > 0)
        {
            Texture2D texture = thumbnailPool.thumbnailTextures[0];
            EveryplayThumbnailImage.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            float aspectRatio = (float)texture.width / texture.height;
            EveryplayThumbnailOverlayTransform.sizeDelta = new Vector2(EveryplayThumbnailOverlayTransform.rect.width, EveryplayThumbnailOverlayTransform.rect.width / aspectRatio);
        }

        // The cast truncates the score, so 1234.9 is reported as 1234.
        GameCenterIntegration.ReportScore((long)playerScore, this.currentLevelNumber);

        canvas.enabled = true;

        ReclaimedValue.text = playerLandCoverage.ToStringPercentage();
        ScoreValue.text = playerScore.ToRoundStringNoFloat();
        LevelValue.text = currentLevelNumber.ToString();

        if (playerBestLandCoverage == -1)
        {
            BestReclaimedValue.enabled = false;
        }
        else
        {
            BestReclaimedValue.enabled = true;
            BestReclaimedValue.text = playerBestLandCoverage.ToStringPercentage();
        }

        if (playerBestScore == -1)
        {
            BestScoreValue.enabled = false;
        }
        else
        {
            BestScoreValue.enabled = true;
            BestScoreValue.text = playerBestScore.ToRoundStringNoFloat();
        }

        // UpdateStarsUI only enables stars and never disables one.
        UpdateStarsUI(numberOfStars);

        switch (this.gameResult)
        {
            case GameResult.Won:
                WindowTitle.text = LocalizationProvider.GetString("WELM_Won", WindowTitle);
                LeftLevelButtonText.text = LocalizationProvider.GetString("PMENU_Retry", LeftLevelButtonText);
                RightLevelButtonText.text = LocalizationProvider.GetString("WELM_NextLevel_Won", RightLevelButtonText);
                break;

            case GameResult.Lost:
                // The lost title gets a reason appended: out of moves, time out, or otherwise
                // caught.
                string windowTitle = LocalizationProvider.GetString("WELM_Lost", WindowTitle);

                if (reasonOfEndGame == GameResult.OutOfMoves)
                {
                    windowTitle += " " + LocalizationProvider.GetString("WELM_Lost_ReasonMoves");
                }
                else if (reasonOfEndGame == GameResult.TimeOut)
                {
                    windowTitle += " " + LocalizationProvider.GetString("WELM_Lost_ReasonTime");
                }
                else
                {
                    windowTitle += " " + LocalizationProvider.GetString("WELM_Lost_Caught");
                }

                WindowTitle.text = windowTitle;
                LeftLevelButtonText.text = LocalizationProvider.GetString("PMENU_Retry", LeftLevelButtonText);
                RightLevelButtonText.text = LocalizationProvider.GetString("WELM_NextLevel_Lost", RightLevelButtonText);
                break;

            case GameResult.TerminatedToRetry:
                WindowTitle.text = LocalizationProvider.GetString("WELM_Stopped", WindowTitle);
                LeftLevelButtonText.text = LocalizationProvider.GetString("PMENU_Retry", LeftLevelButtonText);
                RightLevelButtonText.text = LocalizationProvider.GetString("WELM_NextLevel_Lost", RightLevelButtonText);
                break;

            // TerminatedToQuit and any other result get the same texts as TerminatedToRetry.
            default:
                WindowTitle.text = LocalizationProvider.GetString("WELM_Stopped", WindowTitle);
                LeftLevelButtonText.text = LocalizationProvider.GetString("PMENU_Retry", LeftLevelButtonText);
                RightLevelButtonText.text = LocalizationProvider.GetString("WELM_NextLevel_Lost", RightLevelButtonText);
                break;
        }

        Animator animator = GetComponent<Animator>();
        animator.SetTrigger("PlayOnce");

        if (this.everyplaySupported)
        {
            Everyplay.SetMetadata("levelNumber", currentLevelNumber);
            Everyplay.SetMetadata("playerScore", playerScore.ToRoundStringNoFloat());
            // A best value of zero or below, including the -1 that hides the best labels above,
            // falls back to this run's value, so the metadata always has a best entry.
            Everyplay.SetMetadata("playerBestScore", playerBestScore > 0f ? playerBestScore.ToRoundStringNoFloat() : playerScore.ToRoundStringNoFloat());
            Everyplay.SetMetadata("playerLandCoverage", playerLandCoverage.ToStringPercentage());
            Everyplay.SetMetadata("playerBestLandCoverage", playerBestLandCoverage > 0f ? playerBestLandCoverage.ToStringPercentage() : playerLandCoverage.ToStringPercentage());
            Everyplay.SetMetadata("numberOfStars", numberOfStars);


            // Coverage above 97 with any network reachability opens sharing automatically, and
            // this path logs no share event.
            if (playerLandCoverage > 97 && Application.internetReachability != NetworkReachability.NotReachable)
            {
                ShareVideo();
            }

        }

        CustomEventsLogger.LogLevelCompletedEvent(numberOfStars, playerLandCoverage, playerScore, playerBestLandCoverage, playerBestScore, gameResult, currentLevelNumber, numberOfTries);
    }

    /// <summary>
    /// Each threshold enables one more star: 2 enables FullStar1 and FullStar2, while zero or a
    /// negative count enables none.
    /// </summary>
    private void UpdateStarsUI(int numberOfStars)
    {
        if (numberOfStars > 0)
        {
            FullStar1.enabled = true;
        }

        if (numberOfStars > 1)
        {
            FullStar2.enabled = true;
        }

        if (numberOfStars > 2)
        {
            FullStar3.enabled = true;
        }
    }

    private void StopRecording()
    {
        if (everyplaySupported && !recordingStopped)
        {
            Everyplay.StopRecording();
            recordingStopped = true;
        }
    }

    /// <summary>
    /// Shares the WELM prefix of the localization keys used in ShowCanvas.
    /// </summary>
    public string UniqueName
    {
        get
        {
            return "WELM";
        }
    }

    public Canvas WindowCanvas
    {
        get
        {
            return canvas;
        }
    }

    /// <summary>
    /// Cycles through the pooled thumbnails with wraparound, but only when there are at least two;
    /// with three it shows 1, 2, 0, 1 and so on.
    /// </summary>
    private void UpdateThumbnail()
    {
        if (thumbnailPool != null && thumbnailPool.availableThumbnailCount > 1)
        {
            currentIndex++;

            if (currentIndex >= thumbnailPool.availableThumbnailCount)
            {
                currentIndex = 0;
            }

            Texture2D texture = thumbnailPool.thumbnailTextures[currentIndex];
            EveryplayThumbnailImage.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        }
    }

    /// <summary>
    /// Lets a caller change the score label after ShowCanvas; later calls overwrite it.
    /// </summary>
    public void UpdateScoreText(float score)
    {
        ScoreValue.text = score.ToRoundStringNoFloat();
    }

    /// <summary>
    /// Can add stars to the shown window but cannot remove them.
    /// </summary>
    public void UpdateStarsNumber(int numberOfStars)
    {
        UpdateStarsUI(numberOfStars);
    }
}
