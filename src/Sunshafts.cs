/*
 * Renders sun shafts as a camera post effect. Start turns on the camera depth texture, takes the
 * Light from the sun transform and builds the material, disabling itself if the shader is missing.
 * Each frame, pass 2 writes a downsampled image into one temporary. Pass 1 then blurs it radially
 * around the sun's viewport position, ping-ponging between two temporaries. Pass 0 combines the
 * result with the frame.
 */
using UnityEngine;
using Prinelix.Utilities;

[RequireComponent(typeof(Camera))]
public class Sunshafts : MonoBehaviour
{
	// Private Serialized Variables
	[SerializeField] private float _downsample = 2;
	[SerializeField] private Transform _sunTransform;
    public Transform SunTransform { get { return _sunTransform;  } }

    public int radialBlurIterations = 2;
    public float sunShaftBlurRadius = 2.5f;
    public float sunShaftIntensity = 1.15f;
    public float useSkyBoxAlpha = 0.75f;
    public float maxRadius = 0.75f;

	// Private Variables
	private Light _sunLight;
	private Camera _camera;
	private Shader _shader;
	private Material _material;
	
	#region UNITY_SPECIFIC
	
	void Start()
	{
        _camera = GetComponent<Camera>();
        _camera.depthTextureMode |= DepthTextureMode.Depth;
        _sunLight 		= _sunTransform.GetComponent<Light>();

		// Shaders and materials
		_shader 		= Shader.Find("BravaNia/Post Effects/Sun Shafts");
        
        if (!_shader)
        {
            Debug.Log("Sun Shafts: Could not find shader.\nAborting.");
            enabled = false;
            return;
        }

		_material 		= new Material(_shader);
	}

    void OnDestroy()
    {
        BravaNia.Destroy<Material>(_material);
    }

    void OnRenderImage(RenderTexture source, RenderTexture destination)
	{
		Vector3 v = _camera.WorldToViewportPoint(_sunTransform.position);
        // Both temporaries are the source size divided by _downsample and truncated, so 1920x1080
        // with a factor of 2 gives 960x540. They are released at the end of the method.
        RenderTexture lrColorB = RenderTexture.GetTemporary((int)(source.width / _downsample), (int)(source.height / _downsample), 0);
        RenderTexture rtW2 = RenderTexture.GetTemporary((int)(source.width / _downsample), (int)(source.height / _downsample), 0);

        // code for creating rays: sun halo, if sun is front of object occlude it. Version 2 requires renderTexture to be high-precision
        Vector4 blurRadius4 = new Vector4(1.0f, 1.0f, 0.0f, 0.0f);
		// With the defaults, pass 2 gets a blur radius of (2.5, 2.5) and a sky mask value of 0.25.
		_material.SetVector("_BlurRadius4", blurRadius4 * sunShaftBlurRadius);
		_material.SetVector("_SunPosition", new Vector4(v.x, v.y, v.z, maxRadius));
        _material.SetFloat("_NoSkyBoxMask", 1.0f - useSkyBoxAlpha);
        Graphics.Blit(source, rtW2, _material, 2);
	
		// radial blur, featuring bigger blurs on halo like effects and a cylindrialBlur for the rays
		radialBlurIterations = Mathf.Clamp(radialBlurIterations, 1, 4);
		float radialBlurValue 	= sunShaftBlurRadius * (1.0f / 768.0f);
		blurRadius4 			= new Vector4(radialBlurValue, radialBlurValue, 0.0f, 0.0f);
		_material.SetVector("_BlurRadius4", blurRadius4);
		_material.SetVector("_SunPosition", new Vector4(v.x, v.y, v.z, maxRadius));
		
		// Blur iterations
		for (int it2 = 0; it2 < radialBlurIterations; ++it2)
		{
			// each iteration takes two blur steps
			Graphics.Blit(rtW2, lrColorB, _material, 1);
            // The radius grows in steps of sunShaftBlurRadius times 6/768. With 2.5 and two
            // iterations, the blits use 0.0033, 0.0195, 0.039 and 0.059.
            radialBlurValue = sunShaftBlurRadius * (((it2 * 2.0f + 1.0f) * 6.0f)) / 768.0f;
			blurRadius4 = new Vector4(radialBlurValue, radialBlurValue, 0, 0 );
			_material.SetVector("_BlurRadius4", blurRadius4 );
			
            // Each iteration ends by writing back into rtW2, so the finished blur always lives
            // there for the final pass.
            Graphics.Blit(lrColorB, rtW2, _material, 1);
            radialBlurValue = sunShaftBlurRadius * (((it2 * 2.0f + 2.0f) * 6.0f)) / 768.0f;
			blurRadius4 = new Vector4(radialBlurValue, radialBlurValue, 0, 0);
			_material.SetVector("_BlurRadius4", blurRadius4);
        }

        // put together:
        _material.SetColor("_SunColor", v.z < 0f ? Color.black : _sunLight.color.linear * sunShaftIntensity);
        _material.SetTexture("_ColorBuffer", rtW2);
        Graphics.Blit(source, destination, _material, 0);

        RenderTexture.ReleaseTemporary(rtW2);
        RenderTexture.ReleaseTemporary(lrColorB);
	}
	
	#endregion
}
