/*
 * Stand-in for the BepInEx config system: a .cfg file of [Section] blocks and "Key = value" lines
 * that is read when opened and written again whenever an entry is bound or set, entries that clamp
 * their values to an acceptable range or list, and keyboard shortcuts kept as text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

namespace BepInEx.Configuration
{
    /// <summary>
    /// Keeps a BepInEx-style .cfg file. Load reads [Section] and "Key = value" lines into a table
    /// of saved text. Bind turns saved text into a clamped entry, and each Bind or changed Value
    /// rewrites the whole file through Save. Saved text is read back only for string, bool, int,
    /// float, enum and KeyboardShortcut entries.
    /// </summary>
    public abstract class AcceptableValueBase
    {
        public abstract object Clamp(object value);
        public abstract string Describe();
    }

    public class AcceptableValueRange<T> : AcceptableValueBase where T : IComparable
    {
        public T MinValue { get; }
        public T MaxValue { get; }
        /// <summary>
        /// Any pair is accepted here, including a minimum above the maximum; BepInEx's range throws
        /// unless the minimum is below the maximum.
        /// </summary>
        public AcceptableValueRange(T minValue, T maxValue) { MinValue = minValue; MaxValue = maxValue; }

        public override object Clamp(object value)
        {
            if (MinValue.CompareTo(value) > 0) return MinValue;
            if (MaxValue.CompareTo(value) < 0) return MaxValue;
            return value;
        }

        public override string Describe() => $"# Acceptable value range: From {ConfigFile.Write(MinValue)} to {ConfigFile.Write(MaxValue)}";
    }

    public class AcceptableValueList<T> : AcceptableValueBase where T : IEquatable<T>
    {
        public T[] AcceptableValues { get; }
        /// <summary>
        /// An empty list is accepted here, unlike BepInEx, which throws when no acceptable value is
        /// given.
        /// </summary>
        public AcceptableValueList(params T[] acceptableValues) { AcceptableValues = acceptableValues; }

        /// <summary>A value that is not in the list becomes the first one.</summary>
        public override object Clamp(object value) => value is T t && AcceptableValues.Contains(t) ? value : AcceptableValues[0];
        public override string Describe() => "# Acceptable values: " + string.Join(", ", AcceptableValues.Select(v => ConfigFile.Write(v)));
    }

    public class ConfigDescription
    {
        public string Description { get; }
        public AcceptableValueBase AcceptableValues { get; }
        public ConfigDescription(string description, AcceptableValueBase acceptableValues = null)
        {
            Description = description ?? "";
            AcceptableValues = acceptableValues;
        }
    }

    public abstract class ConfigEntryBase
    {
        public string Section { get; protected set; }
        public string Key { get; protected set; }
        public ConfigDescription Description { get; protected set; }
        public object DefaultValue { get; protected set; }
        public abstract object BoxedValue { get; }
    }

    public sealed class ConfigEntry<T> : ConfigEntryBase
    {
        private readonly ConfigFile _file;
        private T _value;

        internal ConfigEntry(ConfigFile file, string section, string key, T defaultValue, ConfigDescription description, string savedText)
        {
            _file = file;
            Section = section;
            Key = key;
            DefaultValue = defaultValue;
            Description = description;
            _value = Clamp(defaultValue);
            if (savedText != null && ConfigFile.TryRead(savedText, typeof(T), out object saved))
            {
                _value = Clamp((T)saved);
            }
        }

        public event EventHandler SettingChanged;
        public override object BoxedValue => _value;

        public T Value
        {
            get => _value;
            set
            {
                T clamped = Clamp(value);
                if (Equals(clamped, _value)) return;
                _value = clamped;
                SettingChanged?.Invoke(this, EventArgs.Empty);
                if (_file.SaveOnConfigSet) _file.Save();
            }
        }

        private T Clamp(T value) => Description.AcceptableValues != null ? (T)Description.AcceptableValues.Clamp(value) : value;
    }

    public class ConfigFile
    {
        private readonly List<ConfigEntryBase> _entries = new List<ConfigEntryBase>();
        private readonly Dictionary<(string, string), string> _saved = new Dictionary<(string, string), string>();

        public string ConfigFilePath { get; }
        public bool SaveOnConfigSet { get; set; } = true;

        public ConfigFile(string configPath, bool saveOnInit)
        {
            ConfigFilePath = configPath;
            if (File.Exists(configPath)) Load();
            if (saveOnInit) Save();
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description) =>
            Bind(section, key, defaultValue, new ConfigDescription(description));

        /// <summary>
        /// Any T binds here, whereas BepInEx throws an ArgumentException when its type converter
        /// has no conversion for T.
        /// </summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription = null)
        {
            ConfigEntryBase existing = _entries.FirstOrDefault(e => e.Section == section && e.Key == key);
            if (existing != null) return (ConfigEntry<T>)existing;
            _saved.TryGetValue((section, key), out string text);
            var entry = new ConfigEntry<T>(this, section, key, defaultValue, configDescription ?? new ConfigDescription(""), text);
            _entries.Add(entry);
            if (SaveOnConfigSet) Save();
            return entry;
        }

        private void Load()
        {
            string section = "";
            foreach (string raw in File.ReadAllLines(ConfigFilePath))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                if (line.StartsWith("[") && line.EndsWith("]")) { section = line.Substring(1, line.Length - 2); continue; }
                int eq = line.IndexOf('=');
                if (eq > 0) _saved[(section, line.Substring(0, eq).Trim())] = line.Substring(eq + 1).Trim();
            }
        }

        /// <summary>Writes bound entries with their descriptions; saved keys no entry claims are kept.</summary>
        public void Save()
        {
            foreach (ConfigEntryBase e in _entries) _saved[(e.Section, e.Key)] = Write(e.BoxedValue);
            var sb = new StringBuilder();
            foreach (var group in _saved.GroupBy(kv => kv.Key.Item1).OrderBy(g => g.Key, StringComparer.Ordinal))
            {
                sb.Append('[').Append(group.Key).AppendLine("]").AppendLine();
                foreach (var kv in group)
                {
                    ConfigEntryBase e = _entries.FirstOrDefault(x => x.Section == kv.Key.Item1 && x.Key == kv.Key.Item2);
                    if (e != null)
                    {
                        sb.Append("## ").AppendLine(e.Description.Description);
                        sb.Append("# Setting type: ").AppendLine(e.BoxedValue?.GetType().Name);
                        sb.Append("# Default value: ").AppendLine(Write(e.DefaultValue));
                        if (e.Description.AcceptableValues != null) sb.AppendLine(e.Description.AcceptableValues.Describe());
                    }
                    sb.Append(kv.Key.Item2).Append(" = ").AppendLine(kv.Value).AppendLine();
                }
            }
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(ConfigFilePath)));
            File.WriteAllText(ConfigFilePath, sb.ToString());
        }

        internal static string Write(object value) => value switch
        {
            null => "",
            bool b => b ? "true" : "false",
            float f => f.ToString("R", CultureInfo.InvariantCulture),
            IFormattable n => n.ToString(null, CultureInfo.InvariantCulture),
            KeyboardShortcut k => k.Serialize(),
            _ => value.ToString()
        };

        /// <summary>
        /// Saved text for any other type, such as double or long, is dropped and the default is
        /// kept, whereas BepInEx's converter reads those types too.
        /// </summary>
        internal static bool TryRead(string text, Type type, out object value)
        {
            value = null;
            if (type == typeof(string)) value = text;
            else if (type == typeof(bool) && bool.TryParse(text, out bool b)) value = b;
            else if (type == typeof(int) && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i)) value = i;
            else if (type == typeof(float) && float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out float f)) value = f;
            else if (type == typeof(KeyboardShortcut)) value = KeyboardShortcut.Deserialize(text);
            else if (type.IsEnum && Enum.TryParse(type, text, true, out object en)) value = en;
            return value != null;
        }
    }

    /// <summary>A main key and the modifier keys that must be held with it.</summary>
    public struct KeyboardShortcut : IEquatable<KeyboardShortcut>
    {
        public static readonly KeyboardShortcut Empty = new KeyboardShortcut();
        private readonly KeyCode[] _modifiers;

        public KeyboardShortcut(KeyCode mainKey, params KeyCode[] modifiers)
        {
            MainKey = mainKey;
            _modifiers = modifiers ?? new KeyCode[0];
        }

        public KeyCode MainKey { get; }
        public IEnumerable<KeyCode> Modifiers => _modifiers ?? new KeyCode[0];

        /// <summary>True in the frame the main key goes down while every modifier is held.</summary>
        public bool IsDown() => MainKey != KeyCode.None && Input.GetKeyDown(MainKey) && Modifiers.All(Input.GetKey);

        public string Serialize() => MainKey == KeyCode.None ? "" : string.Join(" + ", new[] { MainKey }.Concat(Modifiers));

        /// <summary>Text that names an unknown key gives Empty, as an unset shortcut.</summary>
        public static KeyboardShortcut Deserialize(string text)
        {
            var keys = new List<KeyCode>();
            foreach (string part in (text ?? "").Split(new[] { '+' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (!Enum.TryParse(part.Trim(), true, out KeyCode k)) return Empty;
                keys.Add(k);
            }
            return keys.Count == 0 ? Empty : new KeyboardShortcut(keys[0], keys.Skip(1).ToArray());
        }

        public override string ToString() => MainKey == KeyCode.None ? "Not set" : Serialize();
        public bool Equals(KeyboardShortcut other) => MainKey == other.MainKey && Modifiers.SequenceEqual(other.Modifiers);
        public override bool Equals(object obj) => obj is KeyboardShortcut k && Equals(k);
        public override int GetHashCode() => (int)MainKey;
    }
}
