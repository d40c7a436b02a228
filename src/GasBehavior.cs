/*
 * Moves a picked-up fuel icon in world space toward a fuel label point once
 * TurnOnMovementAnimation is called, which also plays the refuel sound. Each axis eases with
 * SmoothDamp, and the icon fades as it gets close. On arrival it notifies the HighScoreManager, if
 * one was given, and destroys itself.
 */
using UnityEngine;

public class GasBehavior : MonoBehaviour
{
    private float xVelocity;
    private float yVelocity;
    private float aVelocity;

    private bool moveAnimationDone;
    private bool movmentAnimation;

    public float smoothTimeX = 0.4F;
    public float smoothTimeY = 0.2F;
    public float smoothTimeA = 0.3F;

    private SpriteRenderer fuelIcon;
    /// <summary>
    /// This field is static, so every gas object shares it; each Start rewrites y from the current
    /// screen top.
    /// </summary>
    private static Vector2 fuelLabelLocationAsWorldPoint = new Vector2(-9.5f, 6.1f);

    private AudioSource refuelTank;

    private HighScoreManager highScoreManager;
    public bool AlreadyPickedUp = false;
    // Use this for initialization
    void Start()
    {
        fuelIcon = GetComponent<SpriteRenderer>();
        refuelTank = GetComponent<AudioSource>();
        var fuelLabelDistanceFromTop = 1.5795231f;
        var ScreenSizeVector = Camera.main.ViewportToWorldPoint(new Vector2(1, 1));
        // The target sits 1.5795231 world units below the top edge the main camera shows at
        // viewport (1, 1).
        fuelLabelLocationAsWorldPoint.y = ScreenSizeVector.y - fuelLabelDistanceFromTop;
    }

    void Update()
    {
        if (!moveAnimationDone && movmentAnimation)
        {
            var x = Mathf.SmoothDamp(transform.position.x, fuelLabelLocationAsWorldPoint.x, ref xVelocity, smoothTimeX);
            var y = Mathf.SmoothDamp(transform.position.y, fuelLabelLocationAsWorldPoint.y, ref yVelocity, smoothTimeY);
            
            transform.position = new Vector3(x,y, transform.position.z);
            var distance = Vector2.Distance(fuelLabelLocationAsWorldPoint, transform.position);
            // Arrival means within 0.5 world units. Between 0.5 and 3, only the sprite's alpha is
            // eased toward zero.
            if( distance < 0.5f)
            {
                moveAnimationDone = true;
                if (highScoreManager != null)
                {
                    highScoreManager.AnimateAddGas();
                }
                Destroy(gameObject);
            } else if(distance < 3)
            {
                var alpha = Mathf.SmoothDamp(fuelIcon.color.a, 0, ref aVelocity, smoothTimeA);
                var color = fuelIcon.color;
                color.a = alpha;
                fuelIcon.color = color;
            }
        }
    }

    /// <summary>
    /// Start must have run first, since the audio source is fetched there.
    /// </summary>
    public void TurnOnMovementAnimation(HighScoreManager highScoreManager)
    {
        this.highScoreManager = highScoreManager;
        this.movmentAnimation = true;
        refuelTank.Play();
    }
}
