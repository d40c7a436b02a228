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
    /// The pause button's handler.
    /// </summary>
    public void Pause()
    {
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
        var gameController = (GameSceneController)FindObjectOfType(typeof(GameSceneController));
        gameController.EndGame(gameResult);
    }
}
