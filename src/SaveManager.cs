using System;
using System.IO;
using Prinelix.Serialization.Json;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// The game's save file: one JObject holding the Save() of every ISaveable component in the scene,
/// keyed by the component's type name (e.g. "StrandedWorld", "GameTime", "Inventory"). Objects
/// placed in the world are not listed on their own; StrandedWorld saves them with their zones.
/// </summary>
public static class SaveManager
{
    public const string SAVE_FILE_NAME = "SaveGame.json";

    private static string SaveFilePath
    {
        get { return Path.Combine(Application.persistentDataPath, SAVE_FILE_NAME); }
    }

    public static void Save(Action onSaved = null)
    {
        JObject saveFile = new JObject();

        foreach (MonoBehaviour behaviour in Object.FindObjectsOfType<MonoBehaviour>())
        {
            ISaveable saveable = behaviour as ISaveable;
            if (saveable == null || saveable is ISaveablePrefab)
                continue;

            // One failing component is logged and left out; the rest of the game is still saved.
            try
            {
                JObject data = saveable.Save();
                if (data != null && !data.IsNull())
                {
                    saveFile.AddField(behaviour.GetType().Name, data);
                }
            }
            catch (Exception e)
            {
                Debug.LogError("SaveManager::Save:: Error saving [" + behaviour.GetType().Name + "].\n" + e);
            }
        }

        try
        {
            File.WriteAllText(SaveFilePath, saveFile.ToString());
        }
        catch (Exception e)
        {
            Debug.LogError("SaveManager::Save:: Error writing the save file [" + SaveFilePath + "].\n" + e);
            return;
        }

        Debug.Log("SaveManager::Save:: Game saved to [" + SaveFilePath + "].");

        if (onSaved != null)
            onSaved();
    }

    /// <summary>
    /// The parsed save file, or null when there is none or it cannot be read.
    /// </summary>
    public static JObject LoadSaveFile()
    {
        if (!File.Exists(SaveFilePath))
            return null;

        try
        {
            return new JObject(File.ReadAllText(SaveFilePath));
        }
        catch (Exception e)
        {
            Debug.LogError("SaveManager::LoadSaveFile:: Error reading the save file [" + SaveFilePath + "].\n" + e);
            return null;
        }
    }

    /// <summary>
    /// A save can be continued only if it holds the saved world.
    /// </summary>
    public static bool ValidateSaveFile()
    {
        JObject saveFile = LoadSaveFile();
        if (saveFile == null)
            return false;

        JObject world = saveFile.GetField(typeof(StrandedWorld).Name);
        return world != null && world.Type == JType.OBJECT;
    }

    /// <summary>
    /// Copies the save file beside itself (replacing an older backup).
    /// </summary>
    public static void BackupSaveFile()
    {
        if (!File.Exists(SaveFilePath))
            return;

        try
        {
            File.Copy(SaveFilePath, SaveFilePath + ".bak", true);
        }
        catch (Exception e)
        {
            Debug.LogError("SaveManager::BackupSaveFile:: Error copying the save file.\n" + e);
        }
    }

    public static void DeleteSaveFile()
    {
        try
        {
            if (File.Exists(SaveFilePath))
                File.Delete(SaveFilePath);
        }
        catch (Exception e)
        {
            Debug.LogError("SaveManager::DeleteSaveFile:: Error deleting the save file.\n" + e);
        }
    }
}
