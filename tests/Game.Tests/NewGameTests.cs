/*
 * Plays the opening of a new game with scripted input, once with the intro skipped and once played
 * through, and checks the state each path leaves. Both start with Play.Start(world: true) and
 * MainMenuController.NewGame. The skipped path presses Escape twice, the second time after the
 * PrivateJet is in the scene. The played path waits out the intro and swims to the raft.
 * TutorialCompleted reads the tutorial flag from the prefs file, so the skipped path must leave it
 * unset and the played path must set it.
 */
using System.IO;
using System.Linq;
using Prinelix;
using Prinelix.Crafting;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class NewGameTests
    {
        [Fact]
        public void A_skipped_intro_starts_the_game_on_the_life_raft_with_the_starting_items()
        {
            Play.Start(world: true);
            MainMenuController.Instance.NewGame();
            Play.Do("wait 3", "press Escape");
            Assert.NotNull(Object.FindObjectOfType<PrivateJet>());
            Play.Do("wait 3", "press Escape", "wait 1");

            Assert.Equal(GameState.IN_GAME_STATE_WAITING, global::Game.State);
            Vector3 raft = Object.FindObjectOfType<InteractiveObject_LIFERAFT>().transform.position;
            Assert.Equal(new Vector3(60f, 0.2f, -60f), raft);
            Vector3 player = PlayerMovement.Instance.transform.position;
            // The player stands over the raft: within 0.1 of its x and z, and above its height of
            // 0.2.
            Assert.True(Vector3.Distance(new Vector3(60f, player.y, -60f), player) < 0.1f && player.y > raft.y);
            Assert.Equal(11, GameTime.Instance.Hours);
            // The hands' storage must hold exactly these two items, in this order.
            Assert.Equal(new[] { "Lighter", "Flare Gun" }, FISingleton<Holder>.Instance.Storage.Storage.Select(i => ((BaseObject)i).DisplayName));
            Play.Do("wait 5");
            Assert.Contains(NotificationSystem.Instance.Notifications, n => n.Text.Contains("Life Raft"));
            Assert.False(TutorialCompleted());
        }

        [Fact]
        public void An_intro_played_to_the_end_by_swimming_to_the_raft_marks_the_tutorial_done()
        {
            // The whole scripted run must throw nothing.
            Assert.Empty(Play.Exceptions(() =>
            {
                Play.Start(world: true);
                MainMenuController.Instance.NewGame();
                Play.Do("wait 42");
                Assert.Contains(NotificationSystem.Instance.Notifications, n => n.Text.Contains("on the surface"));
                Play.Do("axis Vertical 1", "wait 12", "axis Vertical 0");
            }));
            Assert.True(TutorialCompleted());
            Assert.Equal(GameState.IN_GAME_STATE_WAITING, global::Game.State);
            Assert.Equal(1f, AudioListener.volume);   // the end scene's fade-out of the sound is undone
        }

        static bool TutorialCompleted()
        {
            string prefs = Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
            // The prefs file stores the flag as the key, a tab, then a typed value. A missing file
            // counts as not completed.
            return File.Exists(prefs) && File.ReadAllText(prefs).Contains("Completed_Tutorial\ti:1");
        }
    }
}
