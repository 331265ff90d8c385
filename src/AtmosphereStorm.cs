/*
 * Decides once per in-game day whether a weather event happens and which one, then starts it at a
 * random hour. GameTime's day tick drives CheckWeather, which may roll against Percentage and call
 * CreateWeatherEvent. That method makes a weighted pick and schedules a three-second poll, which
 * calls StartWeatherEvent once the clock passes the event's start time. Each listed WeatherEvent's
 * Started and Stopped events are relayed through this object's own WeatherStarted and
 * WeatherStopped, so listeners need not subscribe to every event. The count of full-humidity
 * events is kept in Rain and persisted through Save and Load.
 */
using Prinelix.Diagnostics;

using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using Prinelix;
using Prinelix.Serialization.Json;

public class AtmosphereStorm : Singleton<AtmosphereStorm>, ISaveable
{
    /// <summary>
    /// Chance out of 100 that a roll starts a new event; at 70, any Random.value * 100 up to 70
    /// succeeds.
    /// </summary>
    [Range( 0, 100 )]
    [SerializeField]
    private int _percentage = 70;

    private Atmosphere.Illuminary _sunIlluminary;
    private Atmosphere.Illuminary _moonIlluminary;

    [SerializeField]
    private WeatherEvent _currentWeatherEvent;
    [SerializeField]
    private List<WeatherEvent> _weatherEvents;

    /// <summary>
    /// Both hold GameCalendar day numbers and start at -1, so the first check runs; _lastDayChecked
    /// limits CheckWeather to one pass per day.
    /// </summary>
    private int _lastRainyDay = -1;
    private int _lastDayChecked = -1;

    /// <summary>
    /// Raised only in StartWeatherEvent and replaced by Load.
    /// </summary>
    private int _rain;

    #region Properties

    public int Percentage {
        get { return _percentage; }
    }

    public WeatherEvent CurrentWeatherEvent
    {
        get { return _currentWeatherEvent; }
        set { _currentWeatherEvent = value; }
    }

    public IList<WeatherEvent> WeatherEvents
    {
        get { return _weatherEvents; }
    }
    
    public int Rain
    {
        get { return _rain; }
    }

    #endregion Properties

    #region Events

    public event WeatherEventHandler WeatherStarted;
 
    protected virtual void OnWeatherStarted(WeatherEvent weather)
    {
        var handler = WeatherStarted;
        if( handler != null ) handler( weather );
    }

    public event EmptyEventHandler WeatherStopped;

    protected virtual void OnWeatherStopped()
    {
        var handler = WeatherStopped;
        if( handler != null ) handler();
    }

    #endregion Events

    private void Start()
    {
        GameTime.Instance.DayTick += GameTime_DayTick;
        GameTime.Instance.HourChanged += GameTime_HourChanged;

        for( var i = 0; i < _weatherEvents.Count; i++ )
        {
            _weatherEvents[i].Started += WeatherEvent_Started;
            _weatherEvents[i].Stopped += WeatherEvent_Stopped;
        }
    }

    private void OnDestroy()
    {
        if( GameTime.Instance )
        {
            GameTime.Instance.DayTick -= GameTime_DayTick;
            GameTime.Instance.HourChanged -= GameTime_HourChanged;
        }

        for( var i = 0; i < _weatherEvents.Count; i++ )
        {
            _weatherEvents[i].Started -= WeatherEvent_Started;
            _weatherEvents[i].Stopped -= WeatherEvent_Stopped;
        }

        WeatherStarted = null;
        WeatherStopped = null;
    }

    private void GameTime_DayTick()
    {
        CheckWeather();
    }

    private void GameTime_HourChanged( float hours )
    {
        if( CurrentWeatherEvent )
        {
        }
    }
    
    private void CheckWeather()
    {
        if( _lastDayChecked != GameCalendar.Instance.Day )
        {
            if( _lastRainyDay != GameCalendar.Instance.Day )
            {
                // While an event is current the day is marked rainy and no new roll is made.
                if( _currentWeatherEvent != null )
                {
                    _lastRainyDay = GameCalendar.Instance.Day;
                }
                else
                {
                    var random = ( UnityEngine.Random.value * 100 );
                    
                    if( random <= _percentage )
                    {
                        _lastRainyDay = GameCalendar.Instance.Day;
                        CreateWeatherEvent();
                    }
                }
            }

            _lastDayChecked = GameCalendar.Instance.Day;
        }
    }
    
    private void CreateWeatherEvent()
    {
        // Weighted pick: each event is added Percentage / 10 times, so events at 30 and 10 give a
        // four-entry list and a 3-in-4 chance for the first.
        var tempEventList = new List<WeatherEvent>();

        for( var i = 0; i < _weatherEvents.Count; i++ )
        {
            for( var j = 0; j < _weatherEvents[i].Percentage / 10; j++ )
            {
                tempEventList.Add( _weatherEvents[i] );
            }
        }

        var randomIndex = UnityEngine.Random.Range( 0, tempEventList.Count );

        _currentWeatherEvent = tempEventList[randomIndex];
        // The start hour is a random value from 4 to 16 on the MilitaryTime clock.
        _currentWeatherEvent.StartTime = UnityEngine.Random.Range( 4f, 16f );

        // The poll is found by method name, so renaming PollTimeForWeatherEvent stops events from
        // starting.
        InvokeRepeating( "PollTimeForWeatherEvent", 0, 3f );
    }

    private void PollTimeForWeatherEvent()
    {
        if( GameTime.Instance.MilitaryTime >= _currentWeatherEvent.StartTime )
        {
            CancelInvoke( "PollTimeForWeatherEvent" );
            StartWeatherEvent();
        }
    }

    public void StartWeatherEvent()
    {
        if( _currentWeatherEvent )
        {
            _currentWeatherEvent.StartEvent();

            if( Mathf.Approximately( _currentWeatherEvent.Humidity, 100 ) )
            {
                _rain++;
            }
        }
    }

    private void WeatherEvent_Started( WeatherEvent weather )
    {
        OnWeatherStarted( weather );
    }

    private void WeatherEvent_Stopped()
    {
        OnWeatherStopped();
    }

    #region ISaveable Members

    public JObject Save()
    {
        var obj = new JObject();

        obj.AddField( "Rain", (float) _rain );

        return obj;
    }

    public void Load( JObject data )
    {
        _rain = data.GetField( "Rain" ).GetValue<int>();
    }

    #endregion ISaveable Members
}
