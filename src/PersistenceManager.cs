/// <summary>
/// The older home of the game state, still named by Player_Character: its GameState.Locked is the
/// one enum's Locked, compared with Game.State.
/// </summary>
public static class PersistenceManager
{
    public static class GameState
    {
        public const global::GameState Locked = global::GameState.Locked;
    }
}
