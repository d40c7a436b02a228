/// <summary>
/// How a level ended; PauseMenu passes both Terminated values to EndGame.
/// </summary>
public enum GameResult
{
    Won,
    Lost,
    TerminatedToQuit,
    TerminatedToRetry,
    OutOfMoves,
    TimeOut
}
