/*
 * Renders a volumetric fog post effect on the attached camera. Awake finds the fog shader, builds
 * a material keyed to the game state, and disables the component if the shader is missing. Each
 * frame, OnRenderImage builds four world-space rays to the corners of a frustum whose far distance
 * comes from the ocean visibility value. It then passes them, with the camera-to-world matrix, to
 * the material that the frame is blitted through.
 */
using UnityEngine;
using Prinelix.Utilities;

[RequireComponent(typeof(Camera))]
public class BravaNiaVolumetricFog : MonoBehaviour
{
    // Private variables
	private Camera _camera;
	private Material _material;
	private Shader _shader;
	private RenderTexture _blit;
    private float CAMERA_NEAR = 0.5f;
	private float CAMERA_FAR = 50.0f;
	private float CAMERA_FOV = 60.0f;
	private float CAMERA_ASPECT_RATIO = 1.333333f;
	
	#region UNITY_SPECIFIC
	
	void Awake()
	{
		_camera = GetComponent<Camera>();
		
        _shader = Shader.Find("BravaNia/Post Effects/Volumetric Fog");
        if (!_shader)
        {
            Debug.LogError("BravaNiaVolumetricFog::Start(): No fog shader found. Volumetric fog has been disabled.", this);
            enabled = false;
        }
        else
        {
            _material = new Material(_shader);

            // The game state is read only here, so this material keeps one of INTRO or INGAME on
            // and the other off for the life of the component.
            _material.EnableKeyword(Game.State == GameState.INTRO ? "INTRO" : "INGAME");
            _material.DisableKeyword(Game.State == GameState.INTRO ? "INGAME" : "INTRO");
		    _blit = new RenderTexture(Screen.width, Screen.height, 0, RenderTextureFormat.Default);
        }
	}
	
	void OnDestroy()
	{
	    BravaNia.DestroyImmediate<RenderTexture>(_blit, false);
		BravaNia.DestroyImmediate<Material>(_material, false);
	}

	void OnRenderImage(RenderTexture source, RenderTexture destination)
	{
		/*
		 * Responsible for sending data to the fog shader.
		 */
		CAMERA_NEAR = _camera.nearClipPlane;
		// The far distance comes from the ocean visibility value rather than the camera's far clip
		// plane.
		CAMERA_FAR = Singleton<TempOceanStuff>.Instance.BelowVisibility;
		CAMERA_FOV = _camera.fieldOfView;
		CAMERA_ASPECT_RATIO = _camera.aspect;
		
		Matrix4x4 frustumCorners = Matrix4x4.identity;
		
		float fov = CAMERA_FOV;
		float near = CAMERA_NEAR;
		float aspect = CAMERA_ASPECT_RATIO;
		
		float halfHeight = near * Mathf.Tan(fov * 0.5f * Mathf.Deg2Rad);
		Vector3 toRight = _camera.transform.right * halfHeight * aspect;
		Vector3 toTop = _camera.transform.up * halfHeight;
		
		Vector3 topLeft = (_camera.transform.forward * near - toRight + toTop);
		// Scaling a near-plane corner by far/near moves it out to that far distance, and by
		// symmetry all four corners share this length. For example, fov 60, near 0.5 and aspect
		// 4/3 give halfHeight 0.289 and a topLeft length of 0.694. With a far value of 50, that
		// gives a camScale of 69.4.
		float camScale = topLeft.magnitude * CAMERA_FAR/_camera.nearClipPlane;
		
		topLeft.Normalize();
		topLeft *= camScale;
		
		Vector3 topRight = (_camera.transform.forward * near + toRight + toTop);
		topRight.Normalize();
		topRight *= camScale;
		
		Vector3 bottomRight = (_camera.transform.forward * near + toRight - toTop);
		bottomRight.Normalize();
		bottomRight *= camScale;
		
		Vector3 bottomLeft = (_camera.transform.forward * near - toRight - toTop);
		bottomLeft.Normalize();
		bottomLeft *= camScale;
		
		// Rows are stored in the order top-left, top-right, bottom-left, bottom-right.
		frustumCorners.SetRow(0, topLeft);
		frustumCorners.SetRow(1, topRight);
		frustumCorners.SetRow(2, bottomLeft);
		frustumCorners.SetRow(3, bottomRight);
		
		_material.SetMatrix("_InverseViewMatrix", _camera.cameraToWorldMatrix);
		_material.SetMatrix("_FrustumCornersWS", frustumCorners);
		
		Graphics.Blit(source, destination, _material);
	}
	#endregion
	
}
