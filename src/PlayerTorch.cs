/*
 * Moves a light with the player. Toggle plays an on or off sound and switches the light. While it
 * is on, Update eases its rotation toward a target transform, and LateUpdate pins its position 0.2
 * units above that target.
 */
using Prinelix.Events;
using UnityEngine;

public class PlayerTorch : Singleton<PlayerTorch>
{
	private const float SMOOTHING = 1.25f;

    [SerializeField]
	private Light _light;

    [SerializeField]
	private Transform _targetTransform;

	[SerializeField]
    private AudioClip _torchOnAudioClip;

	[SerializeField]
    private AudioClip _torchOffAudioClip;

    private Transform _transform;
    private bool _on;

    private void Awake()
    {
        _transform = transform;
    }

    public void Toggle(bool on)
    {
        // The clip follows the light's state before the change: an enabled light plays the off
        // clip.
        EventManager.RaiseEvent(new PlayAudioEvent(_light.enabled ? _torchOffAudioClip : _torchOnAudioClip));

        _on = on;
		_light.enabled = _on;
    }

    private void Update()
    {
        if (_on)
        {
            // The blend factor is deltaTime*10/1.25, about 0.133 per frame at 60 fps.
            _transform.rotation = Quaternion.Lerp(_transform.rotation, _targetTransform.rotation, (Time.deltaTime * 10f)/SMOOTHING);
        }
    }

    private void LateUpdate()
    {
        if (_on)
        {
            _transform.position = _targetTransform.position + new Vector3(0f, 0.2f, 0f);
        }
    }
}
