// Gathering: axe and knife, the fish trap and the fish it catches, what plants and rocks yield; the skinner's meat and proxies and the fish schools in level 2.
using System.Collections.Generic;
using Prinelix;
using Prinelix.AI;
using Prinelix.Crafting;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Defines the gathering items and hooks them into level 2. Register hands GamePrefabs a
    /// factory for each resource path, so nothing is built until that factory is invoked. Each
    /// factory makes a body with Body and then adds an InteractiveObject type with its fields
    /// through Item. Rig runs once level 2's objects exist and edits them in place: it sets the
    /// skinner's prefabs and sounds, adds two item proxies, and adds two hardcase loot entries that
    /// load the knife and the axe by the same paths Register uses.
    /// </summary>
    public static class GatherPrefabs
    {
        public const string Axe = "Prefabs/StrandedObjects/Tools/AXE", Knife = "Prefabs/StrandedObjects/Tools/REFINED_KNIFE",
            FishTrap = "Prefabs/StrandedObjects/Building/FISH_TRAP", Fish = "Prefabs/StrandedObjects/Animals/FISH",
            Leaves = "Prefabs/StrandedObjects/Crafting/FIBROUS_LEAVES", Stone = "Prefabs/StrandedObjects/Crafting/STONE";

        public static void Register()
        {
            // The axe and the knife differ only in name, type, damage (25 against 10) and
            // description; Tool fixes everything else.
            GamePrefabs.Register(Axe, () => Tool("Axe", InteractiveObjectType.TOOLS_AXE, 25f, "Fells trees and breaks rocks."));
            GamePrefabs.Register(Knife, () => Tool("Refined Knife", InteractiveObjectType.TOOLS_REFINED_KNIFE, 10f, "Skins animals."));
            GamePrefabs.Register(Leaves, () => Item<InteractiveObject>(Body("Fibrous Leaves"), InteractiveObjectType.CRAFTING_FIBROUS_PLANT, "_canPickup", true));
            GamePrefabs.Register(FishTrap, () =>
            {
                GameObject go = Body("Fish Trap");
                go.layer = Layers.CONSTRUCTIONS;
                GameObject ghost = Scene.Child(go, "Ghost", false);
                ghost.AddComponent<MeshFilter>().sharedMesh = new Mesh();
                ghost.AddComponent<MeshRenderer>();
                // The fish trap goes on the CONSTRUCTIONS layer, with an inactive ghost holding an
                // empty mesh, an inactive holder for the ghost colliders, and a Bait child whose
                // transform marks where food is placed.
                return Item<InteractiveObject_FISHTRAP>(go, InteractiveObjectType.BUILDING_TRAP_FISH, "_isInteractive", true, "_canPlace", true, "_ghostObject", ghost,
                    "_ghostColliders", Scene.Child(go, "GhostColliders", false), "_foodPlacementPos", Scene.Child(go, "Bait").transform);
            });
            GamePrefabs.Register(Fish, () =>
            {
                GameObject go = Body("Fish");
                go.AddComponent<Animator>();
                // The height range runs from -0.5 to -30 and the swimming speed from 0.5 to 1; the
                // species is always sardine.
                Scene.Add<Fish>(go, "_species", FishSystem.FishSpecies.SARDINE, "_minimumHeight", -0.5f, "_maximumHeight", -30f,
                    "_minimumSwimmingSpeed", 0.5f, "_maximumSwimmingSpeed", 1f);
                // The fish can be damaged, starts with 5 health points and counts as a quantity of
                // 1.
                return Item<InteractiveObject_FISH>(go, InteractiveObjectType.ANIMALS_FISH, "_isDamageable", true, "_healthPoints", 5f, "_quantity", 1);
            });
        }

        // Level 2: the skinner's meat, blood and hand proxies, knife and axe among the hardcases' loot, and the fish schools of the seas when no other rig made them.
        public static void Rig()
        {
            Skinner skinner = Object.FindObjectOfType<Skinner>();
            // The small meat prefab is loaded and its InteractiveObject taken; the Skinner must
            // already be active, or FindObjectOfType returns null.
            Scene.Wire(skinner, "_smallMeatPrefab", Resources.Load<GameObject>(GamePrefabs.SmallMeat).GetComponent<InteractiveObject>(),
                "_bloodPrefab", Engine.CreatePrefab("Blood"), "_successAudioClips", new[] { Resources.Load<AudioClip>("Audio/Skinned") },
                "_failureAudioClips", new[] { Resources.Load<AudioClip>("Audio/SkinningFailed") });
            EventItemProxies proxies = Object.FindObjectOfType<EventItemProxies>();
            // The existing proxies are copied into a list so the new ones go after them, and
            // writing the array back keeps the old entries.
            var list = new List<EventItemProxies.ItemProxy>(Scene.Get<EventItemProxies.ItemProxy[]>(proxies, "_proxies"));
            foreach (InteractiveObjectType type in new[] { InteractiveObjectType.TOOLS_REFINED_KNIFE, InteractiveObjectType.FOOD_MEAT_SMALL })
                list.Add(new EventItemProxies.ItemProxy { Type = type, Proxy = Scene.Child(proxies.gameObject, type.ToString(), false) });
            Scene.Wire(proxies, "_proxies", list.ToArray());
            // The first slot type is taken as the hardcase; indexing throws when the manager has
            // no slot types.
            LootContainerManager.Slot hardcase = Object.FindObjectOfType<LootContainerManager>().slotType[0];
            // The new item array is the old items followed by the knife and the axe, each with
            // rarity 20.
            hardcase.items = new List<LootContainerManager.SlotItem>(hardcase.items) { new LootContainerManager.SlotItem { Name = "Knife", prefab = Resources.Load<GameObject>(Knife), rarity = 20f },
                new LootContainerManager.SlotItem { Name = "Axe", prefab = Resources.Load<GameObject>(Axe), rarity = 20f } }.ToArray();
        }

        static GameObject Tool(string name, InteractiveObjectType type, float damage, string description)
        {
            // Every tool starts at 100 durability, with the original durability the same, and can
            // be picked up, used, used on objects and deal damage.
            return Item<InteractiveObject>(Body(name), type, "_canPickup", true, "_canUse", true, "_canUseOnObjects", true, "_canDamage", true,
                "_damage", damage, "_durabilityPoints", 100f, "_originalDurabilityPoints", 100f, "_description", description);
        }

        static GameObject Body(string name)
        {
            // All gathering bodies share one size, 0.2 by 0.2 by 0.4.
            return GamePrefabs.Body(name, new Vector3(0.2f, 0.2f, 0.4f));
        }

        static GameObject Item<T>(GameObject go, InteractiveObjectType type, params object[] fields) where T : InteractiveObject
        {
            return GamePrefabs.Item<T>(go, type, fields);
        }
    }
}
