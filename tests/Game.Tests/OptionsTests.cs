/*
 * Drives the options menu by clicking named buttons and checks what is applied, saved to disk and
 * read back. Shown reads the visible label of a named Text, so the assertions can see what the
 * menu displays. The first test applies a volume and a key, reloads Options from the file, then
 * checks the new pause key in a loaded level. Its finally puts the default keys back into both
 * Options and CInputSettings so the rebinding does not carry into later tests. The second walks
 * the graphics presets and the prompts that ask before unsaved changes are lost.
 */
using System.Linq;
using Host;
using Prinelix.Utilities.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class OptionsTests
    {
        static string Shown(string name)
        {
            // Of several enabled Text objects with this name, the last one found is taken; when
            // there is none, the result is null.
            Text text = Object.FindObjectsOfType<Text>().LastOrDefault(t => t.name == name && t.enabled);
            return text ? text.text : null;
        }

        [Fact]
        public void Applied_options_are_saved_reloaded_and_a_rebound_key_answers_in_the_next_level()
        {
            Play.Start(world: true);
            Options.Load();
            try
            {
                Play.Do("click OptionsButton", "click AUDIO", "click MasterVolumeSlider", "press LeftArrow", "click APPLY");
                // Reset asks, then takes the values back from the file.
                Play.Do("press LeftArrow", "click RESET", "click YES");
                // Only the applied step survives: the slider is back at the 0.9 that APPLY saved,
                // compared to three decimals.
                Assert.Equal(0.9f, Object.FindObjectsOfType<Slider>().First(s => s.name == "MasterVolumeSlider").value, 3);
                Play.Do("click INPUT", "click PauseButton");
                Assert.Equal("PRESS A KEY", Shown("PauseButtonText"));
                Play.Do("press K", "click APPLY", "click BACK");

                // Reloading from the file shows that both values were written, not just held in
                // memory.
                Options.Load();
                Assert.Equal(0.9f, Options.AudioSettings.MasterVolume, 3);
                Assert.Equal("K", Options.InputSettings.KEYS_PAUSE_MENU);

                Game.State = GameState.IN_GAME_STATE_WAITING;
                Engine.LoadLevel(2);
                Play.Do("wait 1", "press K");
                // A time scale of zero shows that the rebound K paused the game.
                Assert.Equal(0f, Time.timeScale);
            }
            finally
            {
                Options.InputSettings = new InputSettings();
                CInputSettings.LoadInput(Options.InputSettings);
            }
        }

        [Fact]
        public void A_preset_sets_the_graphics_a_change_makes_it_custom_and_unsaved_changes_are_asked_about()
        {
            Play.Start();
            Options.Load();
            Play.Do("click OptionsButton", "click GRAPHICS", "click PresetNext");
            Assert.Equal("HIGH", Shown("Preset"));
            Assert.Equal(GraphicsPreset.HIGH.ShadowQuality.GetDescriptionAttribute(), Shown("ShadowQuality"));
            Play.Do("click ShadowQualityNext");
            Assert.Equal("CUSTOM", Shown("Preset"));

            // Another tab asks first; NO drops the changes.
            Play.Do("click INPUT");
            Assert.Equal("SAVE CHANGES", Shown("Title"));
            Play.Do("click NO");
            // With the changes dropped, the preset is MEDIUM again, as it was before the presets
            // were stepped through.
            Assert.Equal(Quality_Preset.MEDIUM, Options.GraphicsSettings.Preset);

            // A key bound elsewhere is taken as it is: both actions have it. Back asks, YES applies.
            Play.Do("click JumpButton", "press E", "click BACK", "click YES");
            Assert.Equal("E", Options.InputSettings.KEYS_JUMP);
            Assert.Equal("E", Options.InputSettings.KEYS_PICKUP);
            Assert.False(OptionsMenu.Instance.IsOpen);
            Options.InputSettings = new InputSettings();
        }
    }
}
