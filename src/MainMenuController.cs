using System;
using System.Collections.Generic;
using MovementEffects;
using Prinelix.Events;
using Prinelix.Serialization.Json;
using Prinelix.UI;
using UnityEngine;

/// <summary>
/// Drives the menu canvas (the MainMenuViewPresenter beside it). Every level has its own: in the
/// main menu (level 0) it shows the main buttons, in the game (2) and the map editor (3) the
/// PauseMenu key opens the pause or editor buttons and pauses time, and in every level it shows
/// the loading texts until LevelLoader is done, then fades in. Levels: 0 main menu, 1 intro,
/// 2 game, 3 map editor.
/// </summary>
public class MainMenuController : Singleton<MainMenuController>
{
    private const int MAIN_MENU_LEVEL = 0;
    private const int INTRO_LEVEL = 1;
    private const int GAME_LEVEL = 2;
    private const float FADE_TIME = 1f;

    // Key names are defined once per run; levels after that only rebind them (CInputSettings).
    private static bool _inputLoaded;
    // Detail text of the level being loaded, shown by the next level's menu.
    private static string _loadingDetail = string.Empty;

    private MainMenuViewPresenter _view;
    private MyGameController _myGameController;
    private MapEditorMenuController _mapEditorMenuController;

    private bool _loading;
    private bool _visible;
    private bool _paused;
    private int _freezeCount;

    private bool InGame
    {
        get { return Game.State == GameState.IN_GAME_STATE_WAITING || Game.State == GameState.IN_GAME_STATE_PLAYING; }
    }

    #region Unity Callbacks

    private void Awake()
    {
        _view = GetComponent<MainMenuViewPresenter>();

        // The map editor quits straight to level 0 in the Quit state.
        if (Game.State == GameState.Quit)
        {
            Game.State = GameState.MAIN_MENU;
        }

        if (!_inputLoaded)
        {
            CInputSettings.LoadInput(Options.InputSettings);
            _inputLoaded = true;
        }

        _view.MyGameButton.Click += MyGameButton_Click;
        _view.MapEditorButton.Click += MapEditorButton_Click;
        _view.OptionsButton.Click += OptionsButton_Click;
        _view.QuitToDesktopButton.Click += QuitToDesktopButton_Click;

        _view.ResumeGamePauseButton.Click += HideView;
        _view.SaveGamePauseButton.Click += SaveGamePauseButton_Click;
        _view.OptionsPauseButton.Click += OptionsButton_Click;
        _view.QuitPauseButton.Click += QuitPauseButton_Click;
        _view.QuitToDesktopPauseButton.Click += QuitToDesktopButton_Click;

        // The editor's Save and Quit buttons are wired by MapEditorController.
        _view.ResumeEditorButton.Click += HideView;
        _view.OptionsEditorButton.Click += OptionsButton_Click;

        EventManager.AddListener<FreezeMainMenuEvent>(EventManager_FreezeMainMenuEvent);
        EventManager.AddListener<LoadingProgressChangedEvent>(EventManager_LoadingProgressChangedEvent);
    }

    private void Start()
    {
        _myGameController = FindObjectOfType<MyGameController>();
        _mapEditorMenuController = FindObjectOfType<MapEditorMenuController>();

        // Every level starts behind the loading texts; Update leaves them once loading is over.
        ShowLoading();
    }

    private void OnDestroy()
    {
        EventManager.RemoveListener<FreezeMainMenuEvent>(EventManager_FreezeMainMenuEvent);
        EventManager.RemoveListener<LoadingProgressChangedEvent>(EventManager_LoadingProgressChangedEvent);
    }

    private void Update()
    {
        if (_loading)
        {
            if (!LevelLoader.IsLoading)
            {
                FinishLoading();
            }
            return;
        }

        if (Game.State == GameState.MAIN_MENU || _freezeCount > 0 || Singleton<OptionsMenu>.Instance && Singleton<OptionsMenu>.Instance.IsOpen)
        {
            return;
        }

        if (CInput.GetKeyDown("PauseMenu"))
        {
            if (_visible)
                HideView();
            else
                ShowView();
        }
    }

    #endregion

    #region Views

    /// <summary>
    /// Shows the canvas with the buttons of the current state: main menu, map editor or pause.
    /// Outside the main menu this pauses time and freezes the player.
    /// </summary>
    public void ShowView()
    {
        bool mainMenu = Game.State == GameState.MAIN_MENU;
        bool mapEditor = Game.State == GameState.MapEditor;

        _view.MainMenuControlGroup.SetActive(mainMenu);
        _view.MapEditorMenuControlGroup.SetActive(mapEditor);
        _view.PauseMenuControlGroup.SetActive(!mainMenu && !mapEditor);

        _view.Show();
        _visible = true;

        Cursor.lockState = CursorLockMode.Confined;
        Cursor.visible = true;

        if (!mainMenu)
        {
            SetPaused(true);
        }
    }

    public void HideView()
    {
        _view.Hide();
        _visible = false;

        SetPaused(false);

        if (InGame)
        {
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
        }
    }

    public void ShowSkipIntroText(bool show)
    {
        _view.SkipIntroText.Enable(show);
    }

    private void SetPaused(bool paused)
    {
        if (_paused == paused)
            return;

        _paused = paused;
        Time.timeScale = paused ? 0f : 1f;

        EventManager.RaiseEvent(new FreezeCameraEvent(paused));
        EventManager.RaiseEvent(new FreezeMovementEvent(paused));
        EventManager.RaiseEvent(new FreezeGameInputEvent(paused));
    }

    private void ShowLoading()
    {
        _loading = true;

        _view.MainMenuControlGroup.SetActive(false);
        _view.PauseMenuControlGroup.SetActive(false);
        _view.MapEditorMenuControlGroup.SetActive(false);
        _view.LoadingText.Enable(true);
        _view.LoadingDetailText.Text = _loadingDetail;
        _view.LoadingDetailText.Enable(true);
        _view.Show();
        _visible = true;
    }

    private void FinishLoading()
    {
        _loading = false;
        _loadingDetail = string.Empty;

        _view.LoadingText.Enable(false);
        _view.LoadingDetailText.Enable(false);

        // The intro keeps the canvas up without buttons, for its skip text.
        if (Game.State == GameState.MAIN_MENU)
            ShowView();
        else if (Game.State != GameState.INTRO)
            HideView();

        if (Singleton<Fader>.Instance)
        {
            Singleton<Fader>.Instance.FadeIn(FADE_TIME);
        }
    }

    #endregion

    #region Levels

    public void NewGame()
    {
        Game.State = GameState.INTRO;
        FadeOut(() => LoadLevel(INTRO_LEVEL));
    }

    public void ContinueGame()
    {
        Game.State = GameState.RESUME_GAME;
        FadeOut(() => LoadLevel(GAME_LEVEL, string.Empty, SaveManager.LoadSaveFile()));
    }

    /// <summary>
    /// After death: the death screen (which waits for Escape, so the pause menu is frozen), then
    /// back to the main menu.
    /// </summary>
    public void QuitDeadGame()
    {
        _freezeCount++;

        if (Singleton<GameScreens>.Instance)
            Singleton<GameScreens>.Instance.Show(GameScreen.Death, QuitToMainMenu);
        else
            FadeOut(QuitToMainMenu);
    }

    public void FadeOut(Action callback)
    {
        Timing.RunCoroutine(FadeOut_Sequence(callback));
    }

    private IEnumerator<float> FadeOut_Sequence(Action callback)
    {
        if (Singleton<Fader>.Instance)
        {
            yield return Singleton<Fader>.Instance.FadeOut(FADE_TIME);
        }

        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// detail is shown under the loading text until the level is ready.
    /// </summary>
    public void LoadLevel(int level, string detail = "")
    {
        LoadLevel(level, detail, null);
    }

    private void LoadLevel(int level, string detail, JObject save)
    {
        _loadingDetail = detail ?? string.Empty;
        ShowLoading();
        LevelLoader.LoadLevel(level, save, null);
    }

    private void QuitToMainMenu()
    {
        Game.State = GameState.MAIN_MENU;
        LoadLevel(MAIN_MENU_LEVEL);
    }

    #endregion

    #region Buttons

    private void MyGameButton_Click()
    {
        HideSubMenus();
        _myGameController.ShowView();
    }

    private void MapEditorButton_Click()
    {
        HideSubMenus();
        _mapEditorMenuController.ShowView();
    }

    /// <summary>
    /// Only the canvas is hidden, so a paused game stays paused; the options' Back button shows
    /// the menu again.
    /// </summary>
    private void OptionsButton_Click()
    {
        HideSubMenus();

        _view.Hide();
        _visible = false;

        Singleton<OptionsMenu>.Instance.ShowView();
    }

    // The main menu's panels (level 0 only) show one at a time.
    private void HideSubMenus()
    {
        if (_myGameController) _myGameController.HideView();
        if (_mapEditorMenuController) _mapEditorMenuController.HideView();
    }

    private void QuitToDesktopButton_Click()
    {
        Application.Quit();
    }

    private void SaveGamePauseButton_Click()
    {
        HideView();

        SaveManager.Save(() =>
        {
            Singleton<NotificationSystem>.Instance.KillCurrentNotification();
            Singleton<NotificationSystem>.Instance.NewNotification("Game saved.", 2f);
        });
    }

    private void QuitPauseButton_Click()
    {
        var dialogue = DialogueBox.Show("QUIT", "Do you really want to quit to the main menu?\nAny unsaved progress will be lost.", DialogueButton.YesNo, DialogueIcon.None, DialogueType.Base);
        dialogue.Accept += () =>
        {
            // Time runs again for the fade; the frozen menu keeps the pause key away meanwhile.
            HideView();
            _freezeCount++;
            FadeOut(QuitToMainMenu);
        };
    }

    #endregion

    #region Event Handlers

    private void EventManager_FreezeMainMenuEvent(FreezeMainMenuEvent e)
    {
        _freezeCount = Mathf.Max(0, _freezeCount + (e.Freeze ? 1 : -1));
    }

    private void EventManager_LoadingProgressChangedEvent(LoadingProgressChangedEvent e)
    {
        _view.LoadingDetailText.Text = e.LoadingMessage;
    }

    #endregion
}
