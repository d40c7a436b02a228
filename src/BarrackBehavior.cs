/*
 * Spawns soldiers from a barrack cell. Every nine seconds, up to five times, it asks the
 * GameSceneController to add a soldier at its grid position heading in a random diagonal
 * direction, and it plays the generate animation. A destroy trigger followed by a separate removal
 * call ends the barrack.
 */
using UnityEngine;

public class BarrackBehavior : MonoBehaviour
{
    private const int NUMBER_OF_SOLDIERS_TO_GENERATE = 5;
    private const float SOLDIER_SPEED = 3f;
    private const float SOLDIER_SPEED_ON_WATER = 1f;
    private int remainingSoldiers;
    private float lastSoliderCreated;
    public bool AlreadyDestroyed = false;
    private GameSceneController gameController;
    private int i, j;

    private Animator barrackStateAnimator;
    private readonly int playOnceDestroy = Animator.StringToHash("PlayOnceDestroy");
    private readonly int playOnceGenerate = Animator.StringToHash("PlayOnceGenerate");

    /// <summary>
    /// Must be called before the first spawn, about six seconds after Start, because Update passes
    /// these values to the controller.
    /// </summary>
    public void SetParameters(GameSceneController gameController, int i, int j)
    {
        this.gameController = gameController;
        this.i = i;
        this.j = j;
    }

    // Use this for initialization
    void Start()
    {
        barrackStateAnimator = GetComponent<Animator>();
        // Backdating by SOLDIER_SPEED (3) shortens the first wait: spawning needs last + 9 < now,
        // so when Start runs at time 0 the first soldier appears after 6 seconds.
        lastSoliderCreated = Time.time - SOLDIER_SPEED;
    }

    // Update is called once per frame
    void Update()
    {
        if (remainingSoldiers < NUMBER_OF_SOLDIERS_TO_GENERATE && lastSoliderCreated + SOLDIER_SPEED * 3 < Time.time)
        {
            lastSoliderCreated = Time.time;
            remainingSoldiers++;

            // two random parameters to decide which direction will be soldier moving
            int decisionVariable = UnityEngine.Random.Range(0, 4);// number from 0 to 3
            float xDecision = decisionVariable < 2 ? 1 : -1;
            float yDecision = decisionVariable == 0 || decisionVariable == 2 ? 1 : -1;
            gameController.AddNewSoldier(i, j, SOLDIER_SPEED, SOLDIER_SPEED_ON_WATER, EnemyType.Soldier, new Vector2(xDecision,yDecision), 0);
            barrackStateAnimator.SetTrigger(playOnceGenerate);
        }
    }

    public void TurnOnDestoryAnimation()
    {
        barrackStateAnimator.SetTrigger(playOnceDestroy);
    }

    /// <summary>
    /// Removes the whole game object, so call it only once the destroy animation has finished;
    /// calling it earlier cuts that animation off.
    /// </summary>
    public void DestoryAnimationDone()
    {
        Destroy(gameObject);
    }
}
