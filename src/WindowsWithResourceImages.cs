using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A pop-up window whose pictures are loaded from Resources only when it is shown.
/// </summary>
public class WindowsWithResourceImages : MonoBehaviour, IWindowToShow
{
    public Image[] Images;
    /// <summary>
    /// Resources paths, one for each entry of Images.
    /// </summary>
    public string[] ImagePaths;

    /// <summary>
    /// Called from GameWindowsManager.Awake, before this Start would run, so the canvas is looked
    /// up here.
    /// </summary>
    public void Show()
    {
        const int width = 2048;
        const int height = 1536;
        for (var i = 0; i < Images.Length; i++)
        {
            Images[i].sprite = JPGImageLoader.GetSprite(ImagePaths[i], width, height);
        }
        GetComponent<Canvas>().enabled = true;
    }

    /// <summary>
    /// The close button's handler. The game is paused while the window is open, so time runs
    /// again here.
    /// </summary>
    public void Close()
    {
        GetComponent<Canvas>().enabled = false;
        Time.timeScale = 1f;
    }

    public void Remove()
    {
        Destroy(gameObject);
    }
}
