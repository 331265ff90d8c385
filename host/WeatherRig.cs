// The weather, temperature, tide, ocean, particles and clouds of levels 1 and 2, and the main camera's image effects (the stand-in
// renders nothing, so these only compute).
using System.Collections.Generic;
using Prinelix.PostEffects;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Builds the weather object tree and the main camera's image effects at runtime. Build first
    /// finds the scene's Atmosphere and reuses its fog material and its sun and moon transforms, so
    /// one must already exist. It then creates the fog volume shared by both weather events, the
    /// temperature curves, the ocean with its tide and colours, the clouds and a distant plane, and
    /// activates them together. Last it loads the camera from Cameras.Main with post effects, so
    /// Cameras.Main must already point at a camera.
    /// </summary>
    public static class WeatherRig
    {
        public static void Build()
        {
            // The numbers the scene held are unknown: plain values (times in game minutes, temperatures in °F).
            Atmosphere sky = Object.FindObjectOfType<Atmosphere>();
            GameObject go = Scene.Create("Weather");

            GameObject fog = Scene.Child(go, "Fog");
            fog.AddComponent<MeshRenderer>().sharedMaterial = Scene.Get<Material>(sky, "_fogMaterial");
            // A blank 64 by 64 texture serves as the lookup texture; this one fog volume is given
            // to both weather events.
            var fogVolume = Scene.Add<BravaNiaAtmosphericSphericalFogVolume>(fog, "_lookupTexture", new Texture2D(64, 64));

            // Arguments run percentage, build, duration, dissipate, temperature, humidity,
            // visibility, rain: the storm has 70, then 30, 120 and 30 minutes, 70 °F, humidity 100
            // and visibility 60 with rain; overcast has 30, then 30, 180 and 30 minutes, 78 °F,
            // humidity 80 and visibility 120 without rain.
            Scene.Add<AtmosphereStorm>(go, "_weatherEvents", new List<WeatherEvent> {
                Event(go, "Storm", fogVolume, 70, 30f, 120f, 30f, 70f, 100f, 60f, true),
                Event(go, "Overcast", fogVolume, 30, 30f, 180f, 30f, 78f, 80f, 120f, false) });
            // All five yearly temperature curves start with no keys.
            Scene.Add<AtmosphereTemperature>(go,
                "_temperatureMinYear", new AnimationCurve(),
                "_temperatureMaxYear", new AnimationCurve(),
                "_temperatureApparentMinYear", new AnimationCurve(),
                "_temperatureApparentMaxYear", new AnimationCurve(),
                "_oceanTemperatureThermocline", new AnimationCurve());

            GameObject ocean = Scene.Child(go, "Ocean");
            ocean.AddComponent<Ceto.Ocean>();
            ocean.AddComponent<Ceto.UnderWater>();
            ocean.AddComponent<Ceto.WaveSpectrum>();
            ocean.AddComponent<Ceto.ProjectedGrid>();
            // Two tides a day, low at midnight and noon.
            Scene.Add<Tide>(ocean, "_tide", Curve(0f, 0f, 0.25f, 1f, 0.5f, 0f, 0.75f, 1f, 1f, 0f),
                "_lowTideHeight", -0.5f, "_highTideHeight", 0.5f);
            // Visibility peaks at the curves' midpoint, 500 above water and 40 below, against 100
            // and 10 at both ends.
            Scene.Add<TempOceanStuff>(ocean,
                "_causticsProjector", Scene.Child(ocean, "Caustics", false),
                "_aboveVisibilityCurve", Curve(0f, 100f, 0.5f, 500f, 1f, 100f),
                "_belowVisibilityCurve", Curve(0f, 10f, 0.5f, 40f, 1f, 10f),
                "_morningWaterColor", new Color(0.05f, 0.15f, 0.25f),
                "_middayWaterColor", new Color(0.1f, 0.4f, 0.5f),
                "_morningUnderwaterColor", new Color(0.02f, 0.1f, 0.15f),
                "_middayUnderwaterColor", new Color(0.05f, 0.3f, 0.4f));
            Scene.Add<ParticleManager>(ocean, "_trailContainer", Scene.Child(ocean, "Trails").transform);

            GameObject clouds = Scene.Child(go, "Clouds");
            clouds.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("BravaNia/Atmosphere/Clouds"));
            // The renderer is fetched back from the MeshRenderer added just above; the colour
            // gradient is blank and there are no time-of-day keyframes.
            Scene.Add<AtmosphereClouds>(clouds, "_cloudsRenderer", clouds.GetComponent<MeshRenderer>(),
                "_cloudColor", new Gradient(), "keyFrames", new kode80.Clouds.TimeOfDayKeyFrame[0]);
            Scene.Child(go, "VolumetricClouds").AddComponent<kode80.Clouds.kode80Clouds>();
            // The plane comes from the engine's Plane prefab and gets a MeshRenderer; DistantPlane
            // takes it as the object to spawn, with a flight speed of 50.
            GameObject plane = Engine.CreatePrefab("Plane");
            plane.AddComponent<MeshRenderer>();
            Scene.Add<DistantPlane>(Scene.Child(go, "DistantPlane"), "planeToSpawn", plane, "flightSpeed", 50f);
            go.SetActive(true);

            GameObject cam = Cameras.Main.gameObject;
            // Each illuminary's effect list holds only its own shafts effect; Moonshafts takes the
            // moon transform through the field named _sunTransform.
            sky.SunIlluminary.Effects = new List<MonoBehaviour> { Scene.Add<Sunshafts>(cam, "_sunTransform", sky.SunIlluminary.Transform) };
            sky.MoonIlluminary.Effects = new List<MonoBehaviour> { Scene.Add<Moonshafts>(cam, "_sunTransform", sky.MoonIlluminary.Transform) };
            Scene.Add<BravaNiaGodRays>(cam, "raySource", sky.SunIlluminary.Transform);
            cam.AddComponent<BravaNiaVolumetricFog>();
            cam.AddComponent<BravaNiaCausticsOverlay>();
            cam.AddComponent<BravaNiaWaterDistortAndDroplets>();
            Scene.Add<BravaNiaPlayerEffectsNew>(cam, "_material", new Material(Shader.Find("BravaNia/Post Effects/Player Effects")));
            cam.AddComponent<BravaNiaToneMapping>();
            cam.AddComponent<Ceto.AmplifyColorEffect>();
            cam.AddComponent<AmplifyMotionEffect>();
            cam.AddComponent<Sunshine>();
            cam.AddComponent<FXAA>();
            Scene.Add<EmissionBufferBlit>(cam, "_copyEmissionShader", Shader.Find("Hidden/Copy Emission"));
        }

        // A weather event, resting inactive until the storm starts it; a storm has rain and its sound.
        static WeatherEvent Event(GameObject storm, string name, BravaNiaAtmosphericSphericalFogVolume fog, int percentage,
            float build, float duration, float dissipate, float temperature, float humidity, float visibility, bool rain)
        {
            // The false flag creates the event object switched off.
            GameObject go = Scene.Child(storm, name, false);
            var particles = new List<WeatherEvent.Particles>();
            var audio = new List<WeatherEvent.Audio>();
            var filters = new List<AudioLowPassFilter>();
            // Without rain the particle, audio and filter lists stay empty and become empty
            // arrays.
            if (rain)
            {
                particles.Add(Scene.Wire(new WeatherEvent.Particles(), "_particleSystem", Scene.Child(go, "Rain").AddComponent<ParticleSystem>()));
                GameObject sound = Scene.Child(go, "RainAudio");
                audio.Add(Scene.Wire(new WeatherEvent.Audio(), "_audioSource", sound.AddComponent<AudioSource>()));
                // The low-pass filter sits on the same object as the rain AudioSource, which is
                // where Unity applies such a filter to that source's sound.
                filters.Add(sound.AddComponent<AudioLowPassFilter>());
            }
            // Every event affects the illuminaries with full sky and fog share of 1, and all four
            // colour gradients start blank.
            return Scene.Add<WeatherEvent>(go, "_percentage", percentage, "_buildTime", build, "_duration", duration,
                "_dissipateTime", dissipate, "_temperature", temperature, "_humidity", humidity,
                "_fog", fog, "_fogVisibility", visibility, "_affectIlluminaries", true, "_affectSkyPercent", 1f, "_affectFogPercent", 1f,
                "_particles", particles.ToArray(), "_audio", audio.ToArray(), "_audioEffects", filters.ToArray(),
                "_sunColorGradient", new Gradient(), "_moonColorGradient", new Gradient(),
                "_ambientSkyColorGradient", new Gradient(), "_ambientGroundColorGradient", new Gradient());
        }

        // A curve from time, value pairs.
        static AnimationCurve Curve(params float[] keys)
        {
            var curve = new AnimationCurve();
            // Keys are read in pairs, so an odd count makes keys[i + 1] read past the end and
            // throw IndexOutOfRangeException; Curve(0f, 10f, 0.5f, 40f, 1f, 10f) gives three keys.
            for (int i = 0; i < keys.Length; i += 2) curve.AddKey(keys[i], keys[i + 1]);
            return curve;
        }
    }
}
