namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// The dark angel: EnemyManager declares an array of them but never creates one (no other code of it exists).
    /// </summary>
    abstract class AngeloScuro : Enemy
    {
    }
}
