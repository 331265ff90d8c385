/*
 * Drives a fresh game through simulated player input and checks the results on held items, the
 * inventory, tools, weapons and dragging. Each test starts its own game through Play, then spawns
 * prefabs with the testing console, sends key, axis and wait commands, and reads state through
 * Hands, Bag and private fields fetched with Scene.Get. Timing rests on the waits in the command
 * strings, so a change to movement speed, durations or key bindings can make these checks fail
 * without any change to the item code.
 */
using System.Linq;
using Host;
using Prinelix.Crafting;
using Prinelix;
using Prinelix.Crafting.UI;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class ItemTests
    {
        /// <summary>
        /// The item the player currently holds; tests use it to see whether a tap, a slot key or a
        /// throw moved something into or out of the hands.
        /// </summary>
        static Holder Hands => FISingleton<Holder>.Instance;
        /// <summary>
        /// Takes the first Inventory found in the scene, which assumes a game has exactly one.
        /// </summary>
        static Inventory Bag => Object.FindObjectOfType<Inventory>();

        // A new game, the player a step back from the raft's middle, so that a spear or an arrow from the console falls on the raft.
        static void NewGameAStepBack()
        {
            Play.NewGame();
            // Walks backward for 0.3 s, then waits 0.5 s so the player has stopped before anything
            // is spawned in front.
            Play.Do("axis Vertical -1", "wait 0.3", "axis Vertical 0", "wait 0.5");
        }

        // An action's key held down through the commands; check runs before it is let go.
        static void With(string held, System.Action check, params string[] commands)
        {
            KeyCode key = CInput.GetPrimaryKeyCode(held).Value;
            // The key goes down before the commands, so it stays held through every wait in them.
            Input.SetKey(key, true);
            Play.Do(commands);
            // The check runs while the key is still down, because held-only effects such as a lit
            // lighter or a flashlight end when it is let go.
            check();
            Input.SetKey(key, false);
            // The short wait lets the release be processed, so the next step starts with the key
            // up.
            Play.Do("wait 0.1");
        }

        /// <summary>
        /// The item's private _light field, the light that its use switches on and off.
        /// </summary>
        static Light Light(Component item) => Scene.Get<Light>(item, "_light");

        [Fact]
        public void Looking_at_an_item_selects_it_a_held_Pickup_runs_its_action_and_a_tap_picks_it_up()
        {
            Play.NewGame();
            var lantern = Play.Spawn<InteractiveObject_LANTERN>("Lantern", false);
            // Spawned without a pickup, the lantern sits in front of the player, so the view rests
            // on it and selects it.
            Assert.True(Scene.Get<bool>(lantern.Selecting, "_isSelected"));
            Assert.Equal("Lantern", lantern.Selecting.DisplayName);
            bool lit = Scene.Get<Light>(lantern, "_light").enabled;
            // Compared against the state before the hold, so the check passes whichever way the
            // lantern started.
            Play.Do("hold Pickup 0.5", "wait 0.1");
            Assert.NotEqual(lit, Scene.Get<Light>(lantern, "_light").enabled);
            Assert.False(lantern.IsPickedUp);
            Play.Do("press Pickup", "wait 0.5");
            Assert.Same(lantern, Hands.CurrentObject);
        }

        [Fact]
        public void A_picked_up_item_goes_to_the_hands_FreeHands_stores_it_and_DropItem_lets_it_fall_free()
        {
            Play.NewGame();
            var compass = Play.Spawn<InteractiveObject_COMPASS>("Compass");
            Assert.Same(compass, Hands.CurrentObject);
            // A held item's rigidbody is kinematic; the drop below must turn that off so the item
            // can fall.
            Assert.True(compass.rigidbody.isKinematic);
            Play.Do("press FreeHands", "wait 0.1");
            Assert.Null(Hands.CurrentObject);
            Assert.True(Bag.Has(compass));
            // Alpha3 brings the compass back to the hands from the bag, and DropItem then releases
            // it.
            Play.Do("press Alpha3", "wait 0.1", "press DropItem", "wait 0.1");
            Assert.Null(Hands.CurrentObject);
            Assert.False(Bag.Has(compass) || compass.IsPickedUp || compass.rigidbody.isKinematic);
            // It falls out of the player's hands and comes to rest on the raft.
            Play.Do("wait 1");
            // Exactly zero velocity means physics has brought the compass to rest; y below 1 means
            // it landed on the raft rather than staying at hand height.
            Assert.True(compass.transform.position.y < 1f && compass.rigidbody.velocity == Vector3.zero);
        }

        [Fact]
        public void The_inventory_stacks_by_type_shows_counts_and_tooltips_selects_by_number_key_and_refuses_when_full()
        {
            Play.NewGame();
            var storage = (IStorage<IPickupable>)Bag;
            // 25 arrows and 101 flares are pushed straight into storage, so the counts below show
            // the per-type stack limits of 24 and 100 splitting off a second slot.
            for (int i = 0; i < 25; i++) storage.Push(Object.Instantiate(Resources.Load<GameObject>("Prefabs/StrandedObjects/Tools/ARROW")).GetComponent<Interacting_ARROW>());
            for (int i = 0; i < 101; i++) storage.Push(Object.Instantiate(Resources.Load<GameObject>("Prefabs/StrandedObjects/Tools/FLARE")).GetComponent<InteractiveObject_FLARE>());
            // Lighter, flare gun, 24 + 1 arrows, 100 + 1 flares.
            Assert.Equal(new[] { 1, 1, 24, 1, 100, 1 }, Bag.SlotData.Take(6).Select(s => s.Objects.Count));

            Play.Do("press Inventory", "wait 0.1", "click NavigateRight", "wait 0.1");
            // The label is found by the view's GameObject name after one step right in the open
            // inventory.
            Assert.Equal("2/24", Object.FindObjectsOfType<InventorySlotView>().First(v => v.name == "InventorySlot2").QuantityLabel.Text);
            Assert.Equal("Arrow", Object.FindObjectOfType<InventoryTooltipView>().NameLabel.Text);
            Play.Do("press Inventory", "wait 0.1", "press Alpha2", "wait 0.1");
            // The number key takes the flare gun from its slot into the hands.
            Assert.IsType<InteractiveObject_FLAREGUN>(Hands.CurrentObject);

            string[] others = { "Flashlight", "Lantern", "Torch", "Compass", "Crude Axe", "Crude Spear", "Bow", "Banana", "Water Bottle", "Raw Meat" };
            foreach (string name in others) Play.Spawn<InteractiveObject>(name);
            // Fifteen occupied slots; with these the bag refuses the next item.
            Assert.Equal(15, Bag.SlotData.Count(s => s.Objects.Count > 0));
            var last = Play.Spawn<InteractiveObject>("Label Maker");
            // The refused label maker stays in the world instead of going to the hands.
            Assert.False(last.IsPickedUp);
            Play.Do("press FreeHands", "wait 0.1");
            // FreeHands has no free slot to store the flare gun in, so it stays held.
            Assert.IsType<InteractiveObject_FLAREGUN>(Hands.CurrentObject);
        }
    
        [Fact]
        public void Each_hit_of_the_axe_damages_the_target_and_costs_a_durability_point_and_the_last_breaks_it_into_pieces()
        {
            Play.NewGame();
            var axe = Play.Spawn<InteractiveObject>("Crude Axe");
            var crate = Play.Spawn<InteractiveObject_CONTAINER>("Crate", false);
            int pieces = Object.FindObjectsOfType<InteractiveObject_PALM_LOG>().Length;
            Play.Do("press UseItem", "wait 1");
            // One hit takes the crate to 90 points and the axe to 2 durability, so the two hits
            // that follow use up the axe.
            Assert.Equal(90f, crate.HealthPoints);
            Assert.Equal(2f, axe.DurabilityPoints);
            Play.Do("press UseItem", "wait 1", "press UseItem", "wait 1");
            // Unity's overloaded equality makes a destroyed axe compare equal to null.
            Assert.True(axe == null && Hands.CurrentObject == null);
            // The broken axe leaves exactly two more PALM_LOG objects than were there before the
            // hits.
            Assert.Equal(pieces + 2, Object.FindObjectsOfType<InteractiveObject_PALM_LOG>().Length);
        }

        [Fact]
        public void In_the_water_an_item_is_refused_only_when_it_is_constrained_under_water()
        {
            Play.NewGame();
            // Walks forward for 3 s with the lighter in hand, off the raft and into the water.
            Play.Do("press Alpha1", "axis Vertical 1", "wait 3", "axis Vertical 0", "wait 1");
            var lighter = (InteractiveObject_LIGHTER)Hands.CurrentObject;
            Scene.Wire(lighter, "_usingConstraints", UsingConstraint.Underwater);
            // The check sits inside With because the lighter burns only while UseItem is held.
            With("UseItem", () => Assert.False(Light(lighter).enabled), "wait 0.2");
            Scene.Wire(lighter, "_usingConstraints", UsingConstraint.None);
            With("UseItem", () => Assert.True(Light(lighter).enabled), "wait 0.2");
            // After With lets go of UseItem, the lighter's light is off again.
            Assert.False(Light(lighter).enabled);
        }

        [Fact]
        public void The_hand_tools_light_burn_fire_and_point_as_their_classes_say()
        {
            Play.NewGame();
            var flashlight = Play.Spawn<InteractiveObject_FLASHLIGHT>("Flashlight");
            // A single use: it shines while UseItem is held and drains one point a second.
            With("UseItem", () => Assert.True(flashlight.GetComponentInChildren<Light>().enabled), "wait 2");
            // Two seconds from 100 points leave about 98; the range allows for frame timing.
            Assert.InRange(flashlight.DurabilityPoints, 97.9f, 98.1f);
            Assert.False(flashlight.GetComponentInChildren<Light>().enabled);

            Play.Do("press FreeHands");
            Play.Spawn<Interactive_TORCH>("Torch");
            Play.Do("press UseItem", "wait 1");
            // Lighting the torch switches on PlayerTorch's own light, and freeing the hands
            // switches it off.
            Assert.True(Light(PlayerTorch.Instance).enabled);
            Play.Do("press FreeHands", "wait 0.1");
            Assert.False(Light(PlayerTorch.Instance).enabled);

            var flare = Play.Spawn<InteractiveObject_FLARE>("Flare");
            Play.Do("press UseItem", "wait 1", "press FreeHands");
            // A used flare shows its particles and hides its lid, and stays that way after it
            // leaves the hands.
            Assert.True(Scene.Get<GameObject>(flare, "_particles").activeSelf && !Scene.Get<GameObject>(flare, "_flareLid").activeSelf);

            var compass = Play.Spawn<InteractiveObject_COMPASS>("Compass");
            Vector3 here = PlayerMovement.Instance.transform.position;
            // The waypoint is set where the player stands when the compass is used; Alpha6 then
            // takes it from the bag again.
            Play.Do("press UseItem", "wait 1", "press FreeHands", "press Alpha6", "wait 0.5");
            Assert.Equal(here, Scene.Get<Transform>(compass, "_waypoint").position);

            // The shot flies from the camera along the view and comes down.
            Play.Do("press Alpha2", "wait 0.5");
            // Eye position and view direction are read before the shot, since the shot is measured
            // against them.
            Vector3 eye = Cameras.Main.transform.position, view = Cameras.Main.transform.forward;
            Play.Do("press UseItem", "wait 1");
            // After one shot the flare gun has one durability point left.
            Assert.Equal(1f, ((InteractiveObject)Hands.CurrentObject).DurabilityPoints);
            // After one second the shot flare is more than 45 units ahead along the view and more
            // than 3 below the eye, so it both flew and dropped.
            Assert.Contains(Object.FindObjectsOfType<Rigidbody>(), b => b.name == "Flare(Clone)" && Vector3.Dot(b.position - eye, view) > 45f && b.position.y < eye.y - 3f);

            // The lighter heats what it is held to, one a second.
            var stick = Play.Spawn<Burning>("STICK", false);
            Play.Do("press Alpha1", "wait 0.5", "hold UseItem 0.25");
            // Held for 0.25 s at one unit of heat a second, the stick should read about 0.25.
            Assert.InRange(Scene.Get<float>(stick, "_heat"), 0.2f, 0.3f);
        }

        [Fact]
        public void The_label_maker_renames_the_target_from_the_typed_text_and_Escape_closes_it_unchanged()
        {
            Play.NewGame();
            Play.Spawn<InteractiveObject_LABELMAKER>("Label Maker");
            var bed = Play.Spawn<ConstructionObject_BED>("Bed", false);
            // The first UseItem opens the label maker on the bed it faces; the typed text becomes
            // the bed's name.
            Play.Do("press UseItem", "wait 1", "type CAMP");
            Assert.Equal("CAMP", bed.DisplayName);
            Assert.Equal("CAMP", bed.Selecting.DisplayName);
            Play.Do("press UseItem", "wait 1", "press Escape", "wait 0.1");
            // A second use followed by Escape hides the label maker's panel object without
            // applying anything.
            Assert.False(Scene.Get<GameObject>(Labelmaker.Instance, "_labelMakerGameObject").activeSelf);
            Assert.Equal("CAMP", bed.DisplayName);
        }
    
        [Fact]
        public void The_spear_kills_and_carries_a_crab_and_a_use_collects_the_catch()
        {
            NewGameAStepBack();
            var spear = Play.Spawn<ConstructionObject_SPEAR>("Crude Spear");
            // The crab flees off the raft: it is stabbed as it appears.
            Play.Do("press Slash", "click Crab", "click CreatePrefabButton", "press Slash", "press UseItem", "wait 1");
            // Last gives the crab that was just spawned rather than any crab already in the scene.
            var crab = Object.FindObjectsOfType<InteractiveObject_CRAB>().Last();
            Assert.False(crab.IsAlive);
            // The stabbed crab is parented to the spear's anchor, so it is carried along with the
            // spear.
            Assert.Same(spear.AttachingAnchor, crab.transform.parent);
            Play.Do("press UseItem", "wait 1");
            // The second use moves the catch into the bag, and the spear stays in the hands.
            Assert.True(Bag.Has(crab));
            Assert.Same(spear, Hands.CurrentObject);
        }

        [Fact]
        public void The_spear_kills_a_fish_and_an_arrow_that_sticks_in_a_crab_kills_it()
        {
            NewGameAStepBack();
            var spear = Play.Spawn<ConstructionObject_SPEAR>("Crude Spear");
            // The fish swims off: it is stabbed as it appears.
            Play.Do("press Slash", "click ARCHER_FISH", "click CreatePrefabButton", "press Slash", "press UseItem", "wait 1");
            var fish = spear.AttachingAnchor.GetComponentInChildren<InteractiveObject_FISH>();
            Assert.False(fish.IsAlive);
            Play.Do("press FreeHands");

            Play.Spawn<Interacting_BOW>("Bow");
            Play.Spawn<Interacting_ARROW>("Arrow");
            Play.Spawn<Interacting_ARROW>("Arrow");
            // The crab flees off the raft: the bow is drawn before it appears and looses as it does.
            Play.Do("hold DragObject", "wait 0.5", "press Slash", "click Crab", "click CreatePrefabButton", "press Slash", "press UseItem", "wait 1", "hold DragObject 0");
            var crab = Object.FindObjectsOfType<InteractiveObject_CRAB>().Last();
            Assert.False(crab.IsAlive);
            Assert.Contains(Object.FindObjectsOfType<Interacting_ARROW>(), a => a.transform.parent == crab.transform);
        }

        [Fact]
        public void A_thrown_spear_and_an_arrow_loosed_from_the_bow_fly_and_stick_in_what_they_hit()
        {
            NewGameAStepBack();
            var spear = Play.Spawn<ConstructionObject_SPEAR>("Crude Spear");
            var crate = Play.Spawn<InteractiveObject_CONTAINER>("Crate", false);
            // The empty check only matters for keeping DragObject held while UseItem throws the
            // spear.
            With("DragObject", () => { }, "wait 0.3", "press UseItem", "wait 1");
            Assert.Null(Hands.CurrentObject);
            Assert.Same(crate.transform, spear.transform.parent);

            // A step to the side, away from the first crate.
            Play.Do("axis Horizontal 1", "wait 0.3", "axis Horizontal 0", "wait 1");
            var bow = Play.Spawn<Interacting_BOW>("Bow");
            Play.Spawn<Interacting_ARROW>("Arrow");
            var arrow = Play.Spawn<Interacting_ARROW>("Arrow");
            crate = Play.Spawn<InteractiveObject_CONTAINER>("Crate", false);
            // The check runs after the shot: the second arrow has already been taken from the bag
            // onto the bow.
            With("DragObject", () => Assert.True(bow.Reloaded), "wait 0.3", "press UseItem", "wait 1");
            // The draw after the reload is let go unfired: the string eases back.
            object layer = Scene.Get<System.Collections.IDictionary>(Scene.Get<BowString>(bow, "_bowString").Animator, "_layers")[0];
            Assert.Equal("BOWSTRING_PULLBACK_RELEASE", Scene.Get<string>(layer, "name"));
            // Of the two arrows, one was loosed and one loaded, so exactly one single-arrow slot
            // is left in the bag.
            Assert.Single(Bag.SlotData, s => s.Objects.Count == 1 && s.Objects[0] is Interacting_ARROW);
            Assert.Contains(Object.FindObjectsOfType<Interacting_ARROW>(), a => a.transform.parent == crate.transform);
        }
    
        [Fact]
        public void DragObject_drags_an_item_with_the_view_and_UseItem_throws_it_free()
        {
            Play.NewGame();
            var banana = Play.Spawn<InteractiveObject_FOOD>("Banana", false);
            Vector3 start = banana.transform.position;
            // The check comes after UseItem, so by then the throw has ended the drag.
            With("DragObject", () => Assert.False(banana.IsDragging), "wait 0.2", "axis Mouse X 1", "wait 0.3", "axis Mouse X 0", "wait 1",
                "press UseItem", "wait 0.1");
            Assert.True(Vector3.Distance(start, banana.transform.position) > 0.5f);
            Assert.Equal(0f, banana.rigidbody.drag);
            // Thrown at 6 along the view, it falls under gravity.
            Vector3 velocity = banana.rigidbody.velocity;
            // Only the horizontal part is compared with 6, to one decimal place, because gravity
            // has already changed the vertical part.
            Assert.Equal(6f, new Vector3(velocity.x, 0f, velocity.z).magnitude, 1);
            Assert.True(velocity.y < 0f);
        }
    }
}
