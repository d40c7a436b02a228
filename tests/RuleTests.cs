/*
 * Checks game rules without playing: the shipped level files through LevelsProvider, the
 * localization keys of the scripts and scenes, and the flood fill and path-side search on small
 * grids drawn as strings. Grid turns rows of characters into a map indexed [x][y], Line picks
 * three areas along it, and Flood and Show turn point sets into sorted "x,y" strings, so results
 * compare without regard to order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class RuleTests : GameTest
{
    [Fact]
    public void EveryShippedLevelIsPlayableWithReachableStarsAndTheFeaturesAppear()
    {
        // Gas, barrack, an area with neither land bit, and a land grabber; each has to appear in
        // at least three levels.
        Func<Area, bool>[] features =
        {
            a => Has(a, AreaState.Gas),
            a => Has(a, AreaState.Barrack),
            a => (a.State & (AreaState.PlayerLand | AreaState.EnemyLand)) == 0,
            a => a.Enemy != null && a.Enemy.EnemyType == EnemyType.LandGrabber
        };
        var levelsWith = new int[features.Length];
        for (var n = 1; n <= Constants.NUMBER_OF_LEVELS; n++)
        {
            var level = LevelsProvider.GetMap(n, false);
            var map = level.GameMap;
            var areas = map.SelectMany(column => column).ToList();
            var at = "level " + n;
            // The easy version of each level asks for ten percentage points less.
            Assert.Equal(level.GameGoalInPercentage - 10, LevelsProvider.GetMap(n, true).GameGoalInPercentage);
            var player = Assert.Single(areas, a => Has(a, AreaState.Player));
            Assert.True(Has(player, AreaState.PlayerLand), at);
            int x = player.MapPoint.X, y = player.MapPoint.Y;
            // The pawn starts next to enemy land; these four lookups also need it off the outer
            // rows and columns.
            Assert.True(new[] { map[x - 1][y], map[x + 1][y], map[x][y - 1], map[x][y + 1] }.Any(a => Has(a, AreaState.EnemyLand)), at);
            // Integer arithmetic: 1000 enemy areas at a 60% goal need 600.
            var goalAreas = areas.Count(a => Has(a, AreaState.EnemyLand)) * level.GameGoalInPercentage / 100;
            Assert.True(0 < level.StarLimitFirst && level.StarLimitFirst < level.StarLimitSecond, at);
            // The third star limit has to be reachable by the score for exactly the goal's areas.
            Assert.True(level.StarLimitSecond < level.StarLimitThird && level.StarLimitThird <= Score(goalAreas), at);
            // From level 5 on each level limits moves or time; level 5 itself limits moves.
            Assert.True(n < 5 || level.GameMoves > 0 || level.GameDuration > 0, at);
            for (var k = 0; k < features.Length; k++)
            {
                levelsWith[k] += areas.Any(features[k]) ? 1 : 0;
            }
        }
        Assert.True(LevelsProvider.GetMap(5, false).GameMoves > 0);
        Assert.All(levelsWith, count => Assert.True(count >= 3));
    }

    [Fact]
    public void EveryKeyOfTheScriptsAndScenesHasAnEnglishString()
    {
        var root = new DirectoryInfo(AppContext.BaseDirectory);
        // Climbs from the output folder until the folder holding src/Assembly-CSharp.csproj is
        // found.
        while (!File.Exists(Path.Combine(root.FullName, "src", "Assembly-CSharp.csproj")))
        {
            root = root.Parent;
        }
        // Only literal keys are caught, as GetString("Key") or GetString("Key", …); the five
        // splash jokes are built by number, so they are added by hand.
        var keys = Directory.GetFiles(Path.Combine(root.FullName, "src"), "*.cs")
            .SelectMany(file => Regex.Matches(File.ReadAllText(file), "GetString\\(\"(\\w+)\"\\s*[,)]").Select(m => m.Groups[1].Value))
            .Concat(Enumerable.Range(1, 5).Select(i => "Splash_FunnyText" + i))
            .ToList();
        foreach (var scene in new[] { Constants.Scenes.CompanySplashScreen, Constants.Scenes.GameSplashScreen, Constants.Scenes.StoryScene,
            Constants.Scenes.LoadingScene, Constants.Scenes.LevelsScene, Constants.Scenes.GameScene })
        {
            Load(scene);
            // Keys set on TextLocalizer components only show once a scene is loaded.
            keys.AddRange(UnityEngine.Engine.SceneObjects.Select(o => o.GetComponent<TextLocalizer>()).Where(t => t != null).Select(t => t.KeyName));
        }

        // Guards against the regex and scene scan finding almost nothing and the check passing
        // emptily.
        Assert.True(keys.Distinct().Count() > 20);
        Assert.All(keys, key =>
        {
            var value = LocalizationProvider.GetString(key);
            // A value equal to its own key counts as missing.
            Assert.True(value.Length > 0 && value != key, key);
        });
    }

    [Fact]
    public void FloodTakesTheFourConnectedAreasOfTheStateAndLooksForSoldiersOnlyWhenAsked()
    {
        // Columns x 0 to 3, rows y 0 to 2; 3,1 holds the soldier, and the '.' areas split the
        // enemy land into two parts.
        var map = Grid("##.#", ".#.S", "#.##");
        bool somebody;

        // From 0,0 the fill reaches 1,0 and 1,1 only, since 1,1 is walled by player land on three
        // sides.
        Assert.Equal("0,0 1,0 1,1", Flood(map, 0, 0, AreaState.EnemyLand, true, out somebody));
        Assert.False(somebody);
        Assert.Equal("2,2 3,0 3,1 3,2", Flood(map, 3, 0, AreaState.EnemyLand, true, out somebody));
        Assert.True(somebody);
        // Same areas, but with looking switched off the soldier is not reported.
        Assert.Equal("2,2 3,0 3,1 3,2", Flood(map, 3, 0, AreaState.EnemyLand, false, out somebody));
        Assert.False(somebody);
        // Starting on player land while asking for enemy land yields nothing.
        Assert.Equal("", Flood(map, 2, 0, AreaState.EnemyLand, true, out somebody));
        Assert.False(somebody);
        Assert.Equal("2,0 2,1", Flood(map, 2, 0, AreaState.PlayerLand, true, out somebody));
        // Asking for enemy land with a soldier keeps only 3,1; its neighbours with plain enemy
        // land are left out.
        Assert.Equal("3,1", Flood(map, 3, 1, AreaState.EnemyLand | AreaState.Enemy, false, out somebody));
    }

    [Fact]
    public void SidesOfAStraightPathAreTheEnemyLandBesideItAndNullElsewhere()
    {
        var map = Grid("####", "####", "#..#");

        // A path along row 1 from 0,1 eastward: the enemy land north and south of it is returned,
        // the player land at 1,2 and 2,2 is not, and at least one side comes back null.
        var east = MapHelper.SerachForLeftRightPoints(map, Line(map, 0, 1, 1, 0));
        Assert.Equal("0,0 0,2 1,0 2,0", Show(east));
        Assert.Contains(null, east);
        // Along the map's east edge: nothing to the east, player land at the north end.
        var north = MapHelper.SerachForLeftRightPoints(map, Line(map, 3, 0, 0, 1));
        Assert.Equal("2,0 2,1", Show(north));
    }

    private static bool Has(Area area, AreaState state)
    {
        return (area.State & state) == state;
    }

    private static float Score(float areas)
    {
        // Score(1) is 10; Score(100) is about 1064.8.
        return ((20f + (areas - 1f) * 0.0131f) / 2f) * areas;
    }

    /// <summary>
    /// Row j of the map is rows[j]: '#' enemy land, 'S' enemy land with a soldier, '.' player land.
    /// </summary>
    private static Area[][] Grid(params string[] rows)
    {
        // Needs all rows of the same length; the outer index is the column x, the inner the row y.
        var map = new Area[rows[0].Length][];
        for (var i = 0; i < map.Length; i++)
        {
            map[i] = new Area[rows.Length];
            for (var j = 0; j < rows.Length; j++)
            {
                map[i][j] = new Area();
                map[i][j].MapPoint = new MapPoint(i, j);
                // 'S' sets both the enemy land and the enemy bits.
                map[i][j].State = rows[j][i] == '.' ? AreaState.PlayerLand : rows[j][i] == 'S' ? AreaState.EnemyLand | AreaState.Enemy : AreaState.EnemyLand;
            }
        }
        return map;
    }

    private static List<Area> Line(Area[][] map, int x, int y, int dx, int dy)
    {
        // Three areas from x,y, stepping dx,dy each time.
        return Enumerable.Range(0, 3).Select(k => map[x + k * dx][y + k * dy]).ToList();
    }

    private static string Flood(Area[][] map, int x, int y, AreaState state, bool look, out bool somebody)
    {
        HashSet<MapPoint> flooded;
        FloodFill.Flood(map, new MapPoint(x, y), out somebody, out flooded, state, look);
        return Show(flooded);
    }

    private static string Show(IEnumerable<MapPoint> points)
    {
        // Null points are dropped and duplicates merged; sorting is by string, so "10,0" comes
        // before "2,0".
        return string.Join(" ", points.Where(p => p != null).Select(p => p.X + "," + p.Y).Distinct().OrderBy(s => s));
    }
}
