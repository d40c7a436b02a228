/*
 * Builds each game scene's object tree in code and registers one builder per scene name with
 * Engine, so loading a scene runs its builder. Builders create objects through Make, attach game
 * scripts through Script (which records them in the shared scripts list), set public fields and
 * button listeners by hand, and add animation events that name script methods. Once a builder
 * returns, the recorded scripts are walked and any public UnityEngine-typed field still null is
 * filled. Because the list is cleared at each load, only the scene being built is ever filled.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// What each scene file would hold: its objects, scripts, public fields, prefabs, the buttons'
/// onClick targets and the clips' animation events. Fields of Unity types that a builder leaves
/// unset get a plain object of their own, named after the field.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Clip name given to AddEvent for the company splash and every flying label; GasDecreaseText
    /// carries two events on this one clip.
    /// </summary>
    private const string PlayOnce = "PlayOnce";

    /// <summary>
    /// Scripts added during the current build, by Script or by hand in BuildWindows; a script added
    /// with a plain AddComponent call is not in it, so its unset fields are never filled.
    /// </summary>
    private static readonly List<MonoBehaviour> scripts = new List<MonoBehaviour>();

    /// <summary>
    /// Program.Main calls this before its first Engine.LoadScene, so every scene name it may load
    /// already has a builder.
    /// </summary>
    public static void Register(TextWriter log)
    {
        Add(log, Constants.Scenes.CompanySplashScreen, BuildCompanySplashScreen);
        Add(log, Constants.Scenes.GameSplashScreen, BuildGameSplashScreen);
        Add(log, Constants.Scenes.StoryScene, BuildStoryScene);
        Add(log, Constants.Scenes.LoadingScene, BuildLoadingScene);
        Add(log, Constants.Scenes.LevelsScene, BuildLevelsScene);
        Add(log, Constants.Scenes.GameScene, BuildGameScene);
    }

    /// <summary>
    /// The lambda runs on each load of the scene, not at registration. Filling comes after the
    /// whole build, so fields a builder set by hand are kept, since FillUnsetFields skips non-null
    /// fields.
    /// </summary>
    private static void Add(TextWriter log, string name, Action build)
    {
        Engine.RegisterScene(name, () =>
        {
            log.WriteLine("Loading scene " + name);
            // Drops the previous scene's scripts so they are not filled a second time.
            scripts.Clear();
            build();
            foreach (var script in scripts)
            {
                FillUnsetFields(script);
            }
        });
    }

    private static void BuildCompanySplashScreen()
    {
        var splash = Make("CompanySplashScreen");
        // At 3 seconds into the PlayOnce clip the event names NavigateToNextScene.
        splash.AddComponent<Animator>().AddEvent(PlayOnce, 3f, "NavigateToNextScene");
        Script<CompanySplashScreen>(splash);
    }

    private static void BuildGameSplashScreen()
    {
        Script<SplashScreenLoader>(Make("GameSplashScreen"));
    }

    /// <summary>
    /// The story plays its pictures; its Skip button goes on to the level map.
    /// </summary>
    private static void BuildStoryScene()
    {
        MakeButton("Skip", null, () => LoadingSceneController.NavigateTo(Constants.Scenes.LevelsScene));
    }

    private static void BuildLoadingScene()
    {
        Script<LoadingSceneController>(Make("LoadingSceneController"));
        // Localized through TextLocalizer with the key LoadingText; no other object in this scene
        // holds a Text.
        Label("LoadingText", null, "LoadingText");
    }

    private static void BuildLevelsScene()
    {
        // Level buttons are children of Map, and its RectTransform goes to every ButtonBehaviour
        // and to UIAfter1Mission, which move it to scroll a button into view.
        var map = Make("Map");
        var mapTransform = map.GetComponent<RectTransform>();

        var needMoreStarsWindow = MakeWindow("NeedMoreStars");
        var needMoreStars = Script<NeedMoreStars>(needMoreStarsWindow.gameObject);
        needMoreStars.titleText = Label("NeedMoreStarsTitle", needMoreStarsWindow.gameObject, "NR_TitleText");
        needMoreStars.infoText = Label("NeedMoreStarsInfo", needMoreStarsWindow.gameObject, "NR_InfoText");
        // Unlike the title and info texts, this Text gets no TextLocalizer, so no key is set for
        // it.
        needMoreStars.parametrizedSecondText = Make("NeedMoreStarsStars", needMoreStarsWindow.gameObject).AddComponent<Text>();
        // Hides the window again; ButtonBehaviour.OnButtonClick shows it when the stars fall
        // short.
        MakeButton("NeedMoreStarsClose", needMoreStarsWindow.gameObject, () => needMoreStarsWindow.enabled = false);

        var levelButtons = new List<ButtonBehaviour>();
        for (var level = 1; level <= Constants.NUMBER_OF_LEVELS; level++)
        {
            var button = MakeButton("Level" + level, map, null).gameObject;
            // Buttons zigzag up the map: level 1 at (-300, 200), level 2 at (300, 400).
            // MoveTheMapToButton for level 2 then sets the map's y to 30 - 400 = -370.
            button.GetComponent<RectTransform>().anchoredPosition = new Vector2(level % 2 == 0 ? 300 : -300, 200 * level);
            var buttonBehaviour = Script<ButtonBehaviour>(button);
            buttonBehaviour.LevelNumber = level;
            buttonBehaviour.MapRectTransform = mapTransform;
            buttonBehaviour.NeedMoreStarsWindow = needMoreStars;
            // MakeButton was given null, so this is the button's only listener, and it calls the
            // behaviour of this same button.
            button.GetComponent<Button>().onClick.AddListener(buttonBehaviour.OnButtonClick);
            // Index 0 holds level 1; UIAfter1Mission below reads indexes 0 and 1, so
            // NUMBER_OF_LEVELS must be at least 2 or the indexer throws.
            levelButtons.Add(buttonBehaviour);
        }

        var stars = Make("StarsValue");
        // The Text sits on the same object as UIStarsValue, unlike the labels of the windows.
        stars.AddComponent<Text>();
        Script<UIStarsValue>(stars);

        var settingsWindow = MakeWindow("Settings");
        var settings = Script<LevelsSettings>(settingsWindow.gameObject);
        Label("SettingsTitle", settingsWindow.gameObject, "LS_Title");
        settings.audioToggle = Make("AudioToggle", settingsWindow.gameObject).AddComponent<Toggle>();
        // The toggle's new value isOn is dropped; ToggleAudio runs on each change.
        settings.audioToggle.onValueChanged.AddListener(isOn => settings.ToggleAudio());
        MakeButton("Save", settingsWindow.gameObject, settings.Save);
        MakeButton("PlayIntro", settingsWindow.gameObject, settings.PlayIntro);
        MakeButton("SettingsClose", settingsWindow.gameObject, () => settingsWindow.enabled = false);
        // Has no parent, so it stays visible while the settings canvas is off.
        MakeButton("SettingsButton", null, () => settingsWindow.enabled = true);

        var after1MissionWindow = MakeWindow("UIAfter1Mission");
        var after1Mission = Script<UIAfter1Mission>(after1MissionWindow.gameObject);
        after1Mission.ButtonL1 = levelButtons[0].gameObject;
        after1Mission.ButtonBehaviourL1 = levelButtons[0];
        after1Mission.ButtonL2 = levelButtons[1].gameObject;
        after1Mission.MapRectTransform = mapTransform;
        Label("After1Text", after1MissionWindow.gameObject, "AFTER1_Text");
        MakeButton("After1Close", after1MissionWindow.gameObject, () =>
        {
            // Close runs on the script before the canvas is hidden.
            after1Mission.Close();
            after1MissionWindow.enabled = false;
        });

        var buildNumber = Make("BuildNumber");
        // The version text is set before UIBuildNumber is added.
        buildNumber.AddComponent<Text>().text = Application.version;
        Script<UIBuildNumber>(buildNumber);
    }

    private static void BuildGameScene()
    {
        // The HUD comes first because the controller and the level-4 tutorial both need its
        // HighScoreManager.
        var highScoreManager = BuildHud();

        // Starts inactive; Program.Map draws the player only once it is active.
        var player = Make("Player", null, false);
        var playerBehavior = Script<PlayerBehavior>(player);
        var playerAnimator = player.AddComponent<Animator>();
        foreach (var trigger in new[] { "Dancing", "OutOfMoves", "OutOfTime", "Explosion" })
        {
            // Each of the four clips gets an event at 1 second naming AnimationFinished.
            playerAnimator.AddEvent(trigger, 1f, "AnimationFinished");
        }

        var controller = Script<GameSceneController>(Make("GameSceneController"));
        playerBehavior.GameController = controller;
        controller.Player = player;
        controller.highScoreManager = highScoreManager;
        // Prefabs come from Engine.CreatePrefab, while layers and parents such as PlayerAreas come
        // from Make.
        controller.PlayerAreaPrefab = Engine.CreatePrefab("PlayerArea");
        controller.PlayerAreas = Make("PlayerAreas");
        controller.BarrackPrefab = Engine.CreatePrefab("Barrack");
        // Scripts on prefabs are recorded too, so their unset Unity fields get child holders on
        // the prefab itself.
        Script<BarrackBehavior>(controller.BarrackPrefab);
        // The clip PlayOnceDestroy names DestoryAnimationDone at 1 second.
        controller.BarrackPrefab.AddComponent<Animator>().AddEvent("PlayOnceDestroy", 1f, "DestoryAnimationDone");
        controller.SoldierPrefab = Engine.CreatePrefab("Soldier");
        Script<SoldierBehavior>(controller.SoldierPrefab);
        controller.SoldiersLayer = Make("SoldiersLayer");
        controller.EnemyAreaPrefab = Engine.CreatePrefab("EnemyArea");
        controller.BarbedWireHorizontalPrefab = Engine.CreatePrefab("BarbedWireHorizontal");
        controller.BarbedWireVerticalPrefab = Engine.CreatePrefab("BarbedWireVertical");
        controller.EnemyAreaBorderPost = Engine.CreatePrefab("EnemyAreaBorderPost");
        controller.EnemyAreas = Make("EnemyAreas");
        controller.GasAreaPrefab = Engine.CreatePrefab("Gas");
        controller.GasAreaPrefab.AddComponent<SpriteRenderer>();
        // The gas prefab carries a 1-second Refuel clip on its AudioSource.
        controller.GasAreaPrefab.AddComponent<AudioSource>().clip = new AudioClip("Refuel", 1f);
        Script<GasBehavior>(controller.GasAreaPrefab);
        controller.GasAreasLayer = Make("GasAreasLayer");
        controller.CountdownTimer10 = Make("CountdownTimer10").AddComponent<AudioSource>();
        controller.CountdownTimer10.clip = new AudioClip("Countdown", 1f);

        var easyWindow = MakeWindow("SwitchToEasy");
        var switchToEasy = Script<UISwitchToEasyDifficultyLevelWindow>(easyWindow.gameObject);
        Label("SwitchToEasyTitle", easyWindow.gameObject, "EASY_Title");
        MakeButton("PlayEasy", easyWindow.gameObject, switchToEasy.PlayEasy);
        MakeButton("PlayNormal", easyWindow.gameObject, switchToEasy.PlayNormal);

        var endWindow = MakeWindow("EndLevelWindow");
        endWindow.gameObject.AddComponent<Animator>();
        var endLevelWindow = Script<EndLevelWindow>(endWindow.gameObject);
        controller.UIEndLevelMenu = endLevelWindow;
        // EndLevelWindow gets the easy-mode window's Canvas, not its script.
        endLevelWindow.uiSwitchToEasyDifficultyLevelWindow = easyWindow;
        // The three stars start with their Image disabled; see Star.
        endLevelWindow.FullStar1 = Star("FullStar1", endWindow.gameObject);
        endLevelWindow.FullStar2 = Star("FullStar2", endWindow.gameObject);
        endLevelWindow.FullStar3 = Star("FullStar3", endWindow.gameObject);
        var retry = MakeButton("EndRetry", endWindow.gameObject, endLevelWindow.LeftButtonClick);
        // The button labels are children of the Retry and Map buttons.
        endLevelWindow.LeftLevelButtonText = Make("LeftLevelButtonText", retry.gameObject).AddComponent<Text>();
        var backToMap = MakeButton("EndMap", endWindow.gameObject, endLevelWindow.RightButtonClick);
        endLevelWindow.RightLevelButtonText = Make("RightLevelButtonText", backToMap.gameObject).AddComponent<Text>();
        MakeButton("EndLeaderboard", endWindow.gameObject, endLevelWindow.Leaderboard);
        MakeButton("EndShare", endWindow.gameObject, endLevelWindow.ShareVideoFromButton);
        MakeButton("EndShareOverlay", endWindow.gameObject, endLevelWindow.ShareVideoFromOverlay);

        var pauseWindow = MakeWindow("PauseMenu");
        var pauseMenu = Script<PauseMenu>(pauseWindow.gameObject);
        // PauseMenu is handed its own window's canvas.
        pauseMenu.Canvas = pauseWindow;
        controller.PauseMenu = pauseMenu;
        MakeButton("Resume", pauseWindow.gameObject, pauseMenu.Resume);
        MakeButton("PauseRetry", pauseWindow.gameObject, pauseMenu.Retry);
        MakeButton("PauseQuit", pauseWindow.gameObject, pauseMenu.Quit);
        // The pause button has no parent, so it stays visible while the pause canvas is off.
        controller.PauseMenuButton = MakeButton("PauseButton", null, pauseMenu.Pause);

        // Comes after the HUD and the player are built, since it wires both into the tutorials.
        BuildWindows(highScoreManager, playerBehavior);

        var background = Make("Background");
        background.AddComponent<SpriteRenderer>();
        Script<BackgroundImageLoader>(background);

        var music = Make("Music");
        music.AddComponent<AudioSource>();
        // Three clips of 95, 120 and 80 seconds.
        Script<MusicShuffler>(music).audioClips = new[] { new AudioClip("Track1", 95f), new AudioClip("Track2", 120f), new AudioClip("Track3", 80f) };

        var framesPerSecond = Script<HUDFPS>(Make("FPS"));
        framesPerSecond.textToDsipalyFrames = Make("FpsText", framesPerSecond.gameObject).AddComponent<Text>();
    }

    /// <summary>
    /// The score, fuel, time and goal panel, with the labels that fly over the map to it.
    /// </summary>
    private static HighScoreManager BuildHud()
    {
        var hud = Make("HUD");
        var highScoreManager = Script<HighScoreManager>(hud);
        // ScoreText starts at "0"; TimeLabel, FuelInditcator and both sliders start inactive.
        highScoreManager.ScoreText = Make("ScoreText", hud).AddComponent<Text>();
        highScoreManager.ScoreText.text = "0";
        highScoreManager.TimeLabel = Make("TimeLabel", hud, false);
        highScoreManager.TimeText = Make("TimeText", highScoreManager.TimeLabel).AddComponent<Text>();
        highScoreManager.FuelInditcator = Make("FuelInditcator", hud, false);
        highScoreManager.FuelText = Make("FuelText", highScoreManager.FuelInditcator).AddComponent<Text>();
        highScoreManager.GameGoalSlider = Make("GameGoalSlider", hud, false).AddComponent<Slider>();
        highScoreManager.GameGoalPercentage = Make("GameGoalPercentage", highScoreManager.GameGoalSlider.gameObject).AddComponent<Text>();
        highScoreManager.GameGoalProgressSlider = Make("GameGoalProgressSlider", hud, false).AddComponent<Slider>();
        highScoreManager.GameGoalProgressPercentage = Make("GameGoalProgressPercentage", highScoreManager.GameGoalProgressSlider.gameObject).AddComponent<Text>();

        // Each flying label is a prefab with its script and one PlayOnce event: 0.5 seconds naming
        // TurnOnMovementAnimation, or 1 second naming AnimationFinished for the conversion label.
        highScoreManager.GameGoalOnMapOnMapTextPrefab = FlyingLabel<GameGoalBehavior>("GameGoalOnMapText", 0.5f, "TurnOnMovementAnimation");
        highScoreManager.HighscoreOnMapTextPrefab = FlyingLabel<ScoreBehavior>("HighscoreOnMapText", 0.5f, "TurnOnMovementAnimation");
        highScoreManager.HighscoreConversionOnMapTextPrefab = FlyingLabel<ScoreConversionBehavior>("HighscoreConversionOnMapText", 1f, "AnimationFinished");
        highScoreManager.GasDecreaseTextPrefab = FlyingLabel<ScoreBehaviorForGasDecrease>("GasDecreaseText", 0.5f, "TurnOnMovementAnimation");
        // A second event on the same clip, at 0 seconds, names MoveToPlayerPosition.
        highScoreManager.GasDecreaseTextPrefab.GetComponent<Animator>().AddEvent(PlayOnce, 0f, "MoveToPlayerPosition");
        return highScoreManager;
    }

    /// <summary>
    /// The tutorial windows, a Close button each, and the in-game tutorial overlays.
    /// </summary>
    private static void BuildWindows(HighScoreManager highScoreManager, PlayerBehavior playerBehavior)
    {
        var windowsManager = Script<GameWindowsManager>(Make("GameWindowsManager"));
        // One window per public field of GameWindowsManager, named after the field; a non-Canvas
        // field type must derive from WindowsWithResourceImages or the cast below throws.
        foreach (var field in typeof(GameWindowsManager).GetFields())
        {
            var window = MakeWindow(field.Name);
            if (field.FieldType == typeof(Canvas))
            {
                // The overlays of levels 1 and 3 have no script to show them: the scene holds them shown.
                if (field.Name == "TutorialLevel1InGame" || field.Name == "TutorialLevel2InGame")
                {
                    window.enabled = true;
                    // These two windows are shown and hold an Image, so Program.Show prints them
                    // as images.
                    window.gameObject.AddComponent<Image>();
                }
                field.SetValue(windowsManager, window);
                continue;
            }
            // WindowsWithResourceImage gets one image named after the field; any other type gets
            // two, e.g. field X gets images X1 and X2 with paths WindowImages/X1 and
            // WindowImages/X2.
            var images = field.FieldType == typeof(WindowsWithResourceImage) ? new[] { field.Name } : new[] { field.Name + "1", field.Name + "2" };
            // The script type is only known at run time, so it is added by reflection and recorded
            // by hand, as Script<T> would.
            var windowScript = (WindowsWithResourceImages)AddComponent(window.gameObject, field.FieldType);
            scripts.Add(windowScript);
            windowScript.Images = images.Select(image => Make(image, window.gameObject).AddComponent<Image>()).ToArray();
            windowScript.ImagePaths = images.Select(image => "WindowImages/" + image).ToArray();
            MakeButton("Close", window.gameObject, windowScript.Close);
            field.SetValue(windowsManager, windowScript);
        }

        // Must follow the loop, which is what sets TutorialLevel3InGame.
        var level2Tutorial = Script<Level3InGameTutorial>(windowsManager.TutorialLevel3InGame.gameObject);
        level2Tutorial.PlayerSpeed = playerBehavior;
        level2Tutorial.Description = Hint("Description", level2Tutorial.gameObject);
        level2Tutorial.Move1 = Hint("Move1", level2Tutorial.gameObject);
        level2Tutorial.Move2 = Hint("Move2", level2Tutorial.gameObject);
        level2Tutorial.GameGoal = Hint("GameGoal", level2Tutorial.gameObject);
        // Only the RectTransform of this Image child is kept.
        level2Tutorial.SpeedSliderButtonPosition = Make("SpeedSliderButtonPosition", level2Tutorial.gameObject).AddComponent<Image>().GetComponent<RectTransform>();

        // TutorialLevel4InGame is likewise set by the loop above.
        var level5Tutorial = Script<Level4InGameTutorial>(windowsManager.TutorialLevel4InGame.gameObject);
        level5Tutorial.highScoreManager = highScoreManager;
        level5Tutorial.TwoLeft = Hint("TwoLeft", level5Tutorial.gameObject);
        level5Tutorial.OneLeft = Hint("OneLeft", level5Tutorial.gameObject);
        level5Tutorial.ZeroLeft = Hint("ZeroLeft", level5Tutorial.gameObject);
    }

    /// <summary>
    /// A tutorial hint: a picture that starts hidden.
    /// </summary>
    private static GameObject Hint(string name, GameObject parent)
    {
        // Inactive until a tutorial script turns it on.
        var hint = Make(name, parent, false);
        hint.AddComponent<Image>();
        return hint;
    }

    private static GameObject FlyingLabel<T>(string name, float seconds, string method) where T : MonoBehaviour
    {
        var prefab = Engine.CreatePrefab(name);
        Script<T>(prefab);
        prefab.AddComponent<Animator>().AddEvent(PlayOnce, seconds, method);
        return prefab;
    }

    private static GameObject Make(string name, GameObject parent = null, bool active = true)
    {
        // The parent is set before SetActive, and SetActive runs even when active is true.
        var gameObject = new GameObject(name);
        if (parent != null)
        {
            gameObject.transform.parent = parent.transform;
        }
        gameObject.SetActive(active);
        return gameObject;
    }

    private static T Script<T>(GameObject gameObject) where T : MonoBehaviour
    {
        // Each script added here is recorded for FillUnsetFields.
        var script = gameObject.AddComponent<T>();
        scripts.Add(script);
        return script;
    }

    private static Component AddComponent(GameObject gameObject, Type type)
    {
        // Type.EmptyTypes picks the AddComponent overload with no parameters; it is then closed
        // over type.
        var addComponent = typeof(GameObject).GetMethod("AddComponent", Type.EmptyTypes).MakeGenericMethod(type);
        return (Component)addComponent.Invoke(gameObject, null);
    }

    /// <summary>
    /// A window starts hidden: its canvas is off.
    /// </summary>
    private static Canvas MakeWindow(string name)
    {
        var canvas = Make(name).AddComponent<Canvas>();
        // Only the canvas is off; the object stays active, so Program's IsVisible hides its
        // children through the disabled canvas.
        canvas.enabled = false;
        return canvas;
    }

    private static Button MakeButton(string name, GameObject parent, UnityAction onClick)
    {
        var button = Make(name, parent).AddComponent<Button>();
        // Level buttons pass null and add their own listener afterwards.
        if (onClick != null)
        {
            button.onClick.AddListener(onClick);
        }
        return button;
    }

    private static Text Label(string name, GameObject parent, string key)
    {
        var label = Make(name, parent);
        var text = label.AddComponent<Text>();
        // The key goes to TextLocalizer, and the Text beside it is returned.
        Script<TextLocalizer>(label).KeyName = key;
        return text;
    }

    private static Image Star(string name, GameObject parent)
    {
        var star = Make(name, parent).AddComponent<Image>();
        // Hidden until EndLevelWindow shows it.
        star.enabled = false;
        return star;
    }

    private static void FillUnsetFields(MonoBehaviour script)
    {
        // GetFields with no arguments returns the public fields.
        foreach (var field in script.GetType().GetFields())
        {
            var isUnityObject = field.FieldType == typeof(GameObject) || typeof(Component).IsAssignableFrom(field.FieldType);
            // Fields typed as game scripts have no UnityEngine namespace and stay null; e.g. a
            // Text field is filled, a NeedMoreStars field is not.
            if (!isUnityObject || field.FieldType.Namespace == null || !field.FieldType.Namespace.StartsWith("UnityEngine") || field.GetValue(script) != null)
            {
                continue;
            }
            // The holder is an active child of the script's object, named after the field.
            var holder = Make(field.Name, script.gameObject);
            // A GameObject field gets the holder, a Transform-typed field its transform, any other
            // field a new component of the field's type.
            field.SetValue(script, field.FieldType == typeof(GameObject) ? holder
                : typeof(Transform).IsAssignableFrom(field.FieldType) ? holder.transform
                : AddComponent(holder, field.FieldType));
        }
    }
}
