/*
 * Stand-in for the Unity player loop. It keeps the live game objects, calls Awake when a
 * component is added, and runs a frame as Unity would: Update, LateUpdate, then OnGUI once for each
 * input event and once for Repaint. A caller presses keys, clicks, types and slides through it and
 * reads back the controls drawn in the last Repaint pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>One control drawn in a Repaint pass. Context is the text of the label drawn before it.</summary>
    public sealed class DrawnControl
    {
        public string Kind, Text, Tooltip, Value, Context;
        public bool Enabled;

        public override string ToString()
        {
            string value = Value != null ? $" = \"{Value}\"" : "";
            string context = (Kind == "field" || Kind == "slider") && Context.Length > 0 ? $" (after \"{Context}\")" : "";
            string tip = Tooltip.Length > 0 ? $"  // {Tooltip}" : "";
            return $"{Kind}{(Enabled ? "" : " (disabled)")}: {Text}{value}{context}{tip}";
        }
    }

    public static class EngineHost
    {
        private sealed class PendingAction
        {
            public string Kind, Target, Value;
            public int Occurrence;
        }

        private static readonly List<GameObject> Objects = new List<GameObject>();
        private static readonly List<KeyCode> PendingKeys = new List<KeyCode>();
        private static PendingAction _pending;
        private static int _seen;
        private static bool _recording;
        private static string _lastLabel = "";
        private static List<DrawnControl> _drawing = new List<DrawnControl>();

        internal static readonly HashSet<KeyCode> KeysDownThisFrame = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> KeysHeld = new HashSet<KeyCode>();
        internal static readonly List<Action> PendingWindows = new List<Action>();

        public static float FrameSeconds = 1f / 60f;
        public static IReadOnlyList<DrawnControl> Controls { get; private set; } = new List<DrawnControl>();
        /// <summary>False when the last click, type or slide found no enabled control to act on.</summary>
        public static bool LastActionMatched { get; private set; } = true;

        public static void PressKey(KeyCode key) => PendingKeys.Add(key);
        public static void Click(string text, int occurrence = 0) => _pending = new PendingAction { Kind = "click", Target = text, Occurrence = occurrence };
        public static void Type(string target, string value, int occurrence = 0) => _pending = new PendingAction { Kind = "field", Target = target, Value = value, Occurrence = occurrence };
        public static void Slide(string label, float value, int occurrence = 0) => _pending = new PendingAction { Kind = "slider", Target = label, Value = value.ToString(System.Globalization.CultureInfo.InvariantCulture), Occurrence = occurrence };

        /// <summary>Destroys every object, so that a new start begins from an empty scene.</summary>
        public static void Reset()
        {
            foreach (GameObject go in Objects.ToList()) Object.Destroy(go);
            Objects.Clear();
            Controls = new List<DrawnControl>();
        }

        public static void Frame(int count = 1)
        {
            for (int i = 0; i < count; i++) RunFrame();
        }

        /// <summary>Runs frames until the given number of seconds has passed.</summary>
        public static void Wait(float seconds) => Frame(Math.Max(1, (int)Math.Ceiling(seconds / FrameSeconds)));

        private static void RunFrame()
        {
            Time.unscaledDeltaTime = FrameSeconds;
            Time.unscaledTime += FrameSeconds;
            KeysDownThisFrame.Clear();
            KeysDownThisFrame.UnionWith(PendingKeys);
            PendingKeys.Clear();

            ForEachBehaviour(b => Invoke(b, "Update"));
            ForEachBehaviour(b => Invoke(b, "LateUpdate"));

            foreach (KeyCode key in KeysDownThisFrame)
            {
                GuiPass(new Event { type = EventType.KeyDown, keyCode = key });
            }
            if (_pending != null)
            {
                GuiPass(new Event { type = EventType.MouseUp });
                LastActionMatched = _pending == null;
                _pending = null;
            }

            _drawing = new List<DrawnControl>();
            _recording = true;
            GuiPass(new Event { type = EventType.Repaint });
            _recording = false;
            Controls = _drawing;
        }

        private static void GuiPass(Event e)
        {
            Event.current = e;
            _seen = 0;
            _lastLabel = "";
            GUI.enabled = true;
            GUI.tooltip = "";
            ForEachBehaviour(b =>
            {
                GUILayout.OpenGroups = 0;
                Invoke(b, "OnGUI");
                foreach (Action window in PendingWindows.ToList()) window();
                PendingWindows.Clear();
                // Unity reports layout Begin/End calls that don't match as a GUI error.
                if (GUILayout.OpenGroups != 0)
                {
                    throw new InvalidOperationException($"GUI Error: Invalid GUILayout state in {b.GetType().Name}. Verify that all layout Begin/End calls match");
                }
            });
        }

        private static void ForEachBehaviour(Action<Behaviour> action)
        {
            foreach (GameObject go in Objects.ToList())
            {
                if (go.destroyed || !go.activeSelf) continue;
                foreach (Component c in go.components.ToList())
                {
                    if (c is Behaviour b && b.enabled && !b.destroyed) action(b);
                }
            }
        }

        /// <summary>
        /// Records a control in the Repaint pass and, in the input pass, returns the value of the
        /// pending action aimed at it ("" for a click), or null when none is.
        /// </summary>
        internal static string Draw(string kind, GUIContent content, string value = null)
        {
            string text = content?.text ?? "";
            if (_recording)
            {
                _drawing.Add(new DrawnControl { Kind = kind, Text = text, Tooltip = content?.tooltip ?? "", Value = value, Context = _lastLabel, Enabled = GUI.enabled });
            }
            string context = _lastLabel;
            if (kind == "label") _lastLabel = text;

            PendingAction p = _pending;
            if (p == null || _recording || !GUI.enabled) return null;
            bool wanted = p.Kind == "click"
                ? (kind == "button" || kind == "toggle") && text.TrimStart(' ', '▶') == p.Target
                : kind == p.Kind && (p.Target == context || (kind == "field" && p.Target == value));
            if (!wanted || _seen++ != p.Occurrence) return null;
            _pending = null;
            return p.Value ?? "";
        }

        internal static void Register(GameObject go) => Objects.Add(go);

        internal static void OnDestroyed(Object obj)
        {
            if (obj is GameObject go)
            {
                Objects.Remove(go);
                foreach (Component c in go.components.ToList()) Object.Destroy(c);
            }
            else if (obj is Component c)
            {
                if (c is Behaviour b && b.enabled) Invoke(c, "OnDisable");
                Invoke(c, "OnDestroy");
            }
        }

        /// <summary>Calls a Unity message method (Awake, Update, OnGUI, ...) whether it is public or private.</summary>
        internal static void Invoke(Component c, string method)
        {
            for (System.Type t = c.GetType(); t != null && t != typeof(Component); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, System.Type.EmptyTypes, null);
                if (m != null)
                {
                    try { m.Invoke(c, null); }
                    catch (TargetInvocationException ex) { throw ex.InnerException ?? ex; }
                    return;
                }
            }
        }
    }
}
