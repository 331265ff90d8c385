// Stand-in for the Sunshine volumetric-shadow asset (absent): its settings are kept, nothing is rendered.
using UnityEngine;

public class Sunshine : MonoBehaviour
{
    private static Sunshine _instance;

    public static Sunshine Instance
    {
        get
        {
            if (!_instance) _instance = FindObjectOfType<Sunshine>();
            return _instance;
        }
    }

    public Light SunLight;
    public Color ScatterColor = Color.white;
    public Texture OvercastTexture;

    private void OnEnable()
    {
        _instance = this;
    }
}
