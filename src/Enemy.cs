/// <summary>
/// A soldier as the level file places it. Speeds are in world units per second.
/// </summary>
public class Enemy
{
    public float EnemySpeed;
    public float EnemySpeedOnWater;
    public EnemyType EnemyType;
    public float StartDirectionX;
    public float StartDirectionY;
}
