// The menu canvas that every level carries (MainMenuController says so): the main, pause and editor button
// groups with the loading texts, My Game, the options, the dialogue boxes, the black fade, the death screen
// and the subtitles.
using System;
using System.Reflection;
using Prinelix;
using Prinelix.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Builds the menu canvas and the UI systems around it. Canvas first builds the dialogue box,
    /// fader, game screens, player speech, My Game and options, each under its own root and
    /// activated by its own builder. It then builds the main menu with its three button groups and
    /// the editor menu, and activates that root last. Each builder adds a view presenter with its
    /// widgets as name/value pairs, then the logic component, and activates the root only after
    /// wiring. The options fields are wired by reflection in Controls, and the speech entries are
    /// built by reflection from PlayerSpeechTags.
    /// </summary>
    public static class Menus
    {
        public static MainMenuController Canvas()
        {
            // The components these builders return are not kept here; each root is already active
            // before the main menu's root is switched on at the end.
            Dialogues();
            Fade();
            Screens();
            Speech();
            MyGame();
            Settings();

            GameObject go = Scene.Create("MainMenu");
            GameObject canvas = Scene.Child(go, "MainMenuCanvas");
            CanvasGroup canvasGroup = canvas.AddComponent<CanvasGroup>();

            // Only the main group starts shown; the pause and editor groups and every warning
            // group start hidden.
            GameObject main = Widgets.Panel(canvas, "MainMenuControlGroup");
            GameObject pause = Widgets.Panel(canvas, "PauseMenuControlGroup", active: false);
            GameObject editor = Widgets.Panel(canvas, "MapEditorMenuControlGroup", active: false);
            GameObject warnings = Widgets.Panel(canvas, "Warnings");

            // The loading texts and the skip-intro text are created hidden; the user, seed and
            // version texts are shown with no text given here.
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
            // The editor menu is built under the same canvas before the root is activated, so it
            // wakes with the main menu.
            EditorMenus.Build(canvas);
            // Rebinds the keys from the options as each level starts.
            go.AddComponent<CInputSettings>();
            go.SetActive(true);
            // MainMenuController is read from the object rather than added, so it must be on go
            // once the view presenter is there.
            return go.GetComponent<MainMenuController>();
        }

        // DialogueBox and the dialogue prefab it copies: title, message, input field, icons and the container of
        // the buttons, each a copy of the button prefab.
        public static DialogueBox Dialogues()
        {
            // The dialogue button prefab is a Button with a Label child, and that Label's Text
            // becomes the presenter's _textField.
            GameObject button = Engine.CreatePrefab("DialogueButton");
            button.AddComponent<Button>();
            Text label = Widgets.Text(button, "Label");
            Scene.Add<TextButtonViewPresenter>(button, "_textField", label);

            GameObject dialogue = Engine.CreatePrefab("Dialogue");
            GameObject buttons = Widgets.Panel(dialogue, "Buttons");
            // The information and warning icons are passed as Image components, and the input
            // field gets an InputFieldViewPresenter on the field's own object.
            Scene.Add<DialogueBoxViewPresenter>(dialogue,
                "Title", Widgets.TextAdapter(dialogue, "Title"),
                "Message", Widgets.TextAdapter(dialogue, "Message"),
                "InputField", Widgets.InputField(dialogue, "InputField").gameObject.AddComponent<InputFieldViewPresenter>(),
                "_informationIconSprite", Widgets.Image(dialogue, "InformationIcon"),
                "_warningIconSprite", Widgets.Image(dialogue, "WarningIcon"),
                "_dialogueButtonPrefab", button,
                "_dialogueButtonContainer", buttons);

            GameObject go = Scene.Create("DialogueBox");
            // DialogueBox gets the dialogue prefab and a Dialogues panel under its own root as the
            // dialogue container.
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
            // The image is black and fully opaque from the start; the ImageViewAdapter on the same
            // object is what FaderView receives.
            black.AddComponent<Image>().color = Color.black;
            Scene.Add<FaderView>(go, "BlackImage", black.AddComponent<ImageViewAdapter>());
            // Fader is added after its view, and the root is activated after both.
            Fader fader = go.AddComponent<Fader>();
            go.SetActive(true);
            return fader;
        }

        // My Game: the 5x5 world grid of map slots, the list of local maps, the selected tile's texts and buttons.
        public static MyGameController MyGame()
        {
            // Each map slot is a Button with a Preview texture; this prefab is what My Game gets
            // as MapSlotPrefab.
            GameObject slot = Engine.CreatePrefab("MapSlot");
            slot.AddComponent<Button>();
            Scene.Add<MapSlot>(slot, "PreviewImage", Texture(slot, "Preview"));

            // This is a fresh copy of the same row prefab that the editor's map list uses.
            GameObject entry = EditorMenus.MapEntryPrefab();

            GameObject go = Scene.Create("MyGame");
            GameObject panel = Widgets.Panel(go, "MyGamePanel");
            // The map handle starts hidden and carries its own HandleSprite texture.
            GameObject handle = Widgets.Panel(go, "MapHandle", active: false);
            Scene.Add<MyGameViewPresenter>(go,
                "_myGamePanel", panel,
                "NewGameButton", Widgets.ButtonPresenter<TextButtonViewPresenter>(panel, "NewGameButton", "NEW GAME"),
                "ContinueGameButton", Widgets.ButtonPresenter<TextButtonViewPresenter>(panel, "ContinueGameButton", "CONTINUE"),
                "GenerateButton", Widgets.ButtonPresenter<TextButtonViewPresenter>(panel, "GenerateButton", "GENERATE"),
                "RemoveMapButton", Widgets.ButtonPresenter<TextButtonViewPresenter>(panel, "RemoveMapButton", "REMOVE"),
                "UpdateMapButton", Widgets.ButtonPresenter<TextButtonViewPresenter>(panel, "UpdateMapButton", "UPDATE"),
                "SaveButon", Widgets.ButtonPresenter<TextButtonViewPresenter>(panel, "SaveButton", "SAVE"),
                "LoadButton", Widgets.ButtonPresenter<TextButtonViewPresenter>(panel, "LoadButton", "LOAD"),
                "BackButton", Widgets.ButtonPresenter<TextButtonViewPresenter>(panel, "BackButton", "BACK"),
                "WorldSeedText", Widgets.TextAdapter(panel, "WorldSeed"),
                "MapTitleText", Widgets.TextAdapter(panel, "MapTitle"),
                "MapAuthorText", Widgets.TextAdapter(panel, "MapAuthor"),
                "MapDescriptionText", Widgets.TextAdapter(panel, "MapDescription"),
                "MapStatusText", Widgets.TextAdapter(panel, "MapStatus"),
                "MapWorldVersionText", Widgets.TextAdapter(panel, "MapWorldVersion"),
                "MapEditorVersionText", Widgets.TextAdapter(panel, "MapEditorVersion"),
                "MapDateAddedText", Widgets.TextAdapter(panel, "MapDateAdded"),
                "MapHandle", Scene.Add<MapHandle>(handle, "HandleSprite", Texture(handle, "HandleSprite")),
                "MapSlotContainerGameObject", Widgets.Panel(panel, "MapSlots"),
                "RegularMapEntryContainerGameObject", Widgets.Panel(panel, "MapEntries"),
                "MapSlotPrefab", slot,
                "MapEntryPrefab", entry);
            go.SetActive(true);
            // MyGameController is read back from go, so it must be present once the view presenter
            // is added.
            return go.GetComponent<MyGameController>();
        }

        static TextureViewPresenter Texture(GameObject parent, string name)
        {
            return Scene.Child(parent, name).AddComponent<TextureViewPresenter>();
        }

        // The options: the tabs, Back, Apply and Reset, and the four panels, which wake after OptionsMenu (their Awake
        // finds it). Each control is a child named after its field.
        public static OptionsMenu Settings()
        {
            GameObject go = Scene.Create("Options");
            GameObject panel = Widgets.Panel(go, "OptionsMenuPanel", active: false);
            // OptionsMenu's own controls are wired straight into the options panel before any
            // sub-panel exists.
            OptionsMenu menu = Controls(go.AddComponent<OptionsMenu>(), panel);
            // Each OptionPanel call also writes its component into the menu's field, for example
            // _generalMenu, so the menu holds all four before it wakes.
            GameObject general = OptionPanel<GeneralMenu>(go, panel, "_generalMenu", menu);
            GameObject graphics = OptionPanel<GraphicsMenu>(go, panel, "_graphicsMenu", menu);
            GameObject audio = OptionPanel<AudioMenu>(go, panel, "_audioMenu", menu);
            GameObject input = OptionPanel<InputMenu>(go, panel, "_inputMenu", menu);
            // The four panel objects were created inactive, so this activation wakes OptionsMenu
            // alone.
            go.SetActive(true);

            foreach (GameObject p in new[] { general, graphics, audio, input }) p.SetActive(true);
            return menu;
        }

        static GameObject OptionPanel<T>(GameObject root, GameObject panel, string field, OptionsMenu menu) where T : Component
        {
            // The component's object is an inactive child named after the type, for example
            // GraphicsMenu, and its controls go into a hidden GraphicsMenuPanel under the options
            // panel.
            GameObject go = Scene.Child(root, typeof(T).Name, active: false);
            Scene.Wire(menu, field, Controls(go.AddComponent<T>(), Widgets.Panel(panel, typeof(T).Name + "Panel", active: false)));
            return go;
        }

        // Wires the UI fields of an options panel by their type; a button's label is its field's Text when it has one.
        static T Controls<T>(T panel, GameObject content) where T : Component
        {
            var buttons = new System.Collections.Generic.Dictionary<string, Button>();
            // Only fields declared on T itself are read, so controls on a base class are never
            // wired; a non-public field needs SerializeField to count.
            foreach (FieldInfo f in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
            {
                if (!f.IsPublic && !f.IsDefined(typeof(SerializeField))) continue;
                // The child name drops the field's first character and capitalises the second, so
                // _masterSlider becomes MasterSlider; a field name of a single character would
                // throw here.
                string name = char.ToUpper(f.Name[1]) + f.Name.Substring(2);
                Type t = f.FieldType;
                // Every GameObject field receives the content panel itself, and a field of any
                // type not listed here is left untouched.
                if (t == typeof(GameObject)) f.SetValue(panel, content);
                else if (t == typeof(Slider)) f.SetValue(panel, Scene.Child(content, name).AddComponent<Slider>());
                else if (t == typeof(Scrollbar)) f.SetValue(panel, Widgets.Scrollbar(content, name));
                else if (t == typeof(OptionButton)) f.SetValue(panel, Option(content, name.Replace("OptionButton", "").Replace("Button", "")));
                else if (t == typeof(Button)) f.SetValue(panel, buttons[name + "Text"] = Widgets.Button(content, name, name.Replace("Button", "").ToUpper()));
                else if (t == typeof(Text))
                {
                    Button button;
                    // The lookup succeeds only if the matching Button field came earlier in the
                    // loop; otherwise a separate Text child is created, and either way the label
                    // object is renamed to the field's name.
                    Text label = buttons.TryGetValue(name, out button) ? button.GetComponentInChildren<Text>(true) : Widgets.Text(content, name);
                    label.gameObject.name = name;
                    f.SetValue(panel, label);
                }
            }
            return panel;
        }

        static OptionButton Option(GameObject parent, string name)
        {
            // The option's value Text is named after the option itself and sits beside its
            // previous and next buttons.
            GameObject go = Scene.Child(parent, name + "Option");
            return Scene.Add<OptionButton>(go,
                "_value", Widgets.Text(go, name),
                "_previousButton", Widgets.Button(go, name + "Previous", "<"),
                "_nextButton", Widgets.Button(go, name + "Next", ">"));
        }

        // The death screen: its group, the press-escape text that fades in, and the clip.
        public static GameScreens Screens()
        {
            GameObject go = Scene.Create("GameScreens");
            GameObject death = Widgets.Panel(go, "DeathScreenGroup", active: false);
            TextViewAdapter escape = Widgets.TextAdapter(death, "DeathPressEscapeText", "PRESS ESCAPE");
            // An alpha of 0 keeps the text white but fully transparent at the start.
            escape.Color = new Color(1f, 1f, 1f, 0f);
            Scene.Add<GameScreensView>(go, "DeathScreenGroup", death, "DeathPressEscapeText", escape,
                "DeathAudioClip", Resources.Load<AudioClip>("Audio/Death"));
            // GameScreens is added after its view and before the root is activated.
            GameScreens screens = go.AddComponent<GameScreens>();
            go.SetActive(true);
            return screens;
        }

        // The player's spoken status lines (blank clips named by their tags) and the subtitle panel.
        public static PlayerSpeech Speech()
        {
            GameObject go = Scene.Create("PlayerSpeech");
            GameObject panel = Widgets.Panel(go, "SubtitlesPanel", active: false);
            Scene.Add<PlayerSpeechViewPresenter>(go, "_subtitlesPanel", panel, "SubtitlesText", Widgets.TextAdapter(panel, "Subtitles"));
            // The entry type is read from PlayerSpeech's private _speech field, which must be a
            // generic list type because its first generic argument is used to create each entry.
            FieldInfo list = typeof(PlayerSpeech).GetField("_speech", BindingFlags.Instance | BindingFlags.NonPublic);
            var speech = (System.Collections.IList)Activator.CreateInstance(list.FieldType);
            // GetFields with no flags returns the public fields, and GetValue(null) works only for
            // static ones, so PlayerSpeechTags must hold only public static string fields,
            // constants included.
            foreach (FieldInfo tag in typeof(PlayerSpeechTags).GetFields())
            {
                string name = (string)tag.GetValue(null);
                // Each entry gets the clip at Audio/Speech/ followed by the tag and uses the tag
                // itself as its subtitle; Scene.Wire returns the entry, so it can be added to the
                // list.
                speech.Add(Scene.Wire(Activator.CreateInstance(list.FieldType.GetGenericArguments()[0]),
                    "Clip", Resources.Load<AudioClip>("Audio/Speech/" + name), "Subtitle", name));
            }
            // The filled list and a new AudioSource are set on PlayerSpeech before its root is
            // activated.
            PlayerSpeech player = Scene.Add<PlayerSpeech>(go, "_audio", go.AddComponent<AudioSource>(), "_speech", speech);
            go.SetActive(true);
            return player;
        }
    }
}
