/*
 * Makes a lighter that burns while the use key is held. The Burn coroutine turns on the light and
 * particles, passes heat to a targeted Burning component each frame and bends the flame against
 * the player's movement. On release it shuts everything off and plays the close sound. Taking the
 * lighter in hand opens the lid with a half-second tween to -99 degrees around z and plays the
 * open sound, and putting it away plays the close sound.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using Prinelix.Crafting;
using Prinelix;

public class InteractiveObject_LIGHTER : InteractiveObject
{
	[SerializeField] float _heatPerSecond = 1f;
	[SerializeField] Transform _lid;
	[SerializeField] Transform _particles;
	[SerializeField] Light _light;
	[SerializeField] AudioClip _openSound;
	[SerializeField] AudioClip _closeSound;

	public override void Use()
	{
		StartCoroutine(Burn());
	}

	public override void UseOnObject(IBase obj)
	{
		Burning burnable = obj.gameObject.GetComponent<Burning>();
		
		if (burnable)
		{
			// The coroutine is started by name so the Burning target can be passed as its
			// argument; Use starts it with no target, which only shows the flame.
			StartCoroutine("Burn", burnable);
		}
	}

	public override void Hold (bool holding)
	{
		base.Hold(holding);

		if(holding)
		{
			LeanTween.cancel(gameObject);
			_lid.localRotation = Quaternion.identity;
			LeanTween.value(gameObject, AnimateLid, 0, -99, 0.5f).setEase(LeanTweenType.easeInOutQuad);

			Singleton<AudioManager>.Instance.PlaySound(_openSound, 1f, true);
		}
		else
		{
			Singleton<AudioManager>.Instance.PlaySound(_closeSound, 1f, true);
		}
	}

	void AnimateLid(float rotation)
	{
		_lid.localRotation = Quaternion.Euler(rotation * new Vector3(0,0,1));
	}

	IEnumerator Burn(Burning burnable = null)
	{
		_light.enabled = true;
		_particles.gameObject.SetActive(true);

		Singleton<AudioManager>.Instance.PlayComboAudio(CType.IType, true);

		while (CInput.GetKey("UseItem"))
		{
			if (burnable)
			{
				burnable.Burn(_heatPerSecond);
			}

			var randNoise = Random.insideUnitCircle * 0.01f;
			// The flame points upward, shifted by a tiny random jitter and by the opposite of one
			// tenth of the player's velocity, so it leans away from the direction of movement.
			_particles.transform.LookAt(new Vector3(randNoise.x, 0f, randNoise.y) + _particles.position + -Singleton<PlayerMovement>.Instance.GetComponent<CharacterController>().velocity * 0.1f + Vector3.up);
			
			yield return null;
		}
		_light.enabled = false;
		_particles.gameObject.SetActive(false);

		Singleton<AudioManager>.Instance.PlaySound(_closeSound, 1f, true);
	}
}
