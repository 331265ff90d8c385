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

        // A campfire placed just ahead of the life raft, as the crafter places it.
        static Construction_CAMPFIRE NewGameWithFire()
        {
            Play.NewGame();
            return Place<Construction_CAMPFIRE>("CAMPFIRE", new Vector3(60f, 0.4f, -58.5f), null);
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

        // The spit crafted onto the fire as a player does it, with the meat in hand.
        [Fact]
        public void Meat_in_the_burning_fire_and_meat_held_onto_its_spit_cook_stay_cooked_past_done_and_come_off_the_spit()
        {
            Construction_CAMPFIRE fire = NewGameWithFire();
            fire.Light();
            InteractiveObject_FOOD inFire = Meat(fire, 0.3f);
            Play.Do("press Slash", "click Raw Meat", "click CreatePrefabButton", "press Slash", "wait 0.5", "press Pickup", "wait 0.5",
                "press Slash", "click STICK", "click CreatePrefabButton", "click CreatePrefabButton", "click CreatePrefabButton", "press Slash",
                "axis Mouse Y -1", "wait 0.14", "axis Mouse Y 0", "press Crafting", "wait 0.5", "click Spit", "click CRAFT", "wait 0.5", "hold UseItem 0.2", "wait 0.5",
                "hold Pickup 1", "wait 0.2");
            var spit = Object.FindObjectOfType<Constructing_SPIT>();
            InteractiveObject_FOOD onSpit = spit.Food;
            Assert.True(onSpit && onSpit != inFire && spit.IsCooking);
            Assert.Equal("Spit - Raw Meat", spit.Selecting.DisplayName);
            Assert.True(inFire.Cooking.GetCookingProgress() < 100f && onSpit.Cooking.GetCookingProgress() < 100f);

            Clock(13);
            Assert.Equal(0f, inFire.Cooking.GetCookingProgress());
            Assert.Equal(0f, onSpit.Cooking.GetCookingProgress());
            Play.Do("hold Pickup 1", "wait 0.5");
            Assert.True(onSpit.IsPickedUp && !spit.Food);
        }

        // The fire cooks no longer than its fuel lasts: half an hour of fuel leaves a two-hour jump's meat half cooked and the fire out.
        [Fact]
        public void A_time_jump_cooks_only_as_long_as_the_fuel_lasts()
        {
            Construction_CAMPFIRE fire = NewGameWithFire();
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
            Construction_CAMPFIRE fire = NewGameWithFire();
            Connector connector = fire.MyConnectors.First(c => c.Type == ConnectorType.CAMPFIRE_EXTENSION_LEVEL_2);
            Place<Constructing_SMOKER>("SMOKER", connector.transform.position, connector);
            InteractiveObject_FOOD meat = Meat(fire, 1.1f);
            meat.EnablePhysics();   // let go inside the smoker's box, it comes to rest on its top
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
