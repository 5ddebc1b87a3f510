/*
 * Stand-in for Unity's immediate-mode GUI (GUI, GUILayout, GUIStyle, GUIContent, Event). Nothing is
 * rendered: every control drawn in a frame's Repaint pass is recorded with its text and tooltip in
 * EngineHost.Controls, and a control named through EngineHost (click, type, slide) acts in the
 * frame's input pass, as a mouse release on it would.
 */
using System.Globalization;

namespace UnityEngine
{
    public enum EventType { MouseDown, MouseUp, MouseDrag, KeyDown, KeyUp, ScrollWheel, Repaint, Layout, Used }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class Event
    {
        public static Event current { get; internal set; }
        public EventType type;
        public int button;
        public Vector2 mousePosition;
        public KeyCode keyCode;
        public void Use() => type = EventType.Used;
    }

    public class GUIContent
    {
        public static readonly GUIContent none = new GUIContent("");
        public string text;
        public string tooltip;
        public GUIContent() : this("") { }
        public GUIContent(string text) : this(text, "") { }
        public GUIContent(string text, string tooltip) { this.text = text ?? ""; this.tooltip = tooltip ?? ""; }
    }

    public class GUIStyleState
    {
        public Texture2D background;
        public Color textColor;
    }

    public class GUIStyle
    {
        public Font font;
        public int fontSize;
        public FontStyle fontStyle;
        public TextAnchor alignment;
        public bool wordWrap;
        public RectOffset padding = new RectOffset();
        public RectOffset margin = new RectOffset();
        public RectOffset border = new RectOffset();
        public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState(), focused = new GUIStyleState();
        public GUIStyleState onNormal = new GUIStyleState(), onHover = new GUIStyleState(), onActive = new GUIStyleState(), onFocused = new GUIStyleState();

        public GUIStyle() { }

        public GUIStyle(GUIStyle other)
        {
            font = other.font; fontSize = other.fontSize; fontStyle = other.fontStyle; alignment = other.alignment; wordWrap = other.wordWrap;
            padding = other.padding; margin = other.margin; border = other.border;
            normal = Copy(other.normal); hover = Copy(other.hover); active = Copy(other.active); focused = Copy(other.focused);
            onNormal = Copy(other.onNormal); onHover = Copy(other.onHover); onActive = Copy(other.onActive); onFocused = Copy(other.onFocused);
        }

        private static GUIStyleState Copy(GUIStyleState s) => new GUIStyleState { background = s.background, textColor = s.textColor };
    }

    public class GUISkin
    {
        public Font font;
        public GUIStyle label = new GUIStyle(), button = new GUIStyle(), box = new GUIStyle(), window = new GUIStyle(),
            toggle = new GUIStyle(), textField = new GUIStyle();
    }

    public sealed class GUILayoutOption
    {
        internal GUILayoutOption() { }
    }

    public static class GUI
    {
        public delegate void WindowFunction(int id);

        public static Matrix4x4 matrix = Matrix4x4.identity;
        public static GUISkin skin { get; } = new GUISkin();
        public static int depth;
        public static string tooltip = "";
        public static bool enabled = true;

        /// <summary>As in Unity, the window's function runs after the OnGUI that placed it, so the returned rect is the one passed in.</summary>
        public static Rect Window(int id, Rect clientRect, WindowFunction func, GUIContent content, GUIStyle style)
        {
            EngineHost.PendingWindows.Add(() => func(id));
            return clientRect;
        }

        /// <summary>
        /// This does nothing here. In Unity, dragging the mouse inside the rect moves the window.
        /// </summary>
        public static void DragWindow(Rect position) { }
        public static void DrawTexture(Rect position, Texture image) { }
        public static void Label(Rect position, string text, GUIStyle style) => EngineHost.Draw("label", new GUIContent(text));
        public static void Label(Rect position, GUIContent content, GUIStyle style) => EngineHost.Draw("label", content);
    }

    /// <summary>Texture2D is the only texture the menu draws.</summary>
    public class Texture : Object { }

    public static class GUIUtility
    {
        public static string systemCopyBuffer = "";
    }

    public static class GUILayoutUtility
    {
        /// <summary>
        /// This always gives an empty rect. In Unity it gives the rect of the last control placed
        /// by layout.
        /// </summary>
        public static Rect GetLastRect() => new Rect();
        /// <summary>
        /// The options are ignored and the rect always sits at the origin. Unity reserves space for
        /// it in the current layout group.
        /// </summary>
        public static Rect GetRect(float width, float height, params GUILayoutOption[] options) => new Rect(0f, 0f, width, height);
    }

    public static class GUILayout
    {
        private static readonly GUILayoutOption Option = new GUILayoutOption();

        /// <summary>
        /// Every sizing option is the same shared object and drops its argument. No layout is
        /// computed in this stub, so Space and FlexibleSpace also do nothing.
        /// </summary>
        public static GUILayoutOption Width(float w) => Option;
        public static GUILayoutOption Height(float h) => Option;
        public static GUILayoutOption MinHeight(float h) => Option;
        public static GUILayoutOption ExpandWidth(bool e) => Option;
        public static GUILayoutOption ExpandHeight(bool e) => Option;

        /// <summary>Open layout groups; EngineHost checks that each OnGUI closes all it opens.</summary>
        internal static int OpenGroups;

        public static void BeginHorizontal(params GUILayoutOption[] options) => OpenGroups++;
        public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) => OpenGroups++;
        public static void EndHorizontal() => OpenGroups--;
        public static void BeginVertical(params GUILayoutOption[] options) => OpenGroups++;
        public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) => OpenGroups++;
        public static void EndVertical() => OpenGroups--;
        /// <summary>
        /// The scroll position comes back unchanged. In Unity it comes back moved by wheel or drag
        /// input.
        /// </summary>
        public static Vector2 BeginScrollView(Vector2 pos, params GUILayoutOption[] options) { OpenGroups++; return pos; }
        public static Vector2 BeginScrollView(Vector2 pos, bool alwaysH, bool alwaysV, params GUILayoutOption[] options) { OpenGroups++; return pos; }
        public static void EndScrollView() => OpenGroups--;
        public static void Space(float pixels) { }
        public static void FlexibleSpace() { }

        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) => EngineHost.Draw("label", new GUIContent(text));
        public static void Label(GUIContent content, GUIStyle style, params GUILayoutOption[] options) => EngineHost.Draw("label", content);

        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) => Button(new GUIContent(text), style, options);
        public static bool Button(GUIContent content, GUIStyle style, params GUILayoutOption[] options) => EngineHost.Draw("button", content) != null;

        public static bool Toggle(bool value, GUIContent content, GUIStyle style, params GUILayoutOption[] options)
        {
            return EngineHost.Draw("toggle", content, value ? "on" : "off") != null ? !value : value;
        }

        public static string TextField(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            // A typed value replaces the whole text in one input pass. Unity edits the text key by
            // key while the field has focus.
            return EngineHost.Draw("field", new GUIContent(text), text) ?? text;
        }

        public static float HorizontalSlider(float value, float min, float max, params GUILayoutOption[] options)
        {
            string typed = EngineHost.Draw("slider", new GUIContent(""), value.ToString("0.###", CultureInfo.InvariantCulture));
            return typed != null && float.TryParse(typed, NumberStyles.Float, CultureInfo.InvariantCulture, out float v) ? Mathf.Clamp(v, min, max) : value;
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour
    {
        public static EventSystem current { get; set; }
    }
}

namespace TMPro
{
    /// <summary>
    /// This derives straight from Component here, so EngineHost sends it no Update or other
    /// messages. The real TextMeshPro class is a MonoBehaviour.
    /// </summary>
    public class TextMeshProUGUI : UnityEngine.Component
    {
        public string text = "";
    }
}
