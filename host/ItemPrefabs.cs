// The hand tools, label maker, spear, bow and arrow of Prefabs/Prefabs, built from the game's components.
using Prinelix.Crafting;
using UnityEngine;
using static Host.GamePrefabs;

namespace Host
{
    /// <summary>
    /// Each factory builds its item with Body, adds any children it needs, then passes the object
    /// to Item, which sets the crafting type and display name and runs Process.
    /// GamePrefabs.Register gives the prefab an id from the last segment of its path.
    /// </summary>
    public static class ItemPrefabs
    {
        /// <summary>
        /// The path prefix shared by every tool here; for example, Tools + "ARROW" gets the prefab
        /// id "ARROW".
        /// </summary>
        const string Tools = "Prefabs/StrandedObjects/Tools/";

        /// <summary>
        /// The bow's factory loads the ARROW prefab by its path, and the axe's factory loads
        /// WorldPrefabs.PalmTop. PrefabRigs.Register calls WorldPrefabs.Register before this
        /// method, and ARROW is registered here before BOW.
        /// </summary>
        public static void Register()
        {
            // Lit runs inside Item's argument list, so the child light already exists when Item's
            // Process fills the fields marked to look in children.
            GamePrefabs.Register(Tools + "FLASHLIGHT", () => Item<InteractiveObject_FLASHLIGHT>(Lit(Body("Flashlight", new Vector3(0.05f, 0.05f, 0.2f))),
                InteractiveObjectType.TOOLS_FLASHLIGHT, "_canPickup", true, "_canUse", true, "_singleUse", true, "_durabilityPoints", 100f, "_classification", InteractiveObjectClassification.Tool, "_description", "A battery flashlight."));
            GamePrefabs.Register(Tools + "LANTERN", () =>
            {
                GameObject go = Body("Lantern", new Vector3(0.2f, 0.3f, 0.2f));
                // Lit(go) returns the same object, so GetComponentInChildren finds the light Lit
                // has just added to the "Light" child.
                return Item<InteractiveObject_LANTERN>(go, InteractiveObjectType.TOOLS_LANTERN, "_canPickup", true, "_canUse", true, "_isInteractive", true,
                    "_light", Lit(go).GetComponentInChildren<Light>(), "_particles", Scene.Child(go, "Flame", false));
            });
            GamePrefabs.Register(Tools + "TORCH", () => Item<Interactive_TORCH>(Body("Torch", new Vector3(0.05f, 0.05f, 0.5f)), InteractiveObjectType.TOOLS_TORCH,
                "_canPickup", true, "_canUse", true));
            GamePrefabs.Register(Tools + "FLARE", () =>
            {
                GameObject go = Body("Flare", new Vector3(0.04f, 0.04f, 0.25f));
                // The sparks start on an inactive child, and the flare gets that child as its
                // _particles object.
                GameObject sparks = Scene.Child(go, "Sparks", false);
                sparks.AddComponent<ParticleSystem>();
                return Item<InteractiveObject_FLARE>(go, InteractiveObjectType.TOOLS_FLARE, "_canPickup", true, "_canUse", true, "_singleUse", true,
                    "_flareLid", Scene.Child(go, "Lid"), "_particles", sparks);
            });
            GamePrefabs.Register(Tools + "COMPASS", () =>
            {
                GameObject go = Body("Compass", new Vector3(0.08f, 0.02f, 0.08f));
                return Item<InteractiveObject_COMPASS>(go, InteractiveObjectType.TOOLS_COMPASS, "_canPickup", true, "_canUse", true,
                    "_lid", Scene.Child(go, "Lid").transform, "compassPointer", Scene.Child(go, "Needle").transform, "_waypoint", Scene.Child(go, "Waypoint", false).transform);
            });
            GamePrefabs.Register(Tools + "LABEL_MAKER", () => Item<InteractiveObject_LABELMAKER>(Body("Label Maker", new Vector3(0.1f, 0.05f, 0.15f)),
                InteractiveObjectType.TOOLS_LABEL_MAKER, "_canPickup", true, "_canUse", true, "_canUseOnObjects", true));
            // The axe splits into two of the world's palm tops.
            GamePrefabs.Register(Tools + "CRUDE_AXE", () => Item<InteractiveObject>(Body("Crude Axe", new Vector3(0.1f, 0.05f, 0.5f)), InteractiveObjectType.TOOLS_CRUDE_AXE,
                "_canPickup", true, "_canUse", true, "_canUseOnObjects", true, "_canDamage", true, "_damage", 10f, "_durabilityPoints", 3f, "_classification", InteractiveObjectClassification.Tool, "_canSplit", true,
                "_splittingPrefabs", new[] { new InteractiveObject.SplittingPrefab { Quantity = 2, Prefab = Resources.Load<GameObject>(WorldPrefabs.PalmTop) } },
                "_description", "A stone lashed to a stick."));
            GamePrefabs.Register(Tools + "CRUDE_SPEAR", () =>
            {
                // The head is half the spear's 1-unit body length (0.5), which puts the ray's
                // start at the tip of the centred collider. The projectile damage matches the 20
                // of its _damage.
                GameObject go = Projectile(Body("Crude Spear", new Vector3(0.05f, 0.05f, 1f)), 0.5f, 20f);
                return Item<ConstructionObject_SPEAR>(go, InteractiveObjectType.TOOLS_CRUDE_SPEAR, "_canPickup", true, "_canUse", true, "_canUseOnObjects", true,
                    "_canDamage", true, "_damage", 20f, "_durabilityPoints", 10f, "_canUseSecondary", true, "_spearSpeed", 20f, "_canSpearFish", true,
                    "_attachingAnchor", Scene.Child(go, "Anchor").transform, "_ghostObject", Ghost(go));
            });
            GamePrefabs.Register(Tools + "ARROW", () =>
            {
                // The arrow is 0.7 long, so its head is at 0.35. Its proxy child starts active,
                // while the bow's arrow proxy starts inactive.
                GameObject go = Projectile(Body("Arrow", new Vector3(0.02f, 0.02f, 0.7f)), 0.35f, 10f);
                return Item<Interacting_ARROW>(go, InteractiveObjectType.TOOLS_ARROW, "_canPickup", true, "_damage", 10f, "_ghostObject", Ghost(go),
                    "_proxy", Proxy(go, true));
            });
            GamePrefabs.Register(Tools + "BOW", () =>
            {
                GameObject go = Body("Bow", new Vector3(0.05f, 1.2f, 0.1f));
                GameObject bowString = Scene.Child(go, "String");
                // BowString gets the Animator that was just added to the "String" child.
                // _arrowPrefab is the Interacting_ARROW component of the ARROW prefab.
                return Item<Interacting_BOW>(go, InteractiveObjectType.TOOLS_BOW, "_canPickup", true, "_canUseSecondary", true, "_arrowSpeed", 15f,
                    "_bowString", Scene.Add<BowString>(bowString, "Animator", bowString.AddComponent<Animator>()),
                    "_arrowPrefab", Resources.Load<GameObject>(Tools + "ARROW").GetComponent<Interacting_ARROW>(), "_arrowProxy", Proxy(go, false), "_ghostObject", Ghost(go));
            });
        }

        /// <summary>
        /// Returns the object it was given, so it can wrap a Body call inline.
        /// </summary>
        static GameObject Lit(GameObject go)
        {
            Scene.Child(go, "Light").AddComponent<Light>();
            return go;
        }

        /// <summary>
        /// An inactive child with a new empty mesh, the same shape as the bed's ghost.
        /// </summary>
        static GameObject Ghost(GameObject go)
        {
            GameObject ghost = Scene.Child(go, "Ghost", false);
            ghost.AddComponent<MeshFilter>().sharedMesh = new Mesh();
            ghost.AddComponent<MeshRenderer>();
            return ghost;
        }

        /// <summary>
        /// The proxy's own MeshFilter and MeshRenderer are added and wired into the BaseObjectProxy
        /// in the same call.
        /// </summary>
        static BaseObjectProxy Proxy(GameObject go, bool active)
        {
            GameObject proxy = Scene.Child(go, "Proxy", active);
            return Scene.Add<BaseObjectProxy>(proxy, "MeshFilter", proxy.AddComponent<MeshFilter>(), "MeshRenderer", proxy.AddComponent<MeshRenderer>());
        }

        // A projectile flies by its rigidbody (moved by the engine's physics step) and looks ahead of its tip for what it hits;
        // a creature's Shootable takes its damage, that of the item's own blow.
        static GameObject Projectile(GameObject go, float head, float damage)
        {
            // The source is added first, so that GetComponent<AudioSource>() in the next call
            // finds it.
            go.AddComponent<AudioSource>();
            // The collision mask clears only the player and ignore-raycast bits, so the raft
            // ledge's trigger on IGNORE_RAYCAST is not hit. The auto-aim mask of 0 selects no
            // layer.
            Scene.Add<ProjectileMovement>(go, "_collisionDetection", new RaycastProjectileCollisionDetection(), "_projectileHead", head, "_projectileDamage", damage,
                "_collisionLayermask", (LayerMask)~(1 << Layers.PLAYER | 1 << Layers.IGNORE_RAYCAST), "_autoAimLayermask", (LayerMask)0,
                "_audio", go.GetComponent<AudioSource>(), "_trailRenderer", Scene.Child(go, "Trail").AddComponent<TrailRenderer>(), "_gib", Engine.CreatePrefab("Gib"));
            return go;
        }
    }
}
