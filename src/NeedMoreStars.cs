/*
 * Decides whether a level button may be opened: it compares the player's stars with the level's
 * requirement and, when the check fails, fills in the need-more-stars texts.
 */
using UnityEngine;
using UnityEngine.UI;

public class NeedMoreStars : MonoBehaviour
{
    public Text parametrizedSecondText;
    public Text infoText;
    public Text titleText;

    public bool UserHasEnoughStars(int buttonLevel)
    {
        // A level without an entry in RequiredNumberOfStars always passes, and no text is changed.
        if (Constants.RequiredNumberOfStars.ContainsKey(buttonLevel))
        {
            int starsNumber = GameProgress.Instance.CurrentStarsNumber;
            int requiredStarsNumber = Constants.RequiredNumberOfStars[buttonLevel];

            // The last level, 36, swaps the title and info to the bonus wording before the star
            // check runs; any other level puts the usual wording back.
            if (buttonLevel == Constants.NUMBER_OF_LEVELS)
            {
                titleText.text = LocalizationProvider.GetString("NR_TitleText_Bonus", titleText);
                infoText.text = LocalizationProvider.GetString("NR_InfoText_Bonus", infoText);

            }
            else
            {
                titleText.text = LocalizationProvider.GetString("NR_TitleText", titleText);
                infoText.text = LocalizationProvider.GetString("NR_InfoText", infoText);
            }

            // For example, 25 stars against a requirement of 30 formats the second text with 25
            // and 30 and returns false; the title and info texts are updated even when the check
            // passes.
            if (starsNumber < requiredStarsNumber)
            {
                parametrizedSecondText.text = string.Format(LocalizationProvider.GetString("NR_InfoText2", parametrizedSecondText), starsNumber, requiredStarsNumber);
                return false;
            }
        }

        return true;
    }
}
