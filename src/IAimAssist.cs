/// <summary>
/// Lowers the look sensitivity while the view is on an aim-assist target; ResetAimAssist restores it.
/// </summary>
public interface IAimAssist
{
    void DoAimAssist();
    void ResetAimAssist();
}
