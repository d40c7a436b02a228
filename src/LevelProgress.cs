/// <summary>
/// The saved record of one level, kept in GameProgress.CompletedLevels.
/// </summary>
public class LevelProgress
{
    public int LevelNumber;
    public int NumberOfStars;
    public int NumberOfTries;
    public float HighestScore;
    public float HighestLandCoverage;
    public float BestGameTime;
    public float TotalPlayedGameTime;
    public bool IsCompleted;
    public bool IsSynchronized;
}
