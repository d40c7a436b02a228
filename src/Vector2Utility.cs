using UnityEngine;

public static class Vector2Utility
{
    /// <summary>
    /// World units to canvas units: the canvas is UI_GAME_WIDTH wide over a view twice GAME_WIDTH
    /// wide, so one world unit is 100 canvas units.
    /// </summary>
    public static Vector2 ToUIWorld(this Vector2 value)
    {
        return value * (Constants.GameScene.UI_GAME_WIDTH / (2 * Constants.GameScene.GAME_WIDTH));
    }
}
