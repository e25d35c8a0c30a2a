/*
 * Ties the mod together at runtime. It holds the per-enemy UI records and enemy instances that the
 * Harmony patches share, the F2 visibility toggle and the Ctrl+R config reload. UpdateLoop must be
 * called every frame, because the key checks only see presses in the frame they happen. Init loads
 * the config and the font catalog, then logs the available options.
 */
namespace ShowEnemyHpMod;

using System;
using System.Collections.Generic;
using Assets.Scripts.Actors.Enemies;
using UnityEngine;

internal static class ModCore
{
    /// <summary>
    /// Both maps are keyed by the id given to Enemy.InitEnemy. CleanupEnemyUI removes only the UI
    /// entry; the enemy entry stays.
    /// </summary>
    public static Dictionary<uint, EnemyUiContext> enemyUIContextsById = new();
    public static Dictionary<uint, Enemy> enemiesById = new();

    /// <summary>
    /// UseManualBillboard is overwritten each time an enemy label is built, according to whether
    /// LookAtCamera could be added.
    /// </summary>
    public static bool ShowUI = true;
    public static bool UseManualBillboard = false;

    public static void Init()
    {
        ModConfig.Init();
        HpFontCatalog.EnsureInitialized();

        LoggerBridge.Info("Show Enemy HP initialized! (F2 to toggle, Ctrl+R to reload config)");
        LoggerBridge.Info($"Available color schemes: {string.Join(", ", HpPalette.GetSchemeSummaries())}");
        LoggerBridge.Info($"Available fonts: {string.Join(", ", HpFontCatalog.GetFontSummaries())}");
    }

    public static void UpdateLoop()
    {
        if (Input.GetKeyDown(KeyCode.F2))
        {
            SetGlobalVisibility(!ShowUI);
        }

        HandleHotReload();
    }

    public static void SetGlobalVisibility(bool visible)
    {
        ShowUI = visible;
        LoggerBridge.Info($"Enemy HP UI {(visible ? "enabled" : "disabled")} (F2)");

        // Roots are toggled first. When enabling, each known enemy then goes through
        // UpdateEnemyUI, since the damage patch skips updates while the UI is hidden.
        foreach (var context in enemyUIContextsById.Values)
        {
            if (context?.Root != null)
            {
                context.Root.SetActive(visible);
            }
        }

        if (!visible)
        {
            return;
        }

        foreach (var kvp in enemiesById)
        {
            uint id = kvp.Key;
            var enemyInstance = kvp.Value;
            if (enemyInstance == null)
            {
                continue;
            }

            EnemyUpdatePatch.UpdateEnemyUI(enemyInstance, id);
        }
    }

    public static void CleanupEnemyUI(uint enemyId)
    {
        if (enemyUIContextsById.TryGetValue(enemyId, out var context))
        {
            if (context?.Root != null)
            {
                // Destroying the root also destroys its text and bar children. Removing the entry
                // lets the damage patch rebuild the label later.
                UnityEngine.Object.Destroy(context.Root);
            }

            enemyUIContextsById.Remove(enemyId);
        }
    }

    public static void ApplyConfigToAllUI()
    {
        // Resolved once for all labels; this throws if no Default font is registered.
        var font = HpFontCatalog.GetFontAsset(ModConfig.FontName);
        foreach (var context in enemyUIContextsById.Values)
        {
            if (context == null)
            {
                continue;
            }

            if (context.Root != null)
            {
                context.Root.transform.localScale = Vector3.one * ModConfig.Scale;
            }

            ApplyDisplayModeToContext(context);

            if (context.NumericText != null)
            {
                context.NumericText.font = font;
                context.NumericText.ForceMeshUpdate();
            }
        }

        // After the per-label settings are applied, every known enemy goes through UpdateEnemyUI
        // again.
        foreach (var kvp in enemiesById)
        {
            if (kvp.Value == null)
            {
                continue;
            }

            EnemyUpdatePatch.UpdateEnemyUI(kvp.Value, kvp.Key);
        }
    }

    public static void ApplyDisplayModeToContext(EnemyUiContext context)
    {
        if (context == null)
        {
            return;
        }

        // Any mode other than Numeric shows the bar.
        bool showNumeric = ModConfig.DisplayMode == HpDisplayMode.Numeric;
        if (context.NumericRoot != null)
        {
            context.NumericRoot.SetActive(showNumeric);
        }

        if (context.BarRoot != null)
        {
            context.BarRoot.SetActive(!showNumeric);
        }
    }

    private static void HandleHotReload()
    {
        // Needs Ctrl held and R pressed this frame. Labels are updated only when the reload
        // succeeded.
        bool ctrlDown = Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
        if (!ctrlDown || !Input.GetKeyDown(KeyCode.R))
        {
            return;
        }

        if (ModConfig.ReloadFromDisk())
        {
            ApplyConfigToAllUI();
        }
    }
}
