using System;
using System.IO;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using UnityEngine;

/// <summary>
/// The four settings objects, kept in one file under Application.persistentDataPath. Each part is
/// saved under its type name; a part missing from the file, or one that fails to load, keeps its
/// defaults. The file is read on first use.
/// </summary>
public static class Options
{
    public static GeneralSettings GeneralSettings { get; set; }
    public static GraphicsSettings GraphicsSettings { get; set; }
    public static AudioSettings AudioSettings { get; set; }
    public static InputSettings InputSettings { get; set; }

    private static string FilePath
    {
        get { return Path.Combine(Application.persistentDataPath, "Options.json"); }
    }

    static Options()
    {
        Load();
    }

    public static void Load()
    {
        JObject data = null;

        if (File.Exists(FilePath))
        {
            try
            {
                data = new JObject(File.ReadAllText(FilePath));
            }
            catch (Exception e)
            {
                Debug.LogError("Options::Load:: Error reading the settings file, defaults are used.\n" + e);
            }
        }

        GeneralSettings = Load(() => new GeneralSettings(), data);
        GraphicsSettings = Load(() => GraphicsPreset.MEDIUM, data);
        AudioSettings = Load(() => new AudioSettings(), data);
        InputSettings = Load(() => new InputSettings(), data);
    }

    public static void Save()
    {
        JObject data = new JObject();

        data.AddField(typeof(GeneralSettings).Name, GeneralSettings.Save());
        data.AddField(typeof(GraphicsSettings).Name, GraphicsSettings.Save());
        data.AddField(typeof(AudioSettings).Name, AudioSettings.Save());
        data.AddField(typeof(InputSettings).Name, InputSettings.Save());

        try
        {
            File.WriteAllText(FilePath, data.ToString());
        }
        catch (Exception e)
        {
            Debug.LogError("Options::Save:: Error writing the settings file.\n" + e);
        }
    }

    private static T Load<T>(Func<T> create, JObject data) where T : ISaveable
    {
        T settings = create();
        JObject part = data ? data.GetField(typeof(T).Name) : null;

        // A part that throws half way is replaced by fresh defaults rather than kept half loaded.
        if (part && !SavingUtilities.Load(settings, part))
        {
            settings = create();
        }

        return settings;
    }
}
