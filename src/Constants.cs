/*
 * Holds shared game settings: world and UI sizes, scoring and movement tuning, scene names,
 * feature switches and a star table keyed by level. Screen-dependent sizes are read from the main
 * camera once and then cached. The two device checks store their answers in nullable statics, so
 * each is computed at most once per run.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Constants
{

    public static class GameScene {

        public const float SQUARE = .2f;
        public const float HALF_SQUARE = .1f;
        
        public const float GAME_WIDTH = 10.239364F;
        public const float GAME_HEIGHT = 7.679523f;
        public const float UI_GAME_WIDTH = 2048;
        public const float UI_GAME_HEIGHT = 1536;
        public const float EXPECTED_DELTA_TIME = 0.02F;

        public const float USER_SCORE_INCREASE_R = 0.0131f;
        public const float USER_SCORE_PER_SQUARE = 10;
        public const int GAS_GIVES_MOVES = 3;
        public const float SOLDIER_SIN_SPEED_MODIFIER = 2;

        public const float MIN_SCREEN_ASPECT_RATIO = 4F / 3;
        public const float MAX_SCREEN_ASPECT_RATIO = 16F / 9;

        /// <summary>
        /// Zero means not yet read. The first read of either CURRENT_GAME property fills it from
        /// the top-right viewport corner in world space, and later camera changes are not picked
        /// up.
        /// </summary>
        private static Vector2 ScreenSize;
        public static float CURRENT_GAME_WIDTH { get { if (ScreenSize == Vector2.zero) ScreenSize = Camera.main.ViewportToWorldPoint(new Vector2(1, 1)); return ScreenSize.x; } }
        public static float CURRENT_GAME_HEIGHT { get { if (ScreenSize == Vector2.zero) ScreenSize = Camera.main.ViewportToWorldPoint(new Vector2(1, 1)); return ScreenSize.y; } }
        /// <summary>
        /// Scales the fixed UI width by how far the actual world width differs from GAME_WIDTH; a
        /// world width of 12 gives 2048 × 12 / 10.239364 ≈ 2400.
        /// </summary>
        public static float CURRENT_UI_GAME_WIDTH { get { return UI_GAME_WIDTH * CURRENT_GAME_WIDTH / GAME_WIDTH; } }
        public static float CURRENT_UI_GAME_HEIGHT { get { return UI_GAME_HEIGHT * CURRENT_GAME_HEIGHT / GAME_HEIGHT; } }

    }

    public static class Scenes
    {
        public const string GameScene = "GameScene";
        public const string LevelsScene = "LevelsScene";
        public const string GameSplashScreen = "GameSplashScreen";
        public const string CompanySplashScreen = "CompanySplashScreen";
        public const string StoryScene = "StoryScene";
        public const string StorySceneIntro2 = "StorySceneIntro2";
        public const string StorySceneIntro3 = "StorySceneIntro3";
        public const string StorySceneIntro4 = "StorySceneIntro4";
        public const string StorySceneIntro5 = "StorySceneIntro5";
        public const string StorySceneIntro6 = "StorySceneIntro6";
        public const string StorySceneIntro7 = "StorySceneIntro7";
        public const string LoadingScene = "LoadingScene";
    }

    public const bool IOS_HD_VERSION = false;

    public const bool DEBUG_LOGS_ENABLED = false;
    public const bool TELEMETRY_ON_PROD_ENABLED = true;
    public const bool RESET_WINDOWS_ENABLED = false;

    public const bool DEBUG_LEVELS_ENABLED = false;
    public const int CurrentDebugSelectedLevel = 2;
    public const int CurrentDebugLevel = 2;
    public const int CurrentDebugStars = 55;

    public const int NUMBER_OF_LEVELS = 36;

    /// <summary>
    /// A null value means the check has not run yet; after the first call the stored answer is
    /// reused.
    /// </summary>
    private static Nullable<bool> SdkLevelNotSufficient;
    private static Nullable<bool> IsEveryplayRecordingSupported;

    private const	string HD_IOS_APP_ID = "YOUR_HD_IOS_APP_ID";
	private const string IOS_APP_ID = "YOUR_IOS_APP_ID";
    public static string GetiOSAppId()
    {
        return IOS_APP_ID;
    }

    static bool IsSdkLevelNotSufficient()
    {
        if (SdkLevelNotSufficient == null)
        {
            var operatingSystem = SystemInfo.operatingSystem;
            // True when the operating system string contains any of the tokens API-15 through
            // API-20.
            SdkLevelNotSufficient = operatingSystem.Contains("API-15") 
                    || operatingSystem.Contains("API-16") 
                    || operatingSystem.Contains("API-17") 
                    || operatingSystem.Contains("API-18") 
                    || operatingSystem.Contains("API-19")
                    || operatingSystem.Contains("API-20");
        }
        return (bool)SdkLevelNotSufficient;

    }

    public static bool EveryplayRecordingSupported()
    {
        if (IsEveryplayRecordingSupported == null)
        {
            // Requires the version check to pass and more than 3048 of system memory, a figure
            // Unity reports in megabytes.
            IsEveryplayRecordingSupported = (!IsSdkLevelNotSufficient() && SystemInfo.systemMemorySize > 3048);
        }
        return (bool)IsEveryplayRecordingSupported;
    }

    /// <summary>
    /// Keys run up to NUMBER_OF_LEVELS. The entry for 33 takes CurrentDebugStars (55), so editing
    /// that debug constant changes this table too.
    /// </summary>
    public static Dictionary<int, int> RequiredNumberOfStars = new Dictionary<int, int> { 
                { 6, 10 }, { 13, 25 }, { 19, 35 } , { 25,40} , {33,CurrentDebugStars} , {NUMBER_OF_LEVELS,105} 
            };
}
