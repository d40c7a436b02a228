using UnityEngine;

/// <summary>
/// A level button on the level map.
/// </summary>
public class ButtonBehaviour : MonoBehaviour
{
    public int LevelNumber;
    public RectTransform MapRectTransform;
    public NeedMoreStars NeedMoreStarsWindow;

    /// <summary>
    /// Scrolls the map so that this button, a child of the map, sits 30 units above the view's
    /// origin. Called by other windows, possibly before this Start, so the transform is looked up
    /// here.
    /// </summary>
    public void MoveTheMapToButton()
    {
        var buttonRectTransform = GetComponent<RectTransform>();
        MapRectTransform.anchoredPosition = new Vector2(MapRectTransform.anchoredPosition.x, 30 - buttonRectTransform.anchoredPosition.y);
    }

    public void OnButtonClick()
    {
        // Levels beyond the next one to play stay shut.
        if (LevelNumber > GameProgress.Instance.CurrentLevel)
        {
            return;
        }
        if (!NeedMoreStarsWindow.UserHasEnoughStars(LevelNumber))
        {
            NeedMoreStarsWindow.GetComponent<Canvas>().enabled = true;
            return;
        }
        GameSceneController.SelectedLevel = LevelNumber;
        GameSceneController.IsLevelDifficultySetToEasy = false;
        LoadingSceneController.NavigateTo(Constants.Scenes.GameScene);
    }
}
