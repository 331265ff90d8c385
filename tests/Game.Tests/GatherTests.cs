/*
 * Plays gathering scenarios end to end through the Play command runner. Each test starts a new
 * game, creates tools and resources with the testing console, drives input with command strings,
 * and then checks scene objects, reading some private fields through Scene.Get and setting others
 * through Scene.Wire. The helpers Spawn, Look and DeadCrabBeforeKnife build the shared starting
 * situations. Commands run in order, and each one waits for the game to settle before the next.
 * The fish trap tests skip game time by moving the trap's private start time back and sending
 * PollTrap themselves.
 */
using System;
using System.Linq;
using Host;
using Prinelix;
using Prinelix.Crafting;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    public class GatherTests
    {
        // Spawned with the testing console one step in front of the player.
        static T Spawn<T>(string label, string then = "wait 0.5") where T : Component
        {
            // The console is opened with Slash, the prefab is chosen by its label and created, and
            // the console is closed again. The `then` command runs last: the default half-second
            // wait lets the object settle, while callers pass "press UseItem" to strike the moment
            // the object appears.
            Play.Do("press Slash", "click " + label, "click CreatePrefabButton", "press Slash", then);
            // Of all live components of type T, the one nearest a fixed point is returned, so an
            // older instance elsewhere in the scene is passed over. First throws if no T exists at
            // all.
            return Object.FindObjectsOfType<T>().OrderBy(c => (c.transform.position - new Vector3(60f, 2f, -59f)).sqrMagnitude).First();
        }

        static int Count<T>() where T : Component
        {
            // FindObjectsOfType only finds active objects, so destroyed or disabled ones drop out
            // of the count.
            return Object.FindObjectsOfType<T>().Length;
        }

        static void Look(string axis, float value)
        {
            // The axis is held for 0.2 s and then zeroed, so the turn depends on both the value
            // and that time. The last wait lets the view and the selection settle.
            Play.Do("axis " + axis + " " + value, "wait 0.2", "axis " + axis + " 0", "wait 0.5");
        }

        // A dead crab on the raft before the player, who holds the refined knife and looks down at it (the skin action is
        // offered as the look enters a skinnable object). The crab flees off the raft: a step back, and a blow as it appears.
        static InteractiveObject_CRAB DeadCrabBeforeKnife()
        {
            // The six-second wait lets the new game finish loading before any input is sent.
            Play.NewGame("wait 6");
            Spawn<InteractiveObject>("Refined Knife");
            // The knife is taken into the hands, then the player steps back for 0.3 s so that the
            // crab appears within reach.
            Play.Do("press Pickup", "wait 0.5", "axis Vertical -1", "wait 0.3", "axis Vertical 0");
            // Passing "press UseItem" as the follow-up command strikes at once, before the crab
            // can flee the raft.
            InteractiveObject_CRAB crab = Spawn<InteractiveObject_CRAB>("Crab", "press UseItem");
            Play.Do("wait 3");
            // The crab must be dead before any skinning test can run.
            Assert.False(crab.IsAlive);
            Look("Mouse Y", -0.75f);
            return crab;
        }

        [Fact]
        public void The_axe_fells_a_palm_whose_pieces_come_down_within_reach_and_splits_off_a_loose_log()
        {
            Play.NewGame("wait 6");
            InteractiveObject axe = Spawn<InteractiveObject>("Axe");
            Play.Do("press Pickup", "wait 0.5");
            InteractiveObject_PALM palm = Spawn<InteractiveObject_PALM>("Palm Tree");
            // Holding UseItem for six seconds keeps chopping until the palm is gone. Assert.False
            // then relies on Unity's bool conversion, which is false for a destroyed object.
            Play.Do("hold UseItem 6", "wait 1");
            Assert.False(palm);
            InteractiveObject_PALM_LOG[] logs = Object.FindObjectsOfType<InteractiveObject_PALM_LOG>();
            Assert.Equal(4, logs.Length);
            // Freshly felled logs are still joined to each other, so none of them can be picked up
            // yet.
            Assert.All(logs, log => Assert.False(log.CanPickUp));
            // The trunk's logs come to rest on the raft before the player, the top and the coconuts on the sea floor.
            Assert.All(logs.Concat<InteractiveObject>(Object.FindObjectsOfType<InteractiveObject_FOOD>()),
                piece => Assert.True(piece.transform.position.y < 1.5f && piece.rigidbody.velocity == Vector3.zero));

            // The highest log of the trunk is joined to the top and to the log below: two blows (50 health) break one link.
            Look("Mouse Y", -0.25f);
            // The indexes into logs depend on the order in which FindObjectsOfType returned them.
            // Two blows free only logs[3].
            Play.Do("press UseItem", "wait 1", "press UseItem", "wait 1");
            // Where keeps the array order, so the comparison is against an exact sequence.
            Assert.Equal(new[] { logs[3] }, logs.Where(log => log.CanPickUp));
            // Two more blows break the next link, and logs[2] comes loose as well.
            Play.Do("press UseItem", "wait 1", "press UseItem", "wait 1");
            Assert.Equal(new[] { logs[2], logs[3] }, logs.Where(log => log.CanPickUp));
            InteractiveObject_PALM_LOG loose = logs[2];
            Assert.Equal("Log", loose.DisplayName);
            // The axe's private durability is read after every blow of the felling and the
            // splitting.
            Assert.Equal(92f, Scene.Get<float>(axe, "_durabilityPoints"));
            // FreeHands stores the axe first, so that Pickup can take the log into empty hands.
            Play.Do("press FreeHands", "wait 0.5", "press Pickup", "wait 0.5");
            Assert.Same(loose, Holder.Instance.CurrentObject);
        }

        [Fact]
        public void A_grown_yucca_yields_its_leaves_and_a_broken_rock_its_stone()
        {
            Play.NewGame("wait 6");
            Spawn<InteractiveObject>("Axe");
            Play.Do("press Pickup", "wait 0.5");
            InteractiveObject_HARVESTPLANT yucca = Spawn<InteractiveObject_HARVESTPLANT>("Yucca");
            // A single blow harvests a grown plant.
            Play.Do("press UseItem", "wait 1");
            Assert.Equal(1, Object.FindObjectsOfType<InteractiveObject>().Count(o => o.DisplayName == "Fibrous Leaves"));
            // After the harvest the full model is hidden, which is how the plant shows that it is
            // not grown.
            Assert.False(Scene.Get<GameObject>(yucca, "_fullModel").activeSelf);

            // Harvested, the plant is not grown for 48 hours: a hit does nothing.
            yucca.Damage(100f);
            // Damage is called directly, and the leaf count stays at 1.
            Assert.Equal(1, Object.FindObjectsOfType<InteractiveObject>().Count(o => o.DisplayName == "Fibrous Leaves"));

            InteractiveObject_HARVESTRESOURCE rock = Spawn<InteractiveObject_HARVESTRESOURCE>("Rock");
            // A six-second hold breaks the rock, and it is destroyed.
            Play.Do("hold UseItem 6", "wait 1");
            Assert.False(rock);
            // The predicate form of Assert.Single requires exactly one Stone among all the
            // interactive objects.
            Assert.Single(Object.FindObjectsOfType<InteractiveObject>(), o => o.DisplayName == "Stone");
        }

        [Fact]
        public void Holding_pickup_opens_a_crate_whose_loot_the_player_takes_into_the_inventory()
        {
            Play.NewGame("wait 6");
            InteractiveObject_CONTAINER crate = Spawn<InteractiveObject_CONTAINER>("Crate");
            // Loot appears 0.8 units toward negative z from the crate, so the slot is worked out
            // from the crate's own position.
            Vector3 slot = crate.transform.position + new Vector3(0f, 0f, -0.8f);
            // The lambda searches the scene again on every call and matches within 0.01 units.
            Func<InteractiveObject[]> atSlot = () => Object.FindObjectsOfType<InteractiveObject>().Where(o => (o.transform.position - slot).magnitude < 0.01f).ToArray();
            // The slot is empty before opening, so anything found there later came from the crate.
            Assert.Empty(atSlot());
            // A held Pickup runs the object's action, here opening the crate, instead of picking
            // it up.
            Play.Do("hold Pickup 0.5", "wait 1");
            Assert.True(crate.IsOpened);
            // Assert.Single returns the one matching element, which is then followed into the
            // inventory.
            InteractiveObject loot = Assert.Single(atSlot());

            // A step back, and the loot is in reach before the crate.
            Play.Do("axis Vertical -1", "wait 0.3", "axis Vertical 0", "wait 0.5", "press Pickup", "wait 0.5", "press FreeHands", "wait 0.5");
            // After FreeHands the loot is found in the holder's storage.
            Assert.Contains(loot, Holder.Instance.Storage.Storage);

            // Shut and opened again, the crate gives nothing more.
            crate.Open();
            Play.Do("wait 1");
            crate.Open();
            Play.Do("wait 1");
            // After the second Open the crate is open again.
            Assert.True(crate.IsOpened);
            // Reopening drops no new loot.
            Assert.Empty(atSlot());
        }

        [Fact]
        public void Loot_and_shipwreck_containers_come_from_the_seed_of_their_position()
        {
            Play.NewGame("wait 6");
            // Six points spread out in angle and distance, all at y = -8. For example, at i = 2
            // the point (0, -8, 280) is turned 90° about Y to (280, -8, 0).
            Vector3[] places = Enumerable.Range(0, 6).Select(i => Quaternion.Euler(0f, 45f * i, 0f) * new Vector3(0f, -8f, 100f + 90f * i)).ToArray();
            Func<string[]> loot = () => places.Select(p =>
            {
                GameObject item = LootContainerManager.Instance.SpawnLoot(LootContainerManager.Containers.Hardcase, p, 0);
                // Destroy only takes effect after the current frame, so the name can still be read
                // on the next line.
                Object.Destroy(item);
                return item.name;
            }).ToArray();
            string[] first = loot();
            // A second pass over the same points gives the same names, so the loot depends only on
            // the position.
            Assert.Equal(first, loot());
            // More than one distinct name shows that the position really changes the result.
            Assert.True(first.Distinct().Count() > 1);

            GameObject wreck = Resources.Load<GameObject>(WorldPrefabs.Wreck);
            Func<bool[]> wrecks = () => places.Select(p =>
            {
                // The crates are counted before the wreck is created, so any new container is
                // credited to this wreck.
                int crates = Count<InteractiveObject_CONTAINER>();
                Object.Instantiate(wreck, p, Quaternion.identity);
                // The short wait gives the wreck time to create its containers.
                Play.Do("wait 0.1");
                return Count<InteractiveObject_CONTAINER>() > crates;
            }).ToArray();
            bool[] spawned = wrecks();
            // The same points give the same outcome on every pass.
            Assert.Equal(spawned, wrecks());
            Assert.Contains(true, spawned);
            // Some places get a crate and some do not, so the seed affects whether a crate
            // appears.
            Assert.Contains(false, spawned);
        }

        // Raw meat baits a trap in front of the player, which is then put under water.
        static InteractiveObject_FISHTRAP BaitedTrap(float depth)
        {
            Play.NewGame("wait 6");
            Spawn<InteractiveObject>("Raw Meat");
            // The raw meat goes into the player's hands.
            Play.Do("press Pickup", "wait 0.5");
            InteractiveObject_FISHTRAP trap = Spawn<InteractiveObject_FISHTRAP>("Fish Trap");
            // A held Pickup with meat in hand puts the meat in the trap as bait.
            Play.Do("hold Pickup 0.5", "wait 0.5");
            // The selection name shows the bait after a dash.
            Assert.Equal("Fish Trap - Raw Meat", trap.Selecting.DisplayName);
            // Only the height changes; a negative depth puts the trap under water.
            trap.transform.position = new Vector3(trap.transform.position.x, depth, trap.transform.position.z);
            return trap;
        }

        static void Poll(InteractiveObject_FISHTRAP trap, float minutesAgo)
        {
            // The start time is moved back by minutesAgo game minutes, and PollTrap is then
            // invoked by name. For example, 170 makes the trap act as if it was baited 170 minutes
            // earlier.
            Scene.Wire(trap, "_startedTime", GameTime.Now.AddMinutes(-minutesAgo));
            trap.gameObject.SendMessage("PollTrap");
        }

        [Fact]
        public void A_baited_trap_under_water_holds_a_fish_three_game_hours_later()
        {
            InteractiveObject_FISHTRAP trap = BaitedTrap(-2f);
            int hour = GameTime.Instance.Hours;
            // The backslash console sets the game clock four hours ahead, and the 26-second wait
            // leaves time for the trap's own polling.
            Play.Do("press Backslash", "type devtools.time " + (hour + 4), "press Backslash", "wait 26");
            Assert.True(Scene.Get<bool>(trap, "_caughtFish"));
            // The caught species is shown in place of the bait.
            Assert.Equal("Fish Trap - Archer Fish", trap.Selecting.DisplayName);

            // Hauled up before the player, the trap gives its catch into empty hands.
            trap.transform.position = new Vector3(trap.transform.position.x, 2f, trap.transform.position.z);
            // A held Pickup with empty hands takes the catch out of the trap.
            Play.Do("hold Pickup 0.5", "wait 0.5");
            Assert.IsType<InteractiveObject_FISH>(Holder.Instance.CurrentObject);
            // After the catch is taken, the name has no suffix, so the trap is empty.
            Assert.Equal("Fish Trap", trap.Selecting.DisplayName);
        }

        [Fact]
        public void Bait_taken_back_before_a_catch_leaves_the_trap_idle()
        {
            InteractiveObject_FISHTRAP trap = BaitedTrap(-2f);
            // The trap is raised so that the player can reach it.
            trap.transform.position = new Vector3(trap.transform.position.x, 2f, trap.transform.position.z);
            // A held Pickup with empty hands takes the bait back.
            Play.Do("hold Pickup 0.5", "wait 0.5");
            Assert.Equal("Fish Trap", trap.Selecting.DisplayName);

            trap.transform.position = new Vector3(trap.transform.position.x, -2f, trap.transform.position.z);
            int hour = GameTime.Instance.Hours;
            // Play.Exceptions collects any exception thrown while the commands run. An unbaited
            // trap must get through the time jump without one.
            Assert.Empty(Play.Exceptions(() => Play.Do("press Backslash", "type devtools.time " + (hour + 4), "press Backslash", "wait 26")));
            Assert.False(Scene.Get<bool>(trap, "_caughtFish"));
        }

        [Fact]
        public void The_trap_catches_only_after_180_minutes_under_water_and_above_water_its_clock_starts_over()
        {
            InteractiveObject_FISHTRAP trap = BaitedTrap(-2f);
            // 170 minutes is below the 180 needed, so there is no catch.
            Poll(trap, 170f);
            Assert.False(Scene.Get<bool>(trap, "_caughtFish"));

            // Raising the trap by 3 units takes it from -2 to 1, above the water.
            trap.transform.position += Vector3.up * 3f;
            // 200 minutes would be enough, but above water the trap does not catch.
            Poll(trap, 200f);
            Assert.False(Scene.Get<bool>(trap, "_caughtFish"));
            // Polling above water also resets the start time to now.
            Assert.True(GameTime.GetMinutesSince(Scene.Get<DateTime>(trap, "_startedTime")) < 1f);

            trap.transform.position += Vector3.down * 3f;
            // Back under water, 181 minutes is past the 180 needed, and a fish is caught.
            Poll(trap, 181f);
            Assert.True(Scene.Get<bool>(trap, "_caughtFish"));
        }

        [Fact]
        public void Without_a_fish_of_the_biome_and_depth_the_trap_waits_another_three_hours()
        {
            // At a depth of -40 no fish of the current biome is found.
            InteractiveObject_FISHTRAP trap = BaitedTrap(-40f);
            Poll(trap, 200f);
            Assert.False(Scene.Get<bool>(trap, "_caughtFish"));
            // With no fish to catch, the start time is reset to now, so the trap waits another
            // three hours.
            Assert.True(GameTime.GetMinutesSince(Scene.Get<DateTime>(trap, "_startedTime")) < 1f);

            trap.transform.position = new Vector3(trap.transform.position.x, -2f, trap.transform.position.z);
            // The trap goes back to -2 and the world's private biome is set to DEEP_SEA, so this
            // time the biome has no fish for that depth.
            Scene.Wire(StrandedWorld.Instance, "_currentBiome", Zone.BiomeType.DEEP_SEA);
            Poll(trap, 200f);
            Assert.False(Scene.Get<bool>(trap, "_caughtFish"));
        }

        [Fact]
        public void Holding_pickup_with_the_knife_skins_a_dead_crab_into_small_meat()
        {
            InteractiveObject_CRAB crab = DeadCrabBeforeKnife();
            // A held Pickup with the knife starts skinning, and the wait lets it finish.
            Play.Do("hold Pickup 0.5", "wait 4.5");
            // Skinned counts the completed skinnings of this crab.
            Assert.Equal(1, crab.Skinned);
            Assert.Contains(Holder.Instance.Storage.Storage, item => item.CType.IType == InteractiveObjectType.FOOD_MEAT_SMALL);
            Play.Do("wait 3.5");
            // After a few more seconds the skinned crab is removed.
            Assert.False(crab);
        }

        [Fact]
        public void With_the_inventory_full_skinning_is_refused()
        {
            InteractiveObject_CRAB crab = DeadCrabBeforeKnife();
            GameObject log = Resources.Load<GameObject>(WorldPrefabs.PalmLog);
            // Fifteen palm logs are pushed straight into the storage to fill the inventory.
            for (int i = 0; i < 15; i++) Holder.Instance.Storage.Push(Object.Instantiate(log).GetComponent<InteractiveObject>());
            Play.Do("hold Pickup 0.5", "wait 0.5");
            // The refusal is reported as a notification with this exact text.
            Assert.Contains(NotificationSystem.Instance.Notifications, n => n.Text == "Not enough room in inventory.");
            Play.Do("wait 4.5");
            Assert.Equal(0, crab.Skinned);
            // The crab is neither skinned nor removed.
            Assert.True(crab);
        }
    }
}
