// The creatures of Prefabs/Prefabs: fish, sharks, whales, birds and snakes, built from the game's components.
using Prinelix;
using Prinelix.AI;
using Prinelix.Crafting;
using UnityEngine;

namespace Host
{
    public static class CreaturePrefabs
    {
        /// <summary>
        /// Each path doubles as its registration key in Register below.
        /// </summary>
        public const string ArcherFish = "Prefabs/StrandedObjects/Animals/ARCHER_FISH", Lionfish = "Prefabs/StrandedObjects/Animals/LIONFISH",
            Shark = "Prefabs/StrandedObjects/Animals/SHARK_TIGER", Whale = "Prefabs/StrandedObjects/Animals/WHALE",
            Seagull = "Prefabs/StrandedObjects/Animals/SEAGULL", Bat = "Prefabs/StrandedObjects/Animals/BAT",
            Snake = "Prefabs/StrandedObjects/Animals/SNAKE";

        public static void Register()
        {
            // The archer fish swims between -1 and -15 and the lionfish between -3 and -25, so the
            // lionfish keeps deeper.
            Engine.RegisterPrefab(ArcherFish, () => Fish("ARCHER_FISH", "Archer Fish", FishSystem.FishSpecies.ARCHER, InteractiveObjectType.ANIMALS_FISH, -1f, -15f));
            Engine.RegisterPrefab(Lionfish, () => Fish("LIONFISH", "Lionfish", FishSystem.FishSpecies.LIONFISH, InteractiveObjectType.ANIMALS_LION_FISH, -3f, -25f));
            Engine.RegisterPrefab(Shark, BuildShark);
            Engine.RegisterPrefab(Whale, BuildWhale);
            Engine.RegisterPrefab(Seagull, () => Bird("SEAGULL", "Seagull", FlockSpecies.Seagull, InteractiveObjectType.ANIMAL_SEAGULL));
            Engine.RegisterPrefab(Bat, () => Bird("BAT", "Bat", FlockSpecies.Bat, InteractiveObjectType.ANIMAL_BAT));
            Engine.RegisterPrefab(Snake, BuildSnake);
        }

        // A fish swims between its two depths (Fish clamps its waypoints from the deeper to the shallower).
        static GameObject Fish(string id, string name, FishSystem.FishSpecies species, InteractiveObjectType type, float top, float bottom)
        {
            // The body is kinematic, and its box is made a trigger right after, so it overlaps
            // other colliders instead of colliding with them.
            GameObject go = Body(id, new Vector3(0.1f, 0.15f, 0.4f), true);
            go.GetComponent<Collider>().isTrigger = true;
            go.AddComponent<Animator>();
            Scene.Add<Fish>(go, "_species", species, "_minimumHeight", top, "_maximumHeight", bottom,
                "_minimumSwimmingSpeed", 1f, "_maximumSwimmingSpeed", 2.5f);
            // A fish has 10 health and gives one small portion of meat. Shootable wraps the item
            // and returns it unchanged.
            Shootable(Item<InteractiveObject_FISH>(go, id, name, type, 10f, "_quantity", 1, "_meatType", SkinningMeatType.Small));
            return GamePrefabs.Process(go);
        }

        // A shark: the body (InteractiveObject_PISCUS, started first so that it takes its parent) and its brain.
        static GameObject BuildShark()
        {
            // The shark's body is 1 x 1 x 3. The mouth sits at z = 1.5, its front face, and the
            // player hold point sits 0.5 below the mouth.
            GameObject go = Body("SHARK_TIGER", new Vector3(1f, 1f, 3f), true);
            Shootable(Item<InteractiveObject_PISCUS>(go, "SHARK_TIGER", "Tiger Shark", InteractiveObjectType.ANIMALS_SHARK, 400f));
            Transform mouth = Scene.Child(go, "Mouth").transform, hold = Scene.Child(go, "MouthHold").transform;
            mouth.localPosition = new Vector3(0f, 0f, 1.5f);
            hold.localPosition = new Vector3(0f, -0.5f, 1.5f);
            // It collides with terrain and constructions but only with terrain while attacking.
            // Its trigger size is 30, its circle radius 12 and its aggression 10.
            Scene.Add<Piscus_Creature>(go, "Species", PiscusInspectionManager.PiscusType.SHARK_TIGER, "attackHumans", true, "_triggerSize", 30f, "_circleRadius", 12f, "_aggression", 10f,
                "_collisionLayermask", (LayerMask)(1 << Layers.TERRAIN | 1 << Layers.CONSTRUCTIONS), "_attackingCollisionLayermask", (LayerMask)(1 << Layers.TERRAIN),
                "_anim", go.AddComponent<Animation>(), "_mouthPosition", mouth, "_mouthPlayerPosition", hold,
                "_sharkTracker", Scene.Child(go, "Tracker", false));
            return GamePrefabs.Process(go);
        }

        // A whale: capsule body, tail that pushes what is near, airhole with its spray, and its calls.
        static GameObject BuildWhale()
        {
            // The whale is built without Body: a kinematic capsule of radius 2 and no box
            // collider, mesh or renderer.
            GameObject go = Engine.CreatePrefab("WHALE");
            go.AddComponent<Rigidbody>().isKinematic = true;
            go.AddComponent<CapsuleCollider>().radius = 2f;
            go.AddComponent<AudioSource>();
            GameObject tail = Scene.Child(go, "Tail");
            // The tail sits 8 behind the origin, and the airhole sits 2 up and 3 forward.
            tail.transform.localPosition = new Vector3(0f, 0f, -8f);
            GameObject airhole = Scene.Child(go, "Airhole");
            airhole.transform.localPosition = new Vector3(0f, 2f, 3f);
            Scene.Add<Whale_Creature>(go, "_collisionLayermask", (LayerMask)(1 << Layers.TERRAIN), "_whaleTailForce", tail.AddComponent<Whale_TailForce>(),
                "_anim", go.AddComponent<Animation>(), "_airhole", airhole.transform, "_tailWaterSpray", tail.AddComponent<ParticleSystem>(),
                "_spitParticle", airhole.AddComponent<ParticleSystem>(), "_triggerAudio", Resources.Load<AudioClip>("Audio/Whale_Call"),
                "_spitAudio", Resources.Load<AudioClip>("Audio/Whale_Spray"));
            // Item writes "_isDamageable" true among its defaults, and this pair then writes
            // false. The whale gets 5000 health and no Shootable.
            Item<InteractiveObject>(go, "WHALE", "Whale", InteractiveObjectType.NONE, 5000f, "_isDamageable", false);
            return GamePrefabs.Process(go);
        }

        // A bird of a flock: it flaps, soars and lands on its species' spots, and takes off when the player comes near.
        static GameObject Bird(string id, string name, FlockSpecies species, InteractiveObjectType type)
        {
            GameObject go = Body(id, new Vector3(0.6f, 0.2f, 0.4f), true);
            go.AddComponent<Animation>();
            go.AddComponent<AudioSource>();
            go.AddComponent<FlockChildAudio>();
            // Speed ranges from 4 to 7, idle time from 10 to 30 and flight time from 10 to 40. The
            // bird is scared of the player within radius 8. The animation fields take clip names.
            Scene.Add<FlockChild>(go, "_species", species, "_minSpeed", 4f, "_maxSpeed", 7f, "_minIdleTime", 10f, "_maxIdleTime", 30f,
                "_minFlyTime", 10f, "_maxFlyTime", 40f, "_scaredOfPlayer", true, "_scaringRadius", 8f, "_idleAnimation", "Idle",
                "_soarAnimation", "Soar", "_flapAnimation", "Flap", "_landAnimation", "Land", "_takeOffAnimation", "TakeOff", "_dieAnimation", "Die");
            // Birds have 5 health and give one small portion of meat.
            Shootable(Item<Interactive_BIRD>(go, id, name, type, 5f, "_quantity", 1, "_meatType", SkinningMeatType.Small));
            return GamePrefabs.Process(go);
        }

        // A snake: rattles, bites for 75 and flees; it steers its body by hand (LandAnimal).
        static GameObject BuildSnake()
        {
            // The snake's body is the only creature body here built non-kinematic.
            GameObject go = Body("SNAKE", new Vector3(0.3f, 0.2f, 1.2f), false);
            go.AddComponent<AudioSource>();
            Scene.Child(go, "Body").AddComponent<Animator>();
            GameObject head = Scene.Child(go, "Head");
            // The head sits 0.1 up and 0.6 forward, at the front end of the 1.2-long box.
            head.transform.localPosition = new Vector3(0f, 0.1f, 0.6f);
            Scene.Add<Snake>(go, "_head", head.transform, "_clip_Attack", Resources.Load<AudioClip>("Audio/Snake_Bite"),
                "_clip_Rattle", new[] { Resources.Load<AudioClip>("Audio/Snake_Rattle") });
            // The snake has 30 health.
            Shootable(Item<InteractiveObject>(go, "SNAKE", "Snake", InteractiveObjectType.NONE, 30f));
            return go;
        }

        // A creature that projectiles damage: its Shootable's OnShot is wired to its Damage, as in the inspector.
        public static T Shootable<T>(T creature) where T : BaseObject
        {
            // The event gets its listener before the component is added, so the Shootable is
            // created with OnShot already wired. The creature is returned so calls can nest, as in
            // Shootable(Item<...>(...)).
            var onShot = new Shootable.FloatUnityEvent();
            onShot.AddPersistentListener(creature.Damage);
            Scene.Add<Shootable>(creature.gameObject, "_onShot", onShot);
            return creature;
        }

        /// <summary>
        /// The caller chooses whether the body is kinematic. The renderer and mesh filter get
        /// neither material nor mesh.
        /// </summary>
        static GameObject Body(string id, Vector3 size, bool kinematic)
        {
            GameObject go = Engine.CreatePrefab(id);
            go.layer = Layers.INTERACTIVE_OBJECTS;
            go.AddComponent<Rigidbody>().isKinematic = kinematic;
            go.AddComponent<BoxCollider>().size = size;
            go.AddComponent<MeshFilter>();
            go.AddComponent<MeshRenderer>();
            return go;
        }

        static T Item<T>(GameObject go, string id, string name, InteractiveObjectType type, float health, params object[] fields) where T : InteractiveObject
        {
            // The colliders are collected before Item adds any component, and the same array fills
            // both "_colliders" and "_allColliders".
            Collider[] box = go.GetComponents<Collider>();
            T item = Scene.Add<T>(go, "_prefabId", id, "_displayName", name, "_cType", new CraftingType { IType = type },
                "_isDamageable", true, "_healthPoints", health, "_isInteractive", true, "_rigidbody", go.GetComponent<Rigidbody>(),
                "_colliders", box, "_allColliders", box, "_renderers", go.GetComponents<Renderer>());
            // The caller's pairs are written after the defaults, and Wire's typed return gives the
            // item back as T.
            return Scene.Wire(item, fields);
        }
    }
}
