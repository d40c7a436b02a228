/*
 * Flies a game-goal label across the UI to the anchored point (1024, -50) once
 * TurnOnMovementAnimation is called, easing each axis separately with SmoothDamp. Near the target
 * it fades the text and its background together. On arrival it tells the HighScoreManager, if one
 * was set, and destroys itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameGoalBehavior : MonoBehaviour
{
    private float xVelocity;
    private float yVelocity;
    private float aVelocity;

    private bool moveAnimationDone;
    private bool movmentAnimation;

    /// <summary>
    /// Each axis has its own smooth time, so x and y settle at different rates and the label
    /// follows a curve rather than a straight line.
    /// </summary>
    private float smoothTimeX = 0.3F;
    private float smoothTimeY = 0.4F;
    private float smoothTimeA = 0.2F;

    public Text TextObject;
    public Image BackgroundImage;

    private RectTransform gameObjectRectTransform;

    private HighScoreManager highScoreManager;

    private static Vector2 gameGoalLabelLocationInUI = new Vector2(1024,-50);
    // Use this for initialization
    void Start()
    {
        gameObjectRectTransform = GetComponent<RectTransform>();
    }

    void Update()
    {
        if (!moveAnimationDone && movmentAnimation)
        {
            var x = Mathf.SmoothDamp(gameObjectRectTransform.anchoredPosition.x, gameGoalLabelLocationInUI.x, ref xVelocity, smoothTimeX);
            var y = Mathf.SmoothDamp(gameObjectRectTransform.anchoredPosition.y, gameGoalLabelLocationInUI.y, ref yVelocity, smoothTimeY);

            gameObjectRectTransform.anchoredPosition = new Vector2(x, y);
            var distance = Vector2.Distance(gameGoalLabelLocationInUI, gameObjectRectTransform.anchoredPosition);
            // Distances are in anchored UI units. Within 30 the trip counts as finished, and
            // between 30 and 100 the label fades.
            if (distance < 30)
            {
                moveAnimationDone = true;
                if(highScoreManager != null)
                {
                    highScoreManager.AnimateAddGameGoal();
                }
                Destroy(gameObject);
            } else if (distance < 100)
            {
                // The text's current alpha drives the fade, and the panel copies the same value so
                // both stay equally transparent.
                var alpha = Mathf.SmoothDamp(this.TextObject.color.a, 0, ref aVelocity, smoothTimeA);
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
        this.movmentAnimation = true;
    }

    /// <summary>
    /// Optional; when no manager is set, the label is still destroyed on arrival but nothing is
    /// notified.
    /// </summary>
    public void SetHighScoreManager(HighScoreManager highScoreManager)
    {
        this.highScoreManager = highScoreManager;
    }
}
