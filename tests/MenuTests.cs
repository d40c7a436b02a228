/*
 * Drives the menu flow the way a player meets it: the two splash screens, the level map and its
 * locked levels, the settings window, saved progress and the analytics lines. Each test loads a
 * scene, moves simulated time forward with Wait, clicks objects by name, then reads
 * Engine.CurrentScene, visible texts or the printed Output. SaveAndRestart and Restart drop the
 * progress held in memory, so the next GameProgress.Instance read comes back from the save folder
 * and proves what was really written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest
{
    private static string Scene
    {
        get { return Engine.CurrentScene; }
    }

    /// <summary>
    /// A window counts as shown by its Canvas being enabled; the object itself stays in the scene
    /// when hidden, so Find alone would not tell.
    /// </summary>
    private static bool Shown(string window)
    {
        return Find(window).GetComponent<Canvas>().enabled;
    }

    /// <summary>
    /// SaveState has to come first: Restart throws away the in-memory progress, and anything not
    /// yet written would be lost.
    /// </summary>
    private static void SaveAndRestart()
    {
        SaveLoadManager.SaveState();
        Restart();
    }

    [Fact]
    public void CompanySplashGoesOnAtItsClipEventOrAfterEightSeconds()
    {
        // The clip event fires between 2.9 and 3.1 seconds, and the splash moves on right then.
        Load("CompanySplashScreen");
        Wait(2.9f);
        Assert.Equal("CompanySplashScreen", Scene);
        Wait(0.2f);
        Assert.Equal("GameSplashScreen", Scene);

        // A scene with only an Animator and the splash script has no clip event, so only the
        // eight-second fallback can move it on, between 7.9 and 8.1 seconds.
        Engine.RegisterScene("SplashWithoutEvent", () => new GameObject().AddComponent<Animator>().gameObject.AddComponent<CompanySplashScreen>());
        Load("SplashWithoutEvent");
        Wait(7.9f);
        Assert.Equal("SplashWithoutEvent", Scene);
        Wait(0.2f);
        Assert.Equal("GameSplashScreen", Scene);
    }

    [Fact]
    public void AndroidSplashFetchesMissingObbAndWaitsForItOrWarnsWithoutStorage()
    {
        // By 3.1 seconds the load has put exactly one file into the new storage folder; deleting
        // it keeps the splash waiting for at least 5.5 more seconds, without writing it again,
        // until an empty file with the same name appears.
        var storage = GooglePlayDownloader.StoragePath = Path.Combine(Application.persistentDataPath, "obb");
        Directory.CreateDirectory(storage);
        Load("CompanySplashScreen");
        Wait(3.1f);
        var obb = Directory.GetFiles(storage).Single();
        File.Delete(obb);
        Wait(5.5f);
        Assert.Equal("CompanySplashScreen", Scene);
        Assert.False(File.Exists(obb));
        File.WriteAllBytes(obb, new byte[0]);
        Wait(0.6f);
        Assert.Equal("GameSplashScreen", Scene);

        // A storage folder that does not exist gives a warning on the splash, and the scene still
        // moves on.
        GooglePlayDownloader.StoragePath = Path.Combine(storage, "missing");
        Load("CompanySplashScreen");
        // The text is taken before the wait, since after the scene change FindScript no longer
        // finds the splash.
        var message = FindScript<CompanySplashScreen>().GooglePlayDownloaderText;
        Wait(3.1f);
        Assert.Contains("External storage is not available", message.text);
        Assert.Equal("GameSplashScreen", Scene);
    }

    [Fact]
    public void GameSplashSignsInStartsFacebookAndOpensStoryOrLevelMap()
    {
        // Lines read "key=value"; Split('=')[1] keeps what follows the first '='.
        var english = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Resources/Localization/English.txt"));
        Load("GameSplashScreen");
        Wait(0.02f);
        Assert.Contains(TextOf("FunnyText"), english.Where(l => l.StartsWith("Splash_FunnyText")).Select(l => l.Split('=')[1]));
        // With nothing completed the first start goes to the story after about four seconds,
        // signing in and starting Facebook on the way.
        Wait(4f);
        Assert.Equal("StoryScene", Scene);
        Assert.Contains("Social: authenticated local user", Output.ToString());
        Assert.True(FB.IsInitialized);
        Assert.Contains("FB: ActivateApp", Output.ToString());

        // Once a level is saved as completed, the splash goes to the level map through the loading
        // scene. Output holds both runs, and a single "FB: Init" shows Facebook is not started
        // again while it is already initialized.
        Complete(1, 2);
        SaveAndRestart();
        Load("GameSplashScreen");
        Wait(4.1f);
        Assert.Equal("LevelsScene", Scene);
        Assert.Contains("Loading scene LoadingScene" + Environment.NewLine + "Loading scene LevelsScene", Output.ToString());
        Assert.Single(Regex.Matches(Output.ToString(), "FB: Init"));
    }

    [Fact]
    public void LevelButtonOpensItsLevelThroughLocalizedLoadingScene()
    {
        Complete(1, 3);
        Load("LevelsScene");
        // The easy flag set here is cleared by the level button, so a level always opens on normal
        // difficulty from the map.
        GameSceneController.IsLevelDifficultySetToEasy = true;
        Click("Level2");
        Assert.Equal("LoadingScene", Scene);
        var loading = Find("LoadingText").GetComponent<Text>();
        Wait(0.02f);
        Assert.Equal("Loading...", loading.text);
        Assert.Equal("GameScene", Scene);
        Assert.Equal(2, GameSceneController.SelectedLevel);
        Assert.False(GameSceneController.IsLevelDifficultySetToEasy);
    }

    [Fact]
    public void LevelMapKeepsLockedLevelsShutAndAsksForMissingStars()
    {
        for (var level = 1; level <= 5; level++)
        {
            // Stars per level are level % 2 + 1, giving 2, 1, 2, 1, 2 for levels 1 to 5, which
            // sums to the 8 shown.
            Complete(level, level % 2 + 1);
        }
        Load("LevelsScene");
        Wait(0.02f);
        Assert.Equal("8", TextOf("StarsValue"));
        Assert.Null(Find("BuildNumber"));
        // Level 7 is beyond the next playable level, so its click does nothing at all; level 6 is
        // next but short of stars and opens the window.
        Click("Level7");
        Assert.Equal("LevelsScene", Scene);
        Assert.False(Shown("NeedMoreStars"));
        Click("Level6");
        Assert.Equal("LevelsScene", Scene);
        Assert.True(Shown("NeedMoreStars"));
        Assert.Equal("You have 8 stars. You need 10.", TextOf("NeedMoreStarsStars"));
    }

    [Fact]
    public void BonusLevelAsksForStarsInItsOwnWords()
    {
        // 35 levels at two stars give 70; the bonus level asks for three on each of the 35, that
        // is 105.
        for (var level = 1; level <= 35; level++)
        {
            Complete(level, 2);
        }
        Load("LevelsScene");
        Wait(0.02f);
        Assert.Equal("More stars needed", TextOf("NeedMoreStarsTitle"));
        Click("Level36");
        Assert.True(Shown("NeedMoreStars"));
        Assert.Equal("Bonus level", TextOf("NeedMoreStarsTitle"));
        Assert.Equal("Take three stars on every level to open this one.", TextOf("NeedMoreStarsInfo"));
        Assert.Equal("You have 70 stars. You need 105.", TextOf("NeedMoreStarsStars"));
    }

    [Fact]
    public void SettingsTurnAudioOffAndOnSaveProgressAndPlayIntro()
    {
        // The volume before muting is remembered, so switching back restores 0.6 rather than full
        // volume.
        AudioListener.volume = 0.6f;
        Load("LevelsScene");
        Wait(0.02f);
        Click("SettingsButton");
        Click("AudioToggle");
        Assert.Equal(0f, AudioListener.volume);
        // The Save button writes the progress; after Restart the muted flag is read back from the
        // save folder.
        Click("Save");
        Restart();
        Assert.True(GameProgress.Instance.MusicTurnedOff);
        Click("AudioToggle");
        Assert.Equal(0.6f, AudioListener.volume);
        Click("PlayIntro");
        Assert.Equal("StoryScene", Scene);
    }

    [Fact]
    public void AudioMutedAtStartComesBackWhenSwitchedOn()
    {
        // A saved mute silences the listener as the scene starts, and switching on restores the
        // 0.6 it had before.
        GameProgress.Instance.MusicTurnedOff = true;
        SaveAndRestart();
        AudioListener.volume = 0.6f;
        Load("LevelsScene");
        Wait(0.02f);
        Assert.Equal(0f, AudioListener.volume);
        Click("SettingsButton");
        Click("AudioToggle");
        Assert.Equal(0.6f, AudioListener.volume);
        Assert.False(GameProgress.Instance.MusicTurnedOff);

        // Muted on an earlier visit: the listener is silent when the scene starts again.
        Click("AudioToggle");
        // This time the listener is already at zero on entry, so switching on gives full volume 1
        // instead of 0.6.
        Load("LevelsScene");
        Wait(0.02f);
        Click("SettingsButton");
        Click("AudioToggle");
        Assert.Equal(1f, AudioListener.volume);
    }

    [Fact]
    public void AfterFirstMissionWindowOpensOnceHidingLevelTwoUntilClosedThenScrollsMap()
    {
        Complete(1, 3);
        // Back from a level as EndMap goes, with time left stopped by the end window.
        Time.timeScale = 0f;
        LoadingSceneController.NavigateTo(Constants.Scenes.LevelsScene);
        // 0.06 seconds covers the loading scene and the first frames of the level map.
        Wait(0.06f);
        var map = Find("Map").GetComponent<RectTransform>();
        Assert.True(Shown("UIAfter1Mission"));
        Assert.NotNull(FindScript<UIAfter1Mission>().MainImage.sprite);
        Assert.False(Find("Level2").activeSelf);
        // The map starts at -170 and, after the window closes, scrolls down to between -360 and
        // -380 within 3.5 seconds.
        Assert.Equal(-170f, map.anchoredPosition.y);
        Click("After1Close");
        Assert.True(Find("Level2").activeSelf);
        Wait(0.5f);
        Assert.InRange(map.anchoredPosition.y, -350f, -190f);
        Wait(3f);
        Assert.InRange(map.anchoredPosition.y, -380f, -360f);

        // The window's showing was saved, so after a restart from the save folder it stays closed.
        Restart();
        Load("LevelsScene");
        Wait(0.02f);
        Assert.False(Shown("UIAfter1Mission"));
    }

    [Fact]
    public void ProgressSurvivesRestartUntilTheGameIsReset()
    {
        Complete(1, 3);
        Complete(2, 1);
        GameProgress.Instance.RegisterAction("LS");
        GameProgress.Instance.RegisterAction("UIStars");
        Restart();
        var progress = GameProgress.Instance;
        // Current level is one past the highest completed level, 2, and stars add up as 3 + 1 = 4.
        Assert.Equal(3, progress.CurrentLevel);
        Assert.Equal(4, progress.CurrentStarsNumber);
        Assert.Equal(3, progress.GetLevelProgress(1).NumberOfStars);
        Assert.True(progress.IsActionHappended("LS") && progress.IsActionHappended("UIStars"));
        Assert.False(progress.IsActionHappended("Other"));

        progress.ResetTheGame();
        Restart();
        Assert.Equal(1, GameProgress.Instance.CurrentLevel);
        Assert.False(GameProgress.Instance.IsActionHappended("LS"));
    }

    [Fact]
    public void CustomEventCarriesItsParametersAndTheUserId()
    {
        // Facebook has to be initialized for the app event to be logged next to the analytics
        // line.
        FB.Init();
        CustomEventsLogger.LogCustomEvent(CustomEventsLogger.CustomEventType.StoryScene, new Dictionary<string, object> { { "Scene", 2 } });
        // Both sinks print the same line: the event name, each parameter as key=value, and the
        // signed-in user's id last.
        var parameters = "StoryScene Scene=2, userId=" + Social.localUser.id + Environment.NewLine;
        Assert.Contains("Analytics: " + parameters, Output.ToString());
        Assert.Contains("FB: LogAppEvent " + parameters, Output.ToString());
    }

    [Fact]
    public void QuittingALevelLogsTheLevelEventWithItsResult()
    {
        // Four tries saved beforehand, then played on easy; quitting from the pause window logs
        // zero stars, the quit result, the difficulty and the saved count of 4.
        Complete(1, 2, 4);
        Play(1, true);
        Click("PauseButton");
        Click("PauseQuit");
        var line = Output.ToString().Split('\n').Single(l => l.StartsWith("Analytics: Level1 "));
        foreach (var parameter in new[] { "levelNumber=1,", "numberOfStars=0,", "gameResult=TerminatedToQuit,", "LevelDifficulty=Easy,", "numberOfTries=4" })
        {
            Assert.Contains(parameter, line);
        }
    }
}
