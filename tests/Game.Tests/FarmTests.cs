/*
 * Grows crops on farming plots and checks them through the plot's water drops, each plant's active
 * stage and the fruit hanging on it. Planted puts a plot ahead of the player and plants a fruit
 * directly; Days advances the calendar a day at a time and waits past the plot's next poll,
 * optionally watering first. Bars and Stages read private UI and plant fields, and Fruit counts
 * attached food. One test drives the whole cycle with scripted input; the others jump days to
 * check growth, rain, drought and clearing with the hoe.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prinelix;
using Prinelix.Crafting;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    public class FarmTests
    {
        const string P = "Prefabs/StrandedObjects/";

        // A plot ahead of the player, planted at noon of the first day.
        static Plot Planted(string fruit)
        {
            Play.NewGame();
            var plot = Object.Instantiate(Resources.Load<GameObject>(P + "Farming/FARMING_PLOT"), new Vector3(60f, 2f, -56f), Quaternion.identity).GetComponent<Plot>();
            // Lets the new plot run before planting into it.
            Play.Do("wait 0.1");
            plot.Plant(Resources.Load<GameObject>(P + "Food/" + fruit).GetComponent<Plantable>());
            return plot;
        }

        // Each day moves the clock on by 24 hours; the plot polls every 15 game minutes (25 s).
        static void Days(int days, Plot watered = null)
        {
            for (int i = 0; i < days; i++)
            {
                GameCalendar.Instance.IncrementDay();
                // Watering comes right after the day change, before the wait in which the plot
                // polls.
                if (watered) watered.WaterCrop(false);
                // 26 s outlasts the 25 s poll interval, so each day is seen by at least one poll.
                Play.Do("wait 26");
            }
        }

        static int Bars(Plot plot)
        {
            // Counts the enabled drop images in the plot's private water UI; a fresh watering
            // shows 5.
            return Host.Scene.Get<List<Image>>(Host.Scene.Get<WaterUI>(plot, "_waterUI"), "_drops").Count(d => d.enabled);
        }

        static int[] Stages(Plot plot)
        {
            // Index of each plant's active stage object; FindIndex gives -1 when none is active,
            // as with a dead plant.
            return plot.GetComponentsInChildren<Plant>().Select(p => Array.FindIndex(Host.Scene.Get<GameObject[]>(p, "_plantStages"), s => s.activeSelf)).ToArray();
        }

        static int Fruit()
        {
            // Only food still attached counts, so a picked fruit drops out.
            return Object.FindObjectsOfType<InteractiveObject_FOOD>().Count(f => f.IsAttached);
        }

        // Plant a Kura fruit, water it with a bottle a day later and on the next two, pick a ripe fruit on the fourth day.
        [Fact]
        public void A_fruit_held_on_a_plot_plants_its_crop_which_a_bottle_waters_until_it_bears_fruit_to_pick()
        {
            Play.NewGame();
            Play.Do("press Slash", "click Kura Fruit", "click CreatePrefabButton", "press Slash", "wait 0.5", "press Pickup", "wait 0.5",
                "press Slash", "click FARMING_PLOT", "click CreatePrefabButton", "press Slash", "axis Vertical -1", "wait 0.4", "axis Vertical 0", "wait 0.5");
            Plot plot = Object.FindObjectOfType<Plot>();
            // Holding Pickup with the Kura in hand plants it: four plants at stage 0, full water
            // and an empty hand.
            Play.Do("hold Pickup 0.5", "wait 0.5");
            Assert.Equal("Farming Plot - Kura", plot.GetComponent<Selecting>().DisplayName);
            Assert.Equal(new[] { 0, 0, 0, 0 }, Stages(plot));
            Assert.Equal(5, Bars(plot));
            Assert.Null(Holder.Instance.CurrentObject);

            Days(1);
            // A day without water costs three of the five bars.
            Assert.Equal(2, Bars(plot));
            // Turns away to spawn and pick up a water bottle, turns back and holds Pickup to water
            // the plot back to 5 bars.
            Play.Do("axis Mouse X 1", "wait 0.3", "axis Mouse X 0", "wait 0.5", "press Slash", "click Water Bottle", "click CreatePrefabButton", "press Slash",
                "wait 0.5", "press Pickup", "wait 0.5", "axis Mouse X -1", "wait 0.3", "axis Mouse X 0", "wait 0.5", "hold Pickup 0.5", "wait 0.5");
            Assert.Equal(5, Bars(plot));
            // Waters again on days 2 and 3 with the same held bottle.
            for (int day = 2; day < 4; day++)
            {
                Days(1);
                Play.Do("hold Pickup 0.5", "wait 0.5");
            }
            Days(1);
            // Three waterings leave the bottle with no servings; by day 4 all four plants are at
            // stage 4 with a fruit each.
            Assert.Equal(0, ((InteractiveObject_FOOD)Holder.Instance.CurrentObject).Servings);
            Assert.Equal(new[] { 4, 4, 4, 4 }, Stages(plot));
            Assert.Equal(4, Fruit());

            // Frees the hands and aims up at a hanging fruit; holding Pickup takes it, leaving
            // three.
            Play.Do("press FreeHands", "axis Mouse X 1", "wait 0.05", "axis Mouse X 0", "axis Mouse Y 0.85", "wait 0.0667", "axis Mouse Y 0", "wait 0.5", "hold Pickup 0.5", "wait 0.5");
            Assert.Equal(3, Fruit());
            Assert.Equal(InteractiveObjectType.FOOD_KURA, Holder.Instance.CurrentObject.CType.IType);
        }

        // Quwawa grows in 6 days: a stage a quarter of that, the last at 6 days, when its fruit hangs.
        [Fact]
        public void Plants_go_up_a_stage_each_quarter_of_the_growth_time_and_bear_fruit_once_it_is_past()
        {
            Plot plot = Planted("QUWAWA");
            // Indexed by day, so entry 0 is unused; a stage every 1.5 days gives day 1 → 0, 2 → 1,
            // 3 → 2, 4 → 2, 5 → 3 and 6 → 4.
            int[] expected = { 0, 0, 1, 2, 2, 3, 4 };
            for (int day = 1; day <= 6; day++)
            {
                // Watered every day so only growth time decides the stage.
                Days(1, plot);
                Assert.Equal(Enumerable.Repeat(expected[day], 4), Stages(plot));
                Assert.Equal(day < 6 ? 0 : 4, Fruit());
            }
        }

        [Fact]
        public void Rain_waters_the_crop_on_the_next_poll()
        {
            Plot plot = Planted("KURA");
            // A dry day leaves 2 bars.
            Days(1);
            Assert.Equal(2, Bars(plot));
            // Sets the first weather event and starts it at once.
            AtmosphereStorm.Instance.CurrentWeatherEvent = AtmosphereStorm.Instance.WeatherEvents[0];
            AtmosphereStorm.Instance.StartWeatherEvent();
            // After 40 s the bars are still 2; by 76 s a poll has seen the rain and refilled them
            // to 5.
            Play.Do("wait 40");
            Assert.Equal(2, Bars(plot));
            Play.Do("wait 36");
            Assert.Equal(5, Bars(plot));
        }

        // A day dry costs three bars; the second kills the crop, which no water brings back, and the hoe clears it.
        [Fact]
        public void Two_days_dry_kill_the_crop_and_the_hoe_clears_the_plot()
        {
            Plot plot = Planted("POTATO");
            // Two dry days take all five bars.
            Days(2);
            Assert.Equal(0, Bars(plot));
            Plant[] plants = plot.GetComponentsInChildren<Plant>();
            // Each plant shows its dead stage and no growth stage, and watering a dead crop
            // returns false.
            Assert.All(plants, p => Assert.True(Host.Scene.Get<GameObject>(p, "_deadStage").activeSelf));
            Assert.Equal(new[] { -1, -1, -1, -1 }, Stages(plot));
            Assert.False(plot.WaterCrop(false));

            var hoe = Object.Instantiate(Resources.Load<GameObject>(P + "Tools/CRUDE_HOE")).GetComponent<Constructable_HOE>();
            // The hoe clears the dead crop: the name drops the fruit, and the plants leave the
            // plot and are inactive.
            Assert.True(plot.GetComponent<Farming_PLOT>().InteractWithObject(hoe));
            Assert.Equal("Farming Plot", plot.GetComponent<Selecting>().DisplayName);
            Assert.Empty(plot.GetComponentsInChildren<Plant>());
            Assert.All(plants, p => Assert.False(p.gameObject.activeInHierarchy));
            Assert.Null(plot.Save().GetField("Plants"));   // a save holds an empty plot
        }
    }
}
