/*
 * Plays real levels through GameTest.Play: key presses set the pawn moving, simulated frames let
 * it run, and the checks read area states on the map, HUD texts, the end window and saved
 * progress. Until steps 0.02-second frames until a condition holds or 500 frames pass, so a
 * condition that never comes true ends the loop and the next assertion fails instead of hanging.
 * Go presses a key once and relies on the pawn to keep moving that way until the chosen column or
 * row is reached. Several tests play more than one level in turn, each Play loading the game scene
 * anew.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PlayTests : GameTest
{
    /// <summary>
    /// Each read looks the script up again, so it follows the new scene after every Play.
    /// </summary>
    private static PlayerBehavior Player => FindScript<PlayerBehavior>();

    private static List<SoldierBehavior> Soldiers => FindScript<GameSceneController>().SoldierBehaviors;

    private static Canvas EndWindow => Find("EndLevelWindow").GetComponent<Canvas>();

    /// <summary>
    /// Counts by exact name; spawned prefabs carry the "(Clone)" suffix.
    /// </summary>
    private static int Count(string name) => Engine.SceneObjects.Count(o => o.name == name);

    private static float Top(string name) => Find(name).GetComponent<RectTransform>().anchoredPosition.y;

    private static void Until(Func<bool> done)
    {
        // 500 frames of 0.02 seconds cap the wait at ten simulated seconds.
        for (var frames = 0; frames < 500 && !done(); frames++)
        {
            Wait(0.02f);
        }
    }

    /// <summary>
    /// Holds the key for a frame, then lets the player run until its column (or row) is reached.
    /// </summary>
    private static void Go(string key, int to)
    {
        Press(key);
        // Up and Down compare the row, any other key the column; the coordinate must equal the
        // target on one of the polled frames.
        Until(() => (key == "Up" || key == "Down" ? Player.GetY() : Player.GetX()) == to);
    }

    private static void AssertLost(string reason)
    {
        Until(() => EndWindow.enabled);
        Assert.Equal("Mission failed. " + reason, TextOf("WindowTitle"));
    }

    /// <summary>
    /// Restart forces the values to come from the save folder. The string is completion, stars,
    /// tries, best score cut to an integer and land coverage, for example "True 3 1 47401 50".
    /// </summary>
    private static string Saved(int level)
    {
        Restart();
        var saved = GameProgress.Instance.GetLevelProgress(level);
        return saved.IsCompleted + " " + saved.NumberOfStars + " " + saved.NumberOfTries + " " + (int)saved.HighestScore + " " + saved.HighestLandCoverage;
    }

    [Fact]
    public void LevelStartsFromItsFileWithPiecesFencesAndHud()
    {
        Play(36);

        Assert.Equal("81,64", Player.GetX() + "," + Player.GetY());
        Assert.Equal(6, Soldiers.Count);
        // The first soldier stands on the middle point of area 20,40; the second is a land
        // grabber.
        Assert.Equal((Vector3)Map[20][40].MiddlePoint, Soldiers[0].transform.position);
        Assert.Equal(EnemyType.LandGrabber, Soldiers[1].soldierType);
        // Each gas and barrack marks its centre and four neighbours, all sharing the centre's
        // prefab, yet only two gas objects and one barrack object are spawned, not one per marked
        // area.
        foreach (var area in new[] { Map[24][25], Map[26][25], Map[25][24], Map[25][26] })
        {
            Assert.True((area.State & AreaState.Gas) != 0);
            Assert.Same(Map[25][25].GasPrefab, area.GasPrefab);
        }
        foreach (var area in new[] { Map[89][18], Map[91][18], Map[90][17], Map[90][19] })
        {
            Assert.True((area.State & AreaState.Barrack) != 0);
            Assert.Same(Map[90][18].BarrackPrefab, area.BarrackPrefab);
        }
        Assert.Equal(2, Count("Gas(Clone)"));
        Assert.Equal(1, Count("Barrack(Clone)"));
        var corners = new[] { Map[6][6].WSPoint, Map[6][69].WNPoint, Map[45][30].WSPoint, Map[45][45].WNPoint, Map[57][30].ESPoint, Map[57][45].ENPoint,
            Map[80][6].ESPoint, Map[80][69].ENPoint, Map[86][6].WSPoint, Map[86][30].WNPoint, Map[95][6].ESPoint, Map[95][30].ENPoint };
        // The twelve border posts stand on these area corners, in this order.
        Assert.Equal(corners.Select(p => p.ToString()), Engine.SceneObjects.Where(o => o.name == "EnemyAreaBorderPost(Clone)").Select(o => ((Vector2)o.transform.position).ToString()));
        // 128 + 50 + 32, so 210 vertical wire pieces.
        Assert.Equal(2 * 64 + 2 * 25 + 2 * 16, Count("BarbedWireVertical(Clone)"));
        // The clock has run one 0.02-second frame of 160 seconds.
        Assert.Equal("159.98", TextOf("TimeText"));
        Assert.Equal("10", TextOf("FuelText"));
        Assert.Equal("60%", TextOf("GameGoalPercentage"));
        Assert.Equal(36.26f, Top("Stars1"), 2);
        Assert.Equal(55.60f, Top("Stars2"), 2);
        Assert.Equal(70.92f, Top("Stars3"), 2);
    }

    [Fact]
    public void TutorialLevelsOpenPausedWithTheirWindowUntilItCloses()
    {
        // Levels 1, 4, 5, 6 and 9 show the window with the number mapped here; the later tutorial
        // levels show their own number.
        var windows = new Dictionary<int, string> { { 1, "1" }, { 4, "3" }, { 5, "4" }, { 6, "5" }, { 9, "8" } };
        foreach (var level in new[] { 12, 14, 16, 21, 24, 26, 29, 32, 35 })
        {
            windows[level] = level.ToString();
        }
        for (var level = 1; level <= Constants.NUMBER_OF_LEVELS; level++)
        {
            GameSceneController.SelectedLevel = level;
            Load(Constants.Scenes.GameScene);
            Wait(0.02f);
            // This query is lazy, so the Assert.Empty after Close runs it again and sees the
            // window hidden.
            var shown = Engine.SceneObjects.Where(o => o.name.StartsWith("TutorialLevel") && o.name.EndsWith("Window") && o.GetComponent<Canvas>() is Canvas c && c.enabled);
            var tutorial = windows.ContainsKey(level);
            // Built as one string so a failure names the level; a tutorial level opens with time
            // scale 0, any other with 1 and no window.
            Assert.Equal(level + (tutorial ? " TutorialLevel" + windows[level] + "Window 0" : " 1"),
                level + string.Concat(shown.Select(o => " " + o.name)) + " " + Time.timeScale);
            if (tutorial)
            {
                // A key pressed while the window is open does not set the pawn off.
                Press("Up");
                var at = Player.GetY();
                Click("Close");
                Assert.Equal(1f, Time.timeScale);
                Assert.Empty(shown);
                Wait(0.1f);
                Assert.Equal(at, Player.GetY());
            }
        }
    }

    [Fact]
    public void SoldiersSlowDownFromTheThirdTry()
    {
        // Each pair is tries and the columns the first soldier moves in 2.1 seconds: 10 up to two
        // tries, one fewer per try from three to six, and 5 at nine.
        foreach (var (tries, steps) in new[] { (2, 10), (3, 9), (4, 8), (5, 7), (6, 6), (9, 5) })
        {
            // Complete overwrites level 1's progress, so each round sees only its own try count.
            Complete(1, 1, tries);
            Play(1);
            Wait(2.1f);
            Assert.Equal(tries + " tries: " + (80 + steps), tries + " tries: " + MapHelper.GetMapPoint(Map, Soldiers[0].transform.position).X);
        }
    }

    [Fact]
    public void PathAcrossEnemyLandTakesTheSideWithoutASoldier()
    {
        Play(2);
        Press("Right");
        // The pawn crosses enemy land from column 30 to 90 along row 50; the side without the
        // soldier turns to player land, and the soldier's side, 50,31 and beyond, stays enemy
        // land.
        Until(() => Player.GetX() == 90);

        Assert.Equal(AreaState.PlayerLand, Map[50][30].State);
        Assert.Equal(AreaState.PlayerLand, Map[50][20].State);
        Assert.Equal(AreaState.EnemyLand, Map[50][31].State);
        Assert.True(Map[50][31].IsContainingAnyPrefabs());
        Assert.False(Map[50][10].IsContainingAnyPrefabs());
        // The score reads 0 when the path closes and counts up to 33943 over the next three
        // seconds.
        Assert.Equal("0", TextOf("ScoreText"));
        Wait(3f);
        Assert.Equal("33943", TextOf("ScoreText"));
        Assert.Equal("37%", TextOf("GameGoalProgressPercentage"));
    }

    [Fact]
    public void PathEndingOnWaterTakesTheLandButLeavesTheWater()
    {
        Play(11);
        Go("Down", 50);
        Press("Left");
        // Area 32,50 is neither player nor enemy land and stays so after the land beside it is
        // taken.
        Until(() => Player.GetX() == 32);

        Assert.Equal(AreaState.PlayerLand, Map[33][50].State);
        Assert.Equal(AreaState.None, Map[32][50].State);
        Assert.Equal(AreaState.EnemyLand, Map[33][51].State);
    }

    [Fact]
    public void GasInTakenLandAddsThreeMovesWhenItsIconReachesTheGauge()
    {
        Play(9);
        Go("Right", 60);
        Go("Up", 30);
        Press("Right");
        Until(() => Player.GetX() == 92);

        Assert.Equal(AreaState.PlayerLand, Map[70][22].State);
        // The fuel falls to 3 with the moves, and the three extra moves from the gas arrive only
        // after about 1.5 seconds, leaving one gas object.
        Assert.Equal("3", TextOf("FuelText"));
        Wait(1.5f);
        Assert.Equal("6", TextOf("FuelText"));
        Assert.Equal(1, Count("Gas(Clone)"));
    }

    [Fact]
    public void BarrackInTakenLandIsDestroyedAfterItsClip()
    {
        Play(30);
        Go("Right", 80);
        Press("Down");
        Until(() => Player.GetY() == 9);

        // Both barrack objects remain right after the land is taken, are gone 1.1 seconds later,
        // and three soldiers are left two seconds after that.
        Assert.Equal(AreaState.PlayerLand, Map[83][55].State);
        Assert.Equal(2, Count("Barrack(Clone)"));
        Wait(1.1f);
        Assert.Equal(0, Count("Barrack(Clone)"));
        Wait(2f);
        Assert.Equal(3, Soldiers.Count);
    }

    [Fact]
    public void ReachingTheGoalWinsCountsUpTheBonusAndSavesTheBest()
    {
        Play(5);
        Go("Right", 50);
        Press("Up");
        Until(() => EndWindow.enabled);
        // The level clock stops with the win, so timeSinceLevelLoad is the same later.
        var time = Time.timeSinceLevelLoad;

        Assert.Equal("Land taken back!", TextOf("WindowTitle"));
        // All three stars are lit for this win.
        Assert.All(new[] { "FullStar1", "FullStar2", "FullStar3" }, star => Assert.True(Find(star).GetComponent<Image>().enabled));
        Wait(0.5f);
        // 47205 for the land, then one of the two moves left at 98 points
        Assert.Equal("47303", TextOf("ScoreValue"));
        Wait(1f);
        Assert.Equal("47401", TextOf("ScoreValue"));
        Assert.Equal("0", TextOf("FuelText"));
        Assert.Equal(time, Time.timeSinceLevelLoad);
        // The first win saves completion, three stars, one try, the final score and 50 coverage.
        Assert.Equal("True 3 1 47401 50", Saved(5));

        // Retrying counts a second try; level 5 opens its tutorial window, so it is closed before
        // pausing.
        Click("EndRetry");
        Wait(0.02f);
        Click("Close");
        Click("PauseButton");
        Click("PauseQuit");
        // Quitting the retry keeps the best score and saved stars, and only the try count grows to
        // 2.
        Assert.Equal("47401", TextOf("BestScoreValue"));
        Assert.Equal("True 3 2 47401 50", Saved(5));
    }

    [Fact]
    public void SecondsLeftAreCountedIntoTheScoreAfterAWin()
    {
        Play(12);
        Go("Up", 40);
        Press("Right");
        Until(() => EndWindow.enabled);
        // One second into the count the clock is between 1 and 165 and the score between the land
        // score and its total; by four seconds the clock reads 0.00 and the score 71049.
        Wait(1f);

        Assert.InRange(float.Parse(TextOf("TimeText")), 1f, 165f);
        Assert.InRange(int.Parse(TextOf("ScoreValue")), 67728, 71048);
        Wait(3f);
        Assert.Equal("0.00", TextOf("TimeText"));
        Assert.Equal("71049", TextOf("ScoreValue"));

        // Under 15 s left: the clock counts down from the time left, the score never above its total.
        Play(4);
        // Waits until the level clock reads 168 seconds before moving.
        Wait(168f - Time.timeSinceLevelLoad);
        Go("Down", 5);
        Go("Left", 55);
        Press("Up");
        Until(() => EndWindow.enabled);
        Assert.Equal("Land taken back!", TextOf("WindowTitle"));
        var left = float.Parse(TextOf("TimeText"));
        var scores = new List<int>();
        // 100 frames, two seconds: the clock never shows more than was left, and the last score is
        // the highest seen.
        for (var frame = 0; frame < 100; frame++)
        {
            Wait(0.02f);
            Assert.InRange(float.Parse(TextOf("TimeText")), 0f, left);
            scores.Add(int.Parse(TextOf("ScoreValue")));
        }
        Assert.Equal(scores.Max(), scores.Last());

        // Fuel and time left: the moves are counted first, 98 points each, then the seconds.
        Play(23);
        Go("Up", 42);
        Press("Left");
        Until(() => EndWindow.enabled);
        var clock = TextOf("TimeText");
        // While the fuel counts down from 7 to 0 the clock stays still, and the score grows by 7 ×
        // 98 = 686.
        Until(() => TextOf("FuelText") == "7");
        var score = int.Parse(TextOf("ScoreValue"));
        Until(() => TextOf("FuelText") == "0");
        Assert.Equal(clock, TextOf("TimeText"));
        Assert.Equal(score + 7 * 98, int.Parse(TextOf("ScoreValue")));
        Wait(4f);
        Assert.Equal("0.00", TextOf("TimeText"));
    }

    [Fact]
    public void LosingShowsWhetherCaughtOutOfMovesOrOutOfTime()
    {
        // walks into a soldier, then a soldier steps onto the path
        Play(8);
        Go("Up", 47);
        Press("Right");
        AssertLost("A soldier caught you.");

        // On level 2 the pawn goes up to row 60 and then right, and a soldier steps onto its path.
        Play(2);
        Go("Up", 60);
        Press("Right");
        AssertLost("A soldier caught you.");

        Play(5);
        // For each of columns 30 to 32 the pawn makes three moves, right, up and down, until the
        // fuel is spent.
        for (var x = 30; x < 33; x++)
        {
            Go("Right", x);
            Go("Up", 12);
            Go("Down", 11);
        }
        AssertLost("You ran out of fuel.");

        // Standing still for 150 seconds runs the clock out.
        Play(10);
        Wait(150f);
        AssertLost("You ran out of time.");
    }

    [Fact]
    public void PlayerBlowsUpOnABarrackOrOnItsOwnPath()
    {
        // On level 30 the pawn is lost on the barrack in row 56.
        Play(30);
        Go("Right", 83);
        Press("Down");
        AssertLost("A soldier caught you.");
        Assert.Equal(56, Player.GetY());

        // Up, right, down, then left along row 20 crosses its own path at column 20.
        Play(1);
        Go("Up", 30);
        Go("Right", 30);
        Go("Down", 20);
        Press("Left");
        AssertLost("A soldier caught you.");
        Assert.Equal(20, Player.GetX());
    }

    [Fact]
    public void BarrackSendsItsFirstSoldiersSixSecondsAfterStart()
    {
        Play(30);
        Wait(5.9f);
        // Three soldiers up to 5.9 seconds, five by 6.1 seconds.
        Assert.Equal(3, Soldiers.Count);
        Wait(0.2f);
        Assert.Equal(5, Soldiers.Count);
    }

    [Fact]
    public void LandGrabberTurnsPlayerLandItReachesIntoFencedEnemyLand()
    {
        Play(14);
        Wait(6f);

        // After six seconds area 90,57 is enemy land again, with a spawned object on its
        // north-east corner.
        var taken = Map[90][57];
        Assert.Equal(AreaState.EnemyLand, taken.State);
        Assert.Contains(Engine.SceneObjects, o => o.name.EndsWith("(Clone)") && (Vector2)o.transform.position == taken.ENPoint);
        // in the player's row: left alone
        Assert.Equal(AreaState.PlayerLand, Map[83][64].State);
    }
}
