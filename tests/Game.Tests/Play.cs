using System;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine is one process-wide state: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    // Starts the program the way the host does, with its files in a fresh temporary folder.
    public static class Play
    {
        public static string Folder { get; private set; }
        static readonly string DataFolder = Path.Combine(Path.GetTempPath(), "game-tests-data-" + Environment.ProcessId);

        // world: the world that My Game makes from the seed 12345 is on disk (made once a run, then copied).
        public static void Start(bool world = false)
        {
            Engine.Reset();
            Folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(Folder, "Desktop"));
            Environment.SetEnvironmentVariable("HOME", Folder);
            // The game fixes its world and maps folders from the first dataPath it sees: one folder a run, emptied.
            if (Directory.Exists(DataFolder)) Directory.Delete(DataFolder, true);
            Application.dataPath = DataFolder;
            Application.persistentDataPath = Path.Combine(Folder, "Persistent");
            global::Game.State = GameState.MAIN_MENU;
            if (world) World();
            Program.Start();
            // The prefab registry is static: it must let go of the assets of the engine that earlier tests ran.
            Prinelix.Serialization.Prefabs.LoadPrefabs();
            // So are the recipes, which hold their prefabs.
            Prinelix.Crafting.CraftingCombinations.LoadCraftingCombinations();
            Prinelix.Crafting.CraftingCombinations.LoadBuildingCombinations();
        }

        // New Game from the main menu, the intro skipped with Escape, then settle: the player on the life raft at sea.
        public static void NewGame(string settle = "wait 3")
        {
            Start(world: true);
            MainMenuController.Instance.NewGame();
            Do("wait 6", "press Escape", settle);
        }

        // Spawned with the testing console in front of the player, then picked up with a tap of Pickup; one that falls (a
        // spear, an arrow) is picked up from the raft, the player looking down at it and up again.
        public static T Spawn<T>(string prefab, bool pickUp = true) where T : Component
        {
            Do("press Slash", "click " + prefab, "click CreatePrefabButton", "press Slash", "wait 0.5");
            T item = UnityEngine.Object.FindObjectsOfType<T>().Last();
            if (pickUp && item.transform.position.y < Cameras.Main.transform.position.y - 1f)
                Do("axis Mouse Y -1", "wait 0.2", "axis Mouse Y 0", "wait 0.5", "press Pickup", "wait 0.5", "axis Mouse Y 1", "wait 0.2", "axis Mouse Y 0", "wait 0.5");
            else if (pickUp) Do("press Pickup", "wait 0.5");
            return item;
        }

        static void World()
        {
            string folder = Prinelix.Terrain.World.WORLD_FOLDER_PATH, made = DataFolder + "-world/";
            if (!Directory.Exists(made))
            {
                StrandedWorld.SetWorldSeed("12345");
                Prinelix.Terrain.World.CreateWorld();
                Prinelix.Terrain.World.SaveWorld();
                Copy(folder, made);
            }
            else Copy(made, folder);
        }

        static void Copy(string from, string to)
        {
            foreach (string dir in Directory.GetDirectories(from, "*", SearchOption.AllDirectories))
                Directory.CreateDirectory(dir.Replace(from, to));
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
                File.Copy(file, file.Replace(from, to));
        }

        // Runs player commands (press, hold, axis, type, click, wait) as the host reads them.
        public static void Do(params string[] commands)
        {
            foreach (string command in commands) Commands.Run(command);
        }

        // The exceptions logged while run runs (the frame loop catches and logs them, as the engine does).
        public static System.Collections.Generic.List<string> Exceptions(Action run)
        {
            var errors = new System.Collections.Generic.List<string>();
            Application.LogCallback log = (text, stack, type) => { if (type == LogType.Exception) errors.Add(text + stack); };
            Application.logMessageReceived += log;
            try { run(); }
            finally { Application.logMessageReceived -= log; }
            return errors;
        }

        public static string ConsoleText()
        {
            return ScreenPrinter.Plain(Scene.Get<Text>(DeveloperConsoleUI.Instance, "_outputText").text);
        }
    }
}
