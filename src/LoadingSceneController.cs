using UnityEngine;

/// <summary>
/// Goes to a scene through LoadingScene, which shows while the next scene loads.
/// </summary>
public class LoadingSceneController : MonoBehaviour
{
    private static string sceneToLoad;

    public static void NavigateTo(string scene)
    {
        sceneToLoad = scene;
        Application.LoadLevel(Constants.Scenes.LoadingScene);
    }

    void Start()
    {
        // A level's end window leaves time stopped; the scenes behind this one run on it.
        Time.timeScale = 1f;
        Application.LoadLevel(sceneToLoad);
    }
}
