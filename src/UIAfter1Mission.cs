/*
 * One-time map window shown after the first mission. Start opens it when the current level is 2
 * and the UIAfter1 action hasn't been registered, and registers it straight away so it won't show
 * again. Show computes where the map should scroll, focuses the level 1 button and hides the level
 * 2 button. Close brings back the level 2 button, starts the pawn animation and lets Update glide
 * the map toward the stored destination.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIAfter1Mission : MonoBehaviour, IWindowToShow
{
    readonly int playOnce = Animator.StringToHash("PlayOnce");
    private const string ShownAction = "UIAfter1";

    public GameObject ButtonL1;
    public ButtonBehaviour ButtonBehaviourL1;
    public GameObject ButtonL2;
    public RectTransform MapRectTransform;
    public Image MainImage;
    /// <summary>
    /// Velocity state that Mathf.SmoothDamp carries between frames; it must persist across Update
    /// calls.
    /// </summary>
    private float yVelocity = 0.0f;

    private float smoothTimeY = 0.8f;

    private bool isAnimEnabled = false;
    private float timeForAnimation = 0.0f;
    private Vector2 destination;

    public Animator SoldierPawnMoveOnMap;

    void Start()
    {
        // Opens once, when the map loads after the first mission.
        if (GameProgress.Instance.CurrentLevel == 2 && !GameProgress.Instance.IsActionHappended(ShownAction))
        {
            Show();
            GameProgress.Instance.RegisterAction(ShownAction);
        }
    }
    
    public void Show()
    {
        RectTransform buttonL2Transform = ButtonL2.GetComponent<RectTransform>();
        // For example, with ButtonL2 at y 530 and the map at y 0, the distance is 500 and the
        // destination y is -500.
        float yDistance = buttonL2Transform.anchoredPosition.y - 30;

        destination = new Vector2(MapRectTransform.anchoredPosition.x, MapRectTransform.anchoredPosition.y - yDistance);

        if (GameProgress.Instance.CurrentLevel == 2)
        {
            ButtonBehaviourL1.MoveTheMapToButton();
        }

        MainImage.sprite = JPGImageLoader.GetSprite("WindowImages/AfterLevel", 1272, 400);

        Canvas canvas = GetComponent<Canvas>();
        canvas.enabled = true;

        if (GameProgress.Instance.CurrentLevel==2)
        {
            ButtonL2.SetActive(false);
        }
    }

    public void Remove()
    {
        Destroy(gameObject);
    }

    void Update()
    {
        if (isAnimEnabled)
        {
            // Damps toward 30 below the destination (-530 in the example above), easing over about
            // 0.8 seconds.
            float y = Mathf.SmoothDamp(MapRectTransform.anchoredPosition.y, destination.y - 30, ref yVelocity, smoothTimeY);
            MapRectTransform.anchoredPosition = new Vector2(MapRectTransform.anchoredPosition.x, y);

            float distance = Vector2.Distance(destination, MapRectTransform.anchoredPosition);

            // The glide ends within 0.5 of destination or 2 seconds after Close, whichever comes
            // first.
            if (distance < 0.5f || Time.time - timeForAnimation > 2.0f)
            {
                isAnimEnabled = false;
            }
        }
    }

    public void Close()
    {
        if (GameProgress.Instance.CurrentLevel==2)
        {
            ButtonL2.SetActive(true);
            timeForAnimation = Time.time;
            isAnimEnabled = true;
            SoldierPawnMoveOnMap.SetTrigger(playOnce);
        }
    }
}
