/// <summary>
/// Player_Character names the Locked state as PersistenceManager.GameState.Locked; it is the one
/// GameState's Locked.
/// </summary>
public static class PersistenceManager
{
    public static class GameState
    {
        public const global::GameState Locked = global::GameState.Locked;
    }
}
