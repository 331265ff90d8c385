/*
 * Saves games, quits to the main menu, continues them, then checks what the loaded world holds.
 * QuitAndContinue is the shared path: it reads the save file and lets a test rewrite the JSON. It
 * writes the JSON back under SaveManager.SAVE_FILE_NAME, quits from the pause menu and calls
 * ContinueGame. The first test edits the file so that zone 17 carries a raft under a changed map
 * version and zone 12 an unknown prefab id. It then checks that references survive and that the
 * changed zone is generated anew. The others save from the pause menu and from a bed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Host;
using Prinelix;
using Prinelix.Crafting;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

namespace Tests
{
    public class SaveTests
    {
        /// <summary>
        /// The Holder singleton is the player's hands; its Storage holds the carried items.
        /// </summary>
        static Holder Hands { get { return FISingleton<Holder>.Instance; } }

        static void Spawn(string prefab)
        {
            // Opens the testing console with Slash, creates the named prefab, closes the console
            // and waits half a second.
            Play.Do("press Slash", "click " + prefab, "click CreatePrefabButton", "press Slash", "wait 0.5");
        }

        // Quits to the main menu and continues the save, edited first as a later game would find it.
        static void QuitAndContinue(Action<JObject> edit = null)
        {
            // The file is rewritten before quitting, and ContinueGame then loads the rewritten
            // contents.
            JObject save = SaveManager.LoadSaveFile();
            if (edit != null) edit(save);
            File.WriteAllText(Path.Combine(Application.persistentDataPath, SaveManager.SAVE_FILE_NAME), save.ToString());
            Play.Do("press P", "click QUIT", "click YES", "wait 2");
            // What My Game's Continue button calls (the host run goes through the button).
            MainMenuController.Instance.ContinueGame();
            Play.Do("wait 5");
        }

        [Fact]
        public void Continue_relinks_a_palm_to_its_coconuts_by_reference_and_generates_afresh_a_zone_whose_map_version_changed()
        {
            Play.NewGame();
            // Zone 12 is the start zone. The palm is parented to its SaveContainer so that the
            // zone's save includes it.
            Zone start = StrandedWorld.Instance.Zones[12];
            GameObject palm = Prefabs.CreatePrefabFromId("PALM_TREE");
            palm.transform.SetParent(start.SaveContainer);
            // This is 10 units east of the raft's spot at (60, 0.2, -60).
            palm.transform.position = new Vector3(70f, 0f, -60f);
            Play.Do("wait 0.5");
            // The coconuts' reference ids are taken before the save, to be matched after loading.
            string[] fruits = Fruits().Select(f => f.ReferenceId).ToArray();
            // The zone east of the start holds the raft in the save, under a map version that is no longer its map's.
            SaveManager.Save();
            QuitAndContinue(save =>
            {
                // Zones are read by index: 12 is the start zone and 17 is the one to its east.
                JObject zones = save.GetField("StrandedWorld").GetField("Zones"), east = zones.Children[17], objects = new JObject();
                // The raft's saved entry is copied from zone 12 into zone 17's objects under the
                // key [0]LIFE_RAFT.
                objects.AddField("[0]LIFE_RAFT", zones.Children[12].GetField("Objects").Children.First(o => o.GetField("prefab").GetValue<string>() == "LIFE_RAFT"));
                east.AddField("Objects", objects);
                east.AddField("Version", 1);
                // An id that no prefab has is logged and skipped; the zone loads on.
                zones.Children[12].GetField("Objects").AddField("[99]GONE", new JObject("{\"prefab\":\"GONE\"}"));
            });

            // The same reference ids, in the same order, with each fruit attached, show the palm
            // was relinked to its coconuts.
            Assert.Equal(fruits, Fruits().Select(f => f.ReferenceId));
            Assert.All(Fruits(), f => Assert.True(f.IsAttached));
            // Moving the player to x 600, inside zone 17, makes that zone load.
            PlayerMovement.Instance.transform.position = new Vector3(600f, 0.2f, -60f);
            Play.Do("wait 1");
            SaveablePrefab[] generated = StrandedWorld.Instance.Zones[17].SaveContainer.GetComponentsInChildren<SaveablePrefab>();
            Assert.NotEmpty(generated);
            // The zone has objects but not the saved raft, so it was generated afresh rather than
            // loaded.
            Assert.DoesNotContain(generated, o => o.PrefabId == "LIFE_RAFT");
        }

        static List<InteractiveObject_FOOD> Fruits()
        {
            return Scene.Get<List<InteractiveObject_FOOD>>(Object.FindObjectOfType<InteractiveObject_PALM>(), "_fruits");
        }

        [Fact]
        public void A_game_saved_from_the_pause_menu_continues_with_its_clock_player_items_and_a_dropped_item()
        {
            Play.NewGame();
            Spawn("Water Bottle");
            // The bottle is picked up and then dropped, so it is saved as a loose object.
            Play.Do("press Pickup", "wait 1", "press DropItem", "wait 1");
            Spawn("Banana");
            // The banana stays in the hands while the player walks forward for a second.
            Play.Do("press Pickup", "wait 1", "axis Vertical 1", "wait 1", "axis Vertical 0", "wait 1");
            // The console sets the clock to 15, then the game is saved from the pause menu.
            Play.Do("press Backslash", "type devtools.time 15", "press Backslash", "press P", "click SaveGamePauseButton");
            Assert.Contains(NotificationSystem.Instance.Notifications, n => n.Text == "Game saved.");
            // Positions and calories are taken after the save, to compare with the continued game.
            Vector3 position = PlayerMovement.Instance.transform.position, bottle = Object.FindObjectOfType<InteractiveObject_FOOD>().transform.position;
            float calories = PlayerStatistics.Instance.CaloriesPercent;

            QuitAndContinue();
            Assert.Equal(GameState.IN_GAME_STATE_PLAYING, global::Game.State);
            // Afloat, the player rides the waves up and down.
            Assert.True(Vector3.Distance(position, PlayerMovement.Instance.transform.position) < 0.3f);
            Assert.Equal(15, GameTime.Instance.Hours);
            Assert.Equal(calories, PlayerStatistics.Instance.CaloriesPercent, 2);
            // Fresh: the clock is loaded before the held food measures its age.
            Assert.Equal("Banana", ((InteractiveObject)Hands.CurrentObject).GetDisplayName());
            Assert.Equal(new[] { "Lighter", "Flare Gun" }, Hands.Storage.Storage.Select(i => ((BaseObject)i).DisplayName));
            // The dropped bottle is the only food named Water Bottle, and it is back within 0.01
            // of where it lay.
            Assert.True(Vector3.Distance(bottle, Object.FindObjectsOfType<InteractiveObject_FOOD>().Single(f => f.DisplayName == "Water Bottle").transform.position) < 0.01f);
            // The raft is back at its starting spot.
            Assert.True(Vector3.Distance(new Vector3(60f, 0.2f, -60f), Object.FindObjectOfType<InteractiveObject_LIFERAFT>().transform.position) < 0.01f);
        }

        [Fact]
        public void The_bed_saves_the_game_that_My_Game_then_offers_to_continue_and_without_a_save_file_it_offers_none()
        {
            Play.Start(world: true);
            Play.Do("click MyGameButton");
            // Before any save in this run, My Game hides its Continue button.
            Assert.False(Object.FindObjectOfType<Prinelix.UI.MyGameViewPresenter>().ContinueGameButton.gameObject.activeSelf);
            MainMenuController.Instance.NewGame();
            // The intro is skipped at six seconds, and three more seconds pass before the bed is
            // spawned.
            Play.Do("wait 6", "press Escape", "wait 3");
            Spawn("Bed");
            // Holding Pickup on the bed opens its menu, whose SAVE writes the game.
            Play.Do("hold Pickup 0.5", "click SAVE");
            Assert.Contains(NotificationSystem.Instance.Notifications, n => n.Text == "Game saved.");

            // This time the game is continued through My Game's Continue button, which the bed's
            // save has made active.
            Play.Do("press P", "click QUIT", "click YES", "wait 2", "click MyGameButton", "click ContinueGameButton", "wait 5");
            Assert.Equal(GameState.IN_GAME_STATE_PLAYING, global::Game.State);
        }
    }
}
