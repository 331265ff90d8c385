/*
 * Applies an antialiasing post effect, and each mode maps to its own shader. The material is built
 * in Start, which OnEnable also calls, and destroyed in OnDisable, so each enable builds a fresh
 * one.
 */
using UnityEngine;
using Prinelix.Utilities;

[RequireComponent(typeof(Camera))]
public class FXAA : MonoBehaviour
{
	public enum AAMode
	{
		FXAA,
		FXAA_FAST
	}
	
	// Serialized Private Variables
	[SerializeField] private AAMode _mode = AAMode.FXAA;
	
	// Private Variables
	private Shader _shader;
	private Material _material;

    #region PUBLIC_SPECS

    public AAMode mode
    {
        get { return _mode; }
        set { _mode = value; }
    }

    public Shader shader
    {
        get { return _shader; }
        set { _shader = value; }
    }

    public Material material
    {
        get { return _material; }
        set { _material = value; }
    }
    #endregion
	
	#region UNITY_SPECIFIC
	
	void Start()
	{
		// The mode is read only here, so changing it through the property takes effect at the next
		// enable.
		if (_mode == AAMode.FXAA)
		{
			_shader = Shader.Find("BravaNia/Post Effects/FXAA");
		}
		else if (_mode == AAMode.FXAA_FAST)
		{
			_shader = Shader.Find("BravaNia/Post Effects/SSAA");
		}

		if (!_shader)
		{
			Debug.LogError("FXAA::Start(): No antialiasing shader found. FXAA has been disabled.");
			enabled = false;
		}
		else
			_material = new Material(_shader);
	}
	
	void OnEnable()
	{
		Start();
	}
	
	void OnDisable()
	{
        BravaNia.Destroy<Material>(_material);
	}
	
	void OnRenderImage(RenderTexture source, RenderTexture destination)
	{
		// When no shader was found the component is disabled, so this blit does not run.
		Graphics.Blit(source, destination, _material);
	}
	#endregion
}
