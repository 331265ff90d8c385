/*
 * Keeps a registry of named text commands, runs typed input lines against it, and caches every
 * Unity log message with a type prefix and an optional stack trace. Commands are registered in
 * Awake, and other code can add more later through AddConsoleCommand. A line passed to Execute is
 * split into a command word and a parameter string. The matching callback's text is returned
 * through Print and the Log event to subscribers such as the console UI. The cached Unity logs
 * reach the UI only when they are loaded on demand, or they can be written to a desktop file by
 * LogToFile.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Prinelix.Utilities.UGUI;
using Smooth.Slinq;
using UnityEngine.Scripting;
using UnityEngine;
using Prinelix.Utilities;

public class DeveloperConsole : ScriptableObjectSingleton<DeveloperConsole>
{
    /// <summary>
    /// Developer console log event.
    /// </summary>
    /// <param name="log">Log.</param>
    public delegate void LoggingEventHandler(DeveloperConsoleLog log);

    #region Properties

    /// <summary>
    /// Gets the commands.
    /// </summary>
    /// <value>The commands.</value>
    public IDictionary<string, DeveloperConsoleCommand> Commands
    {
        // Reads the field each time, and SortCommands replaces that field on every add, so a
        // reference taken earlier does not see later registrations.
        get { return _commands; }
    }

    /// <summary>
    /// Gets the cached logs.
    /// </summary>
    /// <value>The cached logs.</value>
    public List<DeveloperConsoleLog> CachedLogs
    {
        // Returns the live list, not a copy. Every Unity log message since Awake is appended to it
        // and nothing here removes entries, so it grows for the whole session.
        get { return _cachedLogs; }
    }

    #endregion

    #region Fields

    [SerializeField]
    private bool _outputUnityLog;

    /// <summary>
    /// When false, cached entries get an empty trace, which LogToFile and the UI then print as a
    /// blank line.
    /// </summary>
    [SerializeField]
    private bool _outputStackTrace = true;

    /// <summary>
    /// Keyed by the exact first word typed. Lookups use the default case-sensitive comparer, so
    /// "Help" does not match "help".
    /// </summary>
    private Dictionary<string, DeveloperConsoleCommand> _commands = new Dictionary<string, DeveloperConsoleCommand>();

    private List<DeveloperConsoleLog> _cachedLogs = new List<DeveloperConsoleLog>();

    #endregion

    #region Constants

    /// <summary>
    /// Each prefix is wrapped by FormatColor once, when the class is first used, and the result is
    /// reused for every message.
    /// </summary>
    private static readonly string INVALID_COMMAND_STRING = "Invalid Command! ".FormatColor("FF0000");

    private static readonly string COMMAND_NOT_FOUND_STRING = "Unrecognized command: ".FormatColor("FF0000");

    private static readonly string LOG_STRING = "Log: ".FormatColor("DCDCDC");

    private static readonly string WARNING_STRING = "Warning: ".FormatColor("CCAA00");

    private static readonly string ERROR_STRING = "Error: ".FormatColor("FF6000");

    private static readonly string EXCEPTION_STRING = "Exception: ".FormatColor("FF0000");

    private static readonly string ASSERT_STRING = "Assert: ".FormatColor("0000FF");

    #endregion

    #region Events

    /// <summary>
    /// Occurs when log started.
    /// </summary>
    public event LoggingEventHandler Log;

    /// <summary>
    /// Logs the console output.
    /// </summary>
    /// <param name="log">Log.</param>
    protected virtual void OnLog(DeveloperConsoleLog log)
    {
        // Copying the delegate to a local keeps the null check and the call on the same invocation
        // list, even if a subscriber leaves in between.
        var handler = Log;

        if (handler != null)
            handler(log);
    }

    #endregion

    #region MonoBehaviour Methods

    private void Awake()
    {
        // From here on, every Unity log message lands in the cache, including this class's own
        // Debug.LogError calls. Nothing shown unsubscribes.
        Application.logMessageReceived += Application_LogMessageReceived;

        // A true in the last argument hides a command: it still runs when typed, but it is left
        // out of suggestions and of the help list.
        AddCommand("help", "show help on how to use the console", DeveloperConsoleCommands.Help, "[bool [i]description[/i]]" );
        AddCommand("fps", "show frames per second counter", DeveloperConsoleCommands.FPS, "[bool [i]state[/i]]");
        AddCommand("devtools.system", "", DeveloperConsoleCommands.System);
        AddCommand("devtools.god", "", DeveloperConsoleCommands.ToggleGodMode, "", true);
        AddCommand("devtools.log.dump", "", DeveloperConsoleCommands.DumpLog, "", true);
        AddCommand("devtools.log.view", "", DeveloperConsoleCommands.ViewLog, "[bool [i]stack trace[/i]]", true);
        AddCommand("devtools.shadows", "", DeveloperConsoleCommands.SetShadows, "[bool [i]state[/i]]");
        AddCommand("devtools.time", "", DeveloperConsoleCommands.ChangeTime, "[number [i]time[/i]]", true);
        // The fourth argument is only the parameter hint shown in help. DebugOptions accepts any
        // non-empty parameter.
        AddCommand("devtools.options", "", DeveloperConsoleCommands.DebugOptions, "list");
        AddCommand("devtools.testing.timescale", "", DeveloperConsoleCommands.TimeScale, "[number [i]scale[/i]]", true);
        AddCommand("devtools.testing.console", "", DeveloperConsoleCommands.TestConsole, "[bool [i]enabled[/i]]", true);
    }

    #endregion

    #region Event Handlers

    /// <summary>
    /// Entries are only cached here, not raised through OnLog, so they reach the console UI only
    /// when the ViewLog command loads them.
    /// </summary>
    private void Application_LogMessageReceived(string message, string trace, LogType type)
    {
        DeveloperConsoleLog log = new DeveloperConsoleLog();

        StringBuilder sb = new StringBuilder();

        // A LogType outside these five cases gets no prefix, and the message is stored bare.
        switch (type)
        {
            case LogType.Assert:
                sb.Append(ASSERT_STRING);
                break;

            case LogType.Error:
                sb.Append(ERROR_STRING);
                break;

            case LogType.Exception:
                sb.Append(EXCEPTION_STRING);
                break;

            case LogType.Log:
                sb.Append(LOG_STRING);
                break;

            case LogType.Warning:
                sb.Append(WARNING_STRING);
                break;
        }

        sb.Append(message);

        log.Message = sb.ToString();

        // The trace is colored for display. With stack traces off, the field is an empty string
        // rather than null.
        log.Trace = _outputStackTrace ? trace.FormatColor("606060") : string.Empty;

        _cachedLogs.Add(log);
    }

    #endregion

    #region Methods
    
    /// <summary>
    /// Logs to file.
    /// </summary>
    public string LogToFile()
    {
        // Starts from Log.txt on the desktop. If that file exists, it tries Log(0).txt, Log(1).txt
        // and so on until it finds a free name.
        string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop) + "/Log.txt";

        int attempt = 0;

        while (File.Exists(path))
        {
            path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop) + "/Log(" + attempt + ").txt";

            attempt++;
        }

        try
        {
            // Append mode is requested, but the loop above picked a name that did not exist, so
            // the file starts empty.
            using (StreamWriter sw = new StreamWriter(path, true))
            {
                sw.Write("Stranded Deep Log File: \n\n");

                // Passing null works because System ignores its parameter. If System returns null,
                // Write adds nothing.
                sw.Write(DeveloperConsoleCommands.System(null));
                sw.Write("\n\n");

                foreach (DeveloperConsoleLog log in _cachedLogs)
                {
                    sw.Write(string.Format("{0}\n{1}\n", log.Message, log.Trace));
                }
            }
        }
        catch (System.Exception e)
        {
            // This error goes through Unity's log, so it is itself added to the cache once the
            // writer has been closed.
            Debug.LogError("DeveloperConsole::LogToFile:: Error writing log to file. \n" + e.ToString());

            // Callers get null instead of a path when writing fails.
            return null;
        }

        return path;
    }

    /// <summary>
    /// Adds the console command.
    /// </summary>
    /// <param name="command">Command.</param>
    /// <param name="description">Description.</param>
    /// <param name="callback">Callback.</param>
    /// <param name="parameters">Parameters.</param>
    public void AddConsoleCommand(string command, string description, Func<string, string> callback, string parameters = null)
    {
        // A null callback is dropped without any message. Commands added this way are never
        // hidden, because hidden keeps its default.
        if (callback != null)
        {
            AddCommand(command, description, callback, parameters);
        }
    }

    /// <summary>
    /// Adds the command.
    /// </summary>
    /// <param name="command">Command.</param>
    /// <param name="description">Description.</param>
    /// <param name="callback">Callback.</param>
    /// <param name="parameters">Parameters.</param>
    /// <param name="hidden">Hidden.</param>
    private void AddCommand(string command, string description, Func<string, string> callback, string parameters = null, bool hidden = false)
    {
        if (string.IsNullOrEmpty(command))
        {
            Debug.LogError("DeveloperConsole::AddCommand(): Could not add command \"" + command + "\" because it is null or empty.");
            return;
        }

        // A duplicate name is ignored silently, so the first registration wins. The built-in names
        // from Awake cannot be replaced this way.
        if (_commands.ContainsKey(command))
        {
            return;
        }
        
        // The help text field is always set to an empty string here.
        _commands.Add(command, new DeveloperConsoleCommand(description, callback, parameters, "", hidden));

        // The whole dictionary is rebuilt after every add, so registering n commands costs n
        // sorts.
        SortCommands();
    }

    /// <summary>
    /// Sorts the commands.
    /// </summary>
    private void SortCommands()
    {
        if (_commands != null)
        {
            // Builds a new dictionary from the key-ordered sequence, so help and suggestion
            // listings follow key order as long as the rebuilt dictionary enumerates in insertion
            // order.
            _commands = _commands.OrderBy(command => command.Key).ToDictionary(command => command.Key, command => command.Value);
        }
    }

    /// <summary>
    /// Execute the specified command.
    /// </summary>
    /// <param name="command">Command.</param>
    public void Execute(string command)
    {
        DeveloperConsoleLog output = new DeveloperConsoleLog();

        StringBuilder sb = new StringBuilder();

        // The echoed input line always comes first, even for empty input. The message is therefore
        // never empty, and Print always raises Log from this method.
        sb.AppendFormat("> {0}\n", command.FormatColor("2B99E7"));

        if (string.IsNullOrEmpty(command))
        {
            sb.Append(INVALID_COMMAND_STRING);

            output.Message = sb.ToString();

            Print(output);

            return;
        }

        // Only the text before the first space picks the command. For example, "devtools.time
        // 12.5" gives the key "devtools.time", while input that starts with a space gives an empty
        // key, which is reported as unrecognized.
        string[] commandKeys = command.Split(' ');
        string commandKey = commandKeys[0];
        
        if (!_commands.ContainsKey(commandKey))
        {
            sb.Append(COMMAND_NOT_FOUND_STRING);
            sb.Append(commandKey);
            sb.Append("\n");
            
            output.Message = sb.ToString();

            Print(output);

            return;
        }

        string param = string.Empty;

        // Everything after the key, trimmed, becomes one parameter string. For example, "help list
        // true" yields "list true", and "fps" alone yields an empty string.
        if (command.Length > commandKey.Length)
        {
            param = command.Substring(commandKey.Length).Trim();
        }

        // A callback that returns null appends nothing, leaving only the echoed line.
        sb.Append(_commands[commandKey].Callback(param));

        output.Message = sb.ToString();

        Print(output);
    }

    /// <summary>
    /// Drops entries with no message. The Log event is the only path by which command output
    /// reaches subscribers.
    /// </summary>
    private void Print(DeveloperConsoleLog log)
    {
        if (string.IsNullOrEmpty(log.Message))
        {
            return;
        }

        this.OnLog(log);
    }

    /// <summary>
    /// Gets the suggestions.
    /// </summary>
    /// <returns>The suggestions.</returns>
    /// <param name="input">Input.</param>
    public List<string> GetSuggestions(string input)
    {
        // Matches keys by case-insensitive prefix, skips hidden commands, and lists shorter names
        // first, each followed by a tab and its description. The cut for coloring is taken from
        // the command text, not the input. For example, with "DEV" the three recolored characters
        // are "dev" from "devtools.system".
        return
            Commands.Keys
                .Where(command => command.StartsWith(input, true, CultureInfo.InvariantCulture))
                .Where(command => !Commands[command].Hidden)
                .OrderBy(command => command.Length)
                .Select(command => command + " \t" + Commands[command].Description.FormatColor("CCCCCC"))
                .Select(command => command.Substring(0, input.Length).FormatColor("660090") + command.Substring(input.Length))
                .ToList();
    }

    /// <summary>
    /// Gets the help list.
    /// </summary>
    /// <returns>The help list.</returns>
    public string GetHelpList(bool includeDescription)
    {
        StringBuilder sb = new StringBuilder();

        // Hidden commands are skipped. A null Parameters or Description prints as an empty field,
        // but the separating spaces are always written.
        foreach (string command in Commands.Keys.Where(command => !Commands[command].Hidden))
        {
            sb.Append(command.FormatColor("2B99E7"));
            sb.Append(" ");
            sb.Append(Commands[command].Parameters == null ? string.Empty : Commands[command].Parameters.FormatColor("33EE33"));
            sb.Append(" ");
            sb.Append(Commands[command].Description == null ? string.Empty : Commands[command].Description.FormatColor("DCDCDC"));
            sb.Append("\n");
        }

        return sb.ToString();
    }
    
    #endregion
}
