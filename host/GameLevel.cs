// Level 2, the game: the systems, the sky, the player, the world of 25 zones and the HUD.
using Ceto;
using Prinelix;
using UnityEngine;

namespace Host
{
    public static class GameLevel
    {
        public static void Build()
        {
            Widgets.EventSystem();
            // The player first: the world and the sound look for it when they wake.
            PlayerRig.Build();
            Rigs.Systems();
            Sea();
            Rigs.Sky();
            Rigs.Console();
            Menus.Canvas();
            WorldRig.Build();
            Start();
        }

        // The ocean with its underwater parts, the air and sea temperatures, and the weather (no events).
        public static void Sea()
        {
            GameObject ocean = Scene.Create("Ocean");
            ocean.AddComponent<Ocean>();
            ocean.AddComponent<UnderWater>();
            ocean.AddComponent<WaveSpectrum>();
            ocean.AddComponent<ProjectedGrid>();
            Scene.Add<TempOceanStuff>(ocean, "_causticsProjector", Scene.Child(ocean, "Caustics"),
                "_aboveVisibilityCurve", new AnimationCurve { keys = new[] { new Keyframe(0f, 1f) } }, "_belowVisibilityCurve", new AnimationCurve { keys = new[] { new Keyframe(0f, 20f) } });
            ocean.SetActive(true);
            GameObject weather = Scene.Create("Weather");
            Scene.Add<AtmosphereTemperature>(weather, "_temperatureMinYear", new AnimationCurve(), "_temperatureMaxYear", new AnimationCurve(),
                "_temperatureApparentMinYear", new AnimationCurve(), "_temperatureApparentMaxYear", new AnimationCurve(),
                "_oceanTemperatureThermocline", new AnimationCurve());
            Scene.Add<AtmosphereStorm>(weather, "_weatherEvents", new System.Collections.Generic.List<WeatherEvent>());
            weather.SetActive(true);
        }

        // The start of a new game: the life raft under the player and the starting items in the inventory.
        static void Start()
        {
            GameObject go = Scene.Create("InitializeScene");
            Scene.Add<InitializeScene>(go, "_raftPrefab", Resources.Load<GameObject>(GamePrefabs.LifeRaft));
            Scene.Add<InitializeStartingObjects>(go, "_startingPrefabs", new[] { Starting(GamePrefabs.Lighter), Starting(GamePrefabs.FlareGun) });
            go.SetActive(true);
        }

        static InitializeStartingObjects.StartingPrefabs Starting(string path)
        {
            return new InitializeStartingObjects.StartingPrefabs { Prefab = Resources.Load<GameObject>(path), Position = new Vector3(60f, 1f, -60f), Pickup = true };
        }
    }
}
