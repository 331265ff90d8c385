/*
 * Holds a particle system and a fuel-per-second rate for a fuel can item, with no behaviour of its
 * own.
 */
using UnityEngine;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using Prinelix.Crafting;
using Prinelix;

public class InteractiveObject_FUELCAN : InteractiveObject {

	public ParticleSystem particles;
	public float fuelPerSecond = 1.0f;

}
