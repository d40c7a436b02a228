using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The host's part of the game: Unity would load the scenes and call the scripts; here a console
/// program does it. It starts at CompanySplashScreen (or the scene named as the argument), runs
/// frames of EXPECTED_DELTA_TIME and reads commands from standard input, one a line.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Scenes.Register(Console.Out);
        Engine.LoadScene(args.Length > 0 ? args[0] : Constants.Scenes.CompanySplashScreen);
        // As in Unity, the scene's Start runs before any input.
        Frame();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Console.Out.Write(Run(line));
        }
    }

    /// <summary>
    /// wait S | press KEY (Up, Down, Left, Right, Escape) | click NAME | show | map | app pause |
    /// app resume. Answers what the command prints.
    /// </summary>
    public static string Run(string line)
    {
        var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#"))
        {
            return string.Empty;
        }
        var argument = words.Length > 1 ? words[1] : string.Empty;
        switch (words[0])
        {
            case "wait":
                Wait(float.Parse(argument, CultureInfo.InvariantCulture));
                return string.Empty;
            case "press":
                var key = Enum.Parse<KeyCode>(argument == "Escape" ? argument : argument + "Arrow");
                Input.SetKey(key, true);
                Frame();
                Input.SetKey(key, false);
                return string.Empty;
            case "click":
                return Click(argument) ? string.Empty : "No button to click: " + argument + "\n";
            case "show":
                return Show();
            case "map":
                return Map();
            case "app" when argument == "pause" || argument == "resume":
                Engine.SendApplicationPause(argument == "pause");
                return string.Empty;
            default:
                return "Unknown command: " + line + "\n";
        }
    }

    public static void Wait(float seconds)
    {
        for (var frames = (int)Math.Round(seconds / Constants.GameScene.EXPECTED_DELTA_TIME); frames > 0; frames--)
        {
            Frame();
        }
    }

    private static void Frame()
    {
        Engine.Frame(Constants.GameScene.EXPECTED_DELTA_TIME);
    }

    /// <summary>
    /// Clicks the button (or toggle) of a visible object of that name, as a pointer would, then runs
    /// the frame.
    /// </summary>
    public static bool Click(string name)
    {
        var target = Engine.SceneObjects.FirstOrDefault(o => o.name == name && IsVisible(o));
        if (target == null)
        {
            return false;
        }
        ExecuteEvents.Execute(target, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
        Frame();
        return true;
    }

    /// <summary>
    /// An object is seen, and can be clicked, when it is active and no canvas above it is hidden.
    /// </summary>
    private static bool IsVisible(GameObject gameObject)
    {
        if (!gameObject.activeInHierarchy)
        {
            return false;
        }
        for (var transform = gameObject.transform; transform != null; transform = transform.parent)
        {
            var canvas = transform.GetComponent<Canvas>();
            if (canvas != null && !canvas.enabled)
            {
                return false;
            }
        }
        return true;
    }

    public static string Show()
    {
        var output = new StringBuilder("Scene: " + Engine.CurrentScene + "\n");
        foreach (var gameObject in Engine.SceneObjects.Where(IsVisible))
        {
            var text = gameObject.GetComponent<Text>();
            if (text != null && text.enabled)
            {
                output.Append(gameObject.name + ": " + text.text + "\n");
            }
            var image = gameObject.GetComponent<Image>();
            if (image != null && image.enabled)
            {
                output.Append(gameObject.name + ": image at " + gameObject.GetComponent<RectTransform>().anchoredPosition + "\n");
            }
        }
        return output.ToString();
    }

    /// <summary>
    /// The playfield, north at the top: '#' enemy land, '.' player land, '~' water, 'o' the path
    /// being drawn, 'g' gas, 'b' barrack, 'S' soldier, 'P' player.
    /// </summary>
    public static string Map()
    {
        var controller = (GameSceneController)UnityEngine.Object.FindObjectOfType(typeof(GameSceneController));
        if (controller == null)
        {
            return "No playfield in " + Engine.CurrentScene + "\n";
        }
        var map = controller.GameMap;
        var cells = new char[map.Length, map[0].Length];
        for (var i = 0; i < map.Length; i++)
        {
            for (var j = 0; j < map[i].Length; j++)
            {
                var state = map[i][j].State;
                cells[i, j] = (state & (AreaState.Player | AreaState.EnemyLand)) == (AreaState.Player | AreaState.EnemyLand) ? 'o'
                    : (state & AreaState.Barrack) != 0 ? 'b'
                    : (state & AreaState.Gas) != 0 ? 'g'
                    : (state & AreaState.EnemyLand) != 0 ? '#'
                    : (state & AreaState.PlayerLand) != 0 ? '.' : '~';
            }
        }
        foreach (var soldier in controller.SoldierBehaviors ?? new System.Collections.Generic.List<SoldierBehavior>())
        {
            var point = MapHelper.GetMapPoint(map, soldier.transform.position);
            cells[point.X, point.Y] = 'S';
        }
        var player = (PlayerBehavior)UnityEngine.Object.FindObjectOfType(typeof(PlayerBehavior));
        if (player != null && player.gameObject.activeInHierarchy)
        {
            cells[player.GetX(), player.GetY()] = 'P';
        }
        var output = new StringBuilder();
        for (var j = map[0].Length - 1; j >= 0; j--)
        {
            for (var i = 0; i < map.Length; i++)
            {
                output.Append(cells[i, j]);
            }
            output.Append('\n');
        }
        return output.ToString();
    }
}
