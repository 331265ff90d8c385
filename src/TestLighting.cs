/*
 * Drives the sky material's sheet-lightning value each frame with Perlin noise, sampled along time
 * from a random start row and mapped between the serialized minimum and maximum intensity.
 */
using UnityEngine;
using Prinelix;

public class TestLighting : MonoBehaviour
{
    [SerializeField]
    private float _minIntensity;
    [SerializeField]
    private float _maxIntensity;

    private float _random;

    private Light _light;

    public Material _skydome;

	// Use this for initialization
	void Start ()
    {
        _random = Random.Range( 0f, int.MaxValue );
	}
	
	// Update is called once per frame
	void Update ()
    {
        var noise = Mathf.PerlinNoise( _random, Time.time * 5 );
        _skydome.SetFloat("_SheetLightning", Mathf.Lerp( _minIntensity, _maxIntensity, noise ) );
	}
}
