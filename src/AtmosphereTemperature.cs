/*
 * Produces the current air, apparent and ocean temperatures from per-month calendar data, in
 * Fahrenheit with Celsius views. Awake rebuilds four year-long curves with one key per month at
 * month/12, plus a normalized ocean depth curve. Every frame, CalculateTemperature finds the point
 * in the year and the time of day, samples those curves and blends between month entries. It then
 * pulls the results toward the current AtmosphereStorm event by its fade value. GameCalendar must
 * be ready before Awake, and the serialized curves are overwritten rather than used as authored.
 */
using System;
using UnityEngine;
using Random = System.Random;

using Prinelix;

public class AtmosphereTemperature : Singleton<AtmosphereTemperature>
{
    [SerializeField]
    private AnimationCurve _temperatureMinYear;

    [SerializeField]
    private AnimationCurve _temperatureMaxYear;

    [SerializeField]
    private AnimationCurve _temperatureApparentMinYear;

    [SerializeField]
    private AnimationCurve _temperatureApparentMaxYear;

    [SerializeField]
    private AnimationCurve _oceanTemperatureThermocline;

    private float _temperature;
    private float _apparentTemperature;
    private float _apparentShadeTemperature;

    private float _humidity;

    private float _oceanTemperature;

    #region Properties

    public float Temperature { get { return _temperature; } }
    
    /// <summary>
    /// Fahrenheit to Celsius; 0.555555 approximates 5/9, so 212 gives about 100.
    /// </summary>
    public float TemperatureC {
        get { return ( _temperature - 32 ) * 0.555555f; }
    }

    public float ApparentTemperature { get { return _apparentTemperature; } }

    public float ApparentTemperatureC {
        get { return ( _apparentTemperature - 32 ) * 0.555555f; }
    }

    public float ApparentShadeTemperature { get { return _apparentShadeTemperature; } }

    public float ApparentShadeTemperatureC {
        get { return ( _apparentShadeTemperature - 32 ) * 0.555555f; }
    }

    #endregion Properties
    
    private void Awake()
    {
        InitializeTemperature();
    }

    private void Update()
    {
        CalculateTemperature();
    }

    private void InitializeTemperature()
    {
        var timeOfYearMult = 1f / 12f;

        // Clearing keys first leaves the curves holding only the keys added below, one per month
        // at i/12.
        _temperatureMinYear.keys = null;
        _temperatureMaxYear.keys = null;

        _temperatureApparentMinYear.keys = null;
        _temperatureApparentMaxYear.keys = null;

        for( var i = 0; i < GameCalendar.Instance.MonthsData.Length; i++ )
        {
            var monthData = GameCalendar.Instance.MonthsData[i];

            monthData.ApparentMinTemp = GetHeatIndexForTemperature( monthData.MinTemp, monthData.RelativeHumidity );
            monthData.ApparentMaxTemp = GetHeatIndexForTemperature( monthData.MaxTemp, monthData.RelativeHumidity );

            _temperatureApparentMinYear.AddKey( i * timeOfYearMult, monthData.ApparentMinTemp );
            _temperatureApparentMaxYear.AddKey( i * timeOfYearMult, monthData.ApparentMaxTemp );

            _temperatureMinYear.AddKey( i * timeOfYearMult, monthData.MinTemp );
            _temperatureMaxYear.AddKey( i * timeOfYearMult, monthData.MaxTemp );
        }
        
        InitializeOceanTemperature();
    }

    private void InitializeOceanTemperature()
    {
        _oceanTemperatureThermocline.keys = null;
        var depthMult = 1f / 7000;
        // Depths up to 7000 map to 0..1 and temperatures are divided by 75, so the surface key is
        // 1 and deeper keys are fractions that scale the surface value.
        var oceanTemp = 1f / 75f;

        _oceanTemperatureThermocline.AddKey( 0 * depthMult, 75f * oceanTemp );
        _oceanTemperatureThermocline.AddKey( 500 * depthMult, 68 * oceanTemp );
        _oceanTemperatureThermocline.AddKey( 700 * depthMult, 53.6f * oceanTemp );
        _oceanTemperatureThermocline.AddKey( 900 * depthMult, 46.4f * oceanTemp );
        _oceanTemperatureThermocline.AddKey( 1250 * depthMult, 41.8f * oceanTemp );
        _oceanTemperatureThermocline.AddKey( 1500 * depthMult, 41 * oceanTemp );
        _oceanTemperatureThermocline.AddKey( 2000 * depthMult, 40.1f * oceanTemp );
        _oceanTemperatureThermocline.AddKey( 3500 * depthMult, 39.2f * oceanTemp );
        _oceanTemperatureThermocline.AddKey( 7000 * depthMult, 33.8f * oceanTemp );
    }

    private void CalculateTemperature()
    {
        var timeOfYearMult = 1f / 12f;

        var month = GameCalendar.Instance.Month;
        var nextMonth = GameCalendar.Instance.Month + 1;

        // Wraps to the first month after index 11, so humidity and ocean values blend into the
        // next year.
        if ( nextMonth > 11 ) { nextMonth = 0; }

        // Fraction of the month elapsed: on day 15 of a 30-day month 2 this is 0.5, giving a
        // timeOfYear of 2.5/12, about 0.208.
        var monthNormVal = ( (float) GameCalendar.Instance.Day / (float) GameCalendar.Instance.MonthsData[GameCalendar.Instance.Month].Days );

        var timeOfYear = Mathf.Lerp( month * timeOfYearMult, ( month + 1 ) * timeOfYearMult, monthNormVal );

        var evalMinTemp = _temperatureMinYear.Evaluate( timeOfYear );
        var evalMaxTemp = _temperatureMaxYear.Evaluate( timeOfYear );

        var evalApparentMinTemp = _temperatureApparentMinYear.Evaluate( timeOfYear );
        var evalApparentMaxTemp = _temperatureApparentMaxYear.Evaluate( timeOfYear );

        // The day's spread between max and min, also used to cool the ocean below.
        var deltaTemp = ( evalMaxTemp - evalMinTemp );

        var timeOfDay = GameTime.Instance.NormalizedPingPongTime;

        _humidity = Mathf.Lerp( GameCalendar.Instance.MonthsData[month].RelativeHumidity, 
            GameCalendar.Instance.MonthsData[nextMonth].RelativeHumidity, monthNormVal );

        _temperature = Mathf.Lerp( evalMinTemp, evalMaxTemp, timeOfDay );
        _apparentTemperature = Mathf.Lerp( evalApparentMinTemp, evalApparentMaxTemp, timeOfDay );
        // With no event active, shade reads 10 degrees below the apparent temperature.
        _apparentShadeTemperature = _apparentTemperature - 10;

        _oceanTemperature = Mathf.Lerp( GameCalendar.Instance.MonthsData[month].OceanTemperature, 
            GameCalendar.Instance.MonthsData[nextMonth].OceanTemperature, monthNormVal );

        // At timeOfDay 0 the ocean sits a full spread below its monthly value: with min 70, max 90
        // and water at 75 it reads 55, rising back to 75 at 1.
        _oceanTemperature = Mathf.Lerp( _oceanTemperature - deltaTemp, _oceanTemperature, timeOfDay );

        if( AtmosphereStorm.Instance && AtmosphereStorm.Instance.CurrentWeatherEvent != null )
        {
            var weatherEvent = AtmosphereStorm.Instance.CurrentWeatherEvent;

            // At 0 the seasonal values stay; at 1 they are replaced by the event's temperature and
            // heat index.
            var normVal = weatherEvent.GetNormalizedFadeValue();

            _temperature = Mathf.Lerp( _temperature, weatherEvent.Temperature, normVal );
            _apparentTemperature = Mathf.Lerp( _apparentTemperature, GetHeatIndexForTemperature( weatherEvent.Temperature, 
                weatherEvent.Humidity ), normVal );

            var apparentDelta = 10 * normVal;
            var evalMidTemp = Mathf.Lerp( evalMinTemp, evalMaxTemp, timeOfDay );

            // If the event is warmer than the seasonal temperature, shade goes cooler than
            // apparent by up to 10, otherwise warmer, scaled by the fade.
            _apparentShadeTemperature = Mathf.Lerp( _apparentShadeTemperature, 
                ( weatherEvent.Temperature > evalMidTemp ) ? _apparentTemperature - apparentDelta : _apparentTemperature + apparentDelta, normVal );
        }
    }

    /// <summary>
    /// Heat-index polynomial in Fahrenheit and percent relative humidity; the powers of ten only
    /// scale the coefficients.
    /// </summary>
    private float GetHeatIndexForTemperature( float temperature, float humidity )
    {
        var tempSqr = Mathf.Pow( temperature, 2 );
        var humiditySqr = Mathf.Pow( humidity, 2 );

        var thousandth = Mathf.Pow( 10, -3 );

        return ( -42.379f ) + 
            ( 2.0490153f * temperature ) +
            ( 10.143332f * humidity ) -
            ( 0.2247554f * temperature * humidity ) -
            ( 6.83783f * thousandth * tempSqr ) -
            ( 5.481717f * Mathf.Pow( 10, -2 ) * humiditySqr ) +
            ( 1.22874f * thousandth * tempSqr * humidity ) +
            ( 8.5282f * Mathf.Pow( 10, -4 ) * temperature * humiditySqr ) -
            ( 1.99f * Mathf.Pow( 10, -6 ) * tempSqr * humiditySqr );
    }

    public float GetOceanTemperatureForDepth( float depth )
    {
        // Only negative depths use the curve, after scaling by 1/128: depth -64 gives 0.5, exactly
        // the 3500 key, so the result is about 0.523 of the surface value. Zero or positive depth
        // returns the surface value unscaled.
        var temp = depth < 0 ?
            _oceanTemperatureThermocline.Evaluate( Mathf.Abs( depth * ( 1f / 128f ) ) ) : 1f;

        return _oceanTemperature * temp;
    }
}
