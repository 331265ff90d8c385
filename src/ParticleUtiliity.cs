/*
 * Maps a material name to one of the particle prefabs assigned on the scene's ParticleUtiliity,
 * using PhysicMaterialUtility to classify the name.
 */
using UnityEngine;

public class ParticleUtiliity : MonoBehaviour
{
	private static ParticleUtiliity _Instance = null;
	public static ParticleUtiliity Instance
	{
		get
		{
			// The component is looked up on first use and cached, and is searched again only while
			// the cache is null or destroyed.
			if(!_Instance)
				_Instance = GameObject.FindObjectOfType<ParticleUtiliity>();

			return _Instance;
		}
	}

	// Particle Swarms
	public GameObject LeafParticles = null;
	public GameObject WoodParticles = null;
	public GameObject RockParticles = null;
	public GameObject MetalParticles = null;
	public GameObject FleshParticles = null;
	public GameObject FeatherParticles = null;

	public static GameObject GetParticleFromMaterial( string name )
	{
	    switch ( PhysicMaterialUtility.GetPhysicMaterialType( name ) )
	    {
			case PhysicMaterial.LEAVES:    return Instance.LeafParticles;
			case PhysicMaterial.WOOD:      return Instance.WoodParticles;
			case PhysicMaterial.ROCK:      return Instance.RockParticles;
			case PhysicMaterial.METAL:	   return Instance.MetalParticles;
			case PhysicMaterial.FLESH:     return Instance.FleshParticles;
			case PhysicMaterial.FEATHERS: return Instance.FeatherParticles;
	        // A name that matches no material resolves to NONE and returns null here without
	        // reading Instance.
	        default: return null;
	    }
	}
}
