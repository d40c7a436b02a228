using UnityEngine;

/// <summary>
/// The in-game pause menu: resume, retry or quit the level.
/// </summary>
public class PauseMenu : MonoBehaviour
{
    public Canvas Canvas;

    void Start()
    {
        Canvas = GetComponent<Canvas>();
        Canvas.enabled = false;
    }

    /// <summary>
    /// The pause button's handler; once the level has ended it does nothing.
    /// </summary>
    public void Pause()
    {
        if (GameController.GetCurrentGameStatus() == GameStatus.Ended)
        {
            return;
        }
        Time.timeScale = 0f;
        Canvas.enabled = true;
    }

    public void Resume()
    {
        Time.timeScale = 1f;
        Canvas.enabled = false;
    }

    public void Retry()
    {
        Canvas.enabled = false;
        EndLevel(GameResult.TerminatedToRetry);
    }

    public void Quit()
    {
        Canvas.enabled = false;
        EndLevel(GameResult.TerminatedToQuit);
    }

    private void EndLevel(GameResult gameResult)
    {
        GameController.EndGame(gameResult);
    }

    private static GameSceneController GameController
    {
        get { return (GameSceneController)FindObjectOfType(typeof(GameSceneController)); }
    }
}
