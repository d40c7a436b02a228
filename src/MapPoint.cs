/// <summary>
/// Column X and row Y of an area in the game map. Equal by value, so it can key a HashSet.
/// </summary>
public class MapPoint
{
    public int X;
    public int Y;

    public MapPoint(int x, int y)
    {
        X = x;
        Y = y;
    }

    public override bool Equals(object obj)
    {
        var other = obj as MapPoint;
        return other != null && other.X == X && other.Y == Y;
    }

    public override int GetHashCode()
    {
        return X * 397 ^ Y;
    }
}
