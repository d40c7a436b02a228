public enum EnemyType
{
    Soldier,
    /// <summary>
    /// A soldier that turns the player land it bounces off back into enemy land.
    /// </summary>
    LandGrabber
}
