/// <summary>
/// A menu screen that can be shown and hidden.
/// </summary>
public interface IMenuPanel
{
    void ShowView();
    void HideView();
}
