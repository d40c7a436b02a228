/*
 * Shows the player's current star count once, at start. It has a unique name but no window:
 * WindowCanvas always returns null.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIStarsValue : MonoBehaviour, IUniqueName
{
    private Text starsValue;

    private void Start()
    {
        starsValue = GetComponent<Text>();
        starsValue.text = GameProgress.Instance.CurrentStarsNumber.ToString();
    }

    public string UniqueName
    {
        get
        {
            return "UIStars";
        }
    }

    public Canvas WindowCanvas
    {
        get
        {
            return null;
        }
    }
}
