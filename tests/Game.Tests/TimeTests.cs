/*
 * Runs frames against GameTime and GameCalendar to check the clock's rate, the day change at
 * midnight and month lengths.
 */
using Prinelix;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class TimeTests
    {
        [Fact]
        public void The_clock_runs_in_frames_and_a_new_day_moves_the_calendar()
        {
            Play.Start();
            GameTime time = GameTime.Instance;
            GameCalendar calendar = GameCalendar.Instance;
            Engine.Run(5f);
            // While the clock is paused, five seconds leave it at 20:00.
            Assert.Equal(20, time.Hours);
            Assert.Equal(0, time.Minutes);

            // One real second is 36 game seconds: ten seconds of frames move the clock six minutes.
            time.Paused = false;
            Engine.Run(10f);
            Assert.Equal(6, time.Minutes);

            calendar.SetFromAtmosphere(2030, 11, 30, 4);
            // 23.99 is 36 game seconds before midnight, which is one real second at this rate.
            time.MilitaryTime_NoEvents = 23.99f;
            Engine.Run(2f);
            Assert.Equal(0, time.Hours);
            // Months and days count from zero. Month 11, day 30 is the last day of the year, so
            // the next day is month 0, day 0 of 2031, shown as 01 JAN.
            Assert.Equal(new[] { 2031, 0, 0, 5 }, new[] { calendar.Year, calendar.Month, calendar.Day, calendar.DaysElapsed });
            Assert.Equal("01 JAN", calendar.GetDate());
        }

        [Fact]
        public void Months_roll_over_after_their_own_length()
        {
            Play.Start();
            GameCalendar calendar = GameCalendar.Instance;
            calendar.SetFromAtmosphere(2030, 1, 26, 0);
            calendar.IncrementDay();
            // Month 1 has days 0 to 27: day 27 is its last, and the next day rolls over.
            Assert.Equal(new[] { 1, 27 }, new[] { calendar.Month, calendar.Day });
            calendar.IncrementDay();
            Assert.Equal(new[] { 2, 0 }, new[] { calendar.Month, calendar.Day });
        }
    }
}
