using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Offered by the end-of-level window after repeated failures: replay the level on easy or as it
/// was.
/// </summary>
public class UISwitchToEasyDifficultyLevelWindow : MonoBehaviour
{
    void Start()
    {
        // Stays hidden until EndLevelWindow enables the canvas.
        GetComponent<Canvas>().enabled = false;
    }

    public void PlayEasy()
    {
        GameSceneController.IsLevelDifficultySetToEasy = true;
        CustomEventsLogger.LogCustomEvent(CustomEventsLogger.CustomEventType.ChangedFromNormalToEasy, new Dictionary<string, object>
            {
                { "levelNumber", GameSceneController.SelectedLevel }
            });
        Application.LoadLevel(Constants.Scenes.GameScene);
    }

    public void PlayNormal()
    {
        Application.LoadLevel(Constants.Scenes.GameScene);
    }
}
