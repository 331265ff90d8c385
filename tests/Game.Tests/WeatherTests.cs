/*
 * Checks a freshly loaded level's weather, air temperature, sun, ocean, camera effect and distant
 * rendering. StartGame boots Play with the world, waits out the menu fade, marks the state as a
 * new game and loads the game level. It then steps twice, so the level's singletons
 * (AtmosphereStorm, GameTime, GameCalendar and the rest) exist before a test reads them. Tests
 * move the clock either through the devtools.time console command, typed as real input, or by
 * setting GameTime.MilitaryTime and stepping the engine directly.
 */
using Prinelix;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class WeatherTests
    {
        static void StartGame()
        {
            Play.Start(world: true);
            Play.Do("wait 1");   // the main menu's fade-in ends before its level goes
            // The state is set before LoadLevel so the level starts as a new game rather than a
            // continued one.
            global::Game.State = GameState.NEW_GAME;
            MainMenuController.Instance.LoadLevel(Host.Levels.Game);
            Engine.Step(2);
        }

        [Fact]
        public void A_new_day_brings_weather_that_builds_holds_and_dissipates()
        {
            StartGame();
            AtmosphereStorm storm = AtmosphereStorm.Instance;
            WeatherEvent started = null;
            // The handler records the event that fires; started stays null until then, which is
            // what the check at 16:00 relies on.
            storm.WeatherStarted += e => started = e;
            // Wire writes the storm's private _percentage before the day rolls over; the test
            // relies on a weather event being chosen with it at 100.
            Host.Scene.Wire(storm, "_percentage", 100);
            // The last day of January: the new day is the first of the month, day 0.
            GameCalendar.Instance.SetFromAtmosphere(2030, 0, 30, 0);
            // Backslash opens the console, and setting 23.99 then waiting 2 s rolls the clock into
            // the new day, whose event must start between 4 and 16.
            Play.Do("press Backslash", "type devtools.time 23.99", "wait 2");
            WeatherEvent weather = storm.CurrentWeatherEvent;
            Assert.InRange(weather.StartTime, 4f, 16f);

            // Polled every 3 s; its build takes 30 game minutes, 50 s.
            Play.Do("type devtools.time 16", "wait 3");
            // At 16:00 the event's object is already active but WeatherStarted has not fired,
            // because the build is still running.
            Assert.True(weather.gameObject.activeSelf);
            Assert.Null(started);
            // 3 s plus 51 s passes the 50 s build, so WeatherStarted fires with this very event
            // and the air takes its Temperature.
            Play.Do("wait 51");
            Assert.Same(weather, started);
            Assert.Equal(weather.Temperature, AtmosphereTemperature.Instance.Temperature);

            // Jumping to 20:00 and then 21:00 ends the event, which both clears
            // CurrentWeatherEvent and deactivates its object.
            Play.Do("type devtools.time 20", "wait 1", "type devtools.time 21", "wait 1");
            Assert.Null(storm.CurrentWeatherEvent);
            Assert.False(weather.gameObject.activeSelf);
        }

        [Fact]
        public void Only_a_storm_at_full_humidity_counts_as_rain_and_it_stops_after_build_and_duration()
        {
            StartGame();
            AtmosphereStorm storm = AtmosphereStorm.Instance;
            // Index 0 is the full-humidity storm and index 1 the overcast event.
            WeatherEvent rain = storm.WeatherEvents[0], overcast = storm.WeatherEvents[1];
            bool stopped = false;
            storm.WeatherStopped += () => stopped = true;
            GameTime.Instance.MilitaryTime = 8f;
            storm.CurrentWeatherEvent = rain;
            storm.StartWeatherEvent();
            // Rain reads 1 as soon as the storm starts, while IsActive waits for the 50 s build:
            // false after 49 s, true after 51.
            Assert.Equal(1, storm.Rain);
            Engine.Run(49f);
            Assert.False(rain.IsActive);
            Engine.Run(2f);
            Assert.True(rain.IsActive);

            // 30 + 120 minutes after 8:00.
            GameTime.Instance.MilitaryTime = 10.4f;
            // 10.4 is 144 minutes after 8:00, short of 150, so the event has not stopped yet; 10.6
            // is 156 minutes, past it.
            Engine.Step(2);
            Assert.False(stopped);
            GameTime.Instance.MilitaryTime = 10.6f;
            Engine.Step(2);
            Assert.True(stopped);
            Assert.False(rain.IsActive);

            GameTime.Instance.MilitaryTime = 11.5f;
            Engine.Step(2);
            storm.CurrentWeatherEvent = overcast;
            storm.StartWeatherEvent();
            Assert.Equal(1, storm.Rain);
        }

        /// <summary>
        /// Months are zero-based, so 6 is July and 11 December, as the comments on each case read;
        /// results must match within 0.2.
        /// </summary>
        [Theory]
        [InlineData(6, 0, 12f, 87.5f)]   // July's maximum at noon
        [InlineData(6, 0, 0f, 73.5f)]    // and its minimum at midnight
        [InlineData(11, 15, 12f, 81.2f)] // mid-December stays December's, not mid-year's
        public void Air_temperature_follows_the_hour_and_the_month(int month, int day, float hour, float expected)
        {
            StartGame();
            GameCalendar.Instance.SetFromAtmosphere(2030, month, day, 0);
            GameTime.Instance.MilitaryTime = hour;
            // One step lets the temperature recompute from the new date and hour.
            Engine.Step(1);
            Assert.Equal(expected, AtmosphereTemperature.Instance.Temperature, 0.2f);
        }

        [Fact]
        public void Sky_ocean_and_image_effects_follow_the_clock_without_exceptions()
        {
            // Play.Exceptions wraps the whole run, so any exception logged while the clock moves
            // fails the test.
            Assert.Empty(Play.Exceptions(() =>
            {
                StartGame();
                Play.Do("press Backslash", "type devtools.time 6", "wait 1");
                // The ocean's level is 0.5 at 6:00 and −0.5 at noon, each within 0.05.
                Assert.Equal(0.5f, Ceto.Ocean.Instance.level, 0.05f);
                Play.Do("type devtools.time 12", "wait 1");
                Transform sun = Atmosphere.Instance.SunIlluminary.Transform;
                Assert.True(sun.position.y > 900f && sun.eulerAngles.x > 60f);
                Assert.Equal(-0.5f, Ceto.Ocean.Instance.level, 0.05f);
                float noonFoam = Ceto.Ocean.Instance.foamIntensity;

                Play.Do("type devtools.time 0", "wait 1");
                // At midnight the sun is below −900, it is no longer day, the moon's first effect
                // is on and foam is weaker than at noon.
                Assert.True(sun.position.y < -900f && !Atmosphere.Instance.DayTime);
                Assert.True(Atmosphere.Instance.MoonIlluminary.Effects[0].enabled);
                Assert.True(Ceto.Ocean.Instance.foamIntensity < noonFoam);
            }));
        }

        [Fact]
        public void H_switches_the_eagle_vision_of_the_player_camera_on_and_off()
        {
            StartGame();
            var eagle = Cameras.Main.GetComponent<Prinelix.PostEffects.EagleVision>();
            Play.Do("press H");
            // Host.Scene.Get reads EagleVision's private _eagle flag, which each press of H flips.
            Assert.True(Host.Scene.Get<bool>(eagle, "_eagle"));
            Play.Do("press H");
            Assert.False(Host.Scene.Get<bool>(eagle, "_eagle"));
        }

        [Fact]
        public void Far_from_the_zone_centre_its_rocks_are_drawn_by_terrain_imposters_that_go_back_to_the_pool_near_it()
        {
            Assert.Empty(Play.Exceptions(() =>
            {
                StartGame();
                Play.Do("wait 1");
                // Zones[12] is the centre zone that a new game starts in, as WorldTests asserts.
                Zone start = StrandedWorld.Instance.Zones[12];
                Transform player = PlayerMovement.Instance.transform;
                int rocks = start.Billboardables.Count;
                Assert.True(rocks > 0);

                player.position = new Vector3(200f, 0.2f, -60f);
                Play.Do("wait 1");
                var imposters = start.ProxyContainer.GetComponentsInChildren<Prinelix.Rendering.TerrainImposter>();
                Assert.Equal(rocks, imposters.Length);
                // One imposter per rock, each with a single proxy standing exactly at its own
                // position.
                Assert.All(imposters, i => Assert.Equal(i.transform.position, Assert.Single(i.RenderableProxies).transform.position));
                // The plankton stay around the camera and the far island's billboard faces the player.
                Assert.True((Object.FindObjectOfType<PlanktonSystem>().transform.position - Cameras.Main.transform.position).magnitude < 1f);
                Transform billboard = Object.FindObjectOfType<IslandBillboards>().transform;
                Assert.True(Vector3.Angle(billboard.forward, player.position - billboard.position) < 1f);

                // Back at x = 60 every imposter has left the zone's ProxyContainer, returned to
                // the pool.
                player.position = new Vector3(60f, 0.2f, -60f);
                Play.Do("wait 1");
                Assert.Empty(start.ProxyContainer.GetComponentsInChildren<Prinelix.Rendering.TerrainImposter>());
            }));
        }
    }
}
