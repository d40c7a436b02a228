using System;
using System.IO;
using System.Reflection;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the game afresh, as a new start of the program would: the example's scene
/// builders, an empty save folder of its own, nothing signed in, and the printed output caught.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly StringWriter Output = new StringWriter();
    private readonly TextWriter console = Console.Out;
    private readonly string dataPath = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid());

    protected GameTest()
    {
        Console.SetOut(Output);
        Engine.Reset();
        Scenes.Register(Output);
        Application.persistentDataPath = dataPath;
        Restart();
        typeof(FB).GetProperty("IsInitialized").SetValue(null, false);
        Everyplay.RecordingSupported = false;
        GooglePlayDownloader.StoragePath = null;
        GameSceneController.SelectedLevel = 1;
        GameSceneController.IsLevelDifficultySetToEasy = false;
        AudioListener.volume = 1;
        UnityEngine.Random.InitState(7);
    }

    public void Dispose()
    {
        Console.SetOut(console);
        Engine.Reset();
        if (Directory.Exists(dataPath))
        {
            Directory.Delete(dataPath, true);
        }
    }

    /// <summary>
    /// Forgets the progress held in memory, so the next read comes from the save folder.
    /// </summary>
    protected static void Restart()
    {
        typeof(GameProgress).GetField("gameProgressInstance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        SaveLoadManager.Instance.GameProgress = null;
    }

    protected static void Load(string scene)
    {
        Engine.LoadScene(scene);
    }

    /// <summary>
    /// Loads the level and runs its first frame; a tutorial window is closed, as the player would.
    /// </summary>
    protected static void Play(int level, bool easy = false)
    {
        GameSceneController.SelectedLevel = level;
        GameSceneController.IsLevelDifficultySetToEasy = easy;
        Load(Constants.Scenes.GameScene);
        Wait(0.02f);
        Program.Click("Close");
    }

    protected static void Wait(float seconds)
    {
        Program.Wait(seconds);
    }

    protected static void Press(string key)
    {
        Program.Run("press " + key);
    }

    protected static void Click(string name)
    {
        Assert.True(Program.Click(name), "no visible " + name + " in " + Engine.CurrentScene);
    }

    protected static GameObject Find(string name)
    {
        return Engine.Find(name);
    }

    protected static string TextOf(string name)
    {
        return Find(name).GetComponent<Text>().text;
    }

    protected static T FindScript<T>() where T : UnityEngine.Object
    {
        return (T)UnityEngine.Object.FindObjectOfType(typeof(T));
    }

    protected static Area[][] Map
    {
        get { return FindScript<GameSceneController>().GameMap; }
    }

    /// <summary>
    /// Saves a finished level, as GameSceneController.EndGame would have.
    /// </summary>
    protected static void Complete(int level, int stars, int tries = 1)
    {
        var progress = new LevelProgress();
        progress.LevelNumber = level;
        progress.NumberOfStars = stars;
        progress.NumberOfTries = tries;
        progress.IsCompleted = true;
        GameProgress.Instance.AddOrUpdateLevelProgress(level, progress);
    }
}
