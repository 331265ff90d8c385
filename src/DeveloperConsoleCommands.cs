/*
 * Holds the callbacks behind the console commands. Each takes the trimmed text after the command
 * word and returns the text printed under the echoed input, or null when no DeveloperConsole
 * instance exists, which prints nothing. Most first validate the parameter, using TryParse for
 * bools and numbers, then look up a scene component or singleton. They answer with a success,
 * failure or invalid-parameter message. Some only read state, such as the system and options
 * listings. Others change it, such as time scale, time of day, shadows, the FPS counter and god
 * mode. LogToFile also calls System directly to head the dumped file.
 */
using System;
using System.Runtime.Serialization.Formatters;
using System.Text;
using UnityEngine;

using Prinelix.Utilities.UGUI;

/// <summary>
/// Developer console commands.
/// </summary>
public static class DeveloperConsoleCommands
{
    /// <summary>
    /// Help the specified param.
    /// </summary>
    /// <param name="param">Parameter.</param>
    public static string Help(string param)
    {
        if (!DeveloperConsole.Instance)
        {
            return null;
        }

        if (string.IsNullOrEmpty(param))
        {
            return string.Format ("Invalid parameter. Use {0} for a list of possible commands, or {1} for a description of a certain command.", "list".FormatColor ("33EE33"), "<command>".FormatColor ("33EE33"));
        }

        DeveloperConsole console = DeveloperConsole.Instance;

        // Matching uses the whole parameter string. "list true" lists with descriptions, "list" or
        // "list false" lists without them, and anything else is treated as a command name.
        if (param == "list true")
        {
            return console.GetHelpList(true);
        }
        else if (param == "list" || param == "list false")
        {
            return console.GetHelpList(false);
        }
        else if (console.Commands.ContainsKey(param))
        {
            DeveloperConsoleCommand con = console.Commands[param];
            
            StringBuilder sb = new StringBuilder();
            
            sb.Append(param.FormatColor("2B99E7"));
            sb.Append(" ");
            sb.Append(con.Parameters == null ? string.Empty : con.Parameters.FormatColor("33EE33"));
            sb.Append(" ");
            // The description is appended uncolored, and the colored help text follows it directly
            // with no separator.
            sb.Append(con.Description);
            sb.Append(con.Help == null ? string.Empty : con.Help.FormatColor("DCDCDC"));
            
            return sb.ToString();
        }
        else
        {
            return "Failed. Help not found for " + param.FormatColor("33EE33");
        }
    }

    /// <summary>
    /// Sets the time scale.
    /// </summary>
    /// <returns>The result.</returns>
    /// <param name="param">Parameter.</param>
    public static string TimeScale(string param)
    {
        if (!DeveloperConsole.Instance)
        {
            return null;
        }

        if (string.IsNullOrEmpty(param))
        {
            return "Invalid parameter. Enter a number greater than 0.";
        }
            
        // The state is checked before parsing, so outside the main menu even a valid number is
        // rejected.
        if (Game.State != GameState.MainMenu)
        {
            return "Failed. Time scale can only be set at main menu.";
        }
            
        int time;

        // int.TryParse rejects fractions. For example, "0.5" or "1.5" falls through to the invalid
        // message, while "3" sets a scale of 3.
        if (int.TryParse(param, out time))
        {
            if (time > 0)
            {
                Prinelix.GameTime.TIME_SCALE = time;
                return "Success.";
            }
        }
            
        return "Invalid parameter. Enter a number greater than 0.";
    }

    /// <summary>
    /// Systems the specified param.
    /// </summary>
    /// <returns>The system.</returns>
    /// <param name="param">Parameter.</param>
    public static string System(string param)
    {
        // Ignores param entirely, which lets LogToFile call it with null.
        if (!DeveloperConsole.Instance)
        {
            return null;
        }

        StringBuilder sb = new StringBuilder();

        sb.Append("Operating System:\n");
        sb.AppendFormat("Version:         {0}\n", SystemInfo.operatingSystem);
        sb.AppendFormat("Processor Count: {0}\n", SystemInfo.processorCount);
        sb.AppendFormat("Processor Type:  {0}\n", SystemInfo.processorType);
        // Unity reports both memory sizes here in megabytes.
        sb.AppendFormat("Memory:          {0} MB\n", SystemInfo.systemMemorySize);

        sb.Append("\n");

        sb.Append("Graphics Device:\n");
        sb.AppendFormat("Device:       {0}\n", SystemInfo.graphicsDeviceName);
        sb.AppendFormat("Vendor:       {0}\n", SystemInfo.graphicsDeviceVendor);
        sb.AppendFormat("Vendor Id:    {0}\n", SystemInfo.graphicsDeviceVendorID);
        sb.AppendFormat("Memory:       {0} MB\n", SystemInfo.graphicsMemorySize);
        sb.AppendFormat("Shader API:   {0}\n", SystemInfo.graphicsDeviceVersion);
        sb.AppendFormat("Shader Level: {0}\n", SystemInfo.graphicsShaderLevel);

        return sb.ToString();
    }

    /// <summary>
    /// Debugs the options.
    /// </summary>
    /// <returns>The options.</returns>
    /// <param name="param">Parameter.</param>
    public static string DebugOptions(string param)
    {
        if (!DeveloperConsole.Instance)
        {
            return null;
        }

        // Any non-empty parameter produces the listing. The "list" value shown in help is never
        // compared.
        if (string.IsNullOrEmpty(param))
        {
            return string.Format("Invalid parameter. Use {0}.", "list".FormatColor ("33EE33"));
        }

        StringBuilder sb = new StringBuilder();

        // The general and audio sections print headings only, with no values under them.
        sb.Append("\n");

        sb.Append("General Settings:\n");

        sb.Append("\n");

        sb.Append("Graphics Settings:\n");
        sb.AppendFormat("Preset:                 [{0}]\n", Options.GraphicsSettings.Preset);
        sb.AppendFormat("Resolution:             [{0}]\n", Options.GraphicsSettings.Resolution);
        sb.AppendFormat("Fixed Frame Rate:       [{0}]\n", Options.GraphicsSettings.FixedFrameRate);
        sb.AppendFormat("Vertical Sync:          [{0}]\n", Options.GraphicsSettings.VerticalSync);
        sb.AppendFormat("Full Screen:            [{0}]\n", Options.GraphicsSettings.FullScreen);
        sb.AppendFormat("Field Of View:          [{0}]\n", Options.GraphicsSettings.FieldOfView);
        sb.AppendFormat("Draw Distance:          [{0}]\n", Options.GraphicsSettings.DrawDistance);
        sb.AppendFormat("Texture Quality:        [{0}]\n", Options.GraphicsSettings.TextureQuality);
        sb.AppendFormat("Shadow Quality:         [{0}]\n", Options.GraphicsSettings.ShadowQuality);
        sb.AppendFormat("Shader Quality:         [{0}]\n", Options.GraphicsSettings.ShaderQuality);
        sb.AppendFormat("Parallax Occlusion:     [{0}]\n", Options.GraphicsSettings.ParallaxOcclusion);
        sb.AppendFormat("Antialiasing:           [{0}]\n", Options.GraphicsSettings.Antialiasing);
        sb.AppendFormat("Ambient Occlusion:      [{0}]\n", Options.GraphicsSettings.AmbientOcclusion);
        sb.AppendFormat("Motion Blur:            [{0}]\n", Options.GraphicsSettings.MotionBlur);
        sb.AppendFormat("Bloom:                  [{0}]\n", Options.GraphicsSettings.Bloom);
        sb.AppendFormat("Lens Effects:           [{0}]\n", Options.GraphicsSettings.LensEffects);

        sb.Append("\n");

        sb.Append("Audio Settings:\n");

        sb.Append("\n");

        return sb.ToString();
    }

    /// <summary>
    /// Toggles the god mode.
    /// </summary>
    /// <returns>The god mode.</returns>
    /// <param name="param">Parameter.</param>
    public static string ToggleGodMode(string param)
    {
        if (!DeveloperConsole.Instance)
        {
            return null;
        }

        if (PlayerDevmode.Instance)
        {
            PlayerDevmode.Instance.SwitchModes();

            // InFlyMode is read after SwitchModes, so the bracket shows the new state.
            return "Success. God mode toggled [" + PlayerDevmode.Instance.InFlyMode + "]";
        }

        return "Failed. No PlayerDevmode component found.";
    }

    /// <summary>
    /// Dumps the log.
    /// </summary>
    /// <returns>The log.</returns>
    /// <param name="param">Parameter.</param>
    public static string DumpLog(string param)
    {
        if (!DeveloperConsole.Instance)
        {
            return null;
        }

        try
        {
            // The catch turns any exception that escapes LogToFile into a failure message instead
            // of letting it propagate into Execute.
            string path = DeveloperConsole.Instance.LogToFile();
            
            return "Success. Log file saved to: " + path;
        }
        catch (Exception e)
        {
            return "Failed. Error writing log file to desktop. \n" + e;
        }
    }

    /// <summary>
    /// Views the log.
    /// </summary>
    /// <returns>The log.</returns>
    /// <param name="param">Parameter.</param>
    public static string ViewLog(string param)
    {
        // Needs both the console and its UI, because the logs are written into the UI's output
        // text.
        if (!DeveloperConsole.Instance || !DeveloperConsoleUI.Instance)
        {
            return null;
        }

        // An empty parameter loads logs with stack traces, which is the LoadLogs default.
        if (string.IsNullOrEmpty(param))
        {
            DeveloperConsoleUI.Instance.LoadLogs();

            return "Success.";
        }

        bool stacktrace;

        // bool.TryParse ignores case, so "True" and "FALSE" are accepted. Anything else gets the
        // hint message.
        if (bool.TryParse(param, out stacktrace))
        {
            DeveloperConsoleUI.Instance.LoadLogs(stacktrace);

            return "Success.";
        }
            
        return "Invalid parameter. Use " + "true".FormatColor ("33EE33") + " or " + "false.".FormatColor ("33EE33");
    }

    /// <summary>
    /// Save the specified param.
    /// </summary>
    /// <param name="param">parameter.</param>
    public static string Save(string param)
    {
        if (!DeveloperConsole.Instance)
        {
            return null;
        }

        // Reports success whatever SaveManager.Save does, unless it throws.
        SaveManager.Save();

        return "Success.";
    }

    /// <summary>
    /// Loads the specified param.
    /// </summary>
    /// <param name="param">Parameter.</param>
    public static string Load(string param)
    {
        if (!DeveloperConsole.Instance)
        {
            return null;
        }

        // The state is set first, and every GameObject found is destroyed before the level load
        // starts.
        Game.State = GameState.NewGame;

        foreach (var obj in GameObject.FindObjectsOfType<GameObject>())
        {
            Prinelix.Utilities.BravaNia.Destroy(obj);
        }

        LevelLoader.LoadLevel(2, null, null);

        DeveloperConsoleUI.Instance.Hide();

        return "Success.";
    }

    /// <summary>
    /// Sets the shadows.
    /// </summary>
    /// <param name="param">Parameter.</param>
    public static string SetShadows(string param)
    {
        if (!DeveloperConsole.Instance)
        {
            return null;
        }

        if (string.IsNullOrEmpty(param))
        {
            return "Invalid parameter. Use " + "true".FormatColor ("33EE33") + " or " + "false.".FormatColor ("33EE33");
        }

        bool state;

        // The scene is searched only after a valid bool. FindObjectOfType returns the first active
        // Sunshine, and only that one is toggled.
        if (bool.TryParse(param, out state))
        {
            Sunshine sunshine = GameObject.FindObjectOfType<Sunshine>();

            if (sunshine)
            {
                sunshine.enabled = state;
                return "Success.";
            }
            else
            {
                return "Failed. No Sunshine component found.";
            }
        }

        return "Invalid parameter. Use " + "true".FormatColor ("33EE33") + " or " + "false.".FormatColor ("33EE33");
    }

    /// <summary>
    /// Shows the frames per second counter.
    /// </summary>
    /// <returns>The counter.</returns>
    /// <param name="param">Parameter.</param>
    public static string FPS(string param)
    {
        if (!DeveloperConsole.Instance)
        {
            return null;
        }

        if (string.IsNullOrEmpty(param))
        {
            return "Invalid parameter. Use " + "true".FormatColor ("33EE33") + " or " + "false.".FormatColor ("33EE33");
        }

        bool state;

        if (bool.TryParse(param, out state))
        {
            // FPSCounter.Enable checks the same instance again, then switches both the counter's
            // text and its Update on or off.
            if (Singleton<FPSCounter>.Instance)
            {
                FPSCounter.Enable(state);
                return "Success.";
            }
            else
            {
                return "Failed. No FPS counter component found.";
            }
        }

        return "Invalid parameter. Use " + "true".FormatColor ("33EE33") + " or " + "false.".FormatColor ("33EE33");
    }

    /// <summary>
    /// Shows the console.
    /// </summary>
    /// <returns>The console.</returns>
    /// <param name="param">Parameter.</param>
    public static string TestConsole(string param)
    {
        if (!DeveloperConsole.Instance)
        {
            return null;
        }

        if (string.IsNullOrEmpty(param))
        {
            return "Invalid parameter. Use " + "true".FormatColor ("33EE33") + " or " + "false.".FormatColor ("33EE33");
        }

        bool enabled;

        if (bool.TryParse(param, out enabled))
        {
            if (Singleton<Prinelix.Developer.TestingConsole>.Instance)
            {
                // Setting the component's enabled flag stops or resumes its Unity update
                // callbacks. The GameObject itself stays active.
                Singleton<Prinelix.Developer.TestingConsole>.Instance.enabled = enabled;
                return "Success.";
            }
            else
            {
                return "Failed. No TestingConsole component found.";
            }
        }

        return "Invalid parameter. Use " + "true".FormatColor ("33EE33") + " or " + "false.".FormatColor ("33EE33");
    }

    /// <summary>
    /// Changes the time.
    /// </summary>
    /// <returns>The time.</returns>
    /// <param name="param">Parameter.</param>
    public static string ChangeTime(string param)
    {
        if (!DeveloperConsole.Instance)
        {
            return null;
        }

        // The Atmosphere check comes first, so without that component even an empty parameter
        // reports it missing. The time itself is written to the GameTime singleton.
        if (!Singleton<Atmosphere>.Instance)
        {
            return "Failed. No Atmosphere component found.";
        }

        if (string.IsNullOrEmpty(param))
        {
            return "Invalid parameter. Enter a number between " + "0".FormatColor ("33EE33") + " and " + "24".FormatColor ("33EE33");
        }

        float time;

        // float.TryParse uses the current culture, so the decimal separator depends on the locale.
        // Both ends of 0 to 24 are accepted: for example, "13.5" sets 13.5 and "25" is rejected.
        if (float.TryParse(param, out time))
        {
            if (time >= 0 && time <= 24)
            {
                Singleton<Prinelix.GameTime>.Instance.MilitaryTime = time;
                return "Success.";
            }
        }

        return "Invalid parameter. Enter a number between " + "0".FormatColor ("33EE33") + " and " + "24".FormatColor ("33EE33");
    }

    /// <summary>
    /// Sets the weather.
    /// </summary>
    /// <returns>The result.</returns>
    /// <param name="param">Parameter.</param>
    public static string SetWeather(string param)
    {
        // Returns the same failure text for any input and changes nothing.
        return "Failed.";
    }
}
