// Stand-in for UnityEngine's immediate-mode GUI and gizmos (engine is absent): Event.current is set around OnGUI by the
// frame loop; nothing is drawn.
namespace UnityEngine
{
    public enum EventType { KeyDown = 4, Repaint = 7 }

    public sealed class Event
    {
        public static Event current { get; set; }
        public EventType type { get; set; }
        public KeyCode keyCode { get; set; }
    }

    public class GUI
    {
        public static void Label(Rect position, string text) { }
        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue) { return value; }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}
