/// <summary>
/// One console entry: the message and, for engine logs, its stack trace.
/// </summary>
public class DeveloperConsoleLog
{
    public string Message { get; set; }
    public string Trace { get; set; }
}
