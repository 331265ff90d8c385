/*
 * Holds inspector-set settings for spawning a group of prefabs: height and steepness limits, scale
 * and offset ranges, counts, chance and biome filters. The class has no logic of its own; what
 * reads these values decides how they apply.
 */
using UnityEngine;

public class ZoneObjects : MonoBehaviour {

    public GameObject[] objects;
    public enum GenerationTypes { Procedural, Position }
    public GenerationTypes generationType = GenerationTypes.Procedural;
    public float minHeight;
    public float maxHeight;
    public float maxSteepness;
    public bool raycastSnap;
    public Vector3 manualPosition;
    public Vector3 offsetPosition;
    /// <summary>
    /// Scale defaults to a 90–100 range rather than a 0–1 range.
    /// </summary>
    public float minScale = 90;
    public float maxScale = 100;
    public Vector3 minPositionOffset;
    public Vector3 maxPositionOffset;
    public bool isStatic = false;
    public bool occupyPoint = false;
    public int[] splatTextureIndicesToAffect;
    public bool poolObjects = false;
    public bool saveObjects = false;
    public int spawnAmount = 0;

    public Zone.BiomeType[] biomesToAffect;
    public int detailAmountFactor;
    public bool randomScale;
    public bool randomRotation;
    public bool randomFullRotation;
    public bool terrainSnap;
    /// <summary>
    /// Defaults to true, alongside the explicit biomesToAffect list.
    /// </summary>
    public bool allBiomes = true;
    
    public int minObjectCount;
    public int maxObjectCount;
    public int capLimit;
    public int spawnChance;
}
