using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's pawn: moves one area at a time along the last arrow key held and draws a path
/// across enemy land, which is captured once the pawn is back on its own land or on water.
/// </summary>
public class PlayerBehavior : MonoBehaviour
{
    public GameSceneController GameController;
    /// <summary>
    /// World units per second: at 5, one 0.2 area every 0.04 seconds.
    /// </summary>
    public float Speed = 5f;

    public Vector3 drawingDirection;
    public Vector3 movingDirection;

    private Animator animator;
    private System.Action actionAfterAnimation;

    private bool locationFound;
    private int x;
    private int y;
    private float timeSinceLastStep;
    private List<Area> path = new List<Area>();

    void Start()
    {
        animator = GetComponent<Animator>();
    }

    void Update()
    {
        // Read even while time is stopped: the level-3 tutorial mirrors it on unscaled time. A new
        // moving direction is taken only while time runs.
        drawingDirection = GetDrawingDirection();

        if (GameController.GetCurrentGameStatus() != GameStatus.Running)
        {
            return;
        }
        if (drawingDirection != Vector3.zero && Time.timeScale > 0)
        {
            movingDirection = drawingDirection;
        }
        if (movingDirection == Vector3.zero)
        {
            timeSinceLastStep = 0;
            return;
        }

        var stepDuration = Constants.GameScene.SQUARE / Speed;
        timeSinceLastStep += Time.deltaTime;
        while (timeSinceLastStep >= stepDuration && movingDirection != Vector3.zero && GameController.GetCurrentGameStatus() == GameStatus.Running)
        {
            timeSinceLastStep -= stepDuration;
            Step();
        }
    }

    private static Vector3 GetDrawingDirection()
    {
        if (Input.GetKey(KeyCode.UpArrow))
        {
            return Vector3.up;
        }
        if (Input.GetKey(KeyCode.DownArrow))
        {
            return Vector3.down;
        }
        if (Input.GetKey(KeyCode.LeftArrow))
        {
            return Vector3.left;
        }
        if (Input.GetKey(KeyCode.RightArrow))
        {
            return Vector3.right;
        }
        return Vector3.zero;
    }

    private void Step()
    {
        FindLocation();
        var map = GameController.GameMap;
        var nextX = x + (int)movingDirection.x;
        var nextY = y + (int)movingDirection.y;
        if (!MapHelper.IsOnMap(map, nextX, nextY))
        {
            Stop();
            return;
        }

        x = nextX;
        y = nextY;
        var area = map[x][y];
        transform.position = area.MiddlePoint;

        if ((area.State & AreaState.Barrack) == AreaState.Barrack || path.Contains(area))
        {
            GameController.PlayerDied();
            return;
        }

        if ((area.State & AreaState.EnemyLand) == AreaState.EnemyLand)
        {
            // The Player flag lets a soldier that walks onto the unfinished path catch it.
            area.State |= AreaState.Player;
            path.Add(area);
        }
        else if (path.Count > 0)
        {
            path.Add(area);
            var endedOnWater = (area.State & AreaState.PlayerLand) != AreaState.PlayerLand;
            var capturedPath = path;
            path = new List<Area>();
            Stop();
            GameController.PlayerCapturedLand(capturedPath, endedOnWater);
        }
    }

    private void Stop()
    {
        movingDirection = Vector3.zero;
        timeSinceLastStep = 0;
    }

    /// <summary>
    /// Found on first use rather than in Start, because the scene sets the position in
    /// GameSceneController.Start, which may run after this one.
    /// </summary>
    private void FindLocation()
    {
        if (!locationFound)
        {
            var mapPoint = MapHelper.GetMapPoint(GameController.GameMap, transform.position);
            x = mapPoint.X;
            y = mapPoint.Y;
            locationFound = true;
        }
    }

    public int GetX()
    {
        FindLocation();
        return x;
    }

    public int GetY()
    {
        FindLocation();
        return y;
    }

    public void PlayPlayerDancingAndRunAction(System.Action action)
    {
        PlayAndRunAction("Dancing", action);
    }

    public void PlayPlayerOutOfMovesAndRunAction(System.Action action)
    {
        PlayAndRunAction("OutOfMoves", action);
    }

    public void PlayPlayerOutOfTimeAndRunAction(System.Action action)
    {
        PlayAndRunAction("OutOfTime", action);
    }

    public void PlayPlayerExplosionAndRunAction(System.Action action)
    {
        PlayAndRunAction("Explosion", action);
    }

    private void PlayAndRunAction(string trigger, System.Action action)
    {
        actionAfterAnimation = action;
        animator.SetTrigger(trigger);
    }

    /// <summary>
    /// Called by the end event of each of the four clips; the action runs once.
    /// </summary>
    public void AnimationFinished()
    {
        var action = actionAfterAnimation;
        actionAfterAnimation = null;
        if (action != null)
        {
            action();
        }
    }
}
