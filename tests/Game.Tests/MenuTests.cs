/*
 * Drives the menus through clicks and key presses by name and checks what they show. Shown finds
 * the visible text of a named label. The tests load level 2 after setting Game.State, then check
 * pausing, quitting, creating the world and loading it again, the death screen, subtitles and the
 * audio volume.
 */
using System;
using System.IO;
using System.Linq;
using Host;
using Prinelix;
using Prinelix.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    public class MenuTests
    {
        /// <summary>
        /// Returns the last enabled Text with this name, or null if none is shown.
        /// </summary>
        static string Shown(string name)
        {
            Text text = Object.FindObjectsOfType<Text>().LastOrDefault(t => t.name == name && t.enabled);
            return text ? text.text : null;
        }

        [Fact]
        public void The_main_menu_opens_options_and_the_pause_menu_pauses_the_game_and_quits_to_the_main_menu()
        {
            Play.Start(world: true);
            MainMenuViewPresenter view = Object.FindObjectOfType<MainMenuViewPresenter>();
            Play.Do("click OptionsButton");
            Assert.True(OptionsMenu.Instance.IsOpen);
            Play.Do("click BACK");
            Assert.False(OptionsMenu.Instance.IsOpen);
            Assert.True(view.MainMenuControlGroup.activeSelf);

            // The state is set before level 2 is loaded, so the level starts waiting.
            Game.State = GameState.IN_GAME_STATE_WAITING;
            Engine.LoadLevel(2);
            view = Object.FindObjectOfType<MainMenuViewPresenter>();
            Play.Do("wait 1", "press PauseMenu");
            Assert.True(view.PauseMenuControlGroup.activeSelf);
            // Pausing sets the time scale to 0.
            Assert.Equal(0f, Time.timeScale);
            Play.Do("click RESUME");
            Assert.Equal(1f, Time.timeScale);

            Play.Do("press PauseMenu", "click QUIT");
            Assert.Equal("QUIT", Shown("Title"));
            Play.Do("click YES", "wait 2");
            Assert.Equal(GameState.MAIN_MENU, Game.State);
            Assert.True(Object.FindObjectOfType<MainMenuViewPresenter>().MainMenuControlGroup.activeSelf);

            // A handler on Application.quitting records the quit, and it is removed again
            // afterwards.
            bool quit = false;
            Action onQuit = () => quit = true;
            Application.quitting += onQuit;
            Play.Do("click QUIT TO DESKTOP");
            Application.quitting -= onQuit;
            Assert.True(quit);
        }

        [Fact]
        public void My_game_creates_the_world_from_a_typed_seed_loads_it_next_time_and_New_Game_loads_the_intro()
        {
            Play.Start();
            string world = Prinelix.Terrain.World.WORLD_FOLDER_PATH;
            // On an empty data folder only the world is missing: the custom maps' folder is there, as installed.
            Play.Do("click MyGameButton", "wait 1");
            Assert.Equal("ERROR", Shown("Title"));
            Assert.StartsWith("There were errors loading the world", Shown("Message"));
            Play.Do("click OK", "wait 1");
            Assert.Equal("CREATE NEW WORLD", Shown("Title"));
            Play.Do("type 12345", "click OK", "wait 1");
            Assert.True(File.Exists(Path.Combine(world, "Seed.sdd")));
            // The new world has 25 folders, one for each of the 25 map slots.
            Assert.Equal(25, Directory.GetDirectories(world).Length);
            Assert.Equal("12345", Shown("WorldSeed"));
            Assert.Equal(25, Object.FindObjectsOfType<MapSlot>().Length);

            // The next run loads that world.
            Engine.Reset();
            // Engine.Reset followed by Program.Start stands for the next run of the program.
            Program.Start();
            Play.Do("click MyGameButton", "wait 1");
            Assert.Equal("12345", Shown("WorldSeed"));
            Play.Do("click GENERATE");
            // GENERATE asks for confirmation, because it would erase the save.
            Assert.Equal("WARNING! Creating a new world will ERASE ANY EXISTING SAVE FILE!", Shown("Message"));
            Play.Do("click CANCEL", "click BACK");
            // Going back closes the panel, so the seed label is no longer shown.
            Assert.Null(Shown("WorldSeed"));

            MainMenuController menu = MainMenuController.Instance;
            Play.Do("click MyGameButton", "wait 1", "click NEW GAME", "wait 2");
            Assert.Equal(GameState.INTRO, Game.State);
            // The menu controller is destroyed when the intro loads.
            Assert.True(menu == null);
        }

        [Fact]
        public void The_death_screen_waits_for_escape_and_subtitles_show_for_their_time()
        {
            Play.Start(world: true);
            Game.State = GameState.IN_GAME_STATE_PLAYING;
            Engine.LoadLevel(2);
            Play.Do("wait 1");
            ImageViewAdapter black = Object.FindObjectOfType<FaderView>().BlackImage;
            // The fader's black image is transparent once the level has loaded.
            Assert.True(black.Color.a < 0.01f);

            PlayerSpeech.Play(PlayerSpeechTags.POISON);
            Play.Do("wait 0.5");
            // The subtitle shows the text key while it plays.
            Assert.Equal("STATUS_POISON", Shown("Subtitles"));
            Play.Do("wait 7");
            // The subtitle is gone after its time.
            Assert.Null(Shown("Subtitles"));

            MainMenuController.Instance.QuitDeadGame();
            Play.Do("wait 3");
            // The screen fades to fully black.
            Assert.Equal(1f, black.Color.a);
            Play.Do("wait 6", "wait 2");
            Assert.True(Object.FindObjectOfType<GameScreensView>().DeathScreenGroup.activeSelf);
            // The game stays in the playing state until Escape is pressed.
            Assert.Equal(GameState.IN_GAME_STATE_PLAYING, Game.State);
            Play.Do("press Escape", "wait 4");
            Assert.Equal(GameState.MAIN_MENU, Game.State);
        }

        [Fact]
        public void Sounds_play_through_the_audio_manager_at_the_volumes_applied_in_the_options()
        {
            Play.Start(world: true);
            Game.State = GameState.IN_GAME_STATE_WAITING;
            Engine.LoadLevel(2);
            AudioManager audio = AudioManager.Instance;
            audio.enabled = true;   // as the level's player has it
            // LeftArrow moves the master slider down one step, and APPLY writes the value to the
            // mixer.
            Play.Do("wait 1", "press PauseMenu", "click OptionsPauseButton", "click AUDIO", "click MasterVolumeSlider", "press LeftArrow", "click APPLY");
            var mixer = Scene.Get<UnityEngine.Audio.AudioMixer>(audio, "_audioMixer");
            // The master volume is checked against -8 to three decimal places.
            Assert.Equal(-8f, mixer.m_Parameters["MasterVolume"], 3);

            AudioClip clip = Resources.Load<AudioClip>("Audio/Test");
            Prinelix.Events.EventManager.RaiseEvent(new Prinelix.Events.PlayAudioEvent(clip));
            // A raised audio event plays its clip on the manager's filtered source.
            Assert.Same(clip, Scene.Get<AudioSource>(audio, "_filteredAudio").m_PlayedClip);
        }
    }
}
