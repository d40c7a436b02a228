/*
 * Shows a label for 2, 1 or 0 remaining, based on highScoreManager.GetGameMoves(); the canvas is
 * enabled only when the selected level is 5.
 */
using UnityEngine;

public class Level4InGameTutorial : MonoBehaviour
{
    public GameObject TwoLeft;
    public GameObject OneLeft;
    public GameObject ZeroLeft;
    public HighScoreManager highScoreManager;
    private Canvas canvas;

    private void Start()
    {
        if (GameSceneController.SelectedLevel == 5)
        {
            canvas = GetComponent<Canvas>();
            canvas.enabled = true;
        }
    }

    private void Update()
    {
        // Any other value leaves the labels as they were.
        if (highScoreManager.GetGameMoves() == 2)
        {          
            ZeroLeft.SetActive(false);
            OneLeft.SetActive(false);
            TwoLeft.SetActive(true);
        }
        else if (highScoreManager.GetGameMoves() == 1)
        {
            ZeroLeft.SetActive(false);
            OneLeft.SetActive(true);
            TwoLeft.SetActive(false);

        }
        else if (highScoreManager.GetGameMoves() == 0)
        {
            ZeroLeft.SetActive(true);
            OneLeft.SetActive(false);
            TwoLeft.SetActive(false);
        }
    }
}
