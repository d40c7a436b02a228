/// <summary>
/// The kind of goal a level has; LevelsProvider.GetMap always sets StarPoints.
/// </summary>
public enum GameGoal
{
    StarPoints
}
