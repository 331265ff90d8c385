// The menu canvas that every level carries (MainMenuController says so): the main, pause and editor button
// groups with the loading texts, the dialogue boxes and the black fade.
using Prinelix.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static class Menus
    {
        public static MainMenuController Canvas()
        {
            Dialogues();
            Fade();

            GameObject go = Scene.Create("MainMenu");
            GameObject canvas = Scene.Child(go, "MainMenuCanvas");
            CanvasGroup canvasGroup = canvas.AddComponent<CanvasGroup>();

            GameObject main = Widgets.Panel(canvas, "MainMenuControlGroup");
            GameObject pause = Widgets.Panel(canvas, "PauseMenuControlGroup", active: false);
            GameObject editor = Widgets.Panel(canvas, "MapEditorMenuControlGroup", active: false);
            GameObject warnings = Widgets.Panel(canvas, "Warnings");

            Scene.Add<MainMenuViewPresenter>(go,
                "_mainMenuCanvas", canvasGroup,
                "MainMenuControlGroup", main,
                "PauseMenuControlGroup", pause,
                "MapEditorMenuControlGroup", editor,
                "MyGameButton", Widgets.ButtonPresenter<TextButtonViewPresenter>(main, "MyGameButton", "MY GAME"),
                "MapEditorButton", Widgets.ButtonPresenter<TextButtonViewPresenter>(main, "MapEditorButton", "MAP EDITOR"),
                "OptionsButton", Widgets.ButtonPresenter<TextButtonViewPresenter>(main, "OptionsButton", "OPTIONS"),
                "QuitToDesktopButton", Widgets.ButtonPresenter<TextButtonViewPresenter>(main, "QuitToDesktopButton", "QUIT TO DESKTOP"),
                "ResumeGamePauseButton", Widgets.ButtonPresenter<ButtonViewPresenter>(pause, "ResumeGamePauseButton", "RESUME"),
                "SaveGamePauseButton", Widgets.ButtonPresenter<ButtonViewPresenter>(pause, "SaveGamePauseButton", "SAVE"),
                "OptionsPauseButton", Widgets.ButtonPresenter<ButtonViewPresenter>(pause, "OptionsPauseButton", "OPTIONS"),
                "QuitPauseButton", Widgets.ButtonPresenter<ButtonViewPresenter>(pause, "QuitPauseButton", "QUIT"),
                "QuitToDesktopPauseButton", Widgets.ButtonPresenter<ButtonViewPresenter>(pause, "QuitToDesktopPauseButton", "QUIT TO DESKTOP"),
                "ResumeEditorButton", Widgets.ButtonPresenter<ButtonViewPresenter>(editor, "ResumeEditorButton", "RESUME"),
                "SaveEditorButton", Widgets.ButtonPresenter<ButtonViewPresenter>(editor, "SaveEditorButton", "SAVE"),
                "OptionsEditorButton", Widgets.ButtonPresenter<ButtonViewPresenter>(editor, "OptionsEditorButton", "OPTIONS"),
                "QuitEditorButton", Widgets.ButtonPresenter<ButtonViewPresenter>(editor, "QuitEditorButton", "QUIT"),
                "LoadingText", Widgets.TextAdapter(canvas, "LoadingText", "LOADING", shown: false),
                "LoadingDetailText", Widgets.TextAdapter(canvas, "LoadingDetailText", shown: false),
                "LoadingHintText", Widgets.TextAdapter(canvas, "LoadingHintText", shown: false),
                "SteamUserText", Widgets.TextAdapter(canvas, "SteamUserText"),
                "WorldSeedText", Widgets.TextAdapter(canvas, "WorldSeedText"),
                "VersionNumberText", Widgets.TextAdapter(canvas, "VersionNumberText"),
                "SkipIntroText", Widgets.TextAdapter(canvas, "SkipIntroText", "PRESS ESCAPE TO SKIP INTRO", shown: false),
                "GraphicsWarningGroup", Widgets.Panel(warnings, "GraphicsWarningGroup", active: false),
                "SystemWarningGroup", Widgets.Panel(warnings, "SystemWarningGroup", active: false),
                "DirectX11Reminder", Widgets.Panel(warnings, "DirectX11Reminder", active: false));
            EditorMenus.Build(canvas);
            go.SetActive(true);
            return go.GetComponent<MainMenuController>();
        }

        // DialogueBox and the dialogue prefab it copies: title, message, input field, icons and the container of
        // the buttons, each a copy of the button prefab.
        public static DialogueBox Dialogues()
        {
            GameObject button = Engine.CreatePrefab("DialogueButton");
            button.AddComponent<Button>();
            Text label = Widgets.Text(button, "Label");
            Scene.Add<TextButtonViewPresenter>(button, "_textField", label);

            GameObject dialogue = Engine.CreatePrefab("Dialogue");
            GameObject buttons = Widgets.Panel(dialogue, "Buttons");
            Scene.Add<DialogueBoxViewPresenter>(dialogue,
                "Title", Widgets.TextAdapter(dialogue, "Title"),
                "Message", Widgets.TextAdapter(dialogue, "Message"),
                "InputField", Widgets.InputField(dialogue, "InputField").gameObject.AddComponent<InputFieldViewPresenter>(),
                "_informationIconSprite", Widgets.Image(dialogue, "InformationIcon"),
                "_warningIconSprite", Widgets.Image(dialogue, "WarningIcon"),
                "_dialogueButtonPrefab", button,
                "_dialogueButtonContainer", buttons);

            GameObject go = Scene.Create("DialogueBox");
            DialogueBox box = Scene.Add<DialogueBox>(go,
                "_dialoguePrefab", dialogue,
                "_dialogueContainer", Widgets.Panel(go, "Dialogues"));
            go.SetActive(true);
            return box;
        }

        // The black image that Fader fades, over everything.
        public static Fader Fade()
        {
            GameObject go = Scene.Create("Fader");
            GameObject black = Scene.Child(go, "Black");
            black.AddComponent<Image>().color = Color.black;
            Scene.Add<FaderView>(go, "BlackImage", black.AddComponent<ImageViewAdapter>());
            Fader fader = go.AddComponent<Fader>();
            go.SetActive(true);
            return fader;
        }
    }
}
