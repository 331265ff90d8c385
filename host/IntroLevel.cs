// Level 1, the intro: the private jet's crash and the swim to the life raft.
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Builds the intro level: the same shared rigs as the game level up to the menu canvas, then
    /// the crash set instead of the world, creatures and crafting. PlaneSet puts every piece of the
    /// jet scene under one active root and hands PrivateJet its children. Most of those children
    /// are placed with At at a fixed world position.
    /// </summary>
    public static class IntroLevel
    {
        public static void Build()
        {
            Widgets.EventSystem();
            // The player comes before PlaneSet because the jet reads Player_Character.Instance
            // while its fields are being set, and a missing instance would throw there.
            PlayerRig.Build();
            Rigs.Systems();
            Rigs.Sky();
            WeatherRig.Build();
            Rigs.Console();
            Menus.Canvas();
            PlaneSet();
        }

        // The jet at its seat high over the sea, the crash site under the water and the raft 8 units away; the
        // jet's director stands in the set, so that LoadNewGame's destroy of the set takes it along.
        static void PlaneSet()
        {
            // This root is created active, unlike the PrivateJet object below, which is activated
            // only after its fields are set.
            GameObject set = Scene.Create("PrivateJetScene", active: true);
            GameObject explosion = Engine.CreatePrefab("Explosion");
            GameObject jet = Scene.Child(set, "JetNonCrashed");
            GameObject floor = Scene.Child(jet, "CabinFloor");
            // The floor is 0.2 thick, so its top sits at 99.0, below the controller position at
            // 100 and the sitting position at 100.7.
            floor.transform.position = new Vector3(0f, 98.9f, 0f);
            floor.AddComponent<BoxCollider>().size = new Vector3(3f, 0.2f, 12f);
            GameObject go = Scene.Create("PrivateJet", set.transform);
            go.AddComponent<AudioSource>();
            GameObject engine = Scene.Child(set, "JetEngine");
            // The low-pass filter and the AudioSource added to the engine below share one object,
            // so the filter acts on that source's sound.
            engine.AddComponent<AudioLowPassFilter>();
            // The same explosion prefab fills both explosion fields, and the raft field receives
            // the GameObject of the LifeRaft child rather than its transform.
            Scene.Add<PrivateJet>(go,
                "_sceneContainer", set,
                "_playerCharacter", Player_Character.Instance.transform,
                "_jetCrashed", Scene.Child(set, "JetCrashed", false), "_jetNonCrashed", jet,
                "_sittingPos", At(set, "SittingPos", new Vector3(0f, 100.7f, 0f)),
                "_playerControllerPos", At(set, "PlayerControllerPos", new Vector3(0f, 100f, 0f)),
                "_jetComplete", Scene.Child(set, "JetComplete"), "_jetDamaged", Scene.Child(set, "JetDamaged", false),
                "_explosion", explosion, "explosion", explosion,
                "_explosionPos", At(set, "ExplosionPos", new Vector3(0f, 100f, 5f)),
                "_monitor", Scene.Child(set, "Monitor"), "_dimLight", Scene.Child(set, "DimLight"),
                "_backLights", Scene.Child(set, "BackLights", false),
                "_backLight", Scene.Child(set, "BackLight").AddComponent<Light>(),
                "_backSpotLight", Scene.Child(set, "BackSpotLight").AddComponent<Light>(),
                "_playerCrashPosition", At(set, "PlayerCrashPosition", new Vector3(0f, -1f, 0f)),
                "_waterImpact", Scene.Child(set, "WaterImpact", false),
                "_randomTurbulence", Scene.Child(set, "Turbulence").AddComponent<AudioSource>(),
                "_raft", At(set, "LifeRaft", new Vector3(0f, 0.2f, 8f)).gameObject,
                "_crashedMonitor", Scene.Child(set, "CrashedMonitor"),
                "_jetEngine", engine.AddComponent<AudioSource>(),
                "_underwaterProps", Scene.Child(set, "UnderwaterProps").transform,
                "explosionPositions", new[] { At(set, "ExplosionPosition", new Vector3(5f, 0f, -5f)).gameObject },
                "flameLight", Scene.Child(set, "FlameLight").AddComponent<Light>(),
                "_finalExplosionPos", At(set, "FinalExplosionPos", new Vector3(0f, 0f, -10f)),
                "_turbine", Scene.Child(set, "Turbine"), "_inventoryFlareGun", Scene.Child(set, "FlareGun"));
            // The tutorial is added beside PrivateJet before activation, so both wake together.
            go.AddComponent<PrivateJetTutorial>();
            go.SetActive(true);
        }

        static Transform At(GameObject parent, string name, Vector3 position)
        {
            // Setting transform.position works in world space, so the positions passed to At are
            // world coordinates whatever the parent's transform is.
            Transform t = Scene.Child(parent, name).transform;
            t.position = position;
            return t;
        }
    }
}
