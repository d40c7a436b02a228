using System;
using System.Collections.Generic;
using UnityEngine;

public static class MapHelper
{
    /// <summary>
    /// For each step of the path, from one area to the next, the enemy-land areas just left and
    /// just right of it: beside the step's start (left, right), then beside its end (left, right).
    /// Null stands where that area is off the map or not enemy land. Taking both ends means that a
    /// turn also yields the outer side of its corner.
    /// </summary>
    public static List<MapPoint> SerachForLeftRightPoints(Area[][] map, List<Area> path)
    {
        var points = new List<MapPoint>();
        for (var k = 1; k < path.Count; k++)
        {
            var from = path[k - 1].MapPoint;
            var to = path[k].MapPoint;
            var dx = Math.Sign(to.X - from.X);
            var dy = Math.Sign(to.Y - from.Y);
            // Turning (dx, dy) a quarter counterclockwise gives the left, clockwise the right.
            points.Add(EnemyLandAt(map, from.X - dy, from.Y + dx));
            points.Add(EnemyLandAt(map, from.X + dy, from.Y - dx));
            points.Add(EnemyLandAt(map, to.X - dy, to.Y + dx));
            points.Add(EnemyLandAt(map, to.X + dy, to.Y - dx));
        }
        return points;
    }

    /// <summary>
    /// The map point of the area holding the position, or null when it lies off the map.
    /// </summary>
    public static MapPoint GetMapPoint(Area[][] map, Vector3 position)
    {
        var southWest = map[0][0].WSPoint;
        var i = (int)Math.Floor((position.x - southWest.x) / Constants.GameScene.SQUARE);
        var j = (int)Math.Floor((position.y - southWest.y) / Constants.GameScene.SQUARE);
        return IsOnMap(map, i, j) ? new MapPoint(i, j) : null;
    }

    /// <summary>
    /// Whether column i and row j lie on the map.
    /// </summary>
    public static bool IsOnMap(Area[][] map, int i, int j)
    {
        return i >= 0 && i < map.Length && j >= 0 && j < map[i].Length;
    }

    private static MapPoint EnemyLandAt(Area[][] map, int i, int j)
    {
        if (!IsOnMap(map, i, j) || (map[i][j].State & AreaState.EnemyLand) != AreaState.EnemyLand)
        {
            return null;
        }
        return map[i][j].MapPoint;
    }
}
