using Prinelix.Crafting;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class CampTests
    {
        // New Game with a campfire placed on the sea just ahead of the life raft, and the hand drill in hand.
        static Construction_CAMPFIRE NewGameWithFireAndDrill()
        {
            Play.Start(world: true);
            MainMenuController.Instance.NewGame();
            Play.Do("wait 6", "press Escape", "wait 3");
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
            Play.Do("hold Pickup 0.5", "press UseItem", "wait 0.3", "press Escape", "wait 0.5");
            Assert.False(fire.IsBurning);

            Play.Do("hold Pickup 0.5");
            Assert.Contains(NotificationSystem.Instance.Notifications, n => n.Text.Contains("repeatedly to start a fire."));
            for (int i = 0; i < 8; i++) Play.Do("press UseItem", "wait 0.3");
            Assert.True(fire.IsBurning);
        }
    }
}
