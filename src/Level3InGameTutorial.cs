/*
 * Runs the in-game tutorial overlay, which is active only when the selected level is 2. Update
 * steps through a timed sequence of hint panels during the first 26 seconds after the level loads.
 * It also moves a speed-slider knob to mirror the player's drawing or moving direction.
 */
using UnityEngine;
using UnityEngine.UI;

public class Level3InGameTutorial : MonoBehaviour
{
    /// <summary>
    /// Offset in anchored units from the slider centre to the knob for each of the four directions.
    /// </summary>
    private const int SpeedSliderButtonDistance = 135;
    public GameObject Description;
    public GameObject Move1;
    public GameObject Move2;
    public GameObject GameGoal;
    private Canvas canvas;
    public GameObject SpeedSlider;
    public RectTransform SpeedSliderButtonPosition;
    /// <summary>
    /// Unscaled time of the last drawing-direction change; the slider refreshes only once 0.3
    /// seconds have passed since it.
    /// </summary>
    private float lastDrawingDirectionChanged;
    public PlayerBehavior PlayerSpeed;
    private Vector3 drawingDirection;

    private void Start()
    {
        if (GameSceneController.SelectedLevel == 2)
        {
            canvas = GetComponent<Canvas>();
            canvas.enabled = true;

            Description.SetActive(true);
        }
    }
    
    private void Update()
    {
        // The canvas is set only for level 2, so the whole overlay stays idle on any other level.
        if (canvas == null)
        {
            return;
        }

        if (PlayerSpeed != null && lastDrawingDirectionChanged + 0.3 < Time.unscaledTime)
        {
            // A new drawing direction is held on the knob for 0.3 seconds; if drawing then
            // continues the same way, the knob returns to centre, and when the player isn't
            // drawing it follows the moving direction.
            if (drawingDirection != PlayerSpeed.drawingDirection)
            {
                drawingDirection = PlayerSpeed.drawingDirection;
                lastDrawingDirectionChanged = Time.unscaledTime;
                SetSlider(drawingDirection);
            }
            else if (drawingDirection == Vector3.zero)
            {
                SetSlider(PlayerSpeed.movingDirection);
            }
            else
            {
                SetSlider(Vector3.zero);
            }
        }

        // Timeline: before 5 seconds nothing changes; from 5 to 9 Move1 replaces Description; from
        // 9 to 13 Move2; from 13 to 23 GameGoal; from 23 to 26 the goal hides; after 26 seconds
        // the panels are left alone.
        if (Time.timeSinceLevelLoad <= 26)
        {
            if (Time.timeSinceLevelLoad > 23)
            {
                this.GameGoal.SetActive(false);
            }
            else if (Time.timeSinceLevelLoad > 13)
            {
                this.Move2.SetActive(false);             
                this.GameGoal.SetActive(true);
            }
            else if (Time.timeSinceLevelLoad > 9)
            {
                this.Move1.SetActive(false);
                this.Move2.SetActive(true);
            }
            else if (Time.timeSinceLevelLoad > 5)
            {
                this.Move1.SetActive(true);
                this.Description.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Only the four axis directions and zero move the knob; any other vector, such as a diagonal,
    /// leaves it where it is.
    /// </summary>
    private void SetSlider(Vector3 direction)
    {
        if (direction == Vector3.zero)
        {
            SpeedSliderButtonPosition.anchoredPosition = new Vector2(0, 0);
        }
        else if (direction == Vector3.up)
        {
            SpeedSliderButtonPosition.anchoredPosition = new Vector2(0, SpeedSliderButtonDistance);
        }
        else if (direction == Vector3.down)
        {
            SpeedSliderButtonPosition.anchoredPosition = new Vector2(0, -SpeedSliderButtonDistance);
        }
        else if (direction == Vector3.right)
        {
            SpeedSliderButtonPosition.anchoredPosition = new Vector2(SpeedSliderButtonDistance, 0);
        }
        else if (direction == Vector3.left)
        {
            SpeedSliderButtonPosition.anchoredPosition = new Vector2(-SpeedSliderButtonDistance, 0);
        }
    }
}
