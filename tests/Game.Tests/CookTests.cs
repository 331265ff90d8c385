using System.Linq;
using Host;
using Prinelix;
using Prinelix.Crafting;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class CookTests
    {
        const string P = "Prefabs/StrandedObjects/";

        // New Game at 11 o'clock with a campfire placed just ahead of the life raft and that piece snapped to its connector.
        static Construction_CAMPFIRE NewGameWithFire<T>(ConnectorType on, out T piece) where T : Constructing
        {
            Play.Start(world: true);
            MainMenuController.Instance.NewGame();
            Play.Do("wait 6", "press Escape", "wait 3");
            var fire = Place<Construction_CAMPFIRE>("CAMPFIRE", new Vector3(60f, 0.4f, -58.5f), null);
            Connector connector = fire.MyConnectors.First(c => c.Type == on);
            piece = Place<T>(typeof(T) == typeof(Constructing_SPIT) ? "SPIT" : "SMOKER", connector.transform.position, connector);
            return fire;
        }

        static T Place<T>(string prefab, Vector3 position, Connector snapTo) where T : Constructing
        {
            T piece = Object.Instantiate(Resources.Load<GameObject>(P + "Building/" + prefab), position, Quaternion.identity).GetComponent<T>();
            piece.SnappedConnector = snapTo;
            piece.Place();
            return piece;
        }

        // Raw meat where it fell, at that height above the fire.
        static InteractiveObject_FOOD Meat(Construction_CAMPFIRE fire, float height)
        {
            return Object.Instantiate(Resources.Load<GameObject>(GamePrefabs.SmallMeat), fire.transform.position + Vector3.up * height, Quaternion.identity)
                .GetComponent<InteractiveObject_FOOD>();
        }

        static void Clock(int hour)
        {
            Play.Do("press Backslash", "type devtools.time " + hour, "press Backslash", "wait 0.1");
        }

        [Fact]
        public void Meat_in_the_burning_fire_and_meat_held_onto_its_spit_cook_and_stay_cooked_past_done()
        {
            Construction_CAMPFIRE fire = NewGameWithFire(ConnectorType.CAMPFIRE_EXTENSION_LEVEL_1, out Constructing_SPIT spit);
            fire.Light();
            InteractiveObject_FOOD inFire = Meat(fire, 0.3f);
            Play.Do("press Slash", "click Raw Meat", "click CreatePrefabButton", "press Slash", "wait 0.5", "press Pickup", "wait 0.5",
                "axis Mouse Y -1", "wait 0.1", "axis Mouse Y 0", "hold Pickup 1", "wait 0.2");
            InteractiveObject_FOOD onSpit = spit.Food;
            Assert.True(onSpit && onSpit != inFire && spit.IsCooking);
            Assert.Equal("Spit - Raw Meat", spit.Selecting.DisplayName);
            Assert.True(inFire.Cooking.GetCookingProgress() < 100f && onSpit.Cooking.GetCookingProgress() < 100f);

            Clock(13);
            Assert.Equal(0f, inFire.Cooking.GetCookingProgress());
            Assert.Equal(0f, onSpit.Cooking.GetCookingProgress());
        }

        // The fire cooks no longer than its fuel lasts: half an hour of fuel leaves a two-hour jump's meat half cooked and the fire out.
        [Fact]
        public void A_time_jump_cooks_only_as_long_as_the_fuel_lasts()
        {
            Construction_CAMPFIRE fire = NewGameWithFire(ConnectorType.CAMPFIRE_EXTENSION_LEVEL_1, out Constructing_SPIT spit);
            Scene.Wire(fire, "_fuelHours", 0.5f);
            fire.Light();
            InteractiveObject_FOOD meat = Meat(fire, 0.3f);
            Play.Do("wait 0.1");
            Clock(13);
            Assert.InRange(meat.Cooking.GetCookingProgress(), 49f, 51f);
            Assert.False(fire.IsBurning);
        }

        // The smoker smokes only over a burning fire; smoked meat no longer spoils and is named so.
        [Fact]
        public void Meat_in_the_smoker_over_a_burning_fire_is_smoked_after_its_hours_and_no_longer_spoils()
        {
            Construction_CAMPFIRE fire = NewGameWithFire(ConnectorType.CAMPFIRE_EXTENSION_LEVEL_2, out Constructing_SMOKER smoker);
            InteractiveObject_FOOD meat = Meat(fire, 1.1f);
            Play.Do("wait 0.1");
            Clock(18);
            Assert.False(meat.Smoking.Smoked);

            fire.Light();
            Play.Do("wait 0.1");
            Clock(23);
            Assert.False(meat.Smoking.Smoked);
            Clock(24);
            Assert.True(meat.Smoking.Smoked && !meat.Spoilable);
            Assert.Equal("Smoked Raw Meat", meat.OriginalDisplayName);
        }
    }
}
