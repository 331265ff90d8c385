/// <summary>
/// Holds one queued message's text and the seconds it stays on screen.
/// </summary>
public class Notification  {

    public string Text;
    public float Duration;

    public Notification(string text, float duration) {
        Text = text;
        Duration = duration;
    }
}
