/*
 * Keeps the in-game date as a year, a zero-based month and day, and a running day count, advancing
 * one day each time GameTime raises DayTick. Awake starts in the current real year, at a random
 * month and day. A fixed twelve-entry MonthData table supplies month lengths, short names and
 * climate figures. Save and Load store all four counters in a JObject, and SetFromAtmosphere
 * overwrites them directly.
 */
using System;
using Prinelix;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using UnityEngine;
using UnityEngine.UI;

namespace Prinelix
{
	public class GameCalendar : Singleton<GameCalendar>, ISaveable
	{
		[SerializeField]
		private int _year;

		/// <summary>
		/// Zero-based index into _monthsData, 0 to 11.
		/// </summary>
		[SerializeField]
		private int _month;

		/// <summary>
		/// Zero-based day within the month, 0 to Days-1.
		/// </summary>
		[SerializeField]
		private int _day;

		/// <summary>
		/// Counts every day advanced since start and never wraps.
		/// </summary>
		[SerializeField]
		private int _daysElapsed;

		public int Year
		{
			get { return _year; }
		}

		public int Month
		{
			get { return _month; }
		}
		
		public int Day
		{
			get { return _day; }
		}

		public int DaysElapsed
		{
			get { return _daysElapsed; }
		}
		
		/// <summary>
		/// Random.Range with ints excludes the upper bound, giving month 0-11 and day 0 to Days-1;
		/// the subscription needs the GameTime singleton to be reachable at this point.
		/// </summary>
		private void Awake()
		{
			_year = System.DateTime.Now.Year;
			_month = UnityEngine.Random.Range(0, _monthsData.Length);
			_day = UnityEngine.Random.Range(0, _monthsData[_month].Days);

			Singleton<GameTime>.Instance.DayTick += IncrementDay;
		}

		private void OnDestroy()
		{
			Singleton<GameTime>.Instance.DayTick -= IncrementDay;
		}

		/// <summary>
		/// Example: JAN index 30 becomes 31, which exceeds 30, so the day resets to 0 and the month
		/// to FEB; after DEC the year advances. FEB always has 28 days.
		/// </summary>
		public void IncrementDay()
		{
			++_day;
			++_daysElapsed;
			
			if (_day > _monthsData[_month].Days - 1)
			{
				_day = 0;

				++_month;

				if (_month > 11)
				{
					_month = 0;

					++_year;
				}
			}
		}

		public string GetDate()
		{
			// Converts to one-based, two-digit form, e.g. day index 4 of MAR gives "05 MAR".
			return string.Format("{0} {1}", (_day + 1).ToString().PadLeft(2, '0'), _monthsData[_month].Name);
		}

		public MonthData[] MonthsData
		{
			get { return _monthsData; }
		}

		public JObject Save()
		{
			JObject data = new JObject();

			data.AddField("Year", _year);
			data.AddField("Month", _month);
			data.AddField("Day", _day);
			data.AddField("DaysElapsed", _daysElapsed);

			return data;
		}

		/// <summary>
		/// Runs only when a Year field exists; Month, Day and DaysElapsed are then read without
		/// checks.
		/// </summary>
		public void Load( JObject data )
		{
			var yearObj = data.GetField("Year");
			if ( yearObj )
			{
				_year = yearObj.GetValue<int>();
				var month = data.GetField("Month").GetValue<int>();
				_month = month;
				var day = data.GetField("Day").GetValue<int>();
				_day = day;
				var daysElapsed = data.GetField("DaysElapsed").GetValue<int>();
				_daysElapsed = daysElapsed;
			}
		}

		/// <summary>
		/// Takes zero-based month and day, as stored, with no range checks.
		/// </summary>
		public void SetFromAtmosphere(int year, int month, int day, int daysElapsed)
		{
			_year = year;
			_month = month;
			_day = day;
			_daysElapsed = daysElapsed;
		}

		/// <summary>
		/// Private and not marked SerializeField, so Unity does not serialize it and the values
		/// always come from this initializer; the apparent temperatures and HeatWaveDays stay 0.
		/// </summary>
		private MonthData[] _monthsData = new MonthData[]
		{
			new MonthData() { Name = "JAN", Days = 31, MinTemp = 65.6f, MaxTemp = 80.1f, RelativeHumidity = 55f, OceanTemperature = 76f, HeatWaveChance = 0},
			new MonthData() { Name = "FEB", Days = 28, MinTemp = 65.4f, MaxTemp = 80.5f, RelativeHumidity = 69.5f, OceanTemperature = 76f, HeatWaveChance = 0},
			new MonthData() { Name = "MAR", Days = 31, MinTemp = 67.2f, MaxTemp = 81.6f, RelativeHumidity = 66f, OceanTemperature = 76f, HeatWaveChance = 0},
			new MonthData() { Name = "APR", Days = 30, MinTemp = 68.7f, MaxTemp = 82.8f, RelativeHumidity = 63.5f, OceanTemperature = 76f, HeatWaveChance = 0},
			new MonthData() { Name = "MAY", Days = 31, MinTemp = 70.3f, MaxTemp = 84.7f, RelativeHumidity = 61f, OceanTemperature = 78f, HeatWaveChance = 0},
			new MonthData() { Name = "JUN", Days = 30, MinTemp = 72.2f, MaxTemp = 86.5f, RelativeHumidity = 59.5f, OceanTemperature = 79f, HeatWaveChance = 2},
			new MonthData() { Name = "JUL", Days = 31, MinTemp = 73.5f, MaxTemp = 87.5f, RelativeHumidity = 60f, OceanTemperature = 80f, HeatWaveChance = 6},
			new MonthData() { Name = "AUG", Days = 31, MinTemp = 74.2f, MaxTemp = 88.7f, RelativeHumidity = 59.5f, OceanTemperature = 80f, HeatWaveChance = 12},
			new MonthData() { Name = "SEP", Days = 30, MinTemp = 73.5f, MaxTemp = 88.5f, RelativeHumidity = 60.5f, OceanTemperature = 81f, HeatWaveChance = 11},
			new MonthData() { Name = "OCT", Days = 31, MinTemp = 72.3f, MaxTemp = 86.9f, RelativeHumidity = 61.5f, OceanTemperature = 81f, HeatWaveChance = 5},
			new MonthData() { Name = "NOV", Days = 30, MinTemp = 70.3f, MaxTemp = 84.1f, RelativeHumidity = 65f, OceanTemperature = 79f, HeatWaveChance = 0},
			new MonthData() { Name = "DEC", Days = 31, MinTemp = 67f, MaxTemp = 81.2f, RelativeHumidity = 69f, OceanTemperature = 77f, HeatWaveChance = 0},
		};

		public class MonthData
		{
			public string Name;
			public int Days;

			public float MinTemp;
			public float MaxTemp;
			public float ApparentMinTemp;
			public float ApparentMaxTemp;
			public float RelativeHumidity;
			public float OceanTemperature;

			public int HeatWaveChance;
			public int HeatWaveDays;
		}
	}
}
