/// <summary>
/// Holds the one game state (see GameState).
/// </summary>
public static class Game
{
    public static GameState State { get; set; }
}
