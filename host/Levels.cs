// The levels (Unity's scenes, as code): 0 main menu, 1 intro, 2 game, 3 map editor.
using System.Collections.Generic;
using Prinelix;
using Prinelix.Events;
using UnityEngine;
using UnityEngine.UI;
using uTools;

namespace Host
{
    public static class Levels
    {
        public const int MainMenu = 0, Intro = 1, Game = 2, MapEditor = 3;

        public static void Register()
        {
            PrefabRigs.Register();
            Engine.RegisterLevel(MainMenu, BuildMainMenu);
            Engine.RegisterLevel(Intro, IntroLevel.Build);
            Engine.RegisterLevel(Game, GameLevel.Build);
            Engine.RegisterLevel(MapEditor, EditorLevel.Build);
        }

        // The main menu: the clock and calendar over a background sky, notifications, the FPS counter
        // and the developer console.
        public static void BuildMainMenu()
        {
            Rigs.MainCamera();
            Widgets.EventSystem();
            Rigs.Systems();
            Rigs.Sky();
            Rigs.Console();
            Menus.Canvas();
            Scene.Add<InitializeScene>(Scene.Create("InitializeScene", active: true));
        }
    }

    // The parts that several levels share.
    public static class Rigs
    {
        public static Camera MainCamera()
        {
            GameObject go = Scene.Create("Main Camera");
            go.tag = "MainCamera";
            Camera camera = go.AddComponent<Camera>();
            go.AddComponent<AudioListener>();
            Scene.Add<Cameras>(go, "_mainCamera", camera);
            go.SetActive(true);
            return camera;
        }

        // The game's services on one object: the event hub, clock, calendar, statistics, sound,
        // notifications and the FPS counter. GameTime comes before GameCalendar, whose Awake subscribes to
        // the clock.
        public static GameObject Systems()
        {
            GameObject go = Scene.Create("Systems");
            go.AddComponent<EventManager>();
            go.AddComponent<GameTime>();
            go.AddComponent<GameCalendar>();
            go.AddComponent<StatsManager>();

            GameObject audio = Scene.Child(go, "Audio");
            AudioManager audioManager = Scene.Add<AudioManager>(go,
                "_audioMixer", new UnityEngine.Audio.AudioMixer(),
                "_filteredAudio", Scene.Child(audio, "Filtered").AddComponent<AudioSource>(),
                "_unfilteredAudio", Scene.Child(audio, "Unfiltered").AddComponent<AudioSource>());

            // The notification's widgets are its background and the text on it.
            GameObject notification = Widgets.Panel(go, "Notification");
            Image background = Widgets.Image(notification, "Background");
            Scene.Add<NotificationSystem>(go,
                "_notificationGameObject", notification,
                "_notificationBackgroundImage", background,
                "_notificationText", Widgets.Text(background.gameObject, "NotificationText"),
                "_tweenScale", Scene.Add<uTweenScale>(notification, "duration", 0.3f));

            // The counter and its text start hidden; the console's fps command shows them.
            Text fpsText = Widgets.Text(go, "FPS");
            fpsText.enabled = false;
            Scene.Add<FPSCounter>(go, "_text", fpsText).enabled = false;
            go.SetActive(true);
            // Its Update follows the player in the water: the manager only plays sounds where there is
            // no player.
            audioManager.enabled = Object.FindObjectOfType<PlayerMovement>() != null;
            return go;
        }

        // The sky: the dome, sun and moon that the clock moves.
        public static Atmosphere Sky()
        {
            GameObject go = Scene.Create("Atmosphere");
            GameObject dome = Scene.Child(go, "SkyDome");
            dome.transform.localScale = Vector3.one * 1000f;
            MeshRenderer domeRenderer = dome.AddComponent<MeshRenderer>();
            domeRenderer.sharedMaterial = new Material(Shader.Find("BravaNia/Atmosphere/Sky"));
            GameObject probe = Scene.Child(go, "ReflectionProbe");
            Scene.Add<Atmosphere>(go,
                "_sunIlluminary", Illuminary(go, "Sun", 1.2f),
                "_moonIlluminary", Illuminary(go, "Moon", 0.3f),
                "_skyDome", domeRenderer,
                "_skyColorPolariser", new Gradient(),
                "_ambientSkyColorGradient", new Gradient(),
                "_ambientGroundColorGradient", new Gradient(),
                "_ambientUnderwaterGroundColorGradient", new Gradient(),
                "_environmentReflectionProbe", probe.AddComponent<ReflectionProbe>(),
                "_fogMaterial", new Material(Shader.Find("BravaNia/Atmosphere/Fog")),
                // Blank look-up tables of the sizes the sky expects (the inscatter strip is 16 tiles of 16).
                "_transmittance", new Texture2D(256, 64),
                "_inscatter", new Texture2D(256, 16),
                "_irradiance", new Texture2D(64, 16));
            go.SetActive(true);
            return go.GetComponent<Atmosphere>();
        }

        static Atmosphere.Illuminary Illuminary(GameObject sky, string name, float intensity)
        {
            GameObject go = Scene.Child(sky, name);
            return Scene.Wire(new Atmosphere.Illuminary(),
                "_gameObject", go,
                "Light", go.AddComponent<Light>(),
                "Renderer", go.AddComponent<MeshRenderer>(),
                "_intensity", intensity,
                "_gradient", new Gradient(),
                "_effects", new List<MonoBehaviour>());
        }

        // The developer console: the command registry (an asset) and its panel, opened with Backslash.
        public static DeveloperConsoleUI Console()
        {
            GameObject go = Scene.Create("DeveloperConsole");
            GameObject panel = Widgets.Panel(go, "ConsolePanel", active: false);
            GameObject consolePanel = Widgets.Panel(panel, "DeveloperConsolePanel");
            DeveloperConsoleUI ui = Scene.Add<DeveloperConsoleUI>(go,
                "_consoleGameObject", panel,
                "_developerConsolePanel", consolePanel,
                "_outputText", Widgets.Text(consolePanel, "Console"),
                "_scrollbar", Widgets.Scrollbar(consolePanel, "Scrollbar"),
                "_input", Widgets.InputField(consolePanel, "Input"));
            go.SetActive(true);
            return ui;
        }
    }
}
