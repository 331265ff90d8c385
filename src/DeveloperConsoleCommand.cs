using System;

/// <summary>
/// A registered console command: Callback gets the text after the command name and returns the
/// text to print. Hidden commands run but are left out of help and suggestions.
/// </summary>
public class DeveloperConsoleCommand
{
    public string Description { get; private set; }
    public Func<string, string> Callback { get; private set; }
    public string Parameters { get; private set; }
    public string Help { get; private set; }
    public bool Hidden { get; private set; }

    public DeveloperConsoleCommand(string description, Func<string, string> callback, string parameters, string help, bool hidden)
    {
        Description = description;
        Callback = callback;
        Parameters = parameters;
        Help = help;
        Hidden = hidden;
    }
}
