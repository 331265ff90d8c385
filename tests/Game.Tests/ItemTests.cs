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
        static Holder Hands => FISingleton<Holder>.Instance;
        static Inventory Bag => Object.FindObjectOfType<Inventory>();

        // New Game, the intro skipped: the player on the life raft with the lighter and the flare gun in the inventory.
        static void NewGame()
        {
            Play.Start(world: true);
            MainMenuController.Instance.NewGame();
            Play.Do("wait 6", "press Escape", "wait 3");
        }

        // Spawned with the testing console in front of the player, then picked up with a tap of Pickup.
        static T Spawn<T>(string prefab, bool pickUp = true) where T : Component
        {
            Play.Do("press Slash", "click " + prefab, "click CreatePrefabButton", "press Slash", "wait 0.5");
            T item = Object.FindObjectsOfType<T>().Last();
            if (pickUp) Play.Do("press Pickup", "wait 0.5");
            return item;
        }

        // Two keys at once: the first held while the second is pressed (or held a while).
        static void With(string held, params string[] commands)
        {
            KeyCode key = CInput.GetPrimaryKeyCode(held).Value;
            Input.SetKey(key, true);
            Play.Do(commands);
            Input.SetKey(key, false);
            Play.Do("wait 0.1");
        }

        [Fact]
        public void Looking_at_an_item_selects_it_a_held_Pickup_runs_its_action_and_a_tap_picks_it_up()
        {
            NewGame();
            var lantern = Spawn<InteractiveObject_LANTERN>("Lantern", false);
            Assert.True(Scene.Get<bool>(lantern.Selecting, "_isSelected"));
            Assert.Equal("Lantern", lantern.Selecting.DisplayName);
            bool lit = Scene.Get<Light>(lantern, "_light").enabled;
            Play.Do("hold Pickup 0.5", "wait 0.1");
            Assert.NotEqual(lit, Scene.Get<Light>(lantern, "_light").enabled);
            Assert.False(lantern.IsPickedUp);
            Play.Do("press Pickup", "wait 0.5");
            Assert.Same(lantern, Hands.CurrentObject);
        }

        [Fact]
        public void A_picked_up_item_goes_to_the_hands_FreeHands_stores_it_and_DropItem_lets_it_fall_free()
        {
            NewGame();
            var compass = Spawn<InteractiveObject_COMPASS>("Compass");
            Assert.Same(compass, Hands.CurrentObject);
            Assert.True(compass.rigidbody.isKinematic);
            Play.Do("press FreeHands", "wait 0.1");
            Assert.Null(Hands.CurrentObject);
            Assert.True(Bag.Has(compass));
            Play.Do("press Alpha3", "wait 0.1", "press DropItem", "wait 0.1");
            Assert.Null(Hands.CurrentObject);
            Assert.False(Bag.Has(compass) || compass.IsPickedUp || compass.rigidbody.isKinematic);
        }

        [Fact]
        public void The_inventory_stacks_by_type_shows_counts_and_tooltips_selects_by_number_key_and_refuses_when_full()
        {
            NewGame();
            var storage = (IStorage<IPickupable>)Bag;
            for (int i = 0; i < 25; i++) storage.Push(Object.Instantiate(Resources.Load<GameObject>("Prefabs/StrandedObjects/Tools/ARROW")).GetComponent<Interacting_ARROW>());
            for (int i = 0; i < 101; i++) storage.Push(Object.Instantiate(Resources.Load<GameObject>("Prefabs/StrandedObjects/Tools/FLARE")).GetComponent<InteractiveObject_FLARE>());
            // Lighter, flare gun, 24 + 1 arrows, 100 + 1 flares.
            Assert.Equal(new[] { 1, 1, 24, 1, 100, 1 }, Bag.SlotData.Take(6).Select(s => s.Objects.Count));

            Play.Do("press Inventory", "wait 0.1", "click NavigateRight", "wait 0.1");
            Assert.Equal("2/24", Object.FindObjectsOfType<InventorySlotView>().First(v => v.name == "InventorySlot2").QuantityLabel.Text);
            Assert.Equal("Arrow", Object.FindObjectOfType<InventoryTooltipView>().NameLabel.Text);
            Play.Do("press Inventory", "wait 0.1", "press Alpha2", "wait 0.1");
            Assert.IsType<InteractiveObject_FLAREGUN>(Hands.CurrentObject);

            string[] others = { "Flashlight", "Lantern", "Torch", "Compass", "Crude Axe", "Crude Spear", "Bow", "Banana", "Water Bottle", "Raw Meat" };
            foreach (string name in others) Spawn<InteractiveObject>(name);
            Assert.Equal(15, Bag.SlotData.Count(s => s.Objects.Count > 0));
            var last = Spawn<InteractiveObject>("Label Maker");
            Assert.False(last.IsPickedUp);
            Play.Do("press FreeHands", "wait 0.1");
            Assert.IsType<InteractiveObject_FLAREGUN>(Hands.CurrentObject);
        }
    }
}
