/*
 * Disables its camera in Awake so it draws nothing on its own, then renders one frame each time
 * Render is called.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class WatchCamera : MonoBehaviour {

    private Camera _camera;
    public Camera Camera
    {
        get { return _camera; }
    }

    void Awake()
    {
        _camera = GetComponent<Camera>();
        _camera.enabled = false;
    }


    public void Render()
    {
        _camera.Render();
    }
	
}
