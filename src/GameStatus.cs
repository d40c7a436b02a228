/// <summary>
/// Whether a level is still playing; PauseMenu ignores pausing once Ended.
/// </summary>
public enum GameStatus
{
    Running,
    Ended
}
