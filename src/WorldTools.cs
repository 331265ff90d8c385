/*
 * Builds 513 by 513 float heightmaps for ocean zones and renders textures from heightmaps and
 * terrain. GenerateZoneBiome turns a seed into a concrete biome when RANDOM is asked for.
 * GenerateZoneHeightmap then runs that biome's pipeline: an optional grayscale base image from
 * Resources, Perlin noise, a remap into the biome's height band and, for islands, neighbour
 * smoothing. Each stage goes through PerlinGenerator, NormalizeHeightmap or SmoothTerrain. These
 * write their settings into static fields and pick generatorType before calling GenerateTerrain,
 * so the fields are shared by every call and must be set right before it reads them.
 * GenerateTerrain works on copies of its input and blends the stage output back over the input
 * values by the stage's blend weight.
 */
using System;
using System.IO;
using UnityEngine;
using System.Linq;

/// <summary>
/// WorldTools is a class to handle landmass heightmap perlin procedural generation
/// </summary>
public static class WorldTools
{
	/// <summary>
	/// Selects which stage GenerateTerrain runs; in this class only PerlinGenerator,
	/// NormalizeHeightmap and SmoothTerrain set it, each immediately before calling
	/// GenerateTerrain.
	/// </summary>
	private enum GeneratorType
	{
		Perlin,
        Normalise,
        Voronoi,
        Smooth
	};

	/// <summary>
	/// GenerateTerrain reads this twice, once to produce the stage output and once to choose the
	/// blend rule, so it must not change between those reads.
	/// </summary>
	private static GeneratorType generatorType = GeneratorType.Perlin;

	/// <summary>
	/// Perlin settings overwritten by every PerlinGenerator call; the seed feeds System.Random, so
	/// the same seed and settings reproduce the same noise.
	/// </summary>
	static int perlinSeed = 0;
	static int perlinFrequency = 4;
	static float perlinAmplitude = 1;
	static int perlinOctaves = 8;
	static float perlinBlend = 1;

	/// <summary>
	/// Target band and weight for the remap stage; GeneratePerlin temporarily forces them to 0, 1
	/// and 1 and then restores the stored values.
	/// </summary>
	static float normaliseMin = 0;
	static float normaliseMax = 1;
	static float normaliseBlend = 1;

	/// <summary>
	/// Public, but SmoothTerrain overwrites both before each smoothing stage, so values set from
	/// outside last only until its next call.
	/// </summary>
	public static int smoothIterations;
	public static float smoothBlend = 1;

	/// <summary>
	/// Only a RANDOM request is rolled and any other biome is returned unchanged; the roll is one
	/// value from 0 to 99 from a Random seeded with seed, so a given seed yields the same biome
	/// each time.
	/// </summary>
	public static Zone.BiomeType GenerateZoneBiome(Zone.BiomeType biomeType, int seed)
	{
		System.Random random = new System.Random(seed);
		int randomValue = random.Next(0, 100);

		Zone.BiomeType proceduralBiome = biomeType;

		float smallIslandPercentage = 60;
		float shallowPercentage = 5;
		float mediumPercentage = 5;
		float deepPercentage = 30;

		// random chance for any type of biome
		if (biomeType == Zone.BiomeType.RANDOM)
		{
			// chance of a random beach island
			if (randomValue >= 100 - smallIslandPercentage)
			{
				// With 60 for islands, rolls 40 to 99 become islands: 82 and up (100 minus 18)
				// give ISLAND_SMALL, 64 to 81 give ISLAND_ROCK and 40 to 63 give ISLAND.
				if (randomValue >= 100 - (smallIslandPercentage * 0.3f))
				{
					proceduralBiome = Zone.BiomeType.ISLAND_SMALL;
				}
				else if (randomValue >= 100 - (smallIslandPercentage * 0.6f))
				{
					proceduralBiome = Zone.BiomeType.ISLAND_ROCK;
				}
				else
				{
					proceduralBiome = Zone.BiomeType.ISLAND;
				}
			}
			else if (randomValue >= 100 - (smallIslandPercentage + shallowPercentage))
			{
				// Rolls 35 to 39 give SHALLOW, 30 to 34 MEDIUM and 0 to 29 DEEP_SEA, so the four
				// shares together cover the whole 0 to 99 range.
				proceduralBiome = Zone.BiomeType.SHALLOW;
			}
			else if (randomValue >= 100 - (smallIslandPercentage + shallowPercentage + mediumPercentage))
			{
				proceduralBiome = Zone.BiomeType.MEDIUM;
			}
			else if (randomValue >= 100 - (smallIslandPercentage + shallowPercentage + mediumPercentage + deepPercentage))
			{
				proceduralBiome = Zone.BiomeType.DEEP_SEA;
			}
		}

		// A result still equal to RANDOM is only logged; it is returned as is.
		if (proceduralBiome == Zone.BiomeType.RANDOM)
		{
			Debug.LogError("Biome Error:: Biome is Random");
		}

		return proceduralBiome;
	}


	/// <summary>
	/// The blank grid is the starting point for SHALLOW and MEDIUM and is returned all zeros for
	/// any biome without a case, RANDOM included.
	/// </summary>
	public static float[,] GenerateZoneHeightmap(Zone.BiomeType biomeType, int randomSeed)
	{
        const int heightmapRes = 513;
		float[,] heightmap = new float[heightmapRes, heightmapRes];

		switch (biomeType)
		{
			case Zone.BiomeType.ISLAND:
				// Island types start from a base image, add noise at blend 0.5, remap into the 0.5
				// to 0.635 band at blend 0.8 and then get two smoothing passes blended at 0.7.
				heightmap = LoadImageBaseHeightmapResources("IslandBase");
				heightmap = PerlinGenerator(heightmap, randomSeed, 6, 1, 6, 0.5f);
				heightmap = NormalizeHeightmap(heightmap, 0.5f, 0.635f, 0.8f, biomeType);
				heightmap = SmoothTerrain(heightmap, 2, 0.7f, biomeType);
				return heightmap;
			case Zone.BiomeType.ISLAND_SMALL:
				heightmap = LoadImageBaseHeightmapResources("IslandBaseSmall");
				heightmap = PerlinGenerator(heightmap, randomSeed, 6, 1, 6, 0.5f);
				heightmap = NormalizeHeightmap(heightmap, 0.5f, 0.635f, 0.8f, biomeType);
				heightmap = SmoothTerrain(heightmap, 2, 0.7f, biomeType);
				return heightmap;
			case Zone.BiomeType.ISLAND_ROCK:
				// ISLAND_ROCK uses exactly the ISLAND_SMALL image and settings, so for the same
				// seed both biomes produce the same heightmap.
				heightmap = LoadImageBaseHeightmapResources("IslandBaseSmall");
				heightmap = PerlinGenerator(heightmap, randomSeed, 6, 1, 6, 0.5f);
				heightmap = NormalizeHeightmap(heightmap, 0.5f, 0.635f, 0.8f, biomeType);
				heightmap = SmoothTerrain(heightmap, 2, 0.7f, biomeType);
				return heightmap;
			case Zone.BiomeType.SHALLOW:
				// Without a base image the noise sits on zeros, and with both blends at 1 the
				// remap alone decides the band: 0.44 to 0.55 here, 0.30 to 0.45 for MEDIUM.
				heightmap = PerlinGenerator(heightmap, randomSeed, 6, 0.5f, 6, 1);
				heightmap = NormalizeHeightmap(heightmap, 0.44f, 0.55f, 1.0f, biomeType);
				return heightmap;
			case Zone.BiomeType.MEDIUM:
				heightmap = PerlinGenerator(heightmap, randomSeed, 12, 0.5f, 6, 1);
				heightmap = NormalizeHeightmap(heightmap, 0.30f, 0.45f, 1.0f, biomeType);
				return heightmap;
			case Zone.BiomeType.DEEP_SEA:
				heightmap = LoadImageBaseHeightmapResources("DeepSeaBase");
				// perlinFrequency perlinAmplitude perlinOctaves
				heightmap = PerlinGenerator(heightmap, randomSeed, 8, 0.9f, 6, 0.3f);
				heightmap = NormalizeHeightmap(heightmap, 0.1f, 0.3f, 1.0f, biomeType);
				return heightmap;
			default:
				return heightmap;
		}
	}

    /// <summary>
    /// A missing asset, or one that is not a texture, makes the cast yield null; the error is
    /// logged and a zero-filled 513 by 513 map is returned rather than null.
    /// </summary>
    public static float[,] LoadImageBaseHeightmapResources(string fileName)
	{
        const int heightmapRes = 513;
		float[,] heightmap = new float[heightmapRes, heightmapRes];


		// texture path
        Texture2D heightmapTex = Resources.Load("Terrain/" + fileName) as Texture2D;

		// if the texture file is null, log an error
        if (heightmapTex == null)
        {
            Debug.LogError("StrandedWorld:: Error loading island base image from resources");
        }
        else
        {
            // load the heightmap from the image
            heightmap = GenerateHeightmapFromImage(heightmapTex);
        }

		// return the heightmap
		return heightmap;
	}

    /// <summary>
    /// Same steps as LoadImageBaseHeightmapResources with the IslandBase asset fixed.
    /// </summary>
    public static float[,] LoadIslandBaseHeightmap()
    {
        const int heightmapRes = 513;
        float[,] heightmap = new float[heightmapRes, heightmapRes];


        // texture path
        Texture2D heightmapTex = Resources.Load("Terrain/IslandBase") as Texture2D;

        // if the texture file is null, log an error
        if (heightmapTex == null)
        {
            Debug.LogError("StrandedWorld:: Error loading island base image from resources");
        }
        else
        {
            // load the heightmap from the image
            heightmap = GenerateHeightmapFromImage(heightmapTex);
        }

        // return the heightmap
        return heightmap;
    }

    /// <summary>
    /// A path that does not exist leaves the texture null, so the error is logged and a zero-filled
    /// map is returned.
    /// </summary>
    public static float[,] LoadHeightmapFromImage(string filePath)
	{
        const int heightmapRes = 513;
		float[,] heightmap = new float[heightmapRes, heightmapRes];

		// texture path
		Texture2D heightmapTex = null;

		if (File.Exists(filePath))
		{
			byte[] fileData = File.ReadAllBytes(filePath);
			// LoadImage replaces the 2 by 2 size with the decoded image's own dimensions.
			heightmapTex = new Texture2D(2, 2);
			heightmapTex.LoadImage(fileData);
		}

		// if the texture file is null, log an error
		if (heightmapTex == null)
		{
			Debug.LogError("StrandedWorld:: Error loading heightmap image from file");
		}
		else
		{
			// load the heightmap from the image
			heightmap = GenerateHeightmapFromImage(heightmapTex);
		}

		// return the heightmap
		return heightmap;
	}

	/// <summary>
	/// Generates a heightmap from a grayscaled image
	/// </summary>
	private static float[,] GenerateHeightmapFromImage(Texture2D heightmapTex)
	{
        const int heightmapRes = 513;
		// create the heigtmap from the texture image
		float[,] heightmap = new float[heightmapRes, heightmapRes];

		int texResolution = heightmapRes;

		// GetPixels lists rows one after another from the bottom, so for a texture exactly 513
		// wide, index x * 513 + y is row x, column y, and the first heightmap index is the image
		// row; the texture also needs at least 513 rows.
		Color[] heightmapPixels = heightmapTex.GetPixels();

		// Imply the height map is squared, pixel width and height
		for (int x = 0; x < texResolution; x++)
		{
			for (int y = 0; y < texResolution; y++)
			{
				// grayscale gives a 0 to 1 luminance, which is used directly as the height.
				heightmap[x, y] = heightmapPixels[x * texResolution + y].grayscale;
			}
		}
		return heightmap;
	}

    /// <summary>
    /// Renders the heightmap to a texture that we can use as an icon in our UI
    /// </summary>
    public static Texture2D RenderHeightmapImageIcon(float[,] heightmap)
    {
        // create texture of the heighmap
        const int heightmapRes = 513;
        // The icon is 512 by 512, so both loops stop one short of the 513 heightmap and leave out
        // its last row and column.
        int res = heightmapRes;
        Texture2D iconTexture = new Texture2D(512, 512);

        // This texture has to load, because every cell at or below the land threshold reads its
        // pixel at the same x, y.
        Texture2D oceanBackground = Resources.Load("OceanBackgroundIcon") as Texture2D;

        for (int x = 0; x < res - 1; x++)
        {
            for (int y = 0; y < res - 1; y++)
            {
                Color color = Color.blue;
                // is the heightmap higher than the ocean
                if (heightmap[x, y] > 0.65f)
                {
                    // Make a grayscale gradient color
                    float greyValue = heightmap[x, y] * 2 - 1;
                    color = new Color(greyValue, greyValue, greyValue);
                }
                else
                {
                    // apply the ocean texture
                    color = oceanBackground.GetPixel(x, y);
                }

                // set the pixel
                iconTexture.SetPixel(x, y, color);
            }
        }

        // Apply uploads the SetPixel changes; until it runs, the GPU copy does not show them.
        iconTexture.Apply();

        return iconTexture;
    }

    /// <summary>
    /// Generates a texture map of the heightmap data
    /// </summary>
    public static Texture2D CreateHeightMapTexture(TerrainData terrain)
    {
        int res = terrain.heightmapWidth;
        int resHeight = terrain.heightmapHeight;

        // ARGB32 without mipmaps; the last false is the linear flag, so the texture is treated as
        // sRGB.
        Texture2D heigtmapTexture = new Texture2D(res, resHeight, TextureFormat.ARGB32, false, false);

        for (int x = 0; x < res; x++)
        {
            for (int y = 0; y < resHeight; y++)
            {
                // GetHeight returns the height in world units, scaled by the terrain size, not the
                // 0 to 1 sample.
                float height = terrain.GetHeight(x, y);

                // Heights are shifted down by 100 units: above 100 is opaque white, 99 to 100
                // ramps grey and alpha together, and below 99 is transparent black; 99.5 gives
                // 0.5. Lerp from 0 to 1 returns its clamped factor unchanged.
                float offset = height + -100;
                float airlevel = Mathf.Lerp(0, 1, Mathf.Clamp01((offset + 1) / 1));
                Color color = offset > 0.0f ? new Color(1, 1, 1, 1) : new Color(airlevel, airlevel, airlevel, airlevel);
                heigtmapTexture.SetPixel(x, y, color);
            }
        }

        heigtmapTexture.Apply();

        return heigtmapTexture;
    }

    /// <summary>
    /// Generates a texture map of the areas around shorelines
    /// </summary>
    public static Texture2D CreateShoreMaskTexture(TerrainData terrain)
    {
        int res = terrain.heightmapWidth;
        int resHeight = terrain.heightmapHeight;

        Texture2D shoreTexture = new Texture2D(res, resHeight, TextureFormat.ARGB32, false, false);

        int offsetLevel = -100;

        for (int x = 0; x < res; x++)
        {
            for (int y = 0; y < resHeight; y++)
            {
                // Same 100-unit shift as the height texture, so cells above 100.3 world units
                // become opaque white and all others transparent black.
                float height = terrain.GetHeight(x, y) + offsetLevel;

                // set to white where we want shore reefs
                Color color = height > 0.3f ? new Color(1, 1, 1, 1) : new Color(0, 0, 0, 0);
                shoreTexture.SetPixel(x, y, color);
            }
        }

        shoreTexture.Apply();

        return shoreTexture;
    }


    private static float[,] GenerateTerrain(float[,] heightmap, Zone.BiomeType biome = Zone.BiomeType.RANDOM)
    {
        int height = 513;
        int width = 513;

        // Both clones leave the caller's array untouched: the stage changes _heightmap, while
        // baseHeightMap holds the input for blending and then receives the result. The loops
        // assume a 513 by 513 input.
        float[,] baseHeightMap = (float[,])heightmap.Clone();

        float[,] _heightmap = (float[,])heightmap.Clone();

        switch (generatorType)
        {
            case GeneratorType.Perlin:
                {
                    _heightmap = GeneratePerlin(_heightmap, new Vector2(width, height));
                    break;
                }

            case GeneratorType.Normalise:
                {
                    _heightmap = Normalise(_heightmap, new Vector2(width, height));
                    break;
                }

            case GeneratorType.Smooth:
                {
                    _heightmap = smooth(_heightmap, new Vector2(width, height));
                    break;
                }

            // Any other generator type returns null without blending.
            default:
                {
                    return null;
                }
        }

        for (int iy = 0; iy < height; iy++)
        {
            for (int ix = 0; ix < width; ix++)
            {
                float baseHeight = baseHeightMap[ix, iy];
                float generatorHeight = _heightmap[ix, iy];
                float result = 0;

                switch (generatorType)
                {
                    case GeneratorType.Perlin:
                        {
                            // Linear blend: at blend 0.5, a stage value of 0.8 over a base of 0.4
                            // gives 0.6; blend 1 keeps only the stage output.
                            result = generatorHeight * perlinBlend + baseHeight * (1 - perlinBlend);
                            break;
                        }

                    case GeneratorType.Normalise:
                        {
                            float esult = generatorHeight * normaliseBlend + baseHeight * (1 - normaliseBlend);

                            switch (biome)
                            {
                                case Zone.BiomeType.ISLAND:
                                case Zone.BiomeType.ISLAND_SMALL:
                                case Zone.BiomeType.ISLAND_ROCK:
                                    {
                                        result = esult;

                                        // Island biomes get a further bend. Below 0.6 a height is
                                        // halved and raised by 0.335, so 0.4 becomes 0.535. From
                                        // 0.6 to 0.67 the same rule holds for ix up to 256, while
                                        // ix above 256 uses a quarter slope from 0.5025. Above
                                        // 0.67 the value is kept. Both bands reach the unchanged
                                        // value at 0.67: 0.335 + 0.335 and 0.5025 + 0.1675.
                                        if (esult < 0.6)
                                        {
                                            result = 0.335f + esult * 0.5f;
                                        }
                                        else if(esult >= 0 && esult <= 0.67f)
                                        {
                                            if (ix > 256)
                                            {
                                                result = 0.5025f + esult * 0.25f;
                                            }
                                            else
                                            {
                                                result = 0.335f + esult * 0.5f;
                                            }
                                        }
                                        else
                                        {
                                            result = esult;
                                        }

                                        break;
                                    }

                                case Zone.BiomeType.SHALLOW:
                                    {
                                        result = esult;
                                        break;
                                    }

                                case Zone.BiomeType.MEDIUM:
                                    {
                                        result = esult;
                                        break;
                                    }

                                default:
                                    {
                                        result = esult;
                                        break;
                                    }
                            }

                            break;
                        }

                    case GeneratorType.Smooth:
                        {
                            result = generatorHeight * smoothBlend + baseHeight * (1 - smoothBlend);
                            break;
                        }
                }
                // set the heightmap value
                baseHeightMap[ix, iy] = result;
            }
        }

        _heightmap = null;
        return baseHeightMap;
	}

	private static float[,] GeneratePerlin(float[,] heightmap, Vector2 arraySize)
	{
        const int heightmapRes = 513;
        int height = heightmapRes;
        int width = heightmapRes;
        // One Random fills every octave grid in turn, so the seed and the octave count together
        // fix all noise values.
        System.Random prng = new System.Random(perlinSeed);

        float[,] _heightmap = heightmap;
        PerlinNoise2D[] createNoise = new PerlinNoise2D[perlinOctaves];

		int tFreq = perlinFrequency;
        float tAmp = 1;

		// Each octave doubles the grid frequency and halves its weight. Frequency 6 with 6 octaves
		// gives grids of 6, 12, 24, 48, 96 and 192, weighted from 1 down to 1/32.
		for(int i = 0; i < perlinOctaves; i++)
		{
			createNoise [i] = new PerlinNoise2D (tFreq, tAmp, prng);
			tFreq *= 2;
			tAmp /= 2;
        }

		for (int i = 0; i < perlinOctaves; i++) 
		{
			double rMapWidth = (double)width / (double)createNoise [i].Frequency;
            double rMapHeight = (double)height / (double)createNoise [i].Frequency;
			for (int ix = 0; ix < width; ix++) 
			{
                for (int iy = 0; iy < height; iy++)
                {
                    // ix * freq / 513 picks the grid cell, from 0 to freq - 1 because ix stops at
                    // 512, and the remainder is the 0 to 1 position inside it; the +1 neighbour is
                    // wrapped by the modulo in getInterpolatedPoint, so the last cell blends back
                    // toward cell 0.
                    int nPosX = (int)((double)ix / rMapWidth);
                    int nPosXa = nPosX + 1;
                    int nPosY = (int)((double)iy / rMapHeight);
                    int nPosYa = nPosY + 1;
                    double p = createNoise[i].getInterpolatedPoint(nPosX, nPosXa, nPosY, nPosYa, (double)ix / rMapWidth - (double)nPosX, (double)iy / rMapHeight - (double)nPosY);
                    // Noise is added onto what the input already holds, so a base image shapes the
                    // result; the summed octaves can exceed 1 until the rescale below.
                    _heightmap[ix, iy] += (float)(p * createNoise[i].Amplitude);
                }
			}
		}
        
            // The remap settings are saved, set to a 0 to 1 target at full weight for this
            // internal rescale, then restored, so the stored values come out of this call
            // unchanged.
            float normMin = normaliseMin;
            float normMax = normaliseMax;
            float normBlend = normaliseBlend;

            normaliseMin = 0.0f;
            normaliseMax = 1.0f;
            normaliseBlend = 1.0f;

            // Normalise rewrites the array in place, which is why its return value is not needed
            // here.
            Normalise(_heightmap, arraySize);

            normaliseMin = normMin;
            normaliseMax = normMax;
            normaliseBlend = normBlend;
        

        for (int ix = 0; ix < width; ix++)
        {
            for (int iy = 0; iy < height; iy++)
            {
                // Amplitude scales the rescaled 0 to 1 noise, so 0.5 limits this stage's output to
                // 0 to 0.5 before blending.
                _heightmap[ix, iy] = _heightmap[ix, iy] * perlinAmplitude;
            }
        }

		// destroy
		for (int i = 0; i < perlinOctaves; i++)
		{
			createNoise[i] = null;
		}
		createNoise = null;

		// return the heightmap
		return _heightmap;
	}

	public static float[,] PerlinGenerator(float[,] heightmap, int seed, int frequency, float amplitude, int octaves, float blend)
	{
		// GenerateTerrain is called without a biome and so gets RANDOM, which the Perlin blend
		// never reads.
		generatorType = GeneratorType.Perlin;
		perlinFrequency = frequency;
		perlinAmplitude = amplitude;
		perlinOctaves = octaves;
		perlinBlend = blend;
		perlinSeed = seed;

		return GenerateTerrain(heightmap);
	}

	private static float[,] Normalise(float[,] heightmap, Vector2 arraySize)
	{
		int width = (int)arraySize.x;
		int height = (int)arraySize.y;

        float[,] _heightmap = heightmap;

        int ix;
		int iy;

        float min = 0;
		float max = 1;

		// The first pass finds the extremes under swapped names. max ends as the lowest value
		// seen, capped at 1. min ends as the highest value that did not lower that running lowest,
		// floored at 0.
		for (iy = 0; iy < height; iy++)
		{
			for (ix = 0; ix < width; ix++)
			{
				float val = _heightmap[ix, iy];

				if (val < max)
				{
					max = val;
				}
				else if (val > min)
				{
					min = val;
				}
			}
		}

		// The second pass maps the lowest value to normaliseMin and the highest to normaliseMax,
		// then clamps to 0 to 1: with values from 0.2 to 1.6 and a 0.5 to 0.635 target, 0.9
		// becomes 0.5 + 0.5 * 0.135 = 0.5675.
		float minMax = min - max;
		float maxMin = normaliseMax - normaliseMin;

		for (iy = 0; iy < height; iy++)
		{
			for (ix = 0; ix < width; ix++)
			{
                _heightmap[ix, iy] = normaliseMin + ((_heightmap[ix, iy] - max) / minMax) * maxMin;

                // keep normalised heightmap data within range
                if(_heightmap[ix, iy] > 1)
                {
                    _heightmap[ix, iy] = 1;
                }
                if(_heightmap[ix, iy] < 0)
                {
                    _heightmap[ix, iy] = 0;
                }
			}
		}

        return _heightmap;
	}

	public static float[,] NormalizeHeightmap(float[,] heightmap, float minHeight, float maxHeight, float blend, Zone.BiomeType biome = Zone.BiomeType.RANDOM)
	{
		// The biome goes on to GenerateTerrain, where island biomes get the extra bend after the
		// remap.
		generatorType = GeneratorType.Normalise;
		normaliseMin = minHeight;
		normaliseMax = maxHeight;
		normaliseBlend = blend;

		return GenerateTerrain(heightmap, biome);
	}

	public static float[,] SmoothTerrain(float[,] heightmap, int iterations, float blend, Zone.BiomeType biome = Zone.BiomeType.RANDOM)
	{
		// The biome only matters in GenerateTerrain's remap branch, so it does not change
		// smoothing.
		generatorType = GeneratorType.Smooth;
		smoothIterations = iterations;
		smoothBlend = blend;

		return GenerateTerrain(heightmap, biome);
	}

	/// <summary>
	/// The smooth.
	/// </summary>
	/// <param name="heightMap">
	/// A <see cref="System.Single[,]"/>
	/// </param>
	/// <param name="arraySize">
	/// A <see cref="Vector2"/>
	/// </param>
	/// <returns>
	/// A <see cref="System.Single[,]"/>
	/// </returns>
	private static float[,] smooth(float[,] heightMap, Vector2 arraySize)
	{
		// Each pass averages every cell with its up, down, left and right neighbours in place, row
		// by row, so later cells in a pass already see the smoothed values of earlier ones.
		int width = (int)arraySize.x;
		int height = (int)arraySize.y;

		int jMin;
		int jMax;
		int jMod;
		int jCenter;

		int iMin;
		int iMax;
		int iMod;
		int iCenter;

		// Zero iterations leave the copy unchanged, so the blend in GenerateTerrain then returns
		// the input values.
		for (int smoothCounter = 0; smoothCounter < smoothIterations; smoothCounter++)
		{
			for (int y = 0; y < height; y++)
			{
				// select y range
				if (y == 0)
				{
					// if first row
					jMin = 0;
					// Edge rows and columns use a two-wide window with the centre on the border
					// side, so the average covers 4 cells on an edge and 3 in a corner, against 5
					// inside.
					jMax = 2;
					jMod = 0;
					jCenter = 0;
				}
				else if (y == height - 1)
				{
					// if last row
					jMin = 0;
					jMax = 2;
					jMod = -1;
					jCenter = 1;
				}
				else
				{
					// else
					jMin = 0;
					jMax = 3;
					jMod = -1;
					jCenter = 1;
				}

				for (int x = 0; x < width; x++)
				{
					// select x range
					if (x == 0)
					{
						// if first column
						iMin = 0;
						iMax = 2;
						iMod = 0;
						iCenter = 0;
					}
					else if (x == width - 1)
					{
						// if last column
						iMin = 0;
						iMax = 2;
						iMod = -1;
						iCenter = 1;
					}
					else
					{
						// else
						iMin = 0;
						iMax = 3;
						iMod = -1;
						iCenter = 1;
					}

					// create space for storage
					float heightAverage = 0;
					int heightAmount = 0;

					// loop in the specified range
					for (int j = jMin; j < jMax; j++)
					{
						for (int i = iMin; i < iMax; i++)
						{
							// Only cells in the window's centre row or column count, giving a plus
							// shape; the diagonal corners are skipped.
							if (i == iCenter || j == jCenter)
							{
								float adHeight = heightMap[x + i + iMod, y + j + jMod];
								heightAverage += adHeight;
								heightAmount++;
							}
						}
					}

					// process the storage
					float averageHeight = heightAverage / heightAmount;
					// x + iMod + iCenter equals x in each of the three cases, and likewise for y,
					// so the average is written to the current cell.
					heightMap[x + iMod + iCenter, y + jMod + jCenter] = averageHeight;
				}
			}
		}

        return heightMap;
	}

	/// <summary>
	/// Holds a freq by freq grid of values from 0 to 1 drawn from the shared Random, sampled with
	/// cosine interpolation and wrapped at the edges so the pattern tiles.
	/// </summary>
	public class PerlinNoise2D
	{
		private double[,] noiseValues;
		private float amplitude = 1;
		private int frequency = 1;

		public PerlinNoise2D(int freq, float _amp, System.Random _wSeed)
		{
			noiseValues = new double[freq, freq];
			amplitude = _amp;
			frequency = freq;

			// fill the grid with random values
			for (int x = 0; x < freq; x++)
			{
				for (int y = 0; y < freq; y++)
				{
					noiseValues[x, y] = _wSeed.NextDouble();
				}
			}
		}

		public double getInterpolatedPoint(int _xa, int _xb, int _ya, int _yb, double Px, double Py)
		{
			// Indices are wrapped modulo the grid size, then interpolated along x on both rows and
			// finally along y between those two results.
			double top = interpolate(noiseValues[_xa % Frequency, _ya % frequency], noiseValues[_xb % Frequency, _ya % frequency], Px);
			double bottom = interpolate(noiseValues[_xa % Frequency, _yb % frequency], noiseValues[_xb % Frequency, _yb % frequency], Px);
			return interpolate(top, bottom, Py);
		}

		// cosine interpolation
		private double interpolate(double Pa, double Pb, double Px)
		{
			// f follows a half cosine from 0 to 1 and flattens near the grid points: Px 0.25 gives
			// about 0.146 and 0.5 gives 0.5, so the result always stays between Pa and Pb.
			double ft = Px * Mathf.PI;
			double f = (1f - Mathf.Cos((float)ft)) * 0.5;
			return Pa * (1 - f) + Pb * f;
		}

		public float Amplitude
		{
			get { return amplitude; }
		}

		public int Frequency
		{
			get { return frequency; }
		}
	}
}
