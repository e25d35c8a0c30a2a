// Stand-in for BepInEx 6 (IL2CPP), the loader: a plain replacement. Its chainloader finds the
// plugin class by its attribute, creates it and calls Load; its logs go to the console.
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BepInPlugin : Attribute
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

    public static class Paths
    {
        /// <summary>The game's folder: the current one unless the host sets another.</summary>
        public static string GameRootPath { get; set; } = Directory.GetCurrentDirectory();

        public static string ConfigPath => Path.Combine(GameRootPath, "BepInEx", "config");
    }
}

namespace BepInEx.Logging
{
    public sealed class ManualLogSource
    {
        public ManualLogSource(string sourceName) => SourceName = sourceName;

        public string SourceName { get; }

        public void LogInfo(object data) => Console.WriteLine($"[Info   : {SourceName}] {data}");
        public void LogWarning(object data) => Console.WriteLine($"[Warning: {SourceName}] {data}");
        public void LogError(object data) => Console.WriteLine($"[Error  : {SourceName}] {data}");
    }

    public static class Logger
    {
        public static ManualLogSource CreateLogSource(string sourceName) => new(sourceName);
    }
}

namespace BepInEx.Unity.IL2CPP
{
    public abstract class BasePlugin
    {
        public abstract void Load();
    }

    public static class IL2CPPChainloader
    {
        private static readonly Logging.ManualLogSource Log = new("BepInEx");

        /// <summary>Creates and loads the assembly's plugin, or returns null when it has none.</summary>
        public static BasePlugin? LoadPlugin(Assembly assembly)
        {
            var type = assembly.GetTypes().FirstOrDefault(t =>
                typeof(BasePlugin).IsAssignableFrom(t) && !t.IsAbstract && t.GetCustomAttribute<BepInPlugin>() != null);
            if (type == null)
            {
                Log.LogWarning($"No plugin in {assembly.GetName().Name}");
                return null;
            }

            var info = type.GetCustomAttribute<BepInPlugin>()!;
            Log.LogInfo($"Loading [{info.Name} {info.Version}]");
            var plugin = (BasePlugin)Activator.CreateInstance(type)!;
            plugin.Load();
            return plugin;
        }
    }
}
