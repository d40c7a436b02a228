public class Level
{
    public int LevelNumber;
    public Area[][] GameMap;

    /// <summary>
    /// Seconds; -1 means no time limit.
    /// </summary>
    public float GameDuration = -1;

    /// <summary>
    /// -1 means no move limit.
    /// </summary>
    public int GameMoves = -1;

    public GameGoal GameGoal;
    public float GameGoalInPercentage;

    public float StarLimitFirst;
    public float StarLimitSecond;
    public float StarLimitThird;
}
