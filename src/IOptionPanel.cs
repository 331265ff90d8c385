/// <summary>
/// A tab of the options menu; Apply writes its pending edits into Options and saves them.
/// </summary>
public interface IOptionPanel : IMenuPanel
{
    void Apply();
}
