/*
 * Exercises the save and options files directly, without playing. The first test saves the menu
 * scene and reads the file's JSON back, then backs it up and deletes it. The second writes options
 * and reads them back, then breaks the file so loading falls back to new settings objects. The
 * third loads a level with a hand-made save through LevelLoader and checks the state and calendar
 * it ends with.
 */
using System.IO;
using Prinelix;
using Prinelix.Serialization.Json;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class SavingTests
    {
        [Fact]
        public void The_save_file_holds_the_scene_saveables_and_is_backed_up_and_deleted()
        {
            Play.Start();
            GameTime.Instance.MilitaryTime_NoEvents = 9.5f;
            GameCalendar.Instance.SetFromAtmosphere(2030, 4, 12, 7);
            bool saved = false;
            // The callback has run by the time Save returns, so saved is already true on the next
            // line.
            SaveManager.Save(() => saved = true);

            Assert.True(saved);
            JObject file = SaveManager.LoadSaveFile();
            Assert.Equal(12, file.GetField("GameCalendar").GetField("Day").GetValue<int>());
            // Tick is a boolean field of the saved GameTime and must be true here.
            Assert.True(file.GetField("GameTime").GetField("Tick"));
            // There is no world in the menu, so the save can't be continued.
            Assert.False(SaveManager.ValidateSaveFile());

            string path = Path.Combine(Application.persistentDataPath, SaveManager.SAVE_FILE_NAME);
            // The backup comes before the delete, so the .bak copy holds the text the deleted file
            // had.
            SaveManager.BackupSaveFile();
            SaveManager.DeleteSaveFile();
            Assert.Null(SaveManager.LoadSaveFile());
            // The backup is the same path with .bak appended, and its text equals the saved JSON.
            Assert.Equal(file.ToString(), File.ReadAllText(path + ".bak"));
        }

        [Fact]
        public void Options_are_saved_and_read_back_and_a_broken_file_gives_the_defaults()
        {
            Play.Start();
            Options.Load();
            Options.GeneralSettings.OceanRotationIntensity = 0.75f;
            Options.InputSettings.KEYS_JUMP = "J";
            Options.Save();
            Options.GeneralSettings.OceanRotationIntensity = 0f;
            Options.Load();
            Assert.Equal(0.75f, Options.GeneralSettings.OceanRotationIntensity);
            Assert.Equal("J", Options.InputSettings.KEYS_JUMP);

            // The JSON is cut off after its first key, so it cannot be parsed.
            File.WriteAllText(Path.Combine(Application.persistentDataPath, "Options.json"), "{\"GeneralSettings\":");
            Options.Load();
            // The defaults come from freshly made settings objects, not from the values loaded
            // before.
            Assert.Equal(new GeneralSettings().OceanRotationIntensity, Options.GeneralSettings.OceanRotationIntensity);
            Assert.Equal(new InputSettings().KEYS_JUMP, Options.InputSettings.KEYS_JUMP);
        }

        [Fact]
        public void A_loaded_level_gets_its_save_and_moves_to_the_playing_state()
        {
            Play.Start();
            // The Game level is registered with the Systems rig so that LevelLoader can load it in
            // this run.
            Engine.RegisterLevel(Host.Levels.Game, () => Host.Rigs.Systems());
            JObject save = new JObject();
            // The calendar values in the save: year 2040, month 2, day 3, with 9 days elapsed.
            save.AddField("GameCalendar", new JObject("{\"Year\":2040,\"Month\":2,\"Day\":3,\"DaysElapsed\":9}"));
            bool loaded = false;

            // The load starts from RESUME_GAME and must end in IN_GAME_STATE_PLAYING.
            global::Game.State = GameState.RESUME_GAME;
            LevelLoader.LoadLevel(Host.Levels.Game, save, () => loaded = true);
            // The load does not finish at once: IsLoading holds until frames are stepped.
            Assert.True(LevelLoader.IsLoading);
            // Three frames are enough for the load to finish and call back.
            Engine.Step(3);

            Assert.True(loaded);
            Assert.False(LevelLoader.IsLoading);
            Assert.Equal(GameState.IN_GAME_STATE_PLAYING, global::Game.State);
            Assert.Equal(new[] { 2040, 2, 3, 9 }, new[] { GameCalendar.Instance.Year, GameCalendar.Instance.Month, GameCalendar.Instance.Day, GameCalendar.Instance.DaysElapsed });
        }
    }
}
