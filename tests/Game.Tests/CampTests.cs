/*
 * Drives a new game through scripted input with Play.Do and checks a placed campfire.
 * NewGameWithFireAndDrill builds the setup both tests start from: a fire on the sea ahead of the
 * raft and the hand drill in hand. One test lights the fire with drill strokes. The other feeds a
 * lit fire and reads its fuel back with Fuel. Each Play.Do list runs its steps in order, and its
 * waits let the game advance between key presses, mouse axes and clicks.
 */
using Prinelix.Crafting;
using Prinelix.Serialization.Json;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class CampTests
    {
        // New Game with a campfire placed on the sea just ahead of the life raft, and the hand drill in hand.
        static Construction_CAMPFIRE NewGameWithFireAndDrill()
        {
            Play.NewGame();
            var fire = Object.Instantiate(Resources.Load<GameObject>("Prefabs/StrandedObjects/Building/CAMPFIRE"), new Vector3(60f, 0.4f, -58.5f), Quaternion.identity)
                .GetComponent<Construction_CAMPFIRE>();
            fire.Place();
            Play.Do("press Slash", "click HAND_DRILL", "click CreatePrefabButton", "press Slash", "wait 0.5", "press Pickup", "wait 0.5",
                "axis Mouse Y -1", "wait 0.1", "axis Mouse Y 0", "wait 0.2");
            return fire;
        }

        [Fact]
        public void Eight_quick_strokes_of_the_hand_drill_light_the_campfire_and_Escape_gives_up()
        {
            Construction_CAMPFIRE fire = NewGameWithFireAndDrill();
            // One stroke followed by Escape must leave the fire unlit, so giving up does not carry
            // the started attempt over.
            Play.Do("hold Pickup 0.5", "press UseItem", "wait 0.3", "press Escape", "wait 0.5");
            Assert.False(fire.IsBurning);

            // Holding Pickup again starts a fresh attempt, which shows the hint notification; the
            // eight strokes 0.3 seconds apart that follow are enough to light it.
            Play.Do("hold Pickup 0.5");
            Assert.Contains(NotificationSystem.Instance.Notifications, n => n.Text.Contains("repeatedly to start a fire."));
            for (int i = 0; i < 8; i++) Play.Do("press UseItem", "wait 0.3");
            Assert.True(fire.IsBurning);
        }

        static float Fuel(Construction_CAMPFIRE fire)
        {
            // The test reads fuel only through Save, so it checks the value that saving the fire
            // records.
            return fire.Save().GetField("FuelHours").GetValue<float>();
        }

        // A stick's hour of fuel goes in only while it fits under the 12-hour cap; empty hands put the fire out.
        [Fact]
        public void A_stick_feeds_the_burning_fire_under_its_cap_and_empty_hands_put_it_out()
        {
            Construction_CAMPFIRE fire = NewGameWithFireAndDrill();
            // Light starts the fire directly, skipping the drill strokes that the other test
            // covers.
            fire.Light();
            Play.Do("press FreeHands", "axis Mouse Y 1", "wait 0.1", "axis Mouse Y 0", "press Slash", "click STICK", "click CreatePrefabButton", "press Slash",
                "wait 0.5", "press Pickup", "wait 0.5", "axis Mouse Y -1", "wait 0.1", "axis Mouse Y 0", "wait 0.2", "hold Pickup 0.5");
            Assert.Equal("Stick", ((InteractiveObject)Holder.Instance.CurrentObject).DisplayName);

            Play.Do("press Backslash", "type devtools.time 14", "press Backslash", "wait 0.1");
            float fuel = Fuel(fire);
            Play.Do("hold Pickup 0.5");
            Assert.Null(Holder.Instance.CurrentObject);
            // The range 0.9 to 1 accepts a gain a little under one full hour of fuel, as well as
            // the full hour.
            Assert.InRange(Fuel(fire) - fuel, 0.9f, 1f);
            Assert.True(fire.IsBurning);

            Play.Do("hold Pickup 0.5");
            Assert.False(fire.IsBurning);
        }
    }
}
