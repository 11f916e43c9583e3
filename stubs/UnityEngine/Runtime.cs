// Stand-in for the Unity engine (not the engine itself): the frame loop, input, a fixed frame time, log and the
// immediate-mode GUI. Host, and the setters of Input and GUI, are the stand-in's own: the
// player uses them to run frames and to hand the user's actions to the scripts.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Object> destroyed = new List<Object>();

        // Start once before a behaviour's first Update, then Update, OnGUI and OnRenderObject on
        // behaviours of active objects, then the destroys of the frame.
        public static void Frame()
        {
            GL.vertices.Clear();
            foreach (MonoBehaviour b in Live().Where(b => !b.started))
            {
                b.started = true;
                Call(b, "Start");
            }
            foreach (MonoBehaviour b in Live()) Call(b, "Update");
            GUI.drawn.Clear();
            foreach (MonoBehaviour b in Live()) Call(b, "OnGUI");
            GUI.click = null;
            foreach (MonoBehaviour b in Live()) Call(b, "OnRenderObject");
            foreach (GameObject o in destroyed.OfType<GameObject>())
            {
                o.transform.SetParent(null, false);
                behaviours.RemoveAll(b => Below(b.transform, o.transform));
            }
            destroyed.Clear();
        }

        // Forgets every behaviour, so that a new scene runs alone.
        public static void Clear()
        {
            behaviours.Clear();
            destroyed.Clear();
        }

        private static List<MonoBehaviour> Live() => behaviours.Where(b => b.enabled && b.gameObject.activeInHierarchy).ToList();

        private static bool Below(Transform t, Transform root) => t != null && (t == root || Below(t.parent, root));

        internal static void Wake(GameObject root)
        {
            foreach (MonoBehaviour b in behaviours.Where(b => !b.awake && b.gameObject.activeInHierarchy && Below(b.transform, root.transform)).ToList())
            {
                b.awake = true;
                Call(b, "Awake");
            }
        }

        // Unity calls these methods by name, private ones too.
        private static void Call(MonoBehaviour b, string method)
        {
            for (Type type = b.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            {
                MethodInfo m = type.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m == null) continue;
                try { m.Invoke(b, null); }
                catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
                return;
            }
        }
    }

    public enum KeyCode { F = 102, RightAlt = 307, LeftAlt = 308, LeftShift = 304 }

    public static class Input
    {
        public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        public static readonly HashSet<int> mouseButtons = new HashSet<int>();
        public static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        public static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0;
        public static bool GetMouseButton(int button) => mouseButtons.Contains(button);
        public static bool GetKey(KeyCode key) => keys.Contains(key);
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
    }

    public static class Time
    {
        public static float deltaTime => 0.02f;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine(message);
    }

    public static class Application
    {
        public static bool quitRequested;
        public static void Quit() => quitRequested = true;
    }

    public class GUIContent
    {
        public string text;
        // Nothing is drawn, so the image is not kept.
        public GUIContent(string text, Texture image) { this.text = text; }
    }

    public static class GUI
    {
        public static GUISkin skin;
        // The label the user clicks in the next OnGUI, and the labels drawn in the last one.
        public static string click;
        public static readonly List<string> drawn = new List<string>();
    }

    public static class GUILayout
    {
        public static void Label(string text) { }
        public static bool Button(string text)
        {
            GUI.drawn.Add(text);
            if (text != GUI.click) return false;
            GUI.click = null;
            return true;
        }
        public static bool Button(GUIContent content) => Button(content.text);
    }
}
