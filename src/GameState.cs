/// <summary>
/// The one game state. Three generations of names are in use, so the aliases share a value:
/// MAIN_MENU = MainMenu = MENU, INTRO = INTRODUCTION, NEW_GAME = NewGame. MAIN_MENU is the
/// default, the state the program starts in.
/// </summary>
public enum GameState
{
    MAIN_MENU = 0,
    MainMenu = MAIN_MENU,
    MENU = MAIN_MENU,
    INTRO,
    INTRODUCTION = INTRO,
    NEW_GAME,
    NewGame = NEW_GAME,
    RESUME_GAME,
    IN_GAME_STATE_WAITING,
    IN_GAME_STATE_PLAYING,
    MapEditor,
    Quit,
    Locked
}
