using UnityEngine;
using UnityEngine.Scripting;
using UnityEngine.UI;

/// <summary>
/// FPS counter.
/// </summary>
public class FPSCounter : Singleton<FPSCounter>
{
    /// <summary>
    /// Sums per-frame FPS values over one interval; the average is shown when the interval ends.
    /// </summary>
    float _accum = 0.0f;
    int _frames = 0;
    float _timeleft;

    [SerializeField]
    private float _updateInterval = 0.5f;

    [SerializeField]
    private Text _text;

    #region MonoBehaviour

    void Start()
    {
        _timeleft = _updateInterval;
    }

    #endregion

    /// <summary>
    /// Enable the specified value.
    /// </summary>
    /// <param name="value">If set to <c>true</c> value.</param>
    public static void Enable(bool value)
    {
        if (!Singleton<FPSCounter>.Instance)
        {
            return;
        }

        Singleton<FPSCounter>.Instance.Enable_(value);
    }

    /// <summary>
    /// Enable the specified value.
    /// </summary>
    /// <param name="value">If set to <c>true</c> value.</param>
    protected void Enable_(bool value)
    {
        _text.enabled = value;
        enabled = value;
    }

    void Update()
    {
        _timeleft -= Time.deltaTime;

        // Dividing timeScale by deltaTime gives real-time FPS for that frame: at scale 1 and 0.02
        // s that is 50.
        _accum += Time.timeScale / Time.deltaTime;

        ++_frames;

        // Interval ended - update GUI text and start new interval
        if (_timeleft <= 0.0)
        {
            // display two fractional digits (f2 format)
            float fps = _accum / _frames;

            string color = string.Empty;

            // Under 10 FPS shows red, 10 up to 30 yellow, 30 and above green.
            if (fps < 10)
            {
                color = "<color=#FF0000>";
                //red;
            }
            else if (fps < 30)
            {
                color = "<color=#CCAA00>";
                //yellow;
            }
            else
            {
                color = "<color=#42FF00>";
                //green;
            }

            // Resetting here starts the next interval; any overshoot past zero is discarded.
            _timeleft = _updateInterval;
            _accum = 0.0f;
            _frames = 0;

            string format = string.Format("{0}{1:F2} FPS</color>", color, fps);

            _text.text = format;
        }
    }
}
