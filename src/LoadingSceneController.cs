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
        Application.LoadLevel(sceneToLoad);
    }
}
