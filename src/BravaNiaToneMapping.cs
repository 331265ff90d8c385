/*
 * Tone maps the camera image as an image effect, also in edit mode. Awake looks up the shader by
 * name and builds a private material, or disables the component if the shader is absent.
 * OnRenderImage clamps exposure and blits through the pass for the chosen mapper, and OnDestroy
 * destroys the material.
 */
using UnityEngine;
     
[ExecuteInEditMode]
[RequireComponent(typeof (Camera))]
public class BravaNiaToneMapping : MonoBehaviour
{
	#region Enums
	public enum ToneMapperType
	{
		Hable,
    	Photographic
	}
	#endregion

	#region Filds
	[SerializeField]
	private ToneMapperType _type = ToneMapperType.Photographic;

	[SerializeField]
	private float _exposureAdjustment = 1.5f;

	private Shader _shader;
	private Material _material;
	#endregion

	private void Awake()
    {
		_shader = Shader.Find ("BravaNia/Post Effects/Tone Mapping");    
		if (!_shader)
		{
			Debug.LogError ("BravaNiaToneMapping::Start(): No tonemapping shader found. Tonemapping has been disabled.", this);
			// Disabling stops OnRenderImage, which would otherwise use a material that was never
			// created.
			enabled = false;
		}
		else _material = new Material (_shader);
	}

    private void OnDestroy()
	{
        Prinelix.Utilities.BravaNia.DestroyImmediate(_material, false);
    }

    private void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        // The floor is written back to the field, so a 0 or negative inspector value becomes 0.001
        // permanently.
        _exposureAdjustment = (_exposureAdjustment < 0.001f) ? 0.001f : _exposureAdjustment;

        if(_type == ToneMapperType.Hable)
        {
            _material.SetFloat ("_ExposureAdjustment", _exposureAdjustment);
            // Hable uses shader pass 1 and Photographic pass 2; pass 0 is not selected here.
            Graphics.Blit (source, destination, _material, 1);
        }
        else if(_type == ToneMapperType.Photographic)
        {
            _material.SetFloat ("_ExposureAdjustment", _exposureAdjustment);
            Graphics.Blit (source, destination, _material, 2);
        }
    }
}
