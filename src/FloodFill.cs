/*
 * Breadth-first flood fill over the map grid. Flood seeds a queue, Visit checks each neighbour
 * through Holds and enqueues unseen points, and the flooded set serves both as the visited marks
 * and as the result.
 */
using System.Collections.Generic;

public static class FloodFill
{
    /// <summary>
    /// Collects the 4-connected areas that hold every flag of state, starting at start; none when
    /// start lacks it. With lookForSomebody, somebodyOnIt tells whether one of them holds the
    /// Enemy flag.
    /// </summary>
    public static void Flood(Area[][] map, MapPoint start, out bool somebodyOnIt, out HashSet<MapPoint> flooded, AreaState state, bool lookForSomebody)
    {
        somebodyOnIt = false;
        flooded = new HashSet<MapPoint>();
        // Holds checks bounds first, so a start off the map yields an empty set.
        if (!Holds(map, start.X, start.Y, state))
        {
            return;
        }

        var queue = new Queue<MapPoint>();
        flooded.Add(start);
        queue.Enqueue(start);
        while (queue.Count > 0)
        {
            var point = queue.Dequeue();
            // Flooding goes on after an enemy is found, so flooded is always the whole region.
            if (lookForSomebody && (map[point.X][point.Y].State & AreaState.Enemy) == AreaState.Enemy)
            {
                somebodyOnIt = true;
            }
            Visit(map, point.X - 1, point.Y, state, flooded, queue);
            Visit(map, point.X + 1, point.Y, state, flooded, queue);
            Visit(map, point.X, point.Y - 1, state, flooded, queue);
            Visit(map, point.X, point.Y + 1, state, flooded, queue);
        }
    }

    private static void Visit(Area[][] map, int i, int j, AreaState state, HashSet<MapPoint> flooded, Queue<MapPoint> queue)
    {
        if (!Holds(map, i, j, state))
        {
            return;
        }
        var point = map[i][j].MapPoint;
        // Add returns false for a point already flooded, so each area is queued at most once.
        if (flooded.Add(point))
        {
            queue.Enqueue(point);
        }
    }

    private static bool Holds(Area[][] map, int i, int j, AreaState state)
    {
        // Every flag of state must be set: with PlayerLand | EnemyLand only areas holding both
        // match, and with None every area on the map matches.
        return MapHelper.IsOnMap(map, i, j) && (map[i][j].State & state) == state;
    }
}
