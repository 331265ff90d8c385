/*
 * Plays a new game with the intro skipped and checks movement, falls, survival stats, food, sleep
 * and the watch. Each test starts from the NewGame helper and spawns items through the testing
 * console opened with Slash. An item is picked up with a press, or Pickup is held to open an
 * object's menu. Tests that need game days pass hourPerSecond, so a wait of N seconds is N game
 * hours. Those tests reset GameTime.TIME_SCALE to 36 in finally so the faster clock does not carry
 * into later tests. Private state, such as the player's effects, is read through Scene.Get by
 * field name.
 */
using System.Collections.Generic;
using Host;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class PlayerTests
    {
        // New Game, the intro skipped: the player stands on the life raft. With the console's time scale, set at the
        // main menu, one real second is one game hour.
        static PlayerMovement NewGame(bool hourPerSecond = false)
        {
            Play.Start(world: true);
            // Backslash opens and closes the developer console, where the scale is typed as 3600
            // game seconds per real second.
            if (hourPerSecond) Play.Do("press Backslash", "type devtools.testing.timescale 3600", "press Backslash");
            MainMenuController.Instance.NewGame();
            // Escape skips the intro six seconds in.
            Play.Do("wait 6", "press Escape", "wait 1");
            return PlayerMovement.Instance;
        }

        static void SpawnAndHoldPickupOn(string prefab)
        {
            // Holding Pickup for half a second, unlike a press, brings up the object's own options
            // such as SLEEP or SAVE, which callers then click.
            Play.Do("press Slash", "click " + prefab, "click CreatePrefabButton", "press Slash", "wait 0.5", "hold Pickup 0.5");
        }

        // Spawned with the testing console in front of the player and picked up into the hands.
        static void SpawnAndPickUp(string prefab)
        {
            Play.Do("press Slash", "click " + prefab, "click CreatePrefabButton", "press Slash", "wait 0.5", "press Pickup", "wait 0.5");
        }

        static HashSet<PlayerEffect> Effects()
        {
            // Reads the private _playerEffects set of PlayerStatistics by its name.
            return Scene.Get<HashSet<PlayerEffect>>(PlayerStatistics.Instance, "_playerEffects");
        }

        [Fact]
        public void The_player_walks_off_the_raft_swims_turns_and_dives_while_breath_runs_down()
        {
            PlayerMovement player = NewGame();
            Vector3 start = player.transform.position;
            // The ocean's deep loop is faint above the water and swells under it, muffled.
            AudioSource deep = Scene.Get<AudioSource>(Object.FindObjectOfType<EnvironmentAudio>(), "_oceanDeep");
            // Above water, the deep loop plays below 0.1 volume with its low-pass filter off.
            Assert.True(deep.volume < 0.1f && !deep.GetComponent<AudioLowPassFilter>().enabled);
            Play.Do("axis Vertical 1", "wait 3", "axis Vertical 0", "wait 1");
            // Three seconds forward carries the player more than 4 units along z, off the raft and
            // into the water.
            Assert.True(player.transform.position.z > start.z + 4f);
            Assert.True(player.inWater && player.isFloating);

            // Mouse X turns the player for a second, then a short Mouse Y of -1 tilts the view
            // down so the next forward swim dives.
            Play.Do("axis Mouse X 1", "wait 1", "axis Mouse X 0", "axis Mouse Y -1", "wait 0.1", "axis Mouse Y 0", "wait 1");
            Play.Do("axis Vertical 1", "wait 3", "axis Vertical 0");
            // The turn shows as more than 1 unit of drift in x, and the dive as a depth below -1.
            Assert.True(Mathf.Abs(player.transform.position.x - start.x) > 1f && player.transform.position.y < -1f);
            // Under water, breath must have dropped below 95.
            Assert.True(PlayerStatistics.Instance.breath < 95f);
            Assert.True(deep.volume > 0.1f && deep.GetComponent<AudioLowPassFilter>().enabled);
        }

        [Fact]
        public void A_swimmer_holding_Jump_at_the_raft_edge_climbs_aboard_and_a_palm_is_climbed_up_its_trunk()
        {
            PlayerMovement player = NewGame();
            // Back off the raft facing it, then swim to its edge.
            Play.Do("axis Vertical -1", "wait 2", "axis Vertical 0", "wait 1", "axis Vertical 1", "wait 0.8", "axis Vertical 0");
            Assert.True(player.inWater);
            Play.Do("hold Jump 0.5", "wait 2");
            Assert.False(player.inWater);
            // Aboard the raft, the player stands at about 1.3, compared to one decimal.
            Assert.Equal(1.3f, player.transform.position.y, 1);

            // A palm is spawned in front, and walking into it for three seconds climbs the trunk
            // past a height of 3.
            Play.Do("press Slash", "click Palm Tree", "click CreatePrefabButton", "press Slash", "wait 0.5", "axis Vertical 1", "wait 3");
            Assert.True(player.isClimbingLadder);
            Assert.True(player.transform.position.y > 3f);
        }

        [Theory]
        [InlineData(6f, 600f, false)]
        [InlineData(8f, 500f, true)]
        public void A_fall_onto_the_raft_costs_100_health_or_200_and_broken_bones_past_5_units(float height, float health, bool broken)
        {
            PlayerMovement player = NewGame();
            // Lifting the player straight up over the raft makes the fall land back on it.
            player.transform.position += Vector3.up * height;
            Play.Do("wait 3");
            Assert.Equal(health / 700f, PlayerStatistics.Instance.HealthPercent, 2);
            Assert.Equal(broken, Effects().Contains(StatusEffect.BROKEN_BONES));
            // Broken bones are spoken of: the line's clip plays on the speech's source.
            Assert.Equal(broken ? Prinelix.PlayerSpeechTags.BROKEN_BONES : null, Prinelix.PlayerSpeech.Instance.Audio.m_PlayedClip?.name);
        }
    
        [Fact]
        public void In_a_game_day_the_fluids_run_out_into_dehydration_and_calories_and_sleep_fall_by_a_third()
        {
            try
            {
                NewGame(true);
                PlayerStatistics stats = PlayerStatistics.Instance;
                float calories = stats.CaloriesPercent, sleep = stats.SleepPercent;
                // Twenty-four seconds at one hour each is a full game day.
                Play.Do("wait 24");
                // A third here is a third of the full 0 to 1 range, compared to two decimals.
                Assert.Equal(calories - 1f / 3f, stats.CaloriesPercent, 2);
                Assert.Equal(sleep - 1f / 3f, stats.SleepPercent, 2);
                // Fluids reach exactly zero, and with them empty the dehydration effect is
                // present.
                Assert.Equal(0f, stats.FluidsPercent);
                Assert.Contains(StatusEffect.DEHYDRATION, Effects());
            }
            finally { Prinelix.GameTime.TIME_SCALE = 36; }
        }

        [Fact]
        public void Poison_takes_a_third_of_health_a_day_and_ends_after_24_hours()
        {
            try
            {
                NewGame(true);
                PlayerStatistics stats = PlayerStatistics.Instance;
                stats.ApplyStatusEffect(StatusEffect.POISON);
                // Twelve hours is half a day, so a third a day takes a sixth: health falls from
                // full to 5/6, about 0.833.
                Play.Do("wait 12");
                Assert.Equal(1f - 1f / 6f, stats.HealthPercent, 2);
                // Another 12.5 hours takes the effect past 24 hours since it was applied, with
                // half an hour to spare.
                Play.Do("wait 12.5");
                Assert.DoesNotContain(StatusEffect.POISON, Effects());
            }
            finally { Prinelix.GameTime.TIME_SCALE = 36; }
        }

        [Fact]
        public void A_player_who_stays_under_water_drowns_and_the_game_returns_to_the_main_menu()
        {
            NewGame();
            // The player swims out, looks down, swims under for three more seconds, then stays
            // under water for 100 seconds.
            Play.Do("axis Vertical 1", "wait 3", "axis Mouse Y -1", "wait 0.2", "axis Mouse Y 0", "wait 3", "axis Vertical 0", "wait 100");
            Assert.True(Object.FindObjectOfType<Prinelix.UI.GameScreensView>().DeathScreenGroup.activeSelf);
            // Escape on the death screen leads back to the main menu, where no player remains.
            Play.Do("press Escape", "wait 4");
            Assert.Equal(GameState.MAIN_MENU, global::Game.State);
            Assert.Null(Object.FindObjectOfType<PlayerMovement>());
        }
    
        [Fact]
        public void Drinking_from_the_held_bottle_takes_a_serving_and_the_last_one_empties_it()
        {
            try
            {
                NewGame(true);
                // A game day first empties the fluids, so each drink's gain is measured from zero.
                Play.Do("wait 24");
                SpawnAndPickUp("Water Bottle");
                var bottle = (InteractiveObject_FOOD)FISingleton<Prinelix.Crafting.Holder>.Instance.CurrentObject;
                Play.Do("press UseItem", "wait 0.6");
                // One drink leaves two servings and brings fluids to about 0.2. Two more empty the
                // bottle, so it started with three.
                Assert.Equal(2, bottle.Servings);
                Assert.InRange(PlayerStatistics.Instance.FluidsPercent, 0.18f, 0.22f);
                Play.Do("press UseItem", "wait 1", "press UseItem", "wait 1");
                // After the last serving the bottle is destroyed; Unity's overloaded == reports a
                // destroyed object as null.
                Assert.True(bottle == null);
            }
            finally { Prinelix.GameTime.TIME_SCALE = 36; }
        }

        [Fact]
        public void Raw_meat_and_food_picked_over_a_day_ago_make_the_player_vomit_and_fresh_food_does_not()
        {
            try
            {
                NewGame(true);
                Play.Do("wait 4");
                SpawnAndPickUp("Raw Meat");
                Play.Do("press UseItem", "wait 1");
                // Raw meat causes the first vomit; the fresh banana eaten after it leaves the
                // count at 1.
                Assert.Equal(1, StatsManager.Instance.statVomit);
                SpawnAndPickUp("Banana");
                Play.Do("press UseItem", "wait 1");
                Assert.Equal(1, StatsManager.Instance.statVomit);

                // This banana lies for 25 game hours before it is picked up, more than a day, so
                // it has turned spoiled.
                Play.Do("press Slash", "click Banana", "click CreatePrefabButton", "press Slash", "wait 25", "press Pickup", "wait 0.5");
                var banana = (InteractiveObject_FOOD)FISingleton<Prinelix.Crafting.Holder>.Instance.CurrentObject;
                Assert.Equal("Spoiled Banana", banana.GetDisplayName());
                Play.Do("press UseItem", "wait 1");
                Assert.Equal(2, StatsManager.Instance.statVomit);
            }
            finally { Prinelix.GameTime.TIME_SCALE = 36; }
        }
    
        [Fact]
        public void Sleeping_in_a_bed_moves_the_clock_on_nine_hours_and_a_second_sleep_is_refused()
        {
            NewGame();
            Play.Do("wait 3");
            SpawnAndHoldPickupOn("Bed");
            Play.Do("click SLEEP", "wait 10");
            // The clock starts at 11, so nine hours of sleep ends at 20, with sleep full again.
            Assert.Equal(20, Prinelix.GameTime.Instance.Hours);
            Assert.Equal(1f, PlayerStatistics.Instance.SleepPercent, 2);

            // Opening the bed's menu again right away and choosing sleep is refused with a
            // notification.
            Play.Do("hold Pickup 0.5", "click SLEEP");
            Assert.Contains(NotificationSystem.Instance.Notifications, n => n.Text == "You can't sleep again so soon.");
        }

        [Fact]
        public void A_bed_under_water_refuses_sleep()
        {
            NewGame();
            // Swim out, look down and dive, then level the view, so the bed is spawned under
            // water.
            Play.Do("axis Vertical 1", "wait 3", "axis Mouse Y -1", "wait 0.2", "axis Mouse Y 0", "wait 2", "axis Vertical 0",
                "axis Mouse Y 1", "wait 0.2", "axis Mouse Y 0", "wait 1");
            SpawnAndHoldPickupOn("Bed");
            Play.Do("click SLEEP");
            Assert.Contains(NotificationSystem.Instance.Notifications, n => n.Text == "You can't sleep underwater.");
            // A refused sleep leaves the clock at the starting 11.
            Assert.Equal(11, Prinelix.GameTime.Instance.Hours);
        }
    
        [Fact]
        public void Holding_the_watch_shows_the_time_date_days_temperature_and_weather_icon_and_UseItem_turns_its_face()
        {
            NewGame();
            Play.Do("hold Watch 0.5");
            PlayerWatch watch = PlayerWatch.Instance;
            Assert.Equal("11:00", Scene.Get<UnityEngine.UI.Text>(watch, "_clockText").text);
            // On the first day, no days have been survived yet.
            Assert.Equal("0 DAYS SURVIVED", Scene.Get<UnityEngine.UI.Text>(watch, "_daysText").text);
            Assert.EndsWith("F", Scene.Get<UnityEngine.UI.Text>(watch, "_temperatureText").text);
            Assert.Equal(1f, Scene.Get<UnityEngine.UI.Slider>(watch, "_healthBar").value);
            UnityEngine.UI.Image icon = Scene.Get<UnityEngine.UI.Image>(watch, "_weatherIndicatorImage");
            Assert.Equal("Watch_Day", icon.sprite.name);
            // The console sets the time to 23, and raising the watch again switches the icon to
            // night.
            Play.Do("press Backslash", "type devtools.time 23", "press Backslash", "hold Watch 0.5");
            Assert.Equal("Watch_Night", icon.sprite.name);
            // A current weather event takes the icon over from night.
            AtmosphereStorm.Instance.CurrentWeatherEvent = AtmosphereStorm.Instance.WeatherEvents[0];
            Play.Do("hold Watch 0.5");
            Assert.Equal("Watch_Weather", icon.sprite.name);

            // Two keys at once: the watch held while UseItem is pressed.
            Input.SetKey(KeyCode.T, true);
            Play.Do("press UseItem");
            Input.SetKey(KeyCode.T, false);
            // An active _watchMode2 means the face has turned to its second mode.
            Assert.True(Scene.Get<GameObject>(watch, "_watchMode2").activeSelf);
        }
    }
}
