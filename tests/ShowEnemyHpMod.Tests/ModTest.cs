using System.Globalization;
using Assets.Scripts.Actors.Enemies;
using Assets.Scripts.Managers;
using BepInEx;
using BepInEx.Unity.IL2CPP;
using TMPro;
using UnityEngine;
using Object = UnityEngine.Object;

// The mod's state is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ShowEnemyHpMod.Tests;

/// <summary>The game with its fonts and enemy manager, and the mod loaded once under BepInEx.</summary>
internal static class Game
{
    public static readonly EnemyManager Manager;
    public static readonly BasePlugin? Plugin;
    public static readonly bool ConfigBeforeFirstFrame;
    public static readonly string ConfigAfterFirstFrame;

    static Game()
    {
        _ = TMP_Settings.defaultFontAsset;
        _ = new TMP_FontAsset { name = "NotoSansSC-Bold SDF" };
        Manager = new GameObject("EnemyManager").AddComponent<EnemyManager>();
        Paths.GameRootPath = ModTest.NewRoot();
        Plugin = IL2CPPChainloader.LoadPlugin(typeof(ModCore).Assembly);
        ConfigBeforeFirstFrame = File.Exists(ModTest.ConfigFile);
        Engine.RunFrame();
        ConfigAfterFirstFrame = File.ReadAllText(ModTest.ConfigFile);
    }
}

/// <summary>Each test starts with no enemies, default settings and a config folder of its own.</summary>
public abstract class ModTest
{
    protected ModTest()
    {
        _ = Game.Manager;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        foreach (var enemy in Resources.FindObjectsOfTypeAll<Enemy>())
            Object.Destroy(enemy.gameObject);
        ModCore.enemyUIContextsById.Clear();
        ModCore.enemiesById.Clear();
        ModCore.ShowUI = true;
        Paths.GameRootPath = NewRoot();
        ModCore.Init();
    }

    protected static EnemyManager Manager => Game.Manager;

    internal static string NewRoot() => Directory.CreateTempSubdirectory("showenemyhp").FullName;

    internal static string ConfigFile => Path.Combine(Paths.ConfigPath, "ShowEnemyHP.cfg");

    /// <summary>Starts the mod's core on this config, as the loader's first frame does.</summary>
    protected static void StartWith(string config)
    {
        File.WriteAllText(ConfigFile, config);
        ModCore.Init();
    }

    // What a player sees: the canvas under the enemy, holding the text and then the bar.
    protected static Transform? Label(Enemy enemy) =>
        Enumerable.Range(0, enemy.transform.childCount).Select(enemy.transform.GetChild).FirstOrDefault(t => t.GetComponent<Canvas>() != null);

    protected static TextMeshProUGUI Text(Enemy enemy) => Label(enemy)!.GetChild(0).GetComponent<TextMeshProUGUI>();

    protected static RectTransform Fill(Enemy enemy) => (RectTransform)Label(enemy)!.GetChild(1).GetChild(0);
}
