/*
 * Runs whole new games to check how buckets, bottles, a spit and two collectors move water between
 * rain, sea, fire and each other. Each test starts its own game with Play.NewGame. It builds
 * snapped pieces through Piece and loose items through Item. It then moves time on by Play.Do
 * waits, Engine.Step or jumps of GameTime's clock, and asserts servings and saltiness. Storm
 * forces the first weather event, so a test calls it only once the objects that should catch its
 * rain exist.
 */
using System.Linq;
using Host;
using Prinelix;
using Prinelix.Crafting;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class WaterTests
    {
        /// <summary>
        /// Resources prefix shared by every prefab the tests load; Piece adds "Building/" beneath
        /// it.
        /// </summary>
        const string P = "Prefabs/StrandedObjects/";

        /// <summary>
        /// SnappedConnector is assigned before Place is called, so placement happens with the
        /// connector already set; a null snapTo places the piece unsnapped.
        /// </summary>
        static T Piece<T>(string prefab, Vector3 position, Connector snapTo = null) where T : Constructing
        {
            T piece = Object.Instantiate(Resources.Load<GameObject>(P + "Building/" + prefab), position, Quaternion.identity).GetComponent<T>();
            piece.SnappedConnector = snapTo;
            piece.Place();
            return piece;
        }

        static T Item<T>(string path, Vector3 position) where T : Component
        {
            // Unlike Piece, nothing is placed or snapped: the prefab is only instantiated and its
            // T component returned.
            return Object.Instantiate(Resources.Load<GameObject>(path), position, Quaternion.identity).GetComponent<T>();
        }

        // The storm at full humidity is the day's weather and starts now; it builds for 30 game minutes before it rains.
        static void Storm()
        {
            AtmosphereStorm storm = AtmosphereStorm.Instance;
            storm.CurrentWeatherEvent = storm.WeatherEvents[0];
            // StartWeatherEvent starts whichever event CurrentWeatherEvent holds, so the
            // assignment must come first.
            storm.StartWeatherEvent();
        }

        // A bucket left out in the rain gains a serving every 29 game minutes; held, it pours into the bottle in hand; dipped in the sea it is full of sea water.
        [Fact]
        public void Rain_fills_a_bucket_left_out_its_fresh_water_pours_into_a_bottle_and_the_sea_fills_it_with_salt_water()
        {
            Play.NewGame();
            var bottle = Play.Spawn<InteractiveObject_FOOD>("Water Bottle");
            Play.Do("press UseItem", "wait 1", "press FreeHands", "wait 0.5");
            var bucket = Play.Spawn<InteractiveObject_BUCKET>("Bucket", false);
            Storm();
            // 100 s at 50 s per 30 game minutes (the pace WeatherTests measures) is about 60 game
            // minutes: 30 of build and about 30 of rain, enough for one 29-minute serving but not
            // two.
            Play.Do("wait 100");
            Assert.Equal(1, bucket.Servings);
            Assert.Equal("Bucket Fresh Water", bucket.Selecting.DisplayName);

            // Holding Pickup pours the bucket's only serving into the bottle, so the bucket drops
            // to 0 and the bottle ends at 3.
            Play.Do("press Alpha3", "wait 0.5", "hold Pickup 0.5", "wait 0.2");
            Assert.Equal(3, bottle.Servings);
            Assert.Equal(0, bucket.Servings);

            // Looking down and walking forward for 3 s takes the held bucket into the sea, which
            // leaves it salty with 5 servings.
            Play.Do("press FreeHands", "wait 0.5", "press Pickup", "wait 0.5", "axis Mouse Y -1", "wait 0.1", "axis Mouse Y 0", "axis Vertical 1", "wait 3", "axis Vertical 0");
            Assert.True(bucket.IsSalty && bucket.Servings == 5);
        }

        [Fact]
        public void Sea_water_is_not_poured_and_a_tilted_loose_bucket_spills_a_serving_a_frame_until_empty_and_fresh_again()
        {
            Play.NewGame();
            // At y = -1 the bucket sits in the sea, so the two steps below fill it with salt
            // water.
            var bucket = Item<InteractiveObject_BUCKET>(WaterPrefabs.Bucket, new Vector3(60f, -1f, -58f));
            var bottle = Item<InteractiveObject_FOOD>(GamePrefabs.WaterBottle, new Vector3(61f, 1f, -58f));
            bottle.Servings = 1;
            Engine.Step(2);
            // The false return and the bottle's unchanged single serving both show that salt water
            // is refused.
            Assert.False(bucket.InteractWithObject(bottle));
            Assert.Equal(1, bottle.Servings);

            // Lifted out of the sea and turned 90°, the bucket spills one serving a frame: 5 − 2
            // steps = 3, and after 3 more it is at 0 and no longer salty.
            bucket.transform.position = new Vector3(60f, 1f, -58f);
            bucket.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
            Engine.Step(2);
            Assert.True(bucket.IsSalty && bucket.Servings == 3);
            Engine.Step(3);
            Assert.False(bucket.IsSalty || bucket.Servings != 0);
        }

        // A bucket of sea water on the spit of a burning fire: the collector on the spit fills its bottle by a serving a burnt hour when the clock jumps.
        [Fact]
        public void The_water_collector_on_a_spit_fills_its_bottle_from_the_cooking_bucket_and_catches_up_when_the_fire_burns_hours()
        {
            Play.NewGame();
            var fire = Piece<Construction_CAMPFIRE>("CAMPFIRE", new Vector3(60f, 0.4f, -58.5f));
            // The spit snaps to the fire's CAMPFIRE_EXTENSION_LEVEL_1 connector and the collector
            // to the spit's LEVEL_3 connector, so the three form one stack.
            var spit = Piece<Constructing_SPIT>("SPIT", fire.transform.position, fire.MyConnectors.First(c => c.Type == ConnectorType.CAMPFIRE_EXTENSION_LEVEL_1));
            var collector = Piece<Constructing_WATER_COLLECTOR>("WATER_COLLECTOR", spit.transform.position, spit.MyConnectors.First(c => c.Type == ConnectorType.CAMPFIRE_EXTENSION_LEVEL_3));
            // Set in the sea like in the test above, the bucket holds 5 servings of salt water
            // before it goes on the spit.
            var bucket = Item<InteractiveObject_BUCKET>(WaterPrefabs.Bucket, new Vector3(60f, -1f, -58f));
            var bottle = Item<InteractiveObject_FOOD>(GamePrefabs.WaterBottle, new Vector3(61f, 1f, -58f));
            bottle.Servings = 0;
            Engine.Step(2);
            // Both calls must succeed: the bucket has to hang on the spit and the bottle sit in
            // the collector before the fire is lit.
            Assert.True(spit.InteractWithObject(bucket) && collector.InteractWithObject(bottle));
            fire.Light();
            // A two-hour jump of the lit fire's clock moves two servings at once: the bottle goes
            // 0 → 2 and the bucket 5 → 3.
            GameTime.Instance.MilitaryTime += 2f;
            Assert.Equal(2, bottle.Servings);
            Assert.Equal(3, bucket.Servings);
        }

        // Away from the zone (it is saved and unloaded), a storm rains meanwhile, and back (the zone loads its objects).
        [Fact]
        public void Rain_that_fell_while_the_zone_was_away_is_caught_up_by_the_rain_collector_and_the_bucket_on_load()
        {
            Play.NewGame();
            Transform player = PlayerMovement.Instance.transform;
            Vector3 here = player.position;
            var collector = Piece<Constructing_RAIN_COLLECTOR>("RAIN_COLLECTOR", here + new Vector3(0f, 0f, 3f));
            var bottle = Item<InteractiveObject_FOOD>(GamePrefabs.WaterBottle, here);
            bottle.Servings = 0;
            // The empty bottle goes into the rain collector, whose Container is read at the end.
            collector.InteractWithObject(bottle);
            Item<InteractiveObject_BUCKET>(WaterPrefabs.Bucket, here + new Vector3(2f, 1f, 0f));
            Play.Do("wait 1");
            Zone zone = StrandedWorld.Instance.CurrentZone;

            // 700 units away is well past the 280 at which WorldTests sees a zone unload, so the
            // zone saves and unloads during the wait.
            player.position = here + new Vector3(700f, 0f, 0f);
            Play.Do("wait 3");
            Assert.False(zone.Loaded);
            // The storm starts while the zone is unloaded, so only catch-up on load can account
            // for the water.
            Storm();
            player.position = here;
            Play.Do("wait 3");
            Assert.True(zone.Loaded);
            // Re-queried because the reload restores the zone's objects from its save, so the
            // reference from before is not reused.
            collector = Object.FindObjectOfType<Constructing_RAIN_COLLECTOR>();
            Assert.Equal(2, collector.Container.Servings);
            // Two enabled images under a "Full" parent show the collector's two servings.
            Assert.Equal(2, collector.GetComponentsInChildren<Image>().Count(i => i.enabled && i.transform.parent.name == "Full"));
            Assert.Equal(1, Object.FindObjectOfType<InteractiveObject_BUCKET>().Servings);
        }
    }
}
