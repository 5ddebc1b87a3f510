/*
 * Stand-in for the Unity engine's core types (objects, components, math, input, time, screen,
 * fonts, textures). Only the members the plug-in and the game stand-in call are here; EngineHost
 * runs the frames that Unity would run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum HideFlags { None = 0, HideAndDontSave = 61 }
    public enum CursorLockMode { None, Locked, Confined }
    public enum TextureFormat { RGBA32 = 4 }
    public enum SystemLanguage { English = 10, Japanese = 22, Unknown = 42 }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, BackQuote = 96, Delete = 127,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt, RightCommand = 309, LeftCommand = 310
    }

    public class Object
    {
        public string name = "";
        public HideFlags hideFlags;
        internal bool destroyed;

        /// <summary>
        /// Destroy takes effect at once in this stub: the object compares equal to null from the
        /// next line on. Unity instead destroys it after the current Update loop.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj == null) return;
            obj.destroyed = true;
            EngineHost.OnDestroyed(obj);
        }

        /// <summary>
        /// This does nothing here. In Unity it keeps the object alive through scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object obj) { }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed;
            bool bNull = ReferenceEquals(b, null) || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;
        public override bool Equals(object o) => o is Object other ? this == other : base.Equals(o);
        public override int GetHashCode() => base.GetHashCode();
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private bool _active = true;
        public Transform transform { get; }

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            EngineHost.Register(this);
        }

        public bool activeSelf => _active;
        /// <summary>
        /// Only the flag changes here. In Unity, SetActive also sends OnEnable or OnDisable to the
        /// object's components.
        /// </summary>
        public void SetActive(bool value) => _active = value;

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T { gameObject = this };
            components.Add(c);
            // Only Awake is sent here. Unity also sends OnEnable right away and Start before the
            // object's first Update.
            EngineHost.Invoke(c, "Awake");
            return c;
        }

        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault(c => c != null);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;
        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                EngineHost.Invoke(this, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour { }

    public class Transform : Component
    {
        public Vector3 position;
        public Vector3 eulerAngles;
        public Vector3 forward => Quaternion.Euler(eulerAngles) * Vector3.forward;
        public new GameObject gameObject { get => base.gameObject; internal set => base.gameObject = value; }
    }

    public class Rigidbody : Component
    {
        /// <summary>
        /// No physics step reads this velocity in this stub. In Unity the physics step moves the
        /// body by it.
        /// </summary>
        public Vector3 linearVelocity;
    }

    public class Texture2D : Texture
    {
        private readonly Color[] _pixels;
        public int width { get; }
        public int height { get; }

        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width;
            this.height = height;
            _pixels = new Color[width * height];
        }

        public void SetPixel(int x, int y, Color color) => _pixels[y * width + x] = color;
        public Color GetPixel(int x, int y) => _pixels[y * width + x];
        public void Apply() { }
    }

    /// <summary>A font loaded from the fonts installed on this machine.</summary>
    public class Font : Object
    {
        public int fontSize { get; private set; }
        public string path { get; private set; }

        private static readonly string[] FontDirs =
        {
            "/usr/share/fonts", "/usr/local/share/fonts",
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".fonts"),
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "Fonts")
        };

        private static Dictionary<string, string> InstalledFonts()
        {
            var fonts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string dir in FontDirs.Where(d => d.Length > 0 && Directory.Exists(d)))
            {
                foreach (string file in Directory.EnumerateFiles(dir, "*.*", SearchOption.AllDirectories))
                {
                    string ext = Path.GetExtension(file).ToLowerInvariant();
                    if (ext == ".ttf" || ext == ".otf" || ext == ".ttc")
                    {
                        fonts[Path.GetFileNameWithoutExtension(file)] = file;
                    }
                }
            }
            return fonts;
        }

        public static string[] GetOSInstalledFontNames() => InstalledFonts().Keys.OrderBy(n => n).ToArray();

        public static Font CreateDynamicFontFromOSFont(string fontname, int size)
        {
            return InstalledFonts().TryGetValue(fontname, out string file)
                ? new Font { name = fontname, fontSize = size, path = file }
                : null;
        }
    }

    public static class Mathf
    {
        public static float Clamp(float v, float min, float max) => v < min ? min : (v > max ? max : v);
        public static int Clamp(int v, int min, int max) => v < min ? min : (v > max ? max : v);
        public static float Min(float a, float b) => a < b ? a : b;
        public static int Min(int a, int b) => a < b ? a : b;
        public static float Max(float a, float b) => a > b ? a : b;
        public static int Max(int a, int b) => a > b ? a : b;
        public static float Abs(float v) => Math.Abs(v);
        public static float Round(float v) => (float)Math.Round(v, MidpointRounding.ToEven);
        public static int RoundToInt(float v) => (int)Math.Round(v, MidpointRounding.ToEven);
        public static float Sqrt(float v) => (float)Math.Sqrt(v);
    }

    public static class Time
    {
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        /// <summary>
        /// There is no timeScale in this stub, so time and deltaTime always equal their unscaled
        /// values. In Unity they scale with Time.timeScale.
        /// </summary>
        public static float time => unscaledTime;
        public static float deltaTime => unscaledDeltaTime;
    }

    public static class Screen
    {
        /// <summary>
        /// These have setters here and start at a fixed 1920 by 1080. In Unity they are read-only
        /// and report the window size.
        /// </summary>
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }

    public static class Cursor
    {
        /// <summary>
        /// The cursor starts Locked in this stub. In Unity it starts as None.
        /// </summary>
        public static CursorLockMode lockState { get; set; } = CursorLockMode.Locked;
        public static bool visible { get; set; }
    }

    public static class Application
    {
        /// <summary>
        /// This has a setter here. In Unity it is read-only and reports the operating system's
        /// language.
        /// </summary>
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
    }

    public static class Input
    {
        /// <summary>True in the frame the key was pressed, as EngineHost.PressKey set it.</summary>
        public static bool GetKeyDown(KeyCode key) => EngineHost.KeysDownThisFrame.Contains(key);
        public static bool GetKey(KeyCode key) => EngineHost.KeysDownThisFrame.Contains(key) || EngineHost.KeysHeld.Contains(key);
    }
}
