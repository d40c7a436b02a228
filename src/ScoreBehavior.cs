using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The "+points" text shown on the map after a capture. Its clip calls TurnOnMovementAnimation,
/// then it flies to the score label, fading on the way, and updates the score there.
/// </summary>
public class ScoreBehavior : MonoBehaviour
{
    private float xVelocity;
    private float yVelocity;
    private float aVelocity;

    private bool moveAnimationDone;
    private bool movmentAnimation;

    private float smoothTimeX = 0.3F;
    private float smoothTimeY = 0.4F;
    private float smoothTimeA = 0.2F;

    public Text TextObject;
    public Image BackgroundImage;

    private RectTransform gameObjectRectTransform;

    private HighScoreManager highScoreManager;

    /// <summary>
    /// The score label's place in the HUD, in anchoredPosition units, to the right of the game
    /// goal label.
    /// </summary>
    private static Vector2 scoreLabelLocationInUI = new Vector2(1300, -50);

    void Start()
    {
        gameObjectRectTransform = GetComponent<RectTransform>();
    }

    void Update()
    {
        if (!moveAnimationDone && movmentAnimation)
        {
            var x = Mathf.SmoothDamp(gameObjectRectTransform.anchoredPosition.x, scoreLabelLocationInUI.x, ref xVelocity, smoothTimeX);
            var y = Mathf.SmoothDamp(gameObjectRectTransform.anchoredPosition.y, scoreLabelLocationInUI.y, ref yVelocity, smoothTimeY);

            gameObjectRectTransform.anchoredPosition = new Vector2(x, y);
            var distance = Vector2.Distance(scoreLabelLocationInUI, gameObjectRectTransform.anchoredPosition);
            // Destroy takes effect at the end of the frame; the flag keeps the score from being
            // increased twice.
            if (distance < 30)
            {
                moveAnimationDone = true;
                if (highScoreManager != null)
                {
                    highScoreManager.AnimateScoresIncrease();
                }
                Destroy(gameObject);
            }
            else if (distance < 100)
            {
                var alpha = Mathf.SmoothDamp(TextObject.color.a, 0, ref aVelocity, smoothTimeA);
                var color = TextObject.color;
                color.a = alpha;
                TextObject.color = color;

                var panelColor = BackgroundImage.color;
                panelColor.a = alpha;
                BackgroundImage.color = panelColor;
            }
        }
    }

    public void TurnOnMovementAnimation()
    {
        movmentAnimation = true;
    }

    public void SetHighScoreManager(HighScoreManager highScoreManager)
    {
        this.highScoreManager = highScoreManager;
    }
}
