/*
 * Makes a flare gun that fires one projectile per Use while durability remains, each shot costing
 * one point. Holding a loaded gun tweens the barrel on its x-axis from 40 to -30 degrees. Firing
 * tweens it back to 40 and, if shots remain, lowers it again after one second.
 */
using UnityEngine;
using System.Collections;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using Prinelix.Crafting;
using Prinelix;

public class InteractiveObject_FLAREGUN : InteractiveObject
{
	[SerializeField] Transform _barrel;
	[SerializeField] GameObject _flareProjectile;
	[SerializeField] AudioClip _emptyClip;

	public override void Use()
	{
		if(DurabilityPoints > 0)
		{
			StartCoroutine(ShootProjectile());
			base.Use();
		}
	}

	public override void Hold(bool holding)
	{
		base.Hold(holding);

		if(holding && _barrel)
		{
			// Cancelling the tweens on this object stops any running barrel animation before the
			// angle is reset to 40 degrees.
			LeanTween.cancel(gameObject);
			_barrel.localRotation = Quaternion.Euler(new Vector3(40,0,0));
			if(DurabilityPoints > 0)
				LeanTween.value(gameObject, AnimateBarrel, 40f, -30f, 1f).setEase(LeanTweenType.easeInOutQuad);
		}
	}

	IEnumerator ShootProjectile()
	{
		DurabilityPoints --;
		// The projectile spawns at the main camera, faces the camera's forward direction and is
		// launched at 50 units per second.
		GameObject fireball = (GameObject) Instantiate(_flareProjectile, Cameras.Main.transform.position, Quaternion.identity);
		fireball.transform.position = Cameras.Main.transform.position;
		fireball.transform.rotation = Quaternion.LookRotation(Cameras.Main.transform.forward);

		fireball.GetComponent<Rigidbody>().velocity = fireball.transform.forward * 50;
		LeanTween.value(gameObject, AnimateBarrel, -30f, 40f, 0.5f).setEase(LeanTweenType.easeInOutQuad);

		yield return new WaitForSeconds(1);

		if(DurabilityPoints > 0)
			LeanTween.value(gameObject, AnimateBarrel, 40f, -30f, 0.5f).setEase(LeanTweenType.easeInOutQuad);
	}

	void AnimateBarrel(float rotation)
	{
		_barrel.localRotation = Quaternion.Euler(rotation * new Vector3(1,0,0));
	}
}
