using System.Linq;
using Prinelix;
using Prinelix.Crafting;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class SaveTests
    {
        static Holder Hands { get { return FISingleton<Holder>.Instance; } }

        static void NewGame()
        {
            Play.Start(world: true);
            MainMenuController.Instance.NewGame();
            Play.Do("wait 6", "press Escape", "wait 3");
        }

        static void Spawn(string prefab)
        {
            Play.Do("press Slash", "click " + prefab, "click CreatePrefabButton", "press Slash", "wait 0.5");
        }

        [Fact]
        public void A_game_saved_from_the_pause_menu_continues_from_My_Game_with_its_clock_player_items_and_objects()
        {
            NewGame();
            Spawn("Banana");
            Play.Do("press Pickup", "wait 1");
            Spawn("Water Bottle");
            Play.Do("press Pickup", "wait 1", "axis Vertical 1", "wait 1", "axis Vertical 0", "wait 1");
            Play.Do("press Backslash", "type devtools.time 15", "press Backslash", "press P", "click SaveGamePauseButton");
            Assert.Contains(NotificationSystem.Instance.Notifications, n => n.Text == "Game saved.");
            Vector3 position = PlayerMovement.Instance.transform.position;
            float calories = PlayerStatistics.Instance.CaloriesPercent;

            Play.Do("press P", "click QUIT", "click YES", "wait 3", "click MyGameButton", "wait 2", "click ContinueGameButton", "wait 5");
            Assert.Equal(GameState.IN_GAME_STATE_PLAYING, global::Game.State);
            // Afloat, the player rides the waves up and down.
            Assert.True(Vector3.Distance(position, PlayerMovement.Instance.transform.position) < 0.3f);
            Assert.Equal(15, GameTime.Instance.Hours);
            Assert.Equal(calories, PlayerStatistics.Instance.CaloriesPercent, 2);
            Assert.Equal("Banana", ((BaseObject)Hands.CurrentObject).DisplayName);
            Assert.Equal(new[] { "Lighter", "Flare Gun", "Water Bottle" }, Hands.Storage.Storage.Select(i => ((BaseObject)i).DisplayName));
            Assert.True(Vector3.Distance(new Vector3(60f, 0.2f, -60f), Object.FindObjectOfType<InteractiveObject_LIFERAFT>().transform.position) < 0.01f);
        }
    }
}
