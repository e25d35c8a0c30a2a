/*
 * Boots the mod under BepInEx's IL2CPP host: it routes the shared logger, creates a hidden
 * persistent object whose injected component drives ModCore each frame, then applies every Harmony
 * patch in the assembly.
 */
using System;
using BepInEx;
using BepInEx.Logging;
using BepInEx.Unity.IL2CPP;
using HarmonyLib;
using Il2CppInterop.Runtime.Injection;
using UnityEngine;

namespace ShowEnemyHpMod;

[BepInPlugin("com.telrarex.showenemyhp", "Show Enemy HP", "1.0.0")]
public sealed class BepInEntry : BasePlugin
{
    private Harmony? _harmony;
    internal static ManualLogSource? Log;

    private static GameObject? _host;

    public override void Load()
    {
        Log = BepInEx.Logging.Logger.CreateLogSource("ShowEnemyHp");
        LoggerBridge.Info = s => Log!.LogInfo(s);
        LoggerBridge.Warn = s => Log!.LogWarning(s);
        LoggerBridge.Error = s => Log!.LogError(s);

        // Registration must come before AddComponent, otherwise the IL2CPP runtime cannot
        // construct the injected UpdateDriver.
        ClassInjector.RegisterTypeInIl2Cpp<UpdateDriver>();
        _host = new GameObject("ShowEnemyHp_UpdateHost");
        // Survives scene loads so the per-frame loop keeps running.
        UnityEngine.Object.DontDestroyOnLoad(_host);
        _host.hideFlags = HideFlags.HideAndDontSave;
        _host.AddComponent<UpdateDriver>();

        _harmony = new Harmony("com.telrarex.showenemyhp");
        _harmony.PatchAll();
        Log.LogInfo("Show Enemy HP (BepInEx) loaded.");
    }

    private sealed class UpdateDriver : MonoBehaviour
    {
        /// <summary>
        /// Il2CppInterop builds injected components through this native-pointer constructor.
        /// </summary>
        public UpdateDriver(nint ptr) : base(ptr) { }

        private void Start()
        {
            try
            {
                // Failures are logged rather than rethrown, so a bad init does not propagate out
                // of Unity's Start.
                ModCore.Init();
            }
            catch (Exception e)
            {
                Log?.LogError(e);
            }
        }

        private void Update()
        {
            ModCore.UpdateLoop();
        }

        private void OnDestroy()
        {
            Log?.LogInfo("UpdateDriver destroyed");
        }
    }
}
