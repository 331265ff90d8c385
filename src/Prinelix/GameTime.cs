/*
 * Runs a day clock in which _tick counts real seconds within a game day lasting 86400 / TIME_SCALE
 * real seconds, 2400 at the default of 36. Each frame the tick becomes normalized time, hours,
 * minutes and seconds. When the tick passes the day length, DayTick fires and the tick restarts at
 * zero; HourTick fires when the hour value changes. Static helpers scale frame time into game
 * units and build a DateTime from GameCalendar plus this clock. Only _tick is saved.
 */
using System;
using Prinelix;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using UnityEngine;
using UnityEngine.UI;

namespace Prinelix
{
	public class GameTime : Singleton<GameTime>, ISaveable
	{
		private const int MINUTES_IN_ONE_HOUR = 60;
		private const int SECONDS_IN_ONE_HOUR = 3600;
		private const int SECONDS_IN_ONE_DAY = 86400;

		/// <summary>
		/// Game seconds per real second; changing it changes the day length and every delta helper,
		/// but _tick is not rescaled.
		/// </summary>
		public static int TIME_SCALE = 36;

		/// <summary>
		/// Integer division: 86400 / 36 = 2400 real seconds.
		/// </summary>
		private static int GAME_DAY_DURATION
		{
			get { return SECONDS_IN_ONE_DAY / TIME_SCALE; }
		}

		[SerializeField]
		private bool _paused;

		private float _normalizedTime;
		/// <summary>
		/// Starts halfway through the day, 12:00.
		/// </summary>
		private float _tick = GAME_DAY_DURATION / 2f;

		[SerializeField]
		private int _hours;

		[SerializeField]
		private int _minutes;

		[SerializeField]
		private int _seconds;

		public bool Paused
		{
			get { return _paused; }
			set { _paused = value; }
		}

		public static float DeltaTimeSecond
		{
			// Game seconds this frame; a 1/60 s frame gives 0.6.
			get { return Time.deltaTime * TIME_SCALE; }
		}

		public static float DeltaTimeMinute
		{
			get { return DeltaTimeSecond / 60; }
		}

		public static float DeltaTimeHour
		{
			get { return DeltaTimeMinute / 60; }
		}

		public static float DeltaTimeDay
		{
			get { return DeltaTimeHour / 24; }
		}

		public static float OneGameMinute
		{
			// Real seconds per game minute, 60 / 36, about 1.67.
			get { return 60f / TIME_SCALE; }
		}

		public static float OneGameHour
		{
			get { return OneGameMinute * 60; }
		}

		public static float OneGameDay
		{
			get { return OneGameHour * 24; }
		}

		public static DateTime Now
		{
			get
			{
				// Adds 1 to the calendar's zero-based month and day; needs both singletons to
				// exist.
				return new DateTime(Singleton<GameCalendar>.Instance.Year,
					Singleton<GameCalendar>.Instance.Month + 1,
					Singleton<GameCalendar>.Instance.Day + 1,
					Singleton<GameTime>.Instance.Hours,
					Singleton<GameTime>.Instance.Minutes,
					Singleton<GameTime>.Instance.Seconds);
			}
		}

		public static float GetMinutesSince(DateTime a)
		{
			var deltaTime = Now - a;
			// Duration makes the result non-negative, so a future time counts the same as a past
			// one.
			deltaTime = deltaTime.Duration();

			return (float)deltaTime.TotalMinutes;
		}

		public static float GetHoursSince(DateTime a)
		{
			var deltaTime = Now - a;
			deltaTime = deltaTime.Duration();

			return (float)deltaTime.TotalHours;
		}

		public static float GetDaysSince(DateTime a)
		{
			var deltaTime = Now - a;
			deltaTime = deltaTime.Duration();

			return (float)deltaTime.TotalDays;
		}

		public float NormalizedTime
		{
			get { return _normalizedTime; }
		}

		public float NormalizedPingPongTime
		{
			// 0 at midnight, 1 at noon, back to 0; time 0.25 gives 0.5.
			get { return Mathf.PingPong(_normalizedTime * 2, 1f); }
		}

		public float MilitaryTime
		{
			get { return _normalizedTime * 24; }
			set
			{
				var originalBaseHour = _normalizedTime * 24;
				var hours = value;
				// Reports only forward movement: 6 to 18 gives 12, while a backward jump gives 0.
				OnHourChanged(Mathf.Clamp(hours - originalBaseHour, 0, 24));
				
				_tick = (value / 24) * GAME_DAY_DURATION;

				UpdateProperties();
			}
		}

		/// <summary>
		/// Skips HourChanged, but UpdateProperties goes through the Hours setter, so HourTick can
		/// still fire.
		/// </summary>
		public float MilitaryTime_NoEvents
		{
			set
			{
				_tick = (value / 24) * GAME_DAY_DURATION;
				UpdateProperties();
			}
		}

		public int Hours
		{
			get { return _hours; }
			set
			{
				// HourTick fires before _hours is updated, so handlers reading Hours still see the
				// old hour.
				if(_hours != value)
					OnHourTick();

				_hours = value;
			}
		}

		public int Minutes
		{
			get { return _minutes; }
		}

		public int Seconds
		{
			get { return _seconds; }
		}

		public event EmptyEventHandler DayTick;

		protected virtual void OnDayTick()
		{
			if ( DayTick != null )
				DayTick();
		}

		public event EmptyEventHandler HourTick;

		protected virtual void OnHourTick()
		{
			if ( HourTick != null )
				HourTick();
		}

		public event FloatEventHandler HourChanged;
		protected virtual void OnHourChanged(float hours)
		{
			var handler = HourChanged;
			if ( handler != null )
			{
				handler(hours);
			}
		}

		private void OnDestroy()
		{
			DayTick = null;
			HourTick = null;
			HourChanged = null;
		}

		private void Update()
		{
			// While paused the tick stops, but the derived properties are still refreshed.
			if ( !_paused )
			{
				_tick += Time.deltaTime;

				if ( _tick > GAME_DAY_DURATION )
				{
					// Raised before the reset, and the overshoot past the day length is discarded.
					OnDayTick();

					_tick = 0;
				}
			}

			UpdateProperties();
		}

		private void UpdateProperties()
		{
			_normalizedTime = _tick / GAME_DAY_DURATION;

			// Capped at 86399 so Hours never reaches 24; normalized 0.5 gives 43200, i.e.
			// 12:00:00.
			_seconds = Mathf.Min(Mathf.RoundToInt(_normalizedTime * SECONDS_IN_ONE_DAY), SECONDS_IN_ONE_DAY - 1);

			Hours = _seconds / SECONDS_IN_ONE_HOUR;
			_minutes = (_seconds % SECONDS_IN_ONE_HOUR) / MINUTES_IN_ONE_HOUR;
			_seconds = (_seconds % SECONDS_IN_ONE_HOUR) % MINUTES_IN_ONE_HOUR;
		}

		public static string GetFormattedTime()
		{
			return string.Format("{0}:{1}", Singleton<GameTime>.Instance.Hours.ToString().PadLeft(2, '0'), Singleton<GameTime>.Instance.Minutes.ToString().PadLeft(2, '0'));
		}

		public JObject Save()
		{
			JObject data = new JObject();

			data.AddField("Tick", _tick);

			return data;
		}

		public void Load( JObject data )
		{
			var tickObj = data.GetField("Tick");
			if ( tickObj )
			{
				_tick = tickObj.GetValue<float>();

				UpdateProperties();
			}
		}
	}
}
