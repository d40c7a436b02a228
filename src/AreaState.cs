using System;

/// <summary>
/// An area with neither PlayerLand nor EnemyLand is water.
/// </summary>
[Flags]
public enum AreaState
{
    None = 0,
    PlayerLand = 1,
    EnemyLand = 2,
    Player = 4,
    Enemy = 8,
    Gas = 16,
    Barrack = 32
}
