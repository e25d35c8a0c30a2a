// Stand-in for MelonLoader, the other loader: a plain replacement. It loads the mod named by the
// assembly's MelonInfo, calls OnInitializeMelon, OnUpdate every frame, and OnDeinitializeMelon when
// the game quits; its logs go to the console.
using System;
using System.Reflection;
using UnityEngine;

namespace MelonLoader;

[AttributeUsage(AttributeTargets.Assembly)]
public sealed class MelonInfoAttribute : Attribute
{
    public MelonInfoAttribute(Type type, string name, string version, string author)
    {
        ModType = type;
        Name = name;
        Version = version;
        Author = author;
    }

    public Type ModType { get; }
    public string Name { get; }
    public string Version { get; }
    public string Author { get; }
}

public sealed class MelonLogger
{
    private readonly string _name;

    internal MelonLogger(string name) => _name = name;

    public void Msg(string text) => Console.WriteLine($"[{_name}] {text}");
    public void Warning(string text) => Console.WriteLine($"[{_name}] [Warning] {text}");
    public void Error(string text) => Console.WriteLine($"[{_name}] [Error] {text}");
}

public abstract class MelonMod
{
    public MelonLogger LoggerInstance { get; internal set; } = null!;

    public virtual void OnInitializeMelon() { }
    public virtual void OnUpdate() { }
    public virtual void OnDeinitializeMelon() { }
}

public static class MelonModLoader
{
    /// <summary>Loads the assembly's mod, or returns null when it has no MelonInfo.</summary>
    public static MelonMod? Load(Assembly assembly)
    {
        var info = assembly.GetCustomAttribute<MelonInfoAttribute>();
        if (info == null)
        {
            Console.WriteLine($"[MelonLoader] No MelonInfo in {assembly.GetName().Name}; not loaded.");
            return null;
        }

        Console.WriteLine($"[MelonLoader] Loading {info.Name} v{info.Version} by {info.Author}");
        var mod = (MelonMod)Activator.CreateInstance(info.ModType)!;
        mod.LoggerInstance = new MelonLogger(info.Name);
        mod.OnInitializeMelon();

        var host = new GameObject("MelonLoader_Support") { hideFlags = HideFlags.HideAndDontSave };
        host.AddComponent<MelonUpdater>().Mod = mod;
        Application.quitting += () =>
        {
            UnityEngine.Object.Destroy(host);
            Console.WriteLine($"[MelonLoader] Deinitializing {info.Name}");
            mod.OnDeinitializeMelon();
        };
        return mod;
    }

    private sealed class MelonUpdater : MonoBehaviour
    {
        public MelonMod? Mod;

        private void Update() => Mod?.OnUpdate();
    }
}
