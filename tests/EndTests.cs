using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class EndTests : GameTest
{
    [Fact]
    public void EscapeOrAppPausePausesTheGameUntilEscapeAgainOrResume()
    {
        Play(3);
        Press("Escape");
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Shown("PauseMenu"));
        // Time.Advance multiplies each frame by timeScale in decimal, so a paused second adds
        // exactly 0 and the value stays equal.
        var at = Time.timeSinceLevelLoad;
        Wait(1);
        Assert.Equal(at, Time.timeSinceLevelLoad);
        Press("Escape");
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Shown("PauseMenu"));

        Engine.SendApplicationPause(true);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Shown("PauseMenu"));
        // Returning from the app pause leaves the menu up; only Resume restarts time.
        Engine.SendApplicationPause(false);
        Assert.True(Shown("PauseMenu"));
        Assert.Contains("FB: ActivateApp", Output.ToString());
        Click("Resume");
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Shown("PauseMenu"));
    }

    [Fact]
    public void PauseQuitAndRetryShowTheStoppedEndWindowAtOnceAndLaterPausesDoNothing()
    {
        // Each button gets a fresh run. After the stop, none of the pause sources (app pause,
        // Escape, PauseButton) may reopen the menu.
        foreach (var button in new[] { "PauseQuit", "PauseRetry" })
        {
            Quit(3, button);
            Assert.True(Shown("EndLevelWindow"));
            Assert.False(Shown("PauseMenu"));
            Assert.Equal("Mission stopped", TextOf("WindowTitle"));
            Assert.Equal(0f, Time.timeScale);

            Engine.SendApplicationPause(true);
            Assert.False(Shown("PauseMenu"));
            Press("Escape");
            Assert.False(Shown("PauseMenu"));
            Click("PauseButton");
            Assert.False(Shown("PauseMenu"));
        }
    }

    [Fact]
    public void EndRetryReloadsTheLevel()
    {
        Quit(3);
        var controller = FindScript<GameSceneController>();
        Click("EndRetry");
        // The overloaded == treats a destroyed script as null, while the reference itself stays
        // set; this shows the retry destroyed the old controller.
        Assert.True(controller == null);
        Assert.NotNull(FindScript<GameSceneController>());
        Assert.Equal(Constants.Scenes.GameScene, Engine.CurrentScene);
        Assert.False(Shown("EndLevelWindow"));
    }

    [Fact]
    public void EveryFourthTryUnderTwoStarsOffersEasyWhosePlayEasyLowersTheGoal()
    {
        foreach (var easy in new[] { true, false })
        {
            // Seeded with 1 star and 3 tries, levels 4 and 7 both get the offer; the loop answers
            // PlayEasy on one and PlayNormal on the other.
            var level = easy ? 4 : 7;
            Complete(level, 1, 3);
            Quit(level);
            Click("EndRetry");
            Assert.True(Shown("SwitchToEasy"));
            Assert.False(Shown("EndLevelWindow"));
            Click(easy ? "PlayEasy" : "PlayNormal");
            Wait(0.02f);
            Assert.False(Shown("SwitchToEasy"));
            Assert.Equal(easy, GameSceneController.IsLevelDifficultySetToEasy);
            // On easy the goal drops from 55% to 45%, and the third star is hidden.
            Assert.Equal(easy ? "45%" : "55%", TextOf("GameGoalPercentage"));
            Assert.Equal(!easy, Find("Stars3").activeSelf);
        }
        // Only the easy pass on level 4 logs the change.
        Assert.Contains("Analytics: ChangedFromNormalToEasy levelNumber=4", Output.ToString());
    }

    [Fact]
    public void EasyIsOfferedOnlyFromLevel4UnderTwoStarsOnEveryFourthNormalTry()
    {
        // level, saved stars, saved tries, easy: each misses one condition
        foreach (var (level, stars, tries, easy) in new[] { (3, 1, 3, false), (4, 2, 3, false), (5, 1, 4, false), (6, 1, 3, true) })
        {
            // In order, the cases are below level 4, at two stars, at 4 saved tries, and already
            // on easy; each retry then reloads at once.
            Complete(level, stars, tries);
            Quit(level, "PauseQuit", easy);
            var controller = FindScript<GameSceneController>();
            Click("EndRetry");
            Assert.False(Shown("SwitchToEasy"));
            Assert.True(controller == null);
        }
    }

    [Fact]
    public void EndMapGoesBackToTheMapThroughLoadingScene()
    {
        Quit(3);
        Click("EndMap");
        Assert.Equal(Constants.Scenes.LoadingScene, Engine.CurrentScene);
        Assert.Equal(1, GameSceneController.SelectedLevel);
        // One 0.02 s frame after EndMap, the loading scene hands over to the levels scene.
        Wait(0.02f);
        Assert.Equal(Constants.Scenes.LevelsScene, Engine.CurrentScene);
    }

    [Fact]
    public void EndLeaderboardShowsTheLeaderboardAndLogsIt()
    {
        Quit(3);
        Click("EndLeaderboard");
        Assert.Contains("Social: ShowLeaderboardUI", Output.ToString());
        Assert.Contains("Analytics: Leaderboard Leaderboard=Clicked", Output.ToString());
    }

    [Fact]
    public void EndShareUsesFacebookElseEveryplayElseTheLeaderboard()
    {
        FB.Init();
        Quit(3);
        Click("EndShare");
        Assert.Contains("FB: FeedShare", Output.ToString());
        Assert.Contains("Analytics: ShareVideo FacebookShared=Success", Output.ToString());
        Assert.DoesNotContain("Social: ShowLeaderboardUI", Output.ToString());

        // Clearing FB.IsInitialized sends the next share to Everyplay, which starts recording with
        // the level when RecordingSupported is true.
        typeof(FB).GetProperty("IsInitialized").SetValue(null, false);
        Everyplay.RecordingSupported = true;
        Quit(3);
        Assert.True(Everyplay.IsRecording());
        Click("EndShare");
        Assert.False(Everyplay.IsRecording());
        Assert.Contains("Everyplay: ShowSharingModal", Output.ToString());
        Assert.Contains("Analytics: ShareVideo SharedFrom=Button", Output.ToString());
        Assert.DoesNotContain("Social: ShowLeaderboardUI", Output.ToString());

        // With neither Facebook nor Everyplay available, sharing falls back to the leaderboard.
        Everyplay.RecordingSupported = false;
        Quit(3);
        Click("EndShare");
        Assert.Contains("Social: ShowLeaderboardUI", Output.ToString());
    }

    [Fact]
    public void Level2TutorialShowsHintsOverTimeAndTheKnobFollowsTheKey()
    {
        Play(2);
        Assert.True(Shown("TutorialLevel3InGame"));
        var knob = Find("SpeedSliderButtonPosition").GetComponent<RectTransform>();
        Wait(0.3f);
        Input.SetKey(KeyCode.DownArrow, true);
        // One 0.02 s frame with DownArrow held puts the knob at (0, -135).
        Wait(0.02f);
        Assert.Equal(new Vector2(0, -135), knob.anchoredPosition);
        Input.SetKey(KeyCode.DownArrow, false);

        var hints = new[] { "Description", "Move1", "Move2", "GameGoal" };
        foreach (var (until, hint) in new[] { (5f, 0), (9f, 1), (13f, 2), (23f, 3), (26f, -1) })
        {
            // until is a time since level load, so the wait is the remainder; for example, 0.32 s
            // in, Wait(4.68) reaches 5 s. hint is the index of the only active hint, and -1 means
            // none is active.
            Wait(until - Time.timeSinceLevelLoad);
            for (var i = 0; i < hints.Length; i++)
            {
                Assert.Equal(i == hint, Find(hints[i]).activeSelf);
            }
        }
    }

    [Fact]
    public void Level5TutorialShowsTheMovesLeft()
    {
        Play(5);
        Assert.True(Shown("TutorialLevel4InGame"));
        var shown = new List<string>();
        foreach (var key in new[] { "Up", "Right", "Down", "Right", "Up" })
        {
            Press(key);
            // Right is followed by a 0.2 s wait, the other keys by 2.4 s, and the active
            // move-count objects are read after each wait.
            Wait(key == "Right" ? 0.2f : 2.4f);
            shown.Add(string.Join(",", new[] { "TwoLeft", "OneLeft", "ZeroLeft" }.Where(n => Find(n).activeSelf)));
        }
        Assert.Equal(new[] { "TwoLeft", "TwoLeft", "OneLeft", "OneLeft", "ZeroLeft" }, shown);
    }

    [Fact]
    public void MusicPlaysItsClipsInShuffledOrderOneAfterAnother()
    {
        Play(3);
        var source = Find("Music").GetComponent<AudioSource>();
        var played = new List<AudioClip> { source.clip };
        var changes = new List<float> { 0 };
        while (played.Count < 4)
        {
            // The clip is sampled once per second, so a change is seen up to a second late; this
            // is why the gap check allows length - 1 to length + 2.
            Wait(1);
            if (source.clip != played[played.Count - 1])
            {
                played.Add(source.clip);
                changes.Add(Time.unscaledTime);
            }
        }
        for (var i = 1; i < 4; i++)
        {
            Assert.InRange(changes[i] - changes[i - 1], played[i - 1].length - 1, played[i - 1].length + 2);
        }
        var names = played.Select(c => c.name).ToList();
        // The first three clips are Track1 to Track3 in a non-sorted order, and the fourth repeats
        // the first.
        Assert.Equal(new[] { "Track1", "Track2", "Track3" }, names.GetRange(0, 3).OrderBy(n => n));
        Assert.NotEqual(new[] { "Track1", "Track2", "Track3" }, names.GetRange(0, 3));
        Assert.Equal(names[0], names[3]);
    }

    [Fact]
    public void FpsCounterShowsFramesPerSecondColouredByRate()
    {
        Play(3);
        var text = Find("FpsText").GetComponent<Text>();
        Wait(0.5f);
        // At the default 0.02 s frames the rate is 1 / 0.02 = 50.
        Assert.Equal("50.00 FPS", text.text);
        Assert.Equal(Color.green, text.color);
        foreach (var (frame, shows, colour) in new[] { (0.05f, "20.00 FPS", Color.yellow), (0.2f, "5.00 FPS", Color.red) })
        {
            // Each rate runs for about 1.5 s: 30 frames of 0.05 s give 20.00, and 8 frames of 0.2
            // s (i from 0 to 7 stays below 7.5) give 5.00.
            for (var i = 0; i < 1.5f / frame; i++)
            {
                Engine.Frame(frame);
            }
            Assert.Equal(shows, text.text);
            Assert.Equal(colour, text.color);
        }

        // Paused, the counter still reads, at 0; running again, it reads the rate.
        Press("Escape");
        Wait(1f);
        Assert.Equal("0.00 FPS", text.text);
        Press("Escape");
        Wait(1f);
        Assert.Equal("50.00 FPS", text.text);
    }

    [Fact]
    public void BackgroundIsTheLevelPictureAtItsOwnSize()
    {
        Play(3);
        var sprite = Find("Background").GetComponent<SpriteRenderer>().sprite;
        // A 4×3 texture whose sprite rect is also 4 wide means the sprite covers the whole picture
        // at its own size.
        Assert.Equal(4, sprite.texture.width);
        Assert.Equal(3, sprite.texture.height);
        Assert.Equal(4, sprite.rect.width);
    }

    /// <summary>
    /// Starts the level, opens the pause menu through PauseButton, then presses the given menu
    /// button, which is PauseQuit unless another is named.
    /// </summary>
    private static void Quit(int level, string button = "PauseQuit", bool easy = false)
    {
        Play(level, easy);
        Click("PauseButton");
        Click(button);
    }

    private static bool Shown(string window)
    {
        // A window counts as shown when its Canvas is enabled, whatever its GameObject's active
        // state.
        return Find(window).GetComponent<Canvas>().enabled;
    }
}
