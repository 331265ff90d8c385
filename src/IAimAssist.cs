/// <summary>
/// Steers the view towards a target while aiming, and gives the view back afterwards.
/// </summary>
public interface IAimAssist
{
    void DoAimAssist();
    void ResetAimAssist();
}
