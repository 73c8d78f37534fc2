// Stand-in for the BepInEx mod loader: plug-in metadata, a plug-in's logger and config file, and the
// chainloader that adds a plug-in to its manager object as BepInEx does. Not BepInEx's code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx.Configuration;
using BepInEx.Logging;
using MonoMod.RuntimeDetour.HookGen;
using RoR2;
using RoR2.ContentManagement;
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
        /// <summary>
        /// Kept as the string given, whereas BepInEx parses the version into a System.Version.
        /// </summary>
        public string Version { get; }
    }

    public static class Paths
    {
        public static string ConfigPath { get; internal set; }
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected BaseUnityPlugin()
        {
            // A type without BepInPlugin fails here with a NullReferenceException, whereas BepInEx
            // throws an InvalidOperationException that names the type.
            var metadata = GetType().GetCustomAttribute<BepInPlugin>();
            Logger = new ManualLogSource(metadata.Name);
            Config = new ConfigFile(Path.Combine(Paths.ConfigPath, metadata.GUID + ".cfg"));
        }

        protected ManualLogSource Logger { get; }
        public ConfigFile Config { get; }
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        public ManualLogSource(string sourceName)
        {
            SourceName = sourceName;
        }

        public string SourceName { get; }

        public void LogWarning(object data) => Log("Warning", data);

        public void LogError(object data) => Log("Error", data);

        /// <summary>
        /// Writes straight to the console, whereas BepInEx's log sources pass each event on to its
        /// log listeners.
        /// </summary>
        private void Log(string level, object data) => Console.WriteLine($"[{level,-7}:{SourceName,10}] {data}");
    }
}

namespace BepInEx.Configuration
{
    // "[Section]" lines, then "Key = value" lines
    public class ConfigFile
    {
        private readonly string configFilePath;
        private readonly Dictionary<(string section, string key), string> values = new Dictionary<(string, string), string>();
        private readonly Dictionary<(string section, string key), object> entries = new Dictionary<(string, string), object>();

        public ConfigFile(string configPath)
        {
            configFilePath = configPath;
            if (!File.Exists(configPath))
                return;

            var section = "";
            foreach (var line in File.ReadAllLines(configPath).Select(l => l.Trim()))
            {
                if (line.StartsWith("[") && line.EndsWith("]"))
                    section = line.Substring(1, line.Length - 2);
                else if (line.Contains("=") && !line.StartsWith("#"))
                    values[(section, line.Substring(0, line.IndexOf('=')).Trim())] = line.Substring(line.IndexOf('=') + 1).Trim();
            }
        }

        public bool SaveOnConfigSet { get; set; } = true;

        // The value already in the file, else the default
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue)
        {
            if (entries.TryGetValue((section, key), out var bound))
                return (ConfigEntry<T>)bound;

            var entry = new ConfigEntry<T>(this, section, key);
            entries[(section, key)] = entry;
            // Converted with Convert.ChangeType, which throws for enums and other types that
            // BepInEx's own TOML type converters can read.
            entry.Value = values.TryGetValue((section, key), out var text)
                ? (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture)
                : defaultValue;
            return entry;
        }

        internal void Set(string section, string key, object value)
        {
            var text = Convert.ToString(value, CultureInfo.InvariantCulture);
            values[(section, key)] = value is bool ? text.ToLowerInvariant() : text;
            if (SaveOnConfigSet)
                Save();
        }

        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(configFilePath));
            var lines = new List<string>();
            foreach (var section in values.GroupBy(v => v.Key.section))
            {
                lines.Add($"[{section.Key}]");
                lines.AddRange(section.Select(v => $"{v.Key.key} = {v.Value}"));
                lines.Add("");
            }

            File.WriteAllLines(configFilePath, lines);
        }
    }

    public class ConfigEntry<T>
    {
        private readonly ConfigFile configFile;
        private readonly string section;
        private readonly string key;
        private T value;

        internal ConfigEntry(ConfigFile configFile, string section, string key)
        {
            this.configFile = configFile;
            this.section = section;
            this.key = key;
        }

        public T Value
        {
            get => value;
            set
            {
                // Stores and saves on every set, even when the value is unchanged, whereas BepInEx
                // returns early on an equal value and raises SettingChanged otherwise.
                this.value = value;
                configFile.Set(section, key, value);
            }
        }
    }
}

namespace BepInEx.Bootstrap
{
    public static class Chainloader
    {
        public static GameObject ManagerObject { get; private set; }

        // The game starting with BepInEx in it: the stand-in game's catalogs, language and hooks start empty,
        // and config files go under <gameRootPath>/BepInEx/config
        public static void Initialize(string gameRootPath)
        {
            Paths.ConfigPath = Path.Combine(gameRootPath, "BepInEx", "config");
            BodyCatalog.availability = new ResourceAvailability();
            BodyCatalog.SetBodyPrefabs(Array.Empty<GameObject>());
            ContentManager.survivorDefs = Array.Empty<SurvivorDef>();
            Language.currentLanguage = null;
            HookEndpointManager.Clear();

            ManagerObject = new GameObject("BepInEx_Manager");
            UnityEngine.Object.DontDestroyOnLoad(ManagerObject);
        }

        // Added to the manager object, the plug-in wakes and starts there
        public static BaseUnityPlugin LoadPlugin(Type pluginType) => (BaseUnityPlugin)ManagerObject.AddComponent(pluginType);
    }
}
