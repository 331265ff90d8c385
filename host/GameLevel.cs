// Level 2, the game: the systems, the sky, the player, the world of 25 zones and the HUD.
using Prinelix;
using Prinelix.Crafting;
using Prinelix.Crafting.UI;
using Prinelix.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Assembles the playable level: Build calls the shared rigs in a fixed order, then adds the
    /// crafting setup, the tools and the new-game start. Later steps find objects made by earlier
    /// ones with FindObjectOfType, which returns null while no such object is active, so the order
    /// matters. For example, the crafter needs the Inventory and Pouch, and the developer spawner
    /// needs MouseLook. Each block creates its root, adds components with their fields given as
    /// name/value pairs, and activates the root last so the components wake with their fields
    /// already set.
    /// </summary>
    public static class GameLevel
    {
        public static void Build()
        {
            Widgets.EventSystem();
            // The player first: the world and the sound look for it when they wake.
            GameObject player = PlayerRig.Build();
            Rigs.Systems();
            Rigs.Sky();
            WeatherRig.Build();
            Rigs.Console();
            Menus.Canvas();
            WorldRig.Build();
            CreatureRig.Build();
            // GatherPrefabs.Rig edits the Skinner, EventItemProxies and LootContainerManager it
            // finds with FindObjectOfType, so it has to come after the rigs that put them in the
            // scene.
            GatherPrefabs.Rig();
            // Crafting takes the player so the crafter rides on the player's transform; it also
            // looks up the Inventory and Pouch the crafter stores into, so it cannot run before
            // the player rig.
            Crafting(player);
            FarmPrefabs.Rig();
            Tools();
            Start();
        }

        // The crafter at the player with its ghost and area projector, and the crafting menu with its recipe dialogue.
        static void Crafting(GameObject player)
        {
            // The ghost is a root object of its own, not a child of the crafter, so moving the
            // player does not carry it along; it gets a new material made from the shader named
            // Ghost.
            GameObject ghost = Scene.Create("Ghost");
            Scene.Add<Ghost>(ghost, "_material", new Material(Shader.Find("Ghost")), "_meshFilter", ghost.AddComponent<MeshFilter>(),
                "_meshRenderer", ghost.AddComponent<MeshRenderer>(), "_collider", ghost.AddComponent<BoxCollider>());
            GameObject go = Scene.Create("Crafter", player.transform);
            // The three highlight colours are set per kind of combination: green for crafting,
            // cyan for building and yellow for farming. Both storages are found with
            // FindObjectOfType, so they must already be active here.
            Scene.Add<Crafter>(go, "_ghost", ghost.GetComponent<Ghost>(), "_craftingAreaProjector", go.AddComponent<Projector>(),
                "_backpackStorage", Object.FindObjectOfType<Inventory>(), "_pouchStorage", Object.FindObjectOfType<Pouch>(),
                "_craftingHighlightColor", Color.green, "_buildingHighlightColor", Color.cyan, "_farmingHighlightColor", Color.yellow,
                "_buildConfirmationParticles", Scene.Child(go, "BuildParticles").AddComponent<ParticleSystem>());
            // Activated only after every field above is set, so Crafter wakes with the ghost, the
            // projector and the storages in place.
            go.SetActive(true);

            GameObject hud = Scene.Create("CraftingHUD");
            GameObject dialogue = Widgets.Panel(hud, "CraftingDialogue", active: false);
            GameObject materials = Widgets.Panel(dialogue, "Materials");
            // The dialogue view goes on hud before its presenter, and hud is activated only at the
            // end of this method, so views and presenters all wake together with the views already
            // wired.
            Scene.Add<CrafterDialogueView>(hud, "_craftingDialoguePanel", dialogue, "CombinationPrefab", CombinationButtonPrefab(),
                "CombinationMaterialPrefab", CombinationMaterialPrefab(), "CombinationMaterialsContainer", materials,
                "CombinationTitle", Widgets.TextAdapter(dialogue, "CombinationTitle"), "CombinationDescription", Widgets.TextAdapter(dialogue, "CombinationDescription"),
                "CombinationPreview", Widgets.Image(dialogue, "CombinationPreview").gameObject.AddComponent<ImageViewAdapter>(),
                "ScrollView", Scene.Child(dialogue, "ScrollView").AddComponent<ScrollRect>(),
                "CraftButton", Widgets.ButtonPresenter<TextButtonViewPresenter>(dialogue, "CraftButton", "CRAFT"),
                "CancelButton", Widgets.ButtonPresenter<TextButtonViewPresenter>(dialogue, "CancelButton", "CANCEL"));
            hud.AddComponent<CrafterDialoguePresenter>();
            GameObject menu = Widgets.Panel(hud, "CraftingMenu", active: false);
            GameObject tabs = Widgets.Panel(menu, "Tabs");
            GameObject building = Widgets.Panel(menu, "BuildingCombinations");
            // Each tab shows one group (the crafting recipes are the crafting group's); the building group is locked without
            // the hammer, the farming group without the hoe.
            GameObject buildingGroup = Widgets.Panel(building, "BuildingGroup"), raftGroup = Widgets.Panel(building, "RaftGroup"), farmingGroup = Widgets.Panel(building, "FarmingGroup");
            GameObject craftingGroup = Widgets.Panel(menu, "CraftingGroup");
            // The building tab's panel holds the building, raft and farming groups, while the
            // crafting group sits apart with its own slot container and scrollbar, filled from a
            // slot prefab of Category.NONE.
            var view = Scene.Add<CrafterView>(hud, "_craftingMenuPanel", menu,
                "CraftingCombinationScrollbar", Widgets.Scrollbar(craftingGroup, "CraftingScrollbar"), "BuildingCombinationScrollbar", Widgets.Scrollbar(building, "BuildingScrollbar"),
                "CombinationSlotPrefab", Slot(Engine.CreatePrefab("CombinationSlot"), Category.NONE), "CombinationSlotContainer", Widgets.Panel(craftingGroup, "CraftingCombinations"),
                "CraftingGroupGameObject", craftingGroup, "BuildingGroupGameObject", buildingGroup,
                "RaftGroupGameObject", raftGroup, "FarmingGroupGameObject", farmingGroup,
                "MedicalGroupGameObject", Widgets.Panel(menu, "MedicalGroup"),
                "BuildingCombinationsGroup", buildingGroup.AddComponent<CanvasGroup>(), "FarmingCombinationsGroup", farmingGroup.AddComponent<CanvasGroup>(),
                "CraftingTabButton", Widgets.ButtonPresenter<ButtonViewPresenter>(tabs, "CraftingTab", "CRAFTING"),
                "BuildingTabButton", Widgets.ButtonPresenter<ButtonViewPresenter>(tabs, "BuildingTab", "BUILDING"),
                "RaftTabButton", Widgets.ButtonPresenter<ButtonViewPresenter>(tabs, "RaftTab", "RAFT"),
                "FarmingTabButton", Widgets.ButtonPresenter<ButtonViewPresenter>(tabs, "FarmingTab", "FARMING"),
                "MedicalTabButton", Widgets.ButtonPresenter<ButtonViewPresenter>(tabs, "MedicalTab", "MEDICAL"),
                "NavigateLeftButton", Widgets.ButtonPresenter<ButtonViewPresenter>(menu, "NavigateLeft", "<"),
                "NavigateRightButton", Widgets.ButtonPresenter<ButtonViewPresenter>(menu, "NavigateRight", ">"),
                "CloseButton", Widgets.ButtonPresenter<TextButtonViewPresenter>(menu, "CloseButton", "CLOSE"));
            // Pairs of strings: the first is the prefix of a CrafterView field, completed with
            // CategoryButton, and the second is the name of a Category member. For example, the
            // pair Foundation, FOUNDATION makes a slot under buildingGroup with
            // Category.FOUNDATION and stores it in FoundationCategoryButton.
            var categories = new[] { "Foundation", "FOUNDATION", "Floor", "FLOOR", "WedgeFoundation", "WEDGE_FOUNDATION", "WedgeFloor", "WEDGE_FLOOR",
                "Wall", "WALL", "Windows", "WINDOW", "Arches", "ARCH", "Door", "DOOR", "Step", "STEPS", "RaftBases", "RAFT",
                "RaftFloors", "RAFT_FLOORS", "RaftPropulsion", "RAFT_PROPULSION", "FarmingPlot", "FARMING_PLOT" };
            for (int i = 0; i < categories.Length; i += 2)
            {
                // The group is chosen by prefix: RaftBases, RaftFloors and RaftPropulsion go to
                // the raft group, FarmingPlot goes to the farming group, and the other nine go to
                // the building group.
                GameObject group = categories[i].StartsWith("Raft") ? raftGroup : categories[i].StartsWith("Farming") ? farmingGroup : buildingGroup;
                // Enum.Parse throws ArgumentException when the second string names no Category
                // member, so each pair must match the enum exactly, case included.
                GameObject slot = Slot(Scene.Child(group, categories[i]), (Category)System.Enum.Parse(typeof(Category), categories[i + 1]));
                Scene.Wire(view, categories[i] + "CategoryButton", slot.GetComponent<CombinationUISlot>());
            }
            hud.AddComponent<CrafterPresenter>();
            hud.SetActive(true);
        }

        /// <summary>
        /// Turns go into a combination slot in place: a button with no text named after go, a Name
        /// label inside that button, a Preview image beside it, and the CombinationUISlot that ties
        /// them to the category.
        /// </summary>
        static GameObject Slot(GameObject go, Category category)
        {
            // The name on the button, so that a click finds the slot by its recipe's name.
            var button = Widgets.ButtonPresenter<ButtonViewPresenter>(go, go.name + "Button", "");
            Scene.Add<CombinationUISlot>(go, "_category", category, "_nameLabel", Widgets.TextAdapter(button.gameObject, "Name"),
                "_previewImage", Widgets.Image(go, "Preview").gameObject.AddComponent<ImageViewAdapter>(), "_button", button);
            return go;
        }

        static GameObject CombinationButtonPrefab()
        {
            // A recipe entry of the crafting dialogue: its name text, a clickable button with no
            // text, and a Materials panel to hold the material lines.
            GameObject go = Engine.CreatePrefab("Combination");
            Scene.Add<CombinationButton>(go, "Name", Widgets.TextAdapter(go, "Name"),
                "Button", Widgets.ButtonPresenter<ButtonViewPresenter>(go, "CombinationButton", ""), "MaterialContainer", Widgets.Panel(go, "Materials"));
            return go;
        }

        static GameObject CombinationMaterialPrefab()
        {
            // One material line of a recipe: its name, its quantity, the material's preview and a
            // separate image for the quantity.
            GameObject go = Engine.CreatePrefab("CombinationMaterial");
            Scene.Add<CombinationMaterial>(go, "Name", Widgets.TextAdapter(go, "Name"), "Quantity", Widgets.TextAdapter(go, "Quantity"),
                "PreviewImage", Widgets.Image(go, "Preview").gameObject.AddComponent<ImageViewAdapter>(),
                "QuantityImage", Widgets.Image(go, "QuantityImage").gameObject.AddComponent<ImageViewAdapter>());
            return go;
        }

        // The label maker's dialogue and the testing console (Slash) with its prefab list, spawning at the camera.
        static void Tools()
        {
            GameObject go = Scene.Create("Labelmaker");
            GameObject dialogue = Widgets.Panel(go, "LabelMakerDialogue", active: false);
            // The dialogue starts hidden and its scale tween runs for 0.3 seconds; OK and Cancel
            // here are plain Buttons, not button presenters.
            Scene.Add<Labelmaker>(go, "_labelMakerGameObject", dialogue, "_input", Widgets.InputField(dialogue, "LabelInput"),
                "_tweenScale", Scene.Add<uTools.uTweenScale>(dialogue, "duration", 0.3f),
                "_okButton", Widgets.Button(dialogue, "LabelOkButton", "OK"), "_cancelButton", Widgets.Button(dialogue, "LabelCancelButton", "CANCEL"));
            go.SetActive(true);

            // FindObjectOfType must find an active MouseLook, or reading gameObject from the null
            // result throws; the spawner is added to that same object.
            Object.FindObjectOfType<MouseLook>().gameObject.AddComponent<DeveloperToolSpawner>();
            // The list element prefab pairs a Button with a Label text on one root, and the
            // console gets its PrefabListElement component as the prefab.
            GameObject element = Engine.CreatePrefab("PrefabListElement");
            Button elementButton = element.AddComponent<Button>();
            Scene.Add<Prinelix.Developer.PrefabListElement>(element, "Text", Widgets.Text(element, "Label"), "Button", elementButton);
            go = Scene.Create("TestingConsole");
            GameObject canvas = Widgets.Panel(go, "DeveloperUICanvas", active: false);
            GameObject panel = Widgets.Panel(canvas, "TestingConsolePanel", active: false);
            // The developer canvas and the console panel both start hidden; TestingConsole is
            // added after its view presenter, and then the root is activated so both wake wired.
            Scene.Add<Prinelix.Developer.TestingConsoleViewPresenter>(go, "_developerUICanvas", canvas, "_testingConsolePanel", panel,
                "FlyModeButton", Widgets.ButtonPresenter<TextButtonViewPresenter>(panel, "FlyModeButton", "FLY MODE ON"),
                "CreatePrefabButton", Widgets.ButtonPresenter<TextButtonViewPresenter>(panel, "CreatePrefabButton", "CREATE PREFAB"),
                "PrefabListElementPrefab", element.GetComponent<Prinelix.Developer.PrefabListElement>(), "PrefabListContainer", Widgets.Panel(panel, "PrefabList"));
            go.AddComponent<Prinelix.Developer.TestingConsole>();
            go.SetActive(true);
        }

        // The start of a new game: the life raft under the player and the starting items in the inventory.
        static void Start()
        {
            GameObject go = Scene.Create("InitializeScene");
            // The raft prefab is loaded from Resources by the LifeRaft path; Resources.Load gives
            // null when no asset sits at that path.
            Scene.Add<InitializeScene>(go, "_raftPrefab", Resources.Load<GameObject>(GamePrefabs.LifeRaft));
            Scene.Add<InitializeStartingObjects>(go, "_startingPrefabs", new[] { Starting(GamePrefabs.Lighter), Starting(GamePrefabs.FlareGun) });
            go.SetActive(true);
        }

        static InitializeStartingObjects.StartingPrefabs Starting(string path)
        {
            // Every starting item gets the same position, (60, 1, -60), with Pickup set to true;
            // only the prefab differs between the lighter and the flare gun.
            return new InitializeStartingObjects.StartingPrefabs { Prefab = Resources.Load<GameObject>(path), Position = new Vector3(60f, 1f, -60f), Pickup = true };
        }
    }
}
