using System.Collections.Generic;
using Ceto;
using Prinelix;
using Prinelix.Events;
using UnityEngine;

/// <summary>
/// The player's camera rig: the main camera and the cameras under it share one field of view,
/// which defaults to the options' setting (slider 0..1 mapped to 60..90 degrees). Tracks whether
/// the main camera is below the wave surface and raises ToggleUnderwater when that changes.
/// </summary>
public class Cameras : Singleton<Cameras>
{
    [SerializeField]
    private Camera _mainCamera;

    private bool _isUnderwater;

    public event BoolEventHandler ToggleUnderwater;

    public static Camera Main
    {
        get { return Instance && Instance._mainCamera ? Instance._mainCamera : Camera.main; }
    }

    public static IEnumerable<Camera> AllCameras
    {
        get { return Instance ? Instance.GetComponentsInChildren<Camera>() : new Camera[0]; }
    }

    public static bool IsUnderwater
    {
        get { return Instance && Instance._isUnderwater; }
    }

    public static float DefaultFOV
    {
        get { return 60f + Options.GraphicsSettings.FieldOfView * 30f; }
    }

    private void Start()
    {
        ResetFieldOfView();
        EventManager.AddListener<OptionsAppliedEvent>(OnOptionsApplied);
    }

    private void OnDestroy()
    {
        EventManager.RemoveListener<OptionsAppliedEvent>(OnOptionsApplied);
    }

    private void Update()
    {
        Camera main = Main;
        bool underwater = false;

        if (main && Ocean.Instance)
        {
            Vector3 position = main.transform.position;
            underwater = position.y < Ocean.Instance.QueryWaves(position.x, position.z);
        }

        if (underwater != _isUnderwater)
        {
            _isUnderwater = underwater;

            if (ToggleUnderwater != null)
            {
                ToggleUnderwater(underwater);
            }
        }
    }

    public void SetFieldOfView(float fieldOfView)
    {
        foreach (Camera camera in AllCameras)
        {
            camera.fieldOfView = fieldOfView;
        }
    }

    public void ResetFieldOfView()
    {
        SetFieldOfView(DefaultFOV);
    }

    private void OnOptionsApplied(OptionsAppliedEvent e)
    {
        ResetFieldOfView();
    }
}
