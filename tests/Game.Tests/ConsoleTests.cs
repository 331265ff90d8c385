/*
 * Checks the developer console end to end. Each test starts the game with Play.Start, opens the
 * console with Backslash, types commands through Play.Do and reads the replies from
 * Play.ConsoleText. Some tests also check what a command changed: the FPS counter, the game clock,
 * the time scale or files written under Play.Folder. ScreenText finds what an on-screen Text
 * shows.
 */
using System.IO;
using Prinelix;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class ConsoleTests
    {
        [Fact]
        public void Backslash_opens_the_console_and_typed_commands_answer()
        {
            Play.Start();
            Play.Do("press Backslash", "type help list", "type nosuch", "type help", "type help devtools.nothing");

            string output = Play.ConsoleText();
            Assert.True(DeveloperConsoleUI.Instance.IsOpen);
            Assert.Contains("fps [bool [i]state[/i]] show frames per second counter", output);
            // help list must leave out devtools.god, so not every command appears in the list.
            Assert.DoesNotContain("devtools.god", output);
            Assert.Contains("Unrecognized command: nosuch", output);
            Assert.Contains("Invalid parameter. Use list for a list of possible commands", output);
            Assert.Contains("Failed. Help not found for devtools.nothing", output);

            Play.Do("type clear", "press Backslash");
            // After clear, the console keeps only the echoed clear line and blank lines, and the
            // second Backslash closes it.
            Assert.Equal("\n> clear\n\n\n", Play.ConsoleText());
            Assert.False(DeveloperConsoleUI.Instance.IsOpen);
        }

        [Fact]
        public void Fps_command_shows_and_hides_the_counter()
        {
            Play.Start();
            Play.Do("press Backslash", "type fps true", "wait 1");
            Assert.True(FPSCounter.Instance.enabled);
            // After a second with the counter on, the Text object named FPS shows the rate.
            Assert.Contains("60.00 FPS", ScreenText("FPS"));

            Play.Do("type fps false");
            Assert.False(FPSCounter.Instance.enabled);
            Assert.Contains("Success.", Play.ConsoleText());
        }

        [Fact]
        public void Time_command_moves_the_paused_menu_clock()
        {
            Play.Start();
            Assert.Equal(20, GameTime.Instance.Hours);
            Play.Do("press Backslash", "type devtools.time 6", "wait 2");
            // The hour stays 6 with 0 minutes after two seconds of waiting, so the menu clock does
            // not run on its own.
            Assert.Equal(6, GameTime.Instance.Hours);
            Assert.Equal(0, GameTime.Instance.Minutes);
        }

        [Fact]
        public void Time_scale_is_set_only_at_the_main_menu()
        {
            Play.Start();
            // TIME_SCALE is static, so the finally puts it back even when an assert fails, keeping
            // the change out of later tests.
            try
            {
                Play.Do("press Backslash", "type devtools.testing.timescale 0");
                Assert.Contains("Invalid parameter. Enter a number greater than 0.", Play.ConsoleText());
                // Game.State is set directly to leave the main menu without starting a game, then
                // set back so the change is allowed.
                global::Game.State = GameState.NEW_GAME;
                Play.Do("type devtools.testing.timescale 2");
                Assert.Contains("Failed. Time scale can only be set at main menu.", Play.ConsoleText());
                global::Game.State = GameState.MAIN_MENU;
                Play.Do("type devtools.testing.timescale 2");
                Assert.Equal(2, GameTime.TIME_SCALE);
            }
            finally
            {
                GameTime.TIME_SCALE = 36;
            }
        }

        [Fact]
        public void Commands_of_parts_missing_from_the_level_answer_their_failure()
        {
            Play.Start();
            Play.Do("press Backslash", "type devtools.god", "type devtools.shadows true", "type devtools.testing.console true");
            string output = Play.ConsoleText();
            Assert.Contains("Failed. No PlayerDevmode component found.", output);
            Assert.Contains("Failed. No Sunshine component found.", output);
            Assert.Contains("Failed. No TestingConsole component found.", output);
        }

        [Fact]
        public void Log_view_and_dump_show_the_engine_logs()
        {
            Play.Start();
            Debug.LogWarning("a warning for the console");
            // dump is typed twice: the first writes Log.txt and the second writes Log(0).txt
            // instead of overwriting it.
            Play.Do("press Backslash", "type devtools.log.view false", "type devtools.log.dump", "type devtools.log.dump");

            Assert.Contains("Warning: a warning for the console", Play.ConsoleText());
            string first = Path.Combine(Play.Folder, "Desktop", "Log.txt");
            Assert.Contains("Success. Log file saved to: " + first, Play.ConsoleText());
            Assert.Contains("a warning for the console", File.ReadAllText(first));
            Assert.True(File.Exists(Path.Combine(Play.Folder, "Desktop", "Log(0).txt")));
        }

        static string ScreenText(string name)
        {
            // Returns the text of the first enabled Text whose GameObject has that name, in the
            // order FindObjectsOfType gives, or null when none matches.
            foreach (var text in Object.FindObjectsOfType<UnityEngine.UI.Text>())
                if (text.enabled && text.gameObject.name == name) return text.text;
            return null;
        }
    }
}
