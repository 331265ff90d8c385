// The start: Unity's part and no more. Registers the levels, loads level 0, runs the frame loop and feeds
// it the input commands read from standard input; after each command prints what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            bool quit = false;
            Application.quitting += () => quit = true;
            Start();
            var screen = new ScreenPrinter(Console.Out);
            screen.Print();
            string line;
            while (!quit && (line = Console.ReadLine()) != null)
            {
                try
                {
                    if (!Commands.Run(line)) break;
                }
                catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException)
                {
                    Console.WriteLine("? " + e.Message);
                }
                screen.Print();
            }
            return 0;
        }

        // What Unity does on launch: the levels are known, level 0 is loaded and its first frame runs.
        public static void Start()
        {
            Levels.Register();
            // An installed game ships its data folders; the custom maps' folder starts empty.
            Directory.CreateDirectory(Path.Combine(Application.dataPath, "Data", "Editor", "Maps"));
            Engine.LoadLevel(0);
            Engine.Step(1, Commands.FrameTime);
        }
    }

    // The input commands of a player (see README).
    public static class Commands
    {
        public const float FrameTime = 1f / 60f;

        public static bool Run(string line)
        {
            string[] parts = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return true;
            string arg = parts.Length > 1 ? parts[1] : "";
            string[] args = arg.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            switch (parts[0])
            {
                case "quit":
                    return false;
                case "press":
                    Press(Key(arg));
                    break;
                case "hold":
                    KeyCode held = Key(args[0]);
                    Input.SetKey(held, true);
                    // Without SECONDS the key stays down through the next commands (a bow drawn while UseItem looses).
                    if (args.Length < 2) { Engine.Step(1, FrameTime); break; }
                    Engine.Run(Seconds(args[1]), FrameTime);
                    Input.SetKey(held, false);
                    Engine.Step(1, FrameTime);
                    break;
                case "axis":
                    Input.SetAxis(string.Join(" ", args.Take(args.Length - 1)), Seconds(args[args.Length - 1]));
                    Engine.Step(1, FrameTime);
                    break;
                case "type":
                    Type(arg);
                    break;
                case "click":
                    Click(arg);
                    break;
                case "wait":
                    Engine.Run(Seconds(arg), FrameTime);
                    break;
                case "show":
                    Show(arg);
                    break;
                case "drag":
                    Drag(arg);
                    break;
                default:
                    Console.WriteLine("? unknown command: " + parts[0] + " (press, hold, axis, type, click, drag, wait, show, quit)");
                    break;
            }
            return true;
        }

        // A KeyCode name, or the name of an input action bound to a key.
        static KeyCode Key(string name)
        {
            KeyCode key;
            if (Enum.TryParse(name, true, out key)) return key;
            KeyCode? bound = CInput.GetPrimaryKeyCode(name);
            if (bound.HasValue) return bound.Value;
            throw new ArgumentException("no key or action named " + name);
        }

        static float Seconds(string text)
        {
            return float.Parse(text, CultureInfo.InvariantCulture);
        }

        // Puts the text into the focused input field and presses Return, which submits it.
        static void Type(string text)
        {
            GameObject selected = EventSystem.current ? EventSystem.current.currentSelectedGameObject : null;
            InputField field = selected ? selected.GetComponent<InputField>() : null;
            if (!field)
            {
                Console.WriteLine("? no input field has the focus");
                return;
            }
            field.text = text;
            Press(KeyCode.Return);
        }

        // Down for one frame, then a frame with the key up, so that the next press is a new one.
        static void Press(KeyCode key)
        {
            Input.PressKey(key);
            Engine.Step(2, FrameTime);
        }

        static void Show(string name)
        {
            GameObject go = Find(name, g => true);
            Console.WriteLine(go ? Inspector.Describe(go) : "? no active object named " + name);
        }

        // Clicks the active button whose object or label has that name; a click on another control selects it.
        static void Click(string name)
        {
            GameObject go = Find(name, g => g.GetComponent<Button>());
            Button button = go ? go.GetComponent<Button>() : null;
            // Any other control (an input field, a slider) is selected, as a click on it does.
            GameObject control = Find(name, g => g.GetComponent<Selectable>());
            Selectable other = control ? control.GetComponent<Selectable>() : null;
            if (!button && other && other.IsInteractable())
            {
                other.Select();
                return;
            }
            if (!button || !button.IsInteractable())
            {
                Console.WriteLine("? no active button named " + name);
                return;
            }
            // As in the engine, an exception in a click handler is logged and the program goes on.
            try { button.OnPointerClick(null); }
            catch (Exception e) { Debug.LogException(e); }
            Engine.Step(1, FrameTime);
        }

        // Drags one active object onto another as the pointer does: begin, drag, drop on the target, end.
        static void Drag(string arg)
        {
            int onto = arg.IndexOf(" onto ");
            GameObject from = onto < 0 ? null : Find(arg.Substring(0, onto), g => g.GetComponent<IBeginDragHandler>() != null);
            GameObject to = onto < 0 ? null : Find(arg.Substring(onto + 6), g => g.GetComponent<IDropHandler>() != null);
            if (!from || !to)
            {
                Console.WriteLine("? drag NAME onto NAME: no such objects to drag and drop onto");
                return;
            }
            var data = new PointerEventData();
            try
            {
                from.GetComponent<IBeginDragHandler>().OnBeginDrag(data);
                from.GetComponent<IDragHandler>()?.OnDrag(data);
                to.GetComponent<IDropHandler>().OnDrop(data);
                from.GetComponent<IEndDragHandler>()?.OnEndDrag(data);
            }
            catch (Exception e) { Debug.LogException(e); }
            Engine.Step(1, FrameTime);
        }

        // The active object of that name or label that fits; NAME#N is the N-th of several.
        static GameObject Find(string name, Func<GameObject, bool> fits)
        {
            int n = 1, hash = name.LastIndexOf('#');
            if (hash > 0 && int.TryParse(name.Substring(hash + 1), out n)) name = name.Substring(0, hash);
            else n = 1;
            return UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject)
                .Where(g => fits(g) && (g.name == name || g.GetComponent<Selectable>() && g.GetComponentsInChildren<Text>().Any(t => ScreenPrinter.Plain(t.text) == name)))
                .Skip(n - 1).FirstOrDefault();
        }
    }

    // The stand-in for the inspector: an active object's transform and the plain values of its components' fields,
    // and the names of the assets they reference.
    public static class Inspector
    {
        public static string Describe(GameObject go)
        {
            var sb = new System.Text.StringBuilder();
            Transform t = go.transform;
            sb.AppendLine(go.name + " active " + go.activeInHierarchy + " position " + t.position + " rotation " + t.eulerAngles);
            foreach (Component c in go.GetComponents<Component>())
            {
                if (c is Transform) continue;
                sb.Append("  " + c.GetType().Name + ":" + (c is Behaviour b ? " enabled=" + b.enabled : ""));
                // The engine's own components show their serialized values (m_*), as Unity's inspector does.
                for (Type type = c.GetType(); type != null && type != typeof(Component); type = type.BaseType)
                    foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (type.Assembly == typeof(Component).Assembly && !f.Name.StartsWith("m_")) continue;
                        object v = f.GetValue(c);
                        // A referenced asset (a sprite, a clip) shows by its name, a mixer by its parameters.
                        if (v is UnityEngine.Audio.AudioMixer mixer) v = string.Join(",", mixer.m_Parameters.Select(p => p.Key + ":" + p.Value.ToString(CultureInfo.InvariantCulture)));
                        else if (v is UnityEngine.Object asset && !(v is GameObject || v is Component)) v = asset && asset.name.Length > 0 ? asset.name : null;
                        if (v == null || !(v is string || v is bool || v is Enum || v.GetType().IsPrimitive || v is Vector2 || v is Vector3 || v is Quaternion || v is Color)) continue;
                        sb.Append(" " + f.Name.TrimStart('_') + "=" + Convert.ToString(v, CultureInfo.InvariantCulture));
                    }
                sb.AppendLine();
            }
            return sb.ToString().TrimEnd();
        }
    }

    // The stand-in for the screen: the texts of the active UI, printed when they change.
    public class ScreenPrinter
    {
        readonly TextWriter _out;
        readonly Dictionary<Text, string> _shown = new Dictionary<Text, string>();

        public ScreenPrinter(TextWriter output)
        {
            _out = output;
        }

        public static string Plain(string text)
        {
            // The rich-text tags that Unity's Text renders; other text in angle brackets stays.
            return text == null ? "" : Regex.Replace(text, "</?(b|i|size|color|material|quad)(=[^>]*)?( [^>]*)?>", "");
        }

        public void Print()
        {
            var visible = UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.enabled).ToList();
            foreach (Text text in visible)
            {
                string now = Plain(text.text).TrimEnd();
                string before;
                _shown.TryGetValue(text, out before);
                if (now.Length == 0 || now == before) continue;
                // A text that grew by whole lines (a log) shows only its new lines.
                bool grown = before != null && before.Length > 0 && now.StartsWith(before + "\n");
                string part = grown ? now.Substring(before.Length).TrimStart('\n') : now;
                _out.WriteLine("[" + text.gameObject.name + "] " + part.Replace("\n", "\n  "));
            }
            _shown.Clear();
            foreach (Text text in visible) _shown[text] = Plain(text.text).TrimEnd();
            _out.Flush();
        }
    }
}
