/*
 * Builds a Level from a text resource. GetMap first fills the whole grid with player-land areas
 * that carry their world-space centre and corners. It then passes each nonblank line to ApplyLine
 * in file order, and on easy it lowers the goal last. Because lines apply in order, a later
 * rectangle overrides an earlier one's land, while flags set by player, gas, barrack or enemy
 * lines stay. Lines with an unknown keyword are skipped.
 */
using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Reads a level from Resources/Levels/LevelN: a fact a line.
///   time S | moves N | goal P | stars A B C
///   enemy i1 j1 i2 j2 | water i1 j1 i2 j2   (inclusive rectangles; the rest is player land)
///   player i j | gas i j | barrack i j
///   soldier i j speed speedOnWater dx dy | grabber i j speed speedOnWater dx dy
/// </summary>
public static class LevelsProvider
{
    /// <summary>
    /// Grid size in areas. Index i runs over columns and j over rows, so file coordinates must keep
    /// i in 0..101 and j in 0..75, or array indexing throws.
    /// </summary>
    private const int COLUMNS = 102;
    private const int ROWS = 76;

    /// <summary>
    /// Easy difficulty lowers the land goal by this many percentage points.
    /// </summary>
    private const float EASY_GOAL_DECREASE = 10;

    /// <summary>
    /// Both land flags, cleared together so a rectangle leaves exactly one land flag, or none for
    /// water.
    /// </summary>
    private const AreaState LAND = AreaState.PlayerLand | AreaState.EnemyLand;

    public static Level GetMap(int levelNumber, bool easy)
    {
        var level = new Level();
        level.LevelNumber = levelNumber;
        level.GameGoal = GameGoal.StarPoints;
        level.GameMap = CreateMap();

        // A missing resource makes Load return null, so the next line then throws.
        var asset = Resources.Load<TextAsset>("Levels/Level" + levelNumber);
        foreach (var line in asset.text.Split('\n'))
        {
            // Treating '\r' as a separator makes CRLF files parse the same. RemoveEmptyEntries
            // turns blank or whitespace-only lines into zero parts.
            var parts = line.Split(new[] { ' ', '\t', '\r' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
            {
                continue;
            }
            ApplyLine(level, parts);
        }

        if (easy)
        {
            // For example, goal 60 becomes 50.
            level.GameGoalInPercentage -= EASY_GOAL_DECREASE;
        }
        return level;
    }

    private static Area[][] CreateMap()
    {
        const float square = Constants.GameScene.SQUARE;
        const float half = Constants.GameScene.HALF_SQUARE;
        // The map is centred on the origin.
        var west = -COLUMNS * square / 2;
        var south = -ROWS * square / 2;

        var map = new Area[COLUMNS][];
        for (var i = 0; i < COLUMNS; i++)
        {
            map[i] = new Area[ROWS];
            for (var j = 0; j < ROWS; j++)
            {
                // For example, i = 0 and j = 0 give (west + half, south + half), the centre of the
                // south-west area.
                var middle = new Vector2(west + square * i + half, south + square * j + half);
                var area = new Area();
                area.State = AreaState.PlayerLand;
                area.MapPoint = new MapPoint(i, j);
                area.MiddlePoint = middle;
                area.WSPoint = new Vector2(middle.x - half, middle.y - half);
                area.WNPoint = new Vector2(middle.x - half, middle.y + half);
                area.ESPoint = new Vector2(middle.x + half, middle.y - half);
                area.ENPoint = new Vector2(middle.x + half, middle.y + half);
                map[i][j] = area;
            }
        }
        return map;
    }

    private static void ApplyLine(Level level, string[] parts)
    {
        var map = level.GameMap;
        // Keywords are case-sensitive. Unmatched first words, such as a comment marker, are
        // ignored, and so are extra trailing parts.
        switch (parts[0])
        {
            case "time":
                level.GameDuration = Number(parts, 1);
                break;
            case "moves":
                // The cast truncates, so "moves 12.7" gives 12.
                level.GameMoves = (int)Number(parts, 1);
                break;
            case "goal":
                level.GameGoalInPercentage = Number(parts, 1);
                break;
            case "stars":
                level.StarLimitFirst = Number(parts, 1);
                level.StarLimitSecond = Number(parts, 2);
                level.StarLimitThird = Number(parts, 3);
                break;
            case "enemy":
                SetLand(map, parts, AreaState.EnemyLand);
                break;
            case "water":
                SetLand(map, parts, AreaState.None);
                break;
            case "player":
                AreaAt(map, parts).State |= AreaState.Player;
                break;
            case "gas":
                AreaAt(map, parts).State |= AreaState.Gas;
                break;
            case "barrack":
                AreaAt(map, parts).State |= AreaState.Barrack;
                break;
            case "soldier":
                AddEnemy(map, parts, EnemyType.Soldier);
                break;
            case "grabber":
                AddEnemy(map, parts, EnemyType.LandGrabber);
                break;
        }
    }

    /// <summary>
    /// Changes only the land of the rectangle, so flags set by earlier lines stay.
    /// </summary>
    private static void SetLand(Area[][] map, string[] parts, AreaState land)
    {
        var i1 = (int)Number(parts, 1);
        var j1 = (int)Number(parts, 2);
        var i2 = (int)Number(parts, 3);
        var j2 = (int)Number(parts, 4);
        // Min and Max make corner order irrelevant: "enemy 5 3 2 1" fills columns 2..5 and rows
        // 1..3.
        for (var i = Math.Min(i1, i2); i <= Math.Max(i1, i2); i++)
        {
            for (var j = Math.Min(j1, j2); j <= Math.Max(j1, j2); j++)
            {
                // For example, PlayerLand|Gas becomes EnemyLand|Gas under an enemy rectangle.
                map[i][j].State = (map[i][j].State & ~LAND) | land;
            }
        }
    }

    private static void AddEnemy(Area[][] map, string[] parts, EnemyType enemyType)
    {
        var area = AreaAt(map, parts);
        area.State |= AreaState.Enemy;
        // A second soldier or grabber line on the same area replaces the earlier Enemy.
        area.Enemy = new Enemy();
        area.Enemy.EnemyType = enemyType;
        area.Enemy.EnemySpeed = Number(parts, 3);
        area.Enemy.EnemySpeedOnWater = Number(parts, 4);
        area.Enemy.StartDirectionX = Number(parts, 5);
        area.Enemy.StartDirectionY = Number(parts, 6);
    }

    private static Area AreaAt(Area[][] map, string[] parts)
    {
        return map[(int)Number(parts, 1)][(int)Number(parts, 2)];
    }

    private static float Number(string[] parts, int index)
    {
        // InvariantCulture makes '.' the decimal separator on any device locale. A missing part
        // throws IndexOutOfRangeException, and text that is not a number throws FormatException.
        return float.Parse(parts[index], CultureInfo.InvariantCulture);
    }
}
