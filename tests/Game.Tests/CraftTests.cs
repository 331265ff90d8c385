/*
 * Drives a new game through scripted input and direct prefab placement to check crafting and
 * building: which recipes the materials at hand unlock, which tool each tab's slots need, where
 * pieces snap, how the hammer damages them, when pieces refuse to go because others rest on them,
 * and how rafts are boarded and moved. Helpers open the testing console to spawn items, place
 * pieces straight from resources with an optional connector to snap to, and read the crafter's
 * list and the notifications. Every test starts its own game, so none depends on state left by
 * another.
 */
using System.Linq;
using Host;
using Prinelix.Crafting;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class CraftTests
    {
        /// <summary>
        /// Resource path prefix for every prefab loaded by Piece and the connector test; names such
        /// as "Building/WALL" are appended to it.
        /// </summary>
        const string P = "Prefabs/StrandedObjects/";

        /// <summary>
        /// Each name is clicked in the testing console and then created, so several copies of one
        /// item are spawned by repeating its name; the first Slash opens the console and the last
        /// closes it, so input goes back to the game.
        /// </summary>
        static void Spawn(params string[] prefabs)
        {
            Play.Do("press Slash");
            foreach (string prefab in prefabs) Play.Do("click " + prefab, "click CreatePrefabButton");
            Play.Do("press Slash");
        }

        static string[] Available()
        {
            // Names of the combinations the single Crafter in the scene currently lists as
            // available; if there is no Crafter, FindObjectOfType returns null and the call
            // throws.
            return Object.FindObjectOfType<Crafter>().AvailableCombinations.Select(c => c.Name).ToArray();
        }

        static bool Told(string text)
        {
            // True once any notification's text matches exactly, so a message shown earlier in the
            // same game still counts.
            return NotificationSystem.Instance.Notifications.Any(n => n.Text == text);
        }

        /// <summary>
        /// Loads and places a piece: a snapped piece takes the connector's rotation and yaw is then
        /// ignored; a free piece is turned yaw degrees about the vertical axis.
        /// </summary>
        static T Piece<T>(string prefab, Vector3 position, Connector snapTo = null, float yaw = 0f) where T : Constructing
        {
            // snapTo goes through Unity's object truth test, so a null or destroyed connector
            // counts as no connector.
            T piece = Object.Instantiate(Resources.Load<GameObject>(P + prefab), position, snapTo ? snapTo.transform.rotation : Quaternion.Euler(0f, yaw, 0f)).GetComponent<T>();
            // The connector is set before Place is called, so Place runs with it already in place.
            piece.SnappedConnector = snapTo;
            piece.Place();
            return piece;
        }

        static Connector ConnectorOf(Constructing piece, ConnectorType type)
        {
            // First throws if the piece has no connector of that type.
            return piece.MyConnectors.First(c => c.Type == type);
        }

        // A new game with the hammer in hand and a foundation ahead of the player at that z, with walls on two of its edges.
        static Construction_FOUNDATION NewGameWithTwoWalls(float z)
        {
            Play.NewGame();
            Play.Spawn<ConstructionObject_HAMMER>("CRUDE_HAMMER");
            var foundation = Piece<Construction_FOUNDATION>("Building/FOUNDATION", new Vector3(60f, -1f, z));
            // ToList takes the first two WALL edges up front, so MyConnectors is not being
            // enumerated while walls are snapped onto it.
            foreach (Connector edge in foundation.MyConnectors.Where(c => c.Type == ConnectorType.WALL).Take(2).ToList())
                Piece<Construction_PANEL>("Building/WALL", edge.transform.position, edge);
            return foundation;
        }

        [Fact]
        public void Materials_at_hand_cover_the_recipes_by_type_and_count_and_crafting_takes_them()
        {
            Play.NewGame("wait 1");
            Spawn("STICK", "STONE", "LASHING");
            Play.Do("press Crafting", "wait 0.5");
            // A stick, a stone and a lashing are enough for the Crude Hammer but not for the Hand
            // Drill.
            Assert.Contains("Crude Hammer", Available());
            Assert.DoesNotContain("Hand Drill", Available());

            // Holding UseItem after CRAFT places the result; afterwards a hammer exists and no
            // crafting stick is left in the scene, so the materials were used up.
            Play.Do("click Crude Hammer", "click CRAFT", "wait 0.5", "hold UseItem 0.2", "wait 0.5");
            Assert.NotNull(Object.FindObjectOfType<ConstructionObject_HAMMER>());
            Assert.DoesNotContain(Object.FindObjectsOfType<InteractiveObject>(), o => o.CType.IType == InteractiveObjectType.CRAFTING_STICK);
        }

        // Each tab shows its own group of slots (the crafting recipes only on their tab): the building group needs the hammer, the
        // farming group the hoe, the raft group nothing.
        [Fact]
        public void The_building_slots_need_the_hammer_the_farming_plot_the_hoe_and_the_raft_slots_nothing()
        {
            Play.NewGame();
            var dialogue = Object.FindObjectOfType<Prinelix.Crafting.UI.CrafterDialogueView>();
            GameObject panel = Scene.Get<GameObject>(dialogue, "_craftingDialoguePanel");
            // Opens a slot on a tab and returns the recipe title shown, or null when the crafting
            // dialogue panel stays shut; CANCEL closes the dialogue so the next call starts again
            // from the tabs.
            System.Func<string, string, string> open = (tab, slot) =>
            {
                Play.Do("click " + tab, "click " + slot);
                string title = panel.activeSelf ? dialogue.CombinationTitle.Text : null;
                Play.Do("click CANCEL");
                return title;
            };
            Play.Do("press Crafting");
            // No hammer yet, so the foundation slot does not open.
            Assert.Null(open("BuildingTab", "FoundationButton"));
            Assert.Equal("Raft", open("RaftTab", "RaftBasesButton"));
            // On the raft tab the recipe slot container is hidden, since the crafting recipes show
            // only on their own tab.
            Assert.False(Object.FindObjectOfType<Prinelix.Crafting.UI.CrafterView>().CombinationSlotContainer.activeInHierarchy);
            Assert.Null(open("FarmingTab", "FarmingPlotButton"));
            Play.Do("click CLOSE");
            // The hoe is spawned into the game, after which the crafting view is reopened and the
            // plot slot opens.
            Play.Spawn<Constructable_HOE>("CRUDE_HOE");
            Play.Do("press Crafting");
            Assert.Equal("Farming Plot", open("FarmingTab", "FarmingPlotButton"));
        }

        // A foundation snapped to the side of another lies under that one's connector: the hammer hits the foundation looked at.
        [Fact]
        public void The_hammer_hits_the_foundation_looked_at_not_the_one_whose_connector_lies_on_it()
        {
            Play.NewGame();
            Play.Spawn<ConstructionObject_HAMMER>("CRUDE_HAMMER");
            // The second foundation snaps to the first one's FOUNDATION side, so looking down over
            // both aims at the second.
            var first = Piece<Construction_FOUNDATION>("Building/FOUNDATION", new Vector3(60f, 1f, -63f));
            Connector side = ConnectorOf(first, ConnectorType.FOUNDATION);
            var second = Piece<Construction_FOUNDATION>("Building/FOUNDATION", side.transform.position, side);
            // One hammer hit takes 25 off the piece looked at, 100 to 75, and leaves the other
            // whole.
            Play.Do("wait 1", "axis Mouse Y -1", "wait 0.3", "axis Mouse Y 0", "press UseItem", "wait 1.5");
            Assert.Equal(75f, second.HealthPoints);
            Assert.Equal(100f, first.HealthPoints);
        }

        // A foundation with two walls ahead of the player carries a floor: crafted with the hammer, it snaps one unit above the foundation.
        [Fact]
        public void A_floor_snaps_above_a_foundation_with_two_walls_and_is_placed()
        {
            var foundation = NewGameWithTwoWalls(-56f);
            Spawn("Palm Log", "Palm Log", "LASHING");
            // Two palm logs and a lashing are the floor's materials here; holding UseItem after
            // CRAFT places the crafted floor.
            Play.Do("press Crafting", "click BuildingTab", "click FloorButton", "click CRAFT", "wait 0.5", "hold UseItem 0.2", "wait 0.5");
            var floor = Object.FindObjectOfType<Construction_FLOOR>();
            Assert.True(floor && floor.gameObject.activeSelf);
            // Exactly 3 up along y with no sideways shift, and joined to the foundation's
            // structure.
            Assert.Equal(foundation.transform.position + new Vector3(0f, 3f, 0f), floor.transform.position);
            Assert.Same(foundation.Structure, floor.Structure);
        }

        // The walls under a floor do not hold it up: with nothing on it the hammer takes it down, with a wall on it it refuses.
        [Fact]
        public void A_floor_on_walls_is_damaged_by_the_hammer_until_a_wall_stands_on_it()
        {
            var foundation = NewGameWithTwoWalls(-57f);
            Connector above = ConnectorOf(foundation, ConnectorType.FLOOR);
            // Snapped to the foundation's FLOOR connector, the floor rests on the two walls put up
            // by NewGameWithTwoWalls.
            var floor = Piece<Construction_FLOOR>("Building/FLOOR", above.transform.position, above);
            // A small downward look, -0.25 for 0.02 s, aims the hammer at the floor; the hit takes
            // it from 100 to 75.
            Play.Do("wait 1", "axis Mouse Y -0.25", "wait 0.02", "axis Mouse Y 0", "press UseItem", "wait 1.5");
            Assert.Equal(75f, floor.HealthPoints);

            Connector edge = floor.MyConnectors.First(c => c.Type == ConnectorType.WALL);
            // A wall on the floor's first WALL edge now rests on it, so the next hit is refused
            // with a notification and health stays at 75.
            Piece<Construction_PANEL>("Building/WALL", edge.transform.position, edge);
            Play.Do("press UseItem", "wait 1.5");
            Assert.True(Told("I can't destroy this. It supports building's above it.") && floor.HealthPoints == 75f);
        }

        // With the hammer, dive to the sea floor, lay a foundation, snap a wall to its edge, and fail to take the foundation down.
        [Fact]
        public void A_wall_snaps_to_the_foundation_which_then_refuses_to_be_destroyed()
        {
            Play.NewGame("wait 1");
            Play.Do("wait 2");
            Spawn("CRUDE_HAMMER");
            // Picks up the spawned hammer, looks down and swims forward for 8 s before crafting.
            Play.Do("wait 0.5", "press Pickup", "wait 0.5", "axis Mouse Y -1", "wait 0.1", "axis Mouse Y 0", "axis Vertical 1", "wait 8", "axis Vertical 0");
            Spawn("Palm Log", "Palm Log", "LASHING");
            Play.Do("press Crafting", "click BuildingTab", "click FoundationButton", "click CRAFT", "wait 0.5", "hold UseItem 0.2", "wait 0.5");
            var foundation = Object.FindObjectOfType<Construction_FOUNDATION>();
            Spawn("STICK", "STICK", "STICK", "STICK", "PALM_FROND", "PALM_FROND", "LASHING");
            // A short look down, -1 for 0.065 s, aims the wall placement at the foundation's edge.
            Play.Do("axis Mouse Y -1", "wait 0.065", "axis Mouse Y 0", "press Crafting", "click BuildingTab", "click WallButton", "click CRAFT", "wait 0.5", "hold UseItem 0.2", "wait 0.5");
            var wall = Object.FindObjectOfType<Construction_PANEL>();
            // The wall lies 1.5 back from the foundation's origin on z, to within 0.01.
            Assert.True(Vector3.Distance(foundation.transform.position + new Vector3(0f, 0f, -1.5f), wall.transform.position) < 0.01f);
            Assert.Same(foundation.Structure, wall.Structure);

            // Looks up, moves forward and looks down again so the hammer faces the foundation; the
            // wall on it makes it refuse, and the foundation still exists afterwards.
            Play.Do("axis Mouse Y 1", "wait 0.17", "axis Mouse Y 0", "axis Vertical 1", "wait 1.5", "axis Mouse Y -1", "wait 0.3", "axis Mouse Y 0", "wait 1", "axis Vertical 0", "press UseItem", "wait 1.5");
            Assert.True(Told("I can't destroy this. It supports building's above it.") && foundation);
        }

        [Fact]
        public void Holding_pickup_on_the_life_raft_boards_it_the_axis_paddles_it_and_holding_again_leaves()
        {
            Play.NewGame("wait 1");
            var raft = Object.FindObjectOfType<InteractiveObject_LIFERAFT>();
            Vector3 start = raft.transform.position;
            // Looking down at the life raft and holding Pickup for a second makes it the player's
            // Vehicle.
            Play.Do("axis Mouse Y -1", "wait 0.3", "axis Mouse Y 0", "hold Pickup 1");
            Assert.Same(raft, PlayerMovement.Instance.Vehicle);
            Play.Do("axis Vertical 1", "wait 3", "axis Vertical 0", "wait 1");
            // Three seconds of forward axis must carry the raft more than 1 along z, with the
            // player held at its operating position.
            Assert.True(raft.transform.position.z > start.z + 1f);
            Assert.Equal(raft.Vehicle.OperatingPosition.position, PlayerMovement.Instance.transform.position);
            Play.Do("hold Pickup 1", "wait 2");
            Assert.Null(PlayerMovement.Instance.Vehicle);
            // After leaving, the player stands between 1 and 1.2 above the raft's origin.
            Assert.InRange(PlayerMovement.Instance.transform.position.y - raft.transform.position.y, 1f, 1.2f);
        }

        // A raft tile ahead of the life raft, turned round so that the paddle is on its far side: the player walks onto the tile, holds
        // Pickup on the paddle to board, rows the whole raft, and holds it again to leave, standing on the tile.
        [Fact]
        public void Holding_pickup_on_the_paddle_of_a_built_raft_boards_it_the_axis_rows_it_and_holding_again_leaves()
        {
            Play.NewGame("wait 1");
            // Turned 180 degrees so its VEHICLE_MOTOR connector, where the paddle goes, is on the
            // far side from the player.
            var raft = Piece<Construction_RAFT>("Building/RAFT", new Vector3(60f, 0.7f, -57.9f), yaw: 180f);
            Connector stern = ConnectorOf(raft, ConnectorType.VEHICLE_MOTOR);
            var paddle = Piece<Constructing_VEHICLE>("Building/RAFT_PADDLE", stern.transform.position, stern);
            Transform structure = raft.Structure.transform;
            // Walks forward 0.8 s onto the tile, looks down and holds Pickup on the paddle.
            Play.Do("wait 2", "axis Vertical 1", "wait 0.8", "axis Vertical 0", "axis Mouse Y -1", "wait 0.1", "axis Mouse Y 0", "hold Pickup 1");
            Assert.Same(paddle, PlayerMovement.Instance.Vehicle);
            // The start is read from the raft's structure, since rowing moves the whole structure
            // and the paddle must still be parented to it afterwards.
            Vector3 start = structure.position;
            Play.Do("axis Vertical 1", "wait 2", "axis Vertical 0", "hold Pickup 1", "wait 1");
            Assert.Null(PlayerMovement.Instance.Vehicle);
            Assert.True(Vector3.Distance(structure.position, start) > 0.5f && paddle.transform.parent == structure);
            // Leaving puts the player 0.8 to 1 above the tile's origin, so they stand on it.
            Assert.InRange(PlayerMovement.Instance.transform.position.y - raft.transform.position.y, 0.8f, 1f);
        }

        [Fact]
        public void A_connector_takes_a_free_connector_of_its_type_within_its_tier()
        {
            // Only Play.Start is called, and the two foundations are instantiated without Place, a
            // at the origin and b 10 away on x, so ConnectTo is checked on its own.
            Play.Start();
            var a = Object.Instantiate(Resources.Load<GameObject>(P + "Building/FOUNDATION")).GetComponent<Construction_FOUNDATION>();
            var b = Object.Instantiate(Resources.Load<GameObject>(P + "Building/FOUNDATION"), new Vector3(10f, 0f, 0f), Quaternion.identity).GetComponent<Construction_FOUNDATION>();
            // own is the Connector on a's root object; side is b's FOUNDATION connector.
            Connector own = a.GetComponent<Connector>(), side = ConnectorOf(b, ConnectorType.FOUNDATION);
            var placement = new Placement { Position = Vector3.zero, Rotation = Quaternion.identity };
            // A WALL connector is the wrong type and is refused.
            Assert.False(own.ConnectTo(ConnectorOf(b, ConnectorType.WALL), placement));
            Assert.True(own.ConnectTo(side, placement));
            // A match writes the target connector's position into the placement.
            Assert.Equal(side.transform.position, placement.Position);
            // A connector marked invalid is refused; it is set back before the next check so only
            // the tier differs.
            side.IsValid = false;
            Assert.False(own.ConnectTo(side, placement));
            side.IsValid = true;
            // Capping own's maximum tier at DRIFTWOOD makes the same valid FOUNDATION side
            // refused, so b's foundation lies outside that tier.
            Scene.Wire(own, "_maximumTier", MaterialType.DRIFTWOOD);
            Assert.False(own.ConnectTo(side, placement));
        }

        // Each recipe names a listed prefab that the crafter can place: it wakes without errors and its BaseObject is an ICraftable.
        [Fact]
        public void Every_recipe_names_a_listed_prefab_that_wakes_as_a_craftable()
        {
            Play.NewGame("wait 1");
            var errors = new System.Collections.Generic.List<string>();
            // Collects every logged error, assert and exception; plain logs and warnings are
            // ignored.
            Application.LogCallback log = (text, trace, type) => { if (type != LogType.Log && type != LogType.Warning) errors.Add(text); };
            Application.logMessageReceived += log;
            foreach (ConstructionCombination c in CraftingCombinations.CraftingCombos.Concat(CraftingCombinations.BuildingCombinations))
            {
                // The prefab must be one of the serializer's prefab references, compared by object
                // identity.
                Assert.Contains(Prinelix.Serialization.Prefabs.PrefabReferences, r => r.GameObject == c.Prefab);
                // Instantiating wakes the prefab; the recipe's name is the failure message.
                Assert.True(Object.Instantiate(c.Prefab).GetComponent<BaseObject>() is ICraftable, c.Name);
            }
            // Lets time pass so errors raised after Awake, in Start or the first Update, are also
            // caught before the handler is removed.
            Play.Do("wait 0.1");
            Application.logMessageReceived -= log;
            Assert.Empty(errors);
        }

        // Pieces placed where the crafter would put them: a piece that others rest on refuses, and goes once they are gone.
        [Fact]
        public void Pieces_that_others_rest_on_refuse_to_be_destroyed_until_those_are_gone()
        {
            Play.NewGame("wait 1");
            var foundation = Piece<Construction_FOUNDATION>("Building/FOUNDATION", new Vector3(0f, -50f, 0f));
            Connector edge = ConnectorOf(foundation, ConnectorType.WALL);
            var arch = Piece<Construction_ARCH>("Building/ARCH", edge.transform.position, edge);
            Connector doorway = Scene.Get<Connector>(arch, "_doorConnector");
            Piece<Construction_DOOR>("Building/DOOR", doorway.transform.position, doorway);
            // The arch takes the foundation's WALL edge and the door takes the arch's private
            // _doorConnector, so both connectors are no longer valid.
            Assert.False(edge.IsValid || doorway.IsValid);

            // Damage of 1000 is refused for a piece carrying a door, and the arch still exists;
            // the foundation under the arch refuses in the same way.
            arch.Damage(1000f);
            Assert.True(Told("I can't destroy this. It supports a door.") && arch);
            foundation.Damage(1000f);
            Assert.True(Told("I can't destroy this. It supports building's above it.") && foundation);

            // A raft with a RAFT_FLOOR tile snapped on gives the third refusal message.
            var raft = Piece<Construction_RAFT>("Building/RAFT", new Vector3(20f, 0f, 0f));
            Connector deck = ConnectorOf(raft, ConnectorType.RAFT_FLOOR);
            var floor = Piece<Construction_RAFT>("Building/RAFT_FLOOR", deck.transform.position, deck);
            raft.Damage(1000f);
            Assert.True(Told("I can't destroy this. It supports other buildings.") && raft);
            // Kept before the raft goes, to check that its structure is destroyed with it.
            Construction_STRUCTURE structure = raft.Structure;
            floor.Damage(1000f);
            // Unity destroys objects at the end of the frame, so a short wait lets the floor go
            // before the raft is hit again.
            Play.Do("wait 0.1");
            raft.Damage(1000f);
            Play.Do("wait 0.1");
            // Both compare false once destroyed, through Unity's object truth test.
            Assert.False(raft || structure);
        }
    }
}
