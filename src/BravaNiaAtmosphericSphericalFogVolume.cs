/*
 * Pushes this volume's fog settings into the shared material of its renderer. Awake records the
 * starting height and visibility, caches the material and uploads the values. Update then uploads
 * them again every frame, so changes made through the setters or the inspector reach the shader
 * while running. SetStorm flips a keyword pair on the same material, and because it is the shared
 * material, every renderer using it is affected.
 */
using UnityEngine;

/// <summary>
/// Represents a spherical fog volume to be used by the <see cref="BravaNiaAtmosphericFog"/> shader.
/// </summary>
[RequireComponent(typeof(MeshRenderer))]
public class BravaNiaAtmosphericSphericalFogVolume : MonoBehaviour
{
    #region Properties
    /// <summary>
    /// Setter changes take effect on the next Update, when InitializeShader re-sends the value.
    /// </summary>
    public float Height
    {
        get { return _height; }
        set { _height = value; }
    }

    public float Visibility
    {
        get { return _visibility; }
        set { _visibility = value; }
    }

    public float OriginalHeight
    {
        get { return _originalHeight; }
    }

    public float OriginalVisibility
    {
        get { return _originalVisibility; }
    }
    #endregion

    #region Fields
    [SerializeField]
    private float _height = 80f;

	[SerializeField]
	private float _visibility = 200f;

	[SerializeField]
	private float _inscatteringIntensity = 2f;

	[SerializeField]
	private Texture2D _lookupTexture;

    /// <summary>
    /// Copies taken once in Awake, before any setter call, and never updated afterwards.
    /// </summary>
    private float _originalHeight;
    private float _originalVisibility;

    private Material _material;
    #endregion

    private void Awake()
	{
        _originalHeight = _height;
        _originalVisibility = _visibility;

		_material = GetComponent<Renderer>().sharedMaterial;

		InitializeShader();
    }

	private void Update()
	{
        InitializeShader();
    }

    /// <summary>
    /// Initializes the shader’s properties as per the editor inspector values.
    /// </summary>
    private void InitializeShader()
    {
        // The shader receives reciprocals: a height of 80 sends 0.0125 and a visibility of 200
        // sends 0.005; a zero value gives float infinity rather than an exception.
        _material.SetFloat("_Height", 1f/_height);
		_material.SetFloat("_StartDistance", 1f/_visibility);
		_material.SetFloat("_InscatteringIntensity", _inscatteringIntensity);
		_material.SetTexture("_LUT", _lookupTexture);
	}

    public void SetStorm(bool value)
	{
		// Enables one keyword and disables the other, so true leaves STORM_ON set and STORM_OFF
		// cleared, and false the reverse.
		_material.EnableKeyword(value ? "STORM_ON" : "STORM_OFF");
		_material.DisableKeyword(value ? "STORM_OFF" : "STORM_ON");
	}
}
