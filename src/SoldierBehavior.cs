using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A soldier patrolling enemy land: moves one area diagonally at a time and bounces off player
/// land and the map's edge. The land-taking type turns the player land it bounces off back into
/// enemy land.
/// </summary>
public class SoldierBehavior : MonoBehaviour
{
    public GameSceneController gameController;
    public float soliderSpeed;
    public float soliderSpeedOnWater;
    public float difficultySpeedDecreaser;
    public EnemyType soldierType;
    public Vector2 initialDirection;

    private bool locationFound;
    private int x;
    private int y;
    private int directionX;
    private int directionY;
    private float timeSinceLastStep;
    private bool gameEnded;

    void Start()
    {
        directionX = System.Math.Sign(initialDirection.x);
        directionY = System.Math.Sign(initialDirection.y);
    }

    void Update()
    {
        if (gameEnded || gameController.GetCurrentGameStatus() != GameStatus.Running)
        {
            return;
        }
        FindLocation();
        if (IsOnPlayer())
        {
            gameController.PlayerDied();
            return;
        }

        timeSinceLastStep += Time.deltaTime;
        var stepDuration = GetStepDuration();
        while (!gameEnded && timeSinceLastStep >= stepDuration)
        {
            timeSinceLastStep -= stepDuration;
            Step();
            if (IsOnPlayer())
            {
                gameController.PlayerDied();
                return;
            }
            stepDuration = GetStepDuration();
        }
    }

    private float GetStepDuration()
    {
        var area = gameController.GameMap[x][y];
        var isOnWater = (area.State & (AreaState.PlayerLand | AreaState.EnemyLand)) == AreaState.None;
        var speed = isOnWater ? soliderSpeedOnWater : soliderSpeed;
        return Constants.GameScene.SQUARE / (speed * (1 - difficultySpeedDecreaser));
    }

    private bool IsOnPlayer()
    {
        return (gameController.GameMap[x][y].State & AreaState.Player) == AreaState.Player;
    }

    private void Step()
    {
        var bouncedOff = new List<Area>();
        var horizontalBlocked = IsBlocked(x + directionX, y, bouncedOff);
        var verticalBlocked = IsBlocked(x, y + directionY, bouncedOff);
        if (horizontalBlocked || verticalBlocked)
        {
            if (horizontalBlocked)
            {
                directionX = -directionX;
            }
            if (verticalBlocked)
            {
                directionY = -directionY;
            }
        }
        else if (IsBlocked(x + directionX, y + directionY, bouncedOff))
        {
            directionX = -directionX;
            directionY = -directionY;
        }

        if (soldierType == EnemyType.LandGrabber)
        {
            foreach (var area in bouncedOff)
            {
                gameController.StealinCapturedLand(area);
            }
        }

        // In a narrow spot the new way may be shut too; the soldier then waits for the next step.
        if (!IsBlocked(x + directionX, y + directionY, null))
        {
            x += directionX;
            y += directionY;
            transform.position = gameController.GameMap[x][y].MiddlePoint;
        }
    }

    /// <summary>
    /// Blocked means outside the map or player land; player land is added to bouncedOff.
    /// </summary>
    private bool IsBlocked(int i, int j, List<Area> bouncedOff)
    {
        var map = gameController.GameMap;
        if (!MapHelper.IsOnMap(map, i, j))
        {
            return true;
        }
        if ((map[i][j].State & AreaState.PlayerLand) == AreaState.PlayerLand)
        {
            if (bouncedOff != null)
            {
                bouncedOff.Add(map[i][j]);
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Found on first use: the controller may ask for the location before this Start runs.
    /// </summary>
    private void FindLocation()
    {
        if (!locationFound)
        {
            var mapPoint = MapHelper.GetMapPoint(gameController.GameMap, transform.position);
            x = mapPoint.X;
            y = mapPoint.Y;
            locationFound = true;
        }
    }

    public void UpdateLocation()
    {
        FindLocation();
        gameController.GameMap[x][y].State |= AreaState.Enemy;
    }

    public void RemoveLocation()
    {
        FindLocation();
        gameController.GameMap[x][y].State &= ~AreaState.Enemy;
    }

    public void GameEnded()
    {
        gameEnded = true;
    }
}
