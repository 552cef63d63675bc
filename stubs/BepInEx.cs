/*
 * Stand-in for BepInEx, the plugin loader that runs inside the game process. A plugin is a
 * MonoBehaviour whose Config file is BepInEx/config/GUID.cfg beside the game; Bind takes a value
 * from that file or the default, and writes the file with every bound entry. Log sources print
 * "[Level : source] message".
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx.Configuration;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
            this.Version = Version;
        }

        public string GUID { get; }
        public string Name { get; }
        public string Version { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInDependency : Attribute
    {
        public enum DependencyFlags
        {
            HardDependency = 1
        }

        /// <summary>
        /// The chainloader in BepInEx skips a plugin whose hard dependency is not loaded; this stub
        /// ignores the dependency GUID and flags, so nothing is ever checked or refused.
        /// </summary>
        public BepInDependency(string DependencyGUID, DependencyFlags Flags = DependencyFlags.HardDependency)
        {
        }
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected BaseUnityPlugin()
        {
            string guid = GetType().GetCustomAttribute<BepInPlugin>().GUID;
            Config = new ConfigFile(Path.Combine(AppContext.BaseDirectory, "BepInEx", "config", guid + ".cfg"), true);
        }

        public ConfigFile Config { get; }
    }
}

namespace BepInEx.Configuration
{
    public class ConfigFile
    {
        private readonly Dictionary<(string, string), string> stored = new Dictionary<(string, string), string>();
        private readonly List<(string section, string key, string description, Func<string> value)> bound = new List<(string, string, string, Func<string>)>();

        /// <summary>
        /// saveOnInit is ignored here, so no file is written until the first Bind; BepInEx writes a
        /// missing file at once when saveOnInit is true.
        /// </summary>
        public ConfigFile(string configPath, bool saveOnInit)
        {
            ConfigFilePath = configPath;
            string section = "";
            foreach (string line in File.Exists(configPath) ? File.ReadAllLines(configPath) : new string[0])
            {
                string text = line.Trim();
                if (text.StartsWith("[") && text.EndsWith("]")) section = text.Substring(1, text.Length - 2);
                else if (!text.StartsWith("#") && text.Contains("="))
                {
                    int split = text.IndexOf('=');
                    stored[(section, text.Substring(0, split).Trim())] = text.Substring(split + 1).Trim();
                }
            }
        }

        public string ConfigFilePath { get; }

        /// <summary>
        /// BepInEx returns the existing entry when the same section and key are bound again; this
        /// stub adds a second entry each time, and that key is then written twice.
        /// </summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description = null)
        {
            var entry = new ConfigEntry<T> { Value = defaultValue };
            if (stored.TryGetValue((section, key), out string text))
            {
                try
                {
                    entry.Value = (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
                }
                catch (FormatException)
                {
                    Console.WriteLine($"[Warning: BepInEx] {section}.{key}: '{text}' is not a {typeof(T).Name}, the default is used");
                }
            }
            bound.Add((section, key, description, () => Format(entry.Value)));
            Save();
            return entry;
        }

        private static string Format(object value) => value is bool flag ? (flag ? "true" : "false") : Convert.ToString(value, CultureInfo.InvariantCulture);

        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(ConfigFilePath));
            using var writer = new StreamWriter(ConfigFilePath);
            // Only bound entries are written, so entries read from the file but never bound are
            // lost; BepInEx keeps such orphaned entries and also writes setting-type and
            // default-value comment lines.
            foreach (var section in bound.GroupBy(b => b.section))
            {
                writer.WriteLine($"[{section.Key}]");
                writer.WriteLine();
                foreach (var entry in section)
                {
                    if (entry.description != null) writer.WriteLine($"## {entry.description}");
                    writer.WriteLine($"{entry.key} = {entry.value()}");
                    writer.WriteLine();
                }
            }
        }
    }

    public class ConfigEntry<T>
    {
        /// <summary>
        /// BepInEx saves the file and raises SettingChanged when Value is set; here the setter only
        /// stores the value.
        /// </summary>
        public T Value { get; set; }
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        public ManualLogSource(string sourceName) => SourceName = sourceName;

        public string SourceName { get; }

        private void Log(string level, object data) => Console.WriteLine($"[{level,-7}: {SourceName}] {data}");

        public void LogInfo(object data) => Log("Info", data);

        public void LogWarning(object data) => Log("Warning", data);

        public void LogError(object data) => Log("Error", data);
    }

    public static class Logger
    {
        public static ManualLogSource CreateLogSource(string sourceName) => new ManualLogSource(sourceName);
    }
}
