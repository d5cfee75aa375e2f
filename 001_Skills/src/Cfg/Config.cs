/*
 * Keeps every setting as raw text in a list seeded from the built-in defaults, then overlays the
 * ini file at the given path, parsing a value only when it is read. Lookups ignore the case of
 * section and name, and a name that is not among the defaults is appended, so Save writes it back
 * as well. GetOption either parses a plain int, bool or text value or, with alt, splits a comma
 * pair of key names into key codes through InputHandler, which needs its input provider before any
 * key bind is read.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace MidBossClassic.Cfg
{
    /// <summary>
    /// One setting as read from the config: a key bind has a value and an alternative value.
    /// </summary>
    public class ConfigOption
    {
        /// <summary>
        /// Section and Name are copied from the stored setting, so their case is that of the
        /// defaults row or of the file line that first added it.
        /// </summary>
        public string Section;
        public string Name;
        /// <summary>
        /// For a plain setting RawValue is the whole stored text; for a key bind it is the trimmed
        /// part before the comma, and RawAltValue is the part after it, or null when there is no
        /// comma.
        /// </summary>
        public string RawValue;
        public string RawAltValue;
        /// <summary>
        /// A plain setting's Value is an int, a bool or the text; a key bind's two values are key
        /// codes, or null where the part is empty or names no key.
        /// </summary>
        public dynamic Value;
        public dynamic AltValue;
    }

    /// <summary>
    /// The game's settings, kept as an ini file ("[Section]" lines, then "Name=Value" lines; a key bind is
    /// "Name=Key,AltKey" with key names from Keys) through the file system provider.
    /// </summary>
    public class Config
    {
        /// <summary>
        /// False where the host sizes the game itself: then the window size keys are not bound.
        /// </summary>
        public static bool AllowWindowResizing = true;

        /// <summary>
        /// Each row is section, name and raw text; a key bind ending in a comma, such as "Wait"
        /// with "NumPad5,", has an empty alternative.
        /// </summary>
        private static readonly string[,] defaults =
        {
            { "Engine", "MasterVolume", "50" },
            { "Engine", "SoundVolume", "100" },
            { "Engine", "MusicVolume", "100" },
            { "Engine", "AttackOnBump", "False" },
            { "Engine", "AttackConfirms", "False" },
            { "Engine", "RememberTarget", "False" },
            { "Engine", "MultiKeyDiagonals", "False" },
            { "KeyBinds", "Up", "W,NumPad8" },
            { "KeyBinds", "Down", "S,NumPad2" },
            { "KeyBinds", "Left", "A,NumPad4" },
            { "KeyBinds", "Right", "D,NumPad6" },
            { "KeyBinds", "UpLeft", "Q,NumPad7" },
            { "KeyBinds", "UpRight", "E,NumPad9" },
            { "KeyBinds", "DownLeft", "Z,NumPad1" },
            { "KeyBinds", "DownRight", "C,NumPad3" },
            { "KeyBinds", "Wait", "NumPad5," },
            { "KeyBinds", "WaitOrConfirm", "Space," },
            { "KeyBinds", "Status", "P,D1" },
            { "KeyBinds", "Form", "O,D2" },
            { "KeyBinds", "Skills", "I,D3" },
            { "KeyBinds", "Attack", "F," },
            { "KeyBinds", "Log", "L," },
            { "KeyBinds", "Confirm", "Enter," },
            { "KeyBinds", "Cancel", "Escape," },
            { "KeyBinds", "WindowSizeUp", "F10," },
            { "KeyBinds", "WindowSizeDown", "F9," },
        };

        private class Setting
        {
            public string Section;
            public string Name;
            public string Raw;
        }

        public string File;
        private List<Setting> settings = new List<Setting>();

        public Config(string file)
        {
            File = file;
            // The defaults go in first, so reading the file only overwrites or extends them; with
            // no file system or no file, the defaults stand.
            for (int i = 0; i < defaults.GetLength(0); i++)
                settings.Add(new Setting { Section = defaults[i, 0], Name = defaults[i, 1], Raw = defaults[i, 2] });
            if (Engine.FileSystem != null && Engine.FileSystem.Exists(file))
                Read(Engine.FileSystem.ReadAllText(file));
        }

        private void Read(string text)
        {
            string section = "";
            // Trim also drops a trailing carriage return, so CRLF files read the same as LF ones.
            foreach (var line in text.Split('\n').Select(l => l.Trim()))
            {
                if (line.StartsWith("[") && line.EndsWith("]"))
                    section = line.Substring(1, line.Length - 2).Trim();
                else if (line.Contains("=") && !line.StartsWith(";"))
                {
                    // Splitting at the first '=' lets a value hold more '=' signs: "Up =
                    // W,NumPad8" gives the name "Up" and the raw text "W,NumPad8". Lines without
                    // '=', and lines starting with ';', are skipped.
                    int split = line.IndexOf('=');
                    SetRaw(section, line.Substring(0, split).Trim(), line.Substring(split + 1).Trim());
                }
            }
        }

        private Setting Find(string section, string name)
        {
            return settings.FirstOrDefault(s => string.Equals(s.Section, section, StringComparison.OrdinalIgnoreCase) &&
                                                string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        private void SetRaw(string section, string name, string raw)
        {
            // A match keeps its stored section and name and takes only the new text; with no
            // match, a new setting goes to the end of the list.
            var setting = Find(section, name);
            if (setting == null)
                settings.Add(new Setting { Section = section, Name = name, Raw = raw });
            else
                setting.Raw = raw;
        }

        /// <summary>
        /// The names of all settings.
        /// </summary>
        public IEnumerable<string> GetOptions()
        {
            return settings.Select(s => s.Name);
        }

        /// <summary>
        /// A setting's value: an int, a bool or else the text.
        /// </summary>
        public dynamic GetValue(string section, string name)
        {
            var setting = Find(section, name);
            return setting == null ? null : Parse(setting.Raw);
        }

        /// <summary>
        /// A setting; with alt, a key bind whose values are key codes (null where unbound).
        /// </summary>
        public ConfigOption GetOption(string section, string name, bool alt = false)
        {
            var setting = Find(section, name);
            if (setting == null)
                return null;
            // While resizing is off, any setting whose stored name starts with "WindowSize" reads
            // as absent.
            if (!AllowWindowResizing && setting.Name.StartsWith("WindowSize"))
                return null;
            var option = new ConfigOption { Section = setting.Section, Name = setting.Name };
            if (alt)
            {
                // "NumPad5," splits into "NumPad5" and an empty string, so AltValue becomes null;
                // "W" alone leaves RawAltValue null.
                var parts = setting.Raw.Split(',');
                option.RawValue = parts[0].Trim();
                option.RawAltValue = parts.Length > 1 ? parts[1].Trim() : null;
                option.Value = ParseKey(option.RawValue);
                option.AltValue = ParseKey(option.RawAltValue);
            }
            else
            {
                option.RawValue = setting.Raw;
                option.Value = Parse(setting.Raw);
            }
            return option;
        }

        /// <summary>
        /// Change a setting; with alt, value and altValue are key codes.
        /// </summary>
        public void Set(string section, string name, object value, bool alt = false, object altValue = null)
        {
            // A key bind is stored as two key names; a null alternative leaves nothing after the
            // comma, so the code of W with null gives "W,".
            string raw = alt ? KeyName(value) + "," + KeyName(altValue) : value.ToStringInvariant();
            SetRaw(section, name, raw);
        }

        public void Save()
        {
            var text = new StringBuilder();
            // GroupBy keeps sections in the order of their first setting, so the default sections
            // come first; each section's header is followed by its Name=Raw lines and a blank
            // line.
            foreach (var group in settings.GroupBy(s => s.Section))
            {
                text.AppendLine("[" + group.Key + "]");
                foreach (var setting in group)
                    text.AppendLine(setting.Name + "=" + setting.Raw);
                text.AppendLine();
            }
            Engine.FileSystem.WriteAllText(File, text.ToString());
        }

        private static object Parse(string raw)
        {
            int i;
            bool b;
            // The int test runs first, so "50" reads as the number 50; bool.TryParse takes "True"
            // or "False" in any case; anything else stays text.
            if (int.TryParse(raw, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
                return i;
            if (bool.TryParse(raw, out b))
                return b;
            return raw;
        }

        private static object ParseKey(string raw)
        {
            Keys key;
            int code;
            if (string.IsNullOrEmpty(raw))
                return null;
            // A plain number is taken as a key code directly. Otherwise the name is matched to
            // Keys ignoring case and given its code by the input provider, and an unknown name
            // gives null.
            if (int.TryParse(raw, NumberStyles.Integer, CultureInfo.InvariantCulture, out code))
                return code;
            if (Enum.TryParse(raw, true, out key))
                return InputHandler.GetKey(key);
            return null;
        }

        private static string KeyName(object code)
        {
            Keys key;
            if (code == null)
                return "";
            // An int code is written as the first Keys name whose provider code equals it; a code
            // with no such name, or a value that is not an int, is written as its own text.
            if (code is int && InputHandler.TryGetKey((int)code, out key))
                return key.ToString();
            return code.ToStringInvariant();
        }
    }
}
