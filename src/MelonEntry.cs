/*
 * Hooks the mod into MelonLoader: on start it routes LoggerBridge to the melon logger, applies
 * every Harmony patch in the assembly and starts ModCore, then drives ModCore.UpdateLoop each
 * frame and removes its patches on shutdown.
 */
using HarmonyLib;
using MelonLoader;
using UnityEngine;

[assembly: MelonInfo(typeof(ShowEnemyHpMod.MelonEntry), "Show Enemy HP", "1.0.0", "telrarex")]

namespace ShowEnemyHpMod
{
    public sealed class MelonEntry : MelonMod
    {
        private HarmonyLib.Harmony _harmony;

        public override void OnInitializeMelon()
        {
            // Assigned before PatchAll and ModCore.Init, so any messages those steps log already
            // reach the melon log.
            LoggerBridge.Info  = s => LoggerInstance.Msg(s);
            LoggerBridge.Warn  = s => LoggerInstance.Warning(s);
            LoggerBridge.Error = s => LoggerInstance.Error(s);

            _harmony = new HarmonyLib.Harmony("com.example.showenemyhp");
            _harmony.PatchAll();

            ModCore.Init();
        }

        public override void OnUpdate() => ModCore.UpdateLoop();

        public override void OnDeinitializeMelon()
        {
            _harmony?.UnpatchSelf();
        }
    }
}
