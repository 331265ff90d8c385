// The crafted and built prefabs of the recipes (CraftingCombinations, BuildingCombinations) and their materials, from the game's components.
using Prinelix;
using Prinelix.Crafting;
using Prinelix.Ocean;
using UnityEngine;

namespace Host
{
    public static class CraftPrefabs
    {
        /// <summary>
        /// Root path of every prefab this class registers, so "Building/STRUCTURE" becomes
        /// "Prefabs/StrandedObjects/Building/STRUCTURE". Piece later loads its structure prefab
        /// from that same path.
        /// </summary>
        const string P = "Prefabs/StrandedObjects/";
        /// <summary>
        /// Connector layer masks, each with the bit of one layer set. Walls, doors, steps and
        /// campfire extensions snap through Panels. Foundations, floors, raft tiles and the paddle
        /// snap through Foundations.
        /// </summary>
        const int Panels = 1 << Layers.CONNECTOR_PANEL, Foundations = 1 << Layers.CONNECTOR_FOUNDATION;

        /// <summary>
        /// Each path gets a factory delegate, not a built object, so this method itself builds no
        /// GameObject. The two structure prefabs, STRUCTURE and STRUCTURE_RAFT, are registered here
        /// as well, because every building piece loads one of them by path.
        /// </summary>
        public static void Register()
        {
            // Only the stick passes fuel hours, so only it gets a Burning component. The other
            // materials keep the default 0 and skip it.
            Material("Crafting/STICK", "Stick", InteractiveObjectType.CRAFTING_STICK, 1f);
            Material("Crafting/STONE", "Stone", InteractiveObjectType.CRAFTING_ROCK);
            Material("Crafting/LASHING", "Lashing", InteractiveObjectType.TOOLS_ROPE);
            Material("Crafting/PALM_FROND", "Palm Frond", InteractiveObjectType.CRAFTING_PALM_LEAF);
            Engine.RegisterPrefab(P + "Tools/CRUDE_HAMMER", () => Tool<ConstructionObject_HAMMER>("CRUDE_HAMMER", "Crude Hammer", InteractiveObjectType.TOOLS_CRUDE_HAMMER));
            Engine.RegisterPrefab(P + "Tools/CRUDE_HOE", () => Tool<Constructable_HOE>("CRUDE_HOE", "Crude Hoe", InteractiveObjectType.FARMING_HOE));
            Engine.RegisterPrefab(P + "Tools/HAND_DRILL", () => Tool<Interactive_BOWDRILL>("HAND_DRILL", "Hand Drill", InteractiveObjectType.TOOLS_HAND_DRILL));
            Engine.RegisterPrefab(P + "Building/STRUCTURE", () => Structure<Construction_STRUCTURE>("STRUCTURE"));
            Engine.RegisterPrefab(P + "Building/STRUCTURE_RAFT", RaftStructure);
            Engine.RegisterPrefab(P + "Building/FOUNDATION", () => Foundation<Construction_FOUNDATION>("FOUNDATION", "Foundation", InteractiveObjectType.BUILDING_FOUNDATION));
            Engine.RegisterPrefab(P + "Building/FLOOR", () => Floor());
            Engine.RegisterPrefab(P + "Building/WALL", () => Wall<Construction_PANEL>("WALL", "Wall", InteractiveObjectType.BUILDING_WALL));
            Engine.RegisterPrefab(P + "Building/ARCH", Arch);
            Engine.RegisterPrefab(P + "Building/DOOR", Door);
            Engine.RegisterPrefab(P + "Building/STEPS", Steps);
            // One builder makes both raft prefabs: false gives the floating tile with its
            // connectors, and true gives the floor that is laid on a tile.
            Engine.RegisterPrefab(P + "Building/RAFT", () => Raft(false));
            Engine.RegisterPrefab(P + "Building/RAFT_FLOOR", () => Raft(true));
            Engine.RegisterPrefab(P + "Building/RAFT_PADDLE", Propulsion);
            Engine.RegisterPrefab(P + "Building/CAMPFIRE", Campfire);
            Engine.RegisterPrefab(P + "Building/SPIT", Spit);
            Engine.RegisterPrefab(P + "Building/SMOKER", Smoker);
            // The two collectors share one builder. The connector type decides whether the
            // collector snaps to a spit (CAMPFIRE_EXTENSION_LEVEL_3) or stands on the ground
            // (NONE). The last argument names the field that receives the Container child.
            Engine.RegisterPrefab(P + "Building/WATER_COLLECTOR", () => Collector<Constructing_WATER_COLLECTOR>("WATER_COLLECTOR", "Water Collector", ConnectorType.CAMPFIRE_EXTENSION_LEVEL_3, "_attachedPosition"));
            Engine.RegisterPrefab(P + "Building/RAIN_COLLECTOR", () => Collector<Constructing_RAIN_COLLECTOR>("RAIN_COLLECTOR", "Rain Collector", ConnectorType.NONE, "_containerPosition"));
            Engine.RegisterPrefab(P + "Farming/FARMING_PLOT", Plot);
        }

        // A material that burns (fuel hours above 0) feeds a campfire.
        static void Material(string path, string name, InteractiveObjectType type, float fuelHours = 0f)
        {
            Engine.RegisterPrefab(P + path, () =>
            {
                // The prefab id is the part of the path after the first slash, so
                // "Crafting/PALM_FROND" gives "PALM_FROND". With no slash, IndexOf returns -1 and
                // the whole path is used.
                GameObject go = Item<InteractiveObject>(Body(path.Substring(path.IndexOf('/') + 1), new Vector3(0.1f, 0.1f, 0.5f), Layers.INTERACTIVE_OBJECTS),
                    name, type, MaterialType.NONE, "_canPickup", true, "_canDrag", true, "_classification", InteractiveObjectClassification.Craftable);
                if (fuelHours > 0f) Scene.Add<Burning>(go, "_fuelHours", fuelHours);
                return go;
            });
        }

        /// <summary>
        /// A hand tool is built on the same small item body as a material. Every tool gets 25
        /// damage and 100 durability points. Its ghost child is made from the body before Item
        /// wires it. T picks the tool behaviour, for example ConstructionObject_HAMMER for the
        /// hammer.
        /// </summary>
        static GameObject Tool<T>(string id, string name, InteractiveObjectType type) where T : ConstructionObject
        {
            GameObject go = Body(id, new Vector3(0.1f, 0.1f, 0.5f), Layers.INTERACTIVE_OBJECTS);
            return Item<T>(go, name, type, MaterialType.NONE, "_canPickup", true, "_canUse", true, "_canUseOnObjects", true, "_canDamage", true,
                "_damage", 25f, "_durabilityPoints", 100f, "_classification", InteractiveObjectClassification.Tool, "_ghostObject", Ghost(go), "_canPlace", true);
        }

        // A body: a box collider (size, centre), a renderer, a selecting and the ghost's mesh child.
        static GameObject Body(string id, Vector3 size, int layer, Vector3 center = default(Vector3))
        {
            // Each call makes its own empty Mesh and its own Standard-shader material, so no two
            // prefabs share a mesh or material instance.
            GameObject go = Engine.CreatePrefab(id);
            go.layer = layer;
            // Kinematic, so physics forces and gravity do not move the body; only code or
            // placement positions it.
            go.AddComponent<Rigidbody>().isKinematic = true;
            BoxCollider box = go.AddComponent<BoxCollider>();
            box.size = size;
            box.center = center;
            go.AddComponent<MeshFilter>().sharedMesh = new Mesh();
            go.AddComponent<MeshRenderer>().sharedMaterial = new UnityEngine.Material(Shader.Find("Standard"));
            go.AddComponent<Selecting>();
            return go;
        }

        /// <summary>
        /// The ghost is a child with its own empty mesh and Standard material, separate from the
        /// body's. Callers store it in the item's "_ghostObject" field.
        /// </summary>
        static GameObject Ghost(GameObject go)
        {
            GameObject ghost = Scene.Child(go, "Ghost", false);
            ghost.AddComponent<MeshFilter>().sharedMesh = new Mesh();
            ghost.AddComponent<MeshRenderer>().sharedMaterial = new UnityEngine.Material(Shader.Find("Standard"));
            return ghost;
        }

        /// <summary>
        /// Adds T with the defaults every crafted item shares: the prefab id from the object's
        /// current name, the display name, a crafting type of item type and material, and
        /// damageable with 100 health. Then it writes the caller's pairs and returns what
        /// GamePrefabs.Process gives back. Pairs alternate name and value, for example
        /// "_canPickup", true.
        /// </summary>
        static GameObject Item<T>(GameObject go, string name, InteractiveObjectType type, MaterialType material, params object[] fields) where T : BaseObject
        {
            Scene.Add<T>(go, "_prefabId", go.name, "_displayName", name, "_cType", new CraftingType { IType = type, MType = material },
                "_isDamageable", true, "_healthPoints", 100f);
            // The caller's pairs are written after the defaults above, so a pair naming one of
            // those fields is applied last.
            Scene.Wire(go.GetComponent<T>(), fields);
            return GamePrefabs.Process(go);
        }

        /// <summary>
        /// A land structure gets no body, collider or renderer, only its layer and the item
        /// component. Its id doubles as its display name.
        /// </summary>
        static GameObject Structure<T>(string id) where T : Construction_STRUCTURE
        {
            GameObject go = Engine.CreatePrefab(id);
            go.layer = Layers.CONSTRUCTIONS;
            return Item<T>(go, id, InteractiveObjectType.NONE, MaterialType.NONE);
        }

        /// <summary>
        /// Unlike the land structure, the raft structure has a non-kinematic Rigidbody with mass
        /// 200 and drag 1. It also has a StructureBuoyancy that uses a box collider added in the
        /// same call. GetComponent then fetches that buoyancy again to wire it into the raft item's
        /// "_structureBuoyancy".
        /// </summary>
        static GameObject RaftStructure()
        {
            GameObject go = Engine.CreatePrefab("STRUCTURE_RAFT");
            go.layer = Layers.CONSTRUCTIONS_RAFTS;
            Rigidbody body = go.AddComponent<Rigidbody>();
            body.mass = 200f;
            body.drag = 1f;
            // The BoxCollider is created inline as the argument, so the buoyancy refers to this
            // object's only collider.
            Scene.Add<StructureBuoyancy>(go, "_bouyancyCollider", go.AddComponent<BoxCollider>());
            go.AddComponent<Selecting>();
            return Item<Construction_STRUCTURE_RAFT>(go, "Raft", InteractiveObjectType.NONE, MaterialType.NONE, "_structureBuoyancy", go.GetComponent<StructureBuoyancy>());
        }

        // A building piece: its own connector (type, checks) on the body, the connectors other pieces snap to as children.
        static GameObject Piece<T>(string id, string name, InteractiveObjectType type, Vector3 size, Vector3 center, ConnectorType own, int mask,
            bool canPlace, string structure, params object[] fields) where T : Constructing
        {
            // The layer follows the structure name: "STRUCTURE" gives the land constructions
            // layer, and any other name, such as "STRUCTURE_RAFT", gives the rafts layer.
            GameObject go = Body(id, size, structure == "STRUCTURE" ? Layers.CONSTRUCTIONS : Layers.CONSTRUCTIONS_RAFTS, center);
            // Every piece is made of wood, and its connector layer mask is the int mask cast to
            // LayerMask. The object Item returns is not used; go is returned so the caller can
            // keep adding to it.
            Item<T>(go, name, type, MaterialType.WOOD, "_ghostObject", Ghost(go), "_canPlace", canPlace, "_connectorLayerMask", (LayerMask)mask,
                "_structurePrefab", Resources.Load<GameObject>(P + "Building/" + structure));
            // The piece's own connector sits on the root object, typed by own, and points back at
            // the T component through "_constructing".
            Scene.Add<Connector>(go, "_type", own, "_constructing", go.GetComponent<T>());
            // Extra fields are written after the connector exists, separately from the item
            // defaults that Item writes.
            Scene.Wire(go.GetComponent<T>(), fields);
            return go;
        }

        /// <summary>
        /// Adds a child connector named after its type, for example "WALLConnector", at the given
        /// position and turned by yaw about the vertical axis. On the panel connector layer its
        /// sphere radius is half the panel diameter; on any other layer it is half the foundation
        /// diameter. It links back to the piece's Constructing component and starts valid.
        /// </summary>
        static Connector Connect(GameObject piece, ConnectorType type, Vector3 position, float yaw, int layer)
        {
            GameObject go = Scene.Child(piece, type + "Connector");
            // For the snapping queries only: the player walks through it.
            Physics.IgnoreLayerCollision(Layers.PLAYER, layer);
            go.layer = layer;
            go.transform.localPosition = position;
            go.transform.localRotation = Quaternion.Euler(0f, yaw, 0f);
            go.AddComponent<SphereCollider>().radius = layer == Layers.CONNECTOR_PANEL ? Constructing.CONNECTOR_PANEL_DIAMTER / 2f : Constructing.CONNECTOR_FOUNDATION_DIAMETER / 2f;
            // Returns the connector so that Arch can wire it as a field.
            return Scene.Add<Connector>(go, "_type", type, "_constructing", piece.GetComponent<Constructing>(), "_isValid", true);
        }

        // A platform on a 3 x 3 grid with its top at the origin: neighbours snap at its sides, walls at its edges; a foundation
        // carries a floor one unit above it.
        static GameObject Foundation<T>(string id, string name, InteractiveObjectType type, ConnectorType own = ConnectorType.FOUNDATION) where T : Construction_FOUNDATION
        {
            // The 2.2 x 0.5 x 2.2 box, centred 0.25 down, spans y from -0.5 to 0, so its top lies
            // at the origin.
            GameObject go = Piece<T>(id, name, type, new Vector3(2.2f, 0.5f, 2.2f), new Vector3(0f, -0.25f, 0f), own, Foundations, true, "STRUCTURE");
            go.AddComponent<PlacementModifier_SnapToTerrain>();
            // Only a piece whose own type is FOUNDATION gets the FLOOR connector one unit up.
            // Floor passes FLOOR as its own type, so it skips this.
            if (own == ConnectorType.FOUNDATION) Connect(go, ConnectorType.FLOOR, new Vector3(0f, Constructing.ONE_UNIT, 0f), 0f, Layers.CONNECTOR_FOUNDATION);
            // Side i is turned 90·i degrees, so for i = 1 the point (0, 0, 3) becomes (3, 0, 0).
            // Neighbour connectors sit 3 out, one grid cell, and take the piece's own type, so
            // foundations meet foundations and floors meet floors. Wall connectors sit 1.5 out, on
            // the shared edge.
            for (int i = 0; i < 4; i++)
            {
                Quaternion turn = Quaternion.Euler(0f, 90f * i, 0f);
                Connect(go, own, turn * new Vector3(0f, 0f, 3f), 90f * i, Layers.CONNECTOR_FOUNDATION);
                Connect(go, ConnectorType.WALL, turn * new Vector3(0f, 0f, 1.5f), 90f * i, Layers.CONNECTOR_PANEL);
            }
            return GamePrefabs.Process(go);
        }

        static GameObject Floor()
        {
            GameObject go = Foundation<Construction_FLOOR>("FLOOR", "Floor", InteractiveObjectType.BUILDING_FLOOR, ConnectorType.FLOOR);
            // A floor differs from a foundation only by this check, by its FLOOR-typed side
            // connectors and by having no floor connector above it.
            go.AddComponent<ConnectorCheck_FoundationBelow>();
            return GamePrefabs.Process(go);
        }

        static GameObject Steps()
        {
            // Steps use the wall's own connector type, so they snap where walls do. The 3 x 3 x 3
            // box, centred 1.5 up, spans y from 0 to 3.
            GameObject go = Piece<Construction_STEPS>("STEPS", "Steps", InteractiveObjectType.BUILDING_STEPS, new Vector3(3f, 3f, 3f), new Vector3(0f, 1.5f, 0f),
                ConnectorType.WALL, Panels, false, "STRUCTURE");
            go.AddComponent<ConnectorCheck_FoundationBelow>();
            return GamePrefabs.Process(go);
        }

        // A 3 x 3 panel standing on an edge, with a wall connector on its top; it needs a connector below it. Its box ends under
        // the half-unit slab of a floor on top, whose edge connectors then do not meet it.
        static GameObject Wall<T>(string id, string name, InteractiveObjectType type, params object[] fields) where T : Construction_PANEL
        {
            // The 3 x 2.5 x 0.3 box, centred 1.25 up, spans y from 0 to 2.5. The top connector at
            // 3 is where the next wall up snaps.
            GameObject go = Piece<T>(id, name, type, new Vector3(3f, 2.5f, 0.3f), new Vector3(0f, 1.25f, 0f), ConnectorType.WALL, Panels, false, "STRUCTURE", fields);
            go.AddComponent<ConnectorCheck_FoundationBelow>();
            Connect(go, ConnectorType.WALL, new Vector3(0f, 3f, 0f), 0f, Layers.CONNECTOR_PANEL);
            // The two cap marks sit at x = ±1.5, the ends of the 3-wide panel.
            Transform left = Scene.Child(go, "LeftCap").transform, right = Scene.Child(go, "RightCap").transform;
            left.localPosition = new Vector3(-1.5f, 0f, 0f);
            right.localPosition = new Vector3(1.5f, 0f, 0f);
            // The cap is a separate prefab, not a child of the wall, and is wired in as "_cap"
            // together with both end positions.
            GameObject cap = Engine.CreatePrefab("Cap");
            cap.AddComponent<MeshRenderer>();
            Scene.Wire(go.GetComponent<T>(), "_cap", cap, "_leftCapPosition", left, "_rightCapPosition", right);
            return GamePrefabs.Process(go);
        }

        static GameObject Arch()
        {
            // An arch is a wall of the BUILDING_WALL type plus a second, disabled box collider
            // wired as "_wallCollider", and a DOOR connector at its base origin.
            GameObject go = Wall<Construction_ARCH>("ARCH", "Arch", InteractiveObjectType.BUILDING_WALL);
            BoxCollider wall = go.AddComponent<BoxCollider>();
            wall.enabled = false;
            // Scene.Wire returns the component it wired, so .gameObject gives the arch object
            // back.
            return Scene.Wire(go.GetComponent<Construction_ARCH>(), "_wallCollider", wall,
                "_doorConnector", Connect(go, ConnectorType.DOOR, Vector3.zero, 0f, Layers.CONNECTOR_PANEL)).gameObject;
        }

        // A door hung in an arch's door connector; holding Pickup opens and closes it.
        static GameObject Door()
        {
            // The door's own type DOOR matches the arch's door connector. Its 1.2 x 2.4 x 0.1 box,
            // centred 1.2 up, stands on y = 0.
            GameObject go = Piece<Construction_DOOR>("DOOR", "Door", InteractiveObjectType.BUILDING_DOOR, new Vector3(1.2f, 2.4f, 0.1f), new Vector3(0f, 1.2f, 0f),
                ConnectorType.DOOR, Panels, false, "STRUCTURE", "_canInteract", true, "_actionDescription", "Open");
            go.AddComponent<ConnectorCheck_FoundationBelow>();
            GameObject leaf = Scene.Child(go, "Leaf");
            // The leaf's origin is at -0.6, half the 1.2 width, which puts its pivot at the door's
            // left edge.
            leaf.transform.localPosition = new Vector3(-0.6f, 0f, 0f);
            Scene.Wire(go.GetComponent<Construction_DOOR>(), "_doors", new[] { leaf.AddComponent<Prinelix.Crafting.Door>() });
            return GamePrefabs.Process(go);
        }

        // A raft tile floats by its buoyancy box; floors snap on top of tiles, the paddle on a tile's side.
        static GameObject Raft(bool floor)
        {
            // The floor flag picks the id, name, own connector type and canPlace, which is true
            // only for a tile. Both variants name STRUCTURE_RAFT, so both go on the rafts layer.
            GameObject go = Piece<Construction_RAFT>(floor ? "RAFT_FLOOR" : "RAFT", floor ? "Raft Floor" : "Raft", InteractiveObjectType.BUILDING_RAFT,
                new Vector3(2.2f, 0.5f, 2.2f), new Vector3(0f, -0.25f, 0f), floor ? ConnectorType.RAFT_FLOOR : ConnectorType.RAFT, Foundations, !floor, "STRUCTURE_RAFT");
            // Only a tile gets water snapping, a ledge, the underwater allowance, buoyancy of
            // density 500 from its body box, and its own connectors. A raft floor gets none of
            // these.
            if (!floor)
            {
                go.AddComponent<PlacementModifier_SnapToWater>();
                GamePrefabs.RaftLedge(go, 0f, 2.2f);
                Scene.Add<ConnectorCheck_Underwater>(go, "AllowedUnderwater", true);
                Scene.Add<RaftBuoyancy>(go, "_collider", go.GetComponent<BoxCollider>(), "_density", 500f);
                // Neighbour tiles snap 3 out on each side, as foundations do.
                for (int i = 0; i < 4; i++)
                    Connect(go, ConnectorType.RAFT, Quaternion.Euler(0f, 90f * i, 0f) * new Vector3(0f, 0f, 3f), 90f * i, Layers.CONNECTOR_FOUNDATION);
                // The raft floor connector sits 0.5 above the tile's top, which is at y = 0.
                Connect(go, ConnectorType.RAFT_FLOOR, new Vector3(0f, 0.5f, 0f), 0f, Layers.CONNECTOR_FOUNDATION);
                // The paddle connector sits 1.5 back on z, turned 180 degrees, matching the
                // VEHICLE_MOTOR connector on the paddle itself.
                Connect(go, ConnectorType.VEHICLE_MOTOR, new Vector3(0f, 0f, -1.5f), 180f, Layers.CONNECTOR_FOUNDATION);
            }
            return GamePrefabs.Process(go);
        }

        // The campfire stands on the ground; the spit and the smoker snap to its extension points, the water collector to the spit's.
        static GameObject Campfire()
        {
            // With own type NONE and mask 0, the campfire snaps to no connector and is placed on
            // terrain. Piece gave it the constructions layer, which the next line replaces.
            GameObject go = Piece<Construction_CAMPFIRE>("CAMPFIRE", "Campfire", InteractiveObjectType.CRAFTING_FIRE, new Vector3(1f, 0.4f, 1f), new Vector3(0f, 0.2f, 0f),
                ConnectorType.NONE, 0, true, "STRUCTURE");
            go.layer = Layers.CONSTRUCTIONS_SMALL;
            go.AddComponent<PlacementModifier_SnapToTerrain>();
            Scene.Wire(go.GetComponent<Construction_CAMPFIRE>(), "_canInteract", true, "_sticksTransforms", new[] { Scene.Child(go, "Sticks").transform },
                "_particles", new[] { Scene.Child(go, "Flames").AddComponent<ParticleSystem>() }, "_light", Scene.Child(go, "Light", false),
                "_cookingAudio", Scene.Child(go, "Cooking").AddComponent<AudioSource>(), "_burningAudio", Scene.Child(go, "Burning").AddComponent<AudioSource>());
            // The spit (own LEVEL_1) snaps at 0.1 and the smoker (own LEVEL_2) at 0.2. The spit
            // then offers LEVEL_3 for the water collector.
            Connect(go, ConnectorType.CAMPFIRE_EXTENSION_LEVEL_1, new Vector3(0f, 0.1f, 0f), 0f, Layers.CONNECTOR_PANEL);
            Connect(go, ConnectorType.CAMPFIRE_EXTENSION_LEVEL_2, new Vector3(0f, 0.2f, 0f), 0f, Layers.CONNECTOR_PANEL);
            // The trigger box is centred 0.3 up and is 0.6 tall, so it spans y from 0 to 0.6 over
            // the fire.
            Scene.Add<BurningTrigger>(Trigger(go, 0.3f), "_fire", go.GetComponent<Construction_CAMPFIRE>());
            return GamePrefabs.Process(go);
        }

        static GameObject Smoker()
        {
            GameObject go = Extension<Constructing_SMOKER>("SMOKER", "Smoker", InteractiveObjectType.NONE, ConnectorType.CAMPFIRE_EXTENSION_LEVEL_2);
            // The smoker's trigger is centred 0.9 up, so it spans y from 0.6 to 1.2, directly
            // above the campfire's.
            Scene.Add<SmokingTrigger>(Trigger(go, 0.9f), "_smoker", go.GetComponent<Constructing_SMOKER>());
            return go;
        }

        // A trigger box of 1 x 0.6 x 1 at that height, on the layer that rays pass through, which does not meet the default layer of the crafter's ghost.
        static GameObject Trigger(GameObject go, float height)
        {
            Physics.IgnoreLayerCollision(Layers.IGNORE_RAYCAST, 0);
            // The trigger is a child object, so its layer change leaves the piece's own layer as
            // it is.
            GameObject trigger = Scene.Child(go, "Trigger");
            trigger.layer = Layers.IGNORE_RAYCAST;
            BoxCollider box = trigger.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.center = new Vector3(0f, height, 0f);
            box.size = new Vector3(1f, 0.6f, 1f);
            return trigger;
        }

        static GameObject Extension<T>(string id, string name, InteractiveObjectType type, ConnectorType own, params object[] fields) where T : Constructing
        {
            // The 1.2 cube, centred 0.5 up, spans y from -0.1 to 1.1. Extensions snap through the
            // panel connector mask and get the small constructions layer.
            GameObject go = Piece<T>(id, name, type, new Vector3(1.2f, 1.2f, 1.2f), new Vector3(0f, 0.5f, 0f), own, Panels, false, "STRUCTURE", fields);
            go.layer = Layers.CONSTRUCTIONS_SMALL;
            go.AddComponent<ConnectorCheck_FoundationBelow>();
            return GamePrefabs.Process(go);
        }

        static GameObject Spit()
        {
            GameObject go = Extension<Constructing_SPIT>("SPIT", "Spit", InteractiveObjectType.CRAFTING_FIRE_SPIT, ConnectorType.CAMPFIRE_EXTENSION_LEVEL_1, "_canInteract", true);
            // The spit's Attached child becomes "_attachedPosition", the same field name the water
            // collector uses for its Container.
            Scene.Wire(go.GetComponent<Constructing_SPIT>(), "_attachedPosition", Scene.Child(go, "Attached").transform);
            // The LEVEL_3 connector sits 1 above the spit's origin, which is where a water
            // collector snaps.
            Connect(go, ConnectorType.CAMPFIRE_EXTENSION_LEVEL_3, new Vector3(0f, 1f, 0f), 0f, Layers.CONNECTOR_PANEL);
            return go;
        }

        // A collector on a spit, or on the ground (own type NONE), with its water drops.
        static GameObject Collector<T>(string id, string name, ConnectorType own, string position) where T : Constructing
        {
            // NONE builds a standalone 0.8 x 1 x 0.8 piece with mask 0 and canPlace true. Any
            // other type builds the collector as a campfire extension.
            GameObject go = own == ConnectorType.NONE
                ? Piece<T>(id, name, InteractiveObjectType.NONE, new Vector3(0.8f, 1f, 0.8f), new Vector3(0f, 0.5f, 0f), own, 0, true, "STRUCTURE")
                : Extension<T>(id, name, InteractiveObjectType.NONE, own);
            go.layer = Layers.CONSTRUCTIONS_SMALL;
            // Both branches end on the small constructions layer, but only the ground collector
            // snaps to terrain.
            if (own == ConnectorType.NONE) go.AddComponent<PlacementModifier_SnapToTerrain>();
            // The position argument names the field that gets the Container child:
            // "_attachedPosition" for the water collector and "_containerPosition" for the rain
            // collector.
            Scene.Wire(go.GetComponent<T>(), "_canInteract", true, position, Scene.Child(go, "Container").transform,
                "_collectingAudio", go.AddComponent<AudioSource>(), "_waterUI", Water(go));
            return GamePrefabs.Process(go);
        }

        static WaterUI Water(GameObject go)
        {
            // Hidden by its canvas until Show.
            GameObject ui = Scene.Child(go, "WaterUI");
            ui.AddComponent<Canvas>().enabled = false;
            // Builds the drop display shared by collectors and the plot: full and empty drop
            // images as templates, Full and Empty containers, and the canvas that the display
            // uses.
            return Scene.Add<WaterUI>(ui, "_fullDropPrefab", Widgets.Image(ui, "FullDrop"), "_emptyDropPrefab", Widgets.Image(ui, "EmptyDrop"),
                "_fullDropContainer", Scene.Child(ui, "Full").transform, "_emptyDropContainer", Scene.Child(ui, "Empty").transform, "_dropCanvas", ui.GetComponent<Canvas>());
        }

        static GameObject Plot()
        {
            // The plot's 2 x 0.3 x 2 body sits on the small constructions layer. It is
            // interactive, has a ghost and snaps to terrain.
            GameObject go = Body("FARMING_PLOT", new Vector3(2f, 0.3f, 2f), Layers.CONSTRUCTIONS_SMALL);
            go.AddComponent<PlacementModifier_SnapToTerrain>();
            Item<Farming_PLOT>(go, "Farming Plot", InteractiveObjectType.NONE, MaterialType.NONE, "_isInteractive", true, "_ghostObject", Ghost(go), "_canPlace", true);
            // Entry n holds the spots of a crop of n + 1 plants, on a 2 x 2 grid.
            var spots = new Transform[4];
            var positions = new PlantPosition[4];
            // Spot i is placed at (i % 2 - 0.5, 0.15, i / 2 - 0.5) using integer division: 0 gives
            // (-0.5, -0.5), 1 gives (0.5, -0.5), 2 gives (-0.5, 0.5) and 3 gives (0.5, 0.5), each
            // 0.15 up.
            for (int i = 0; i < 4; i++)
            {
                (spots[i] = Scene.Child(go, "Plant" + i).transform).localPosition = new Vector3(i % 2 - 0.5f, 0.15f, i / 2 - 0.5f);
                // spots[..(i + 1)] copies the first i + 1 spots. Spot i was set just before the
                // copy, so entry 2 holds spots 0 to 2 and none of them is null.
                positions[i] = new PlantPosition { Positions = spots[..(i + 1)] };
            }
            Scene.Wire(go.GetComponent<Plot>(), "_plantPositions", positions, "_waterUI", Water(go));
            return go;
        }

        static GameObject Propulsion()
        {
            // The paddle's 0.3 x 1 x 0.3 body is centred 0.5 up on the rafts layer.
            GameObject go = Body("RAFT_PADDLE", new Vector3(0.3f, 1f, 0.3f), Layers.CONSTRUCTIONS_RAFTS, new Vector3(0f, 0.5f, 0f));
            // The paddle faces the way the player looked when placing it from the raft: the player stands behind it, on the tile.
            Transform seat = Scene.Child(go, "OperatingPosition").transform;
            // The operating position is 0.9 up and 1 behind the paddle.
            seat.localPosition = new Vector3(0f, 0.9f, -1f);
            // The curve's keys (0, 1) and (1, 1) make it evaluate to 1 anywhere from 0 to 1.
            Scene.Add<VehicleMovement>(go, "_operatingPosition", seat,
                "_handle", Scene.Child(go, "Handle").transform, "_rudder", Scene.Child(go, "Rudder").transform, "_engineForce", 400f,
                "_powerCurve", new AnimationCurve { keys = new[] { new Keyframe(0f, 1f), new Keyframe(1f, 1f) } });
            // The paddle loads STRUCTURE_RAFT and snaps through the Foundations mask, the layer on
            // which raft tiles place their VEHICLE_MOTOR connector.
            Item<Constructing_VEHICLE>(go, "Raft Paddle", InteractiveObjectType.BUILDING_FOUNDATION_RAFT_MOTOR, MaterialType.WOOD, "_ghostObject", Ghost(go),
                "_connectorLayerMask", (LayerMask)Foundations, "_canInteract", true, "_actionDescription", "Paddle",
                "_structurePrefab", Resources.Load<GameObject>(P + "Building/STRUCTURE_RAFT"));
            // Its own VEHICLE_MOTOR connector matches the one each raft tile places behind itself.
            Scene.Add<Connector>(go, "_type", ConnectorType.VEHICLE_MOTOR, "_constructing", go.GetComponent<Constructing_VEHICLE>());
            return GamePrefabs.Process(go);
        }
    }
}
