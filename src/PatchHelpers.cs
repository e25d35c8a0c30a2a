/*
 * Provides the logging hooks, HP maths and text formatting, and the Harmony postfixes that attach
 * an HP label to each enemy. After Enemy.InitEnemy, a world-space canvas holding a text element
 * and a bar is built under the enemy, stored in ModCore under the enemy id and refreshed. After
 * Enemy.Damage, the label is created if missing and refreshed while the UI is shown.
 */
namespace ShowEnemyHpMod;

using System;
using Assets.Scripts.Actors.Enemies;
using HarmonyLib;
using UnityEngine;

internal static class LoggerBridge
{
    /// <summary>
    /// These are no-op delegates until the host assigns real loggers, so messages sent before then
    /// are dropped.
    /// </summary>
    public static Action<string> Info = _ => { };
    public static Action<string> Warn = _ => { };
    public static Action<string> Error = _ => { };
}

internal static class EnemyHpUtil
{
    public static float GetHealthPercent(Enemy enemy, float currentHp)
    {
        // A ratio in (0, 1.001] is used, with the small overshoot clamped to 1. Zero, negative or
        // larger ratios fall through to currentHp / maxHp. A maxHp of 1 or less is replaced by
        // enemyData.hp when that exists, and a non-positive max becomes 1 to avoid dividing by
        // zero. For example, ratio 0 with currentHp 0 and maxHp 500 gives 0.
        float ratio = enemy.GetHpRatio();
        if (ratio > 0f && ratio <= 1.001f)
        {
            return Mathf.Clamp01(ratio);
        }

        float maxHp = enemy.maxHp;
        if (maxHp <= 1f && enemy.enemyData != null)
        {
            maxHp = enemy.enemyData.hp;
        }

        if (maxHp <= 0f)
        {
            maxHp = 1f;
        }

        return Mathf.Clamp01(currentHp / maxHp);
    }

    /// <summary>
    /// Precision shrinks as magnitude grows: 742 gives "742", 1234 gives "1.23K", 56789 gives
    /// "56.8K", 250000 gives "250K" and 3456789 gives "3.46M". Thresholds use the absolute value,
    /// so negative values get the same suffix with a minus sign.
    /// </summary>
    public static string FormatHealthValue(float hp)
    {
        float abs = Mathf.Abs(hp);
        if (abs < 1_000f)
        {
            return Mathf.RoundToInt(hp).ToString();
        }

        if (abs < 10_000f)
        {
            return $"{(hp / 1_000f):0.00}K";
        }

        if (abs < 100_000f)
        {
            return $"{(hp / 1_000f):0.0}K";
        }

        if (abs < 1_000_000f)
        {
            return $"{Mathf.RoundToInt(hp / 1_000f)}K";
        }

        if (abs < 10_000_000f)
        {
            return $"{(hp / 1_000_000f):0.00}M";
        }

        if (abs < 100_000_000f)
        {
            return $"{(hp / 1_000_000f):0.0}M";
        }

        return $"{Mathf.RoundToInt(hp / 1_000_000f)}M";
    }
}

[HarmonyPatch(typeof(Enemy), nameof(Enemy.InitEnemy))]
internal static class EnemyInitPatch
{
    public static void Postfix(Enemy __instance, uint id)
    {
        if (__instance == null)
        {
            return;
        }

        // Any earlier UI under the same id is destroyed before the new one is built, so an id used
        // again does not leave two labels.
        ModCore.enemiesById[id] = __instance;
        ModCore.CleanupEnemyUI(id);

        var uiGO = new GameObject("EnemyHPUI");
        uiGO.transform.SetParent(__instance.transform, false);
        // A uniform config scale turns the 250 x 60 canvas units into world size.
        uiGO.transform.localScale = Vector3.one * ModConfig.Scale;

        var canvas = uiGO.AddComponent<Canvas>();
        canvas.renderMode = RenderMode.WorldSpace;
        canvas.sortingOrder = 100;

        var canvasRect = canvas.GetComponent<RectTransform>();
        canvasRect.sizeDelta = new Vector2(250f, 60f);

        try
        {
            var lookAtCamera = uiGO.AddComponent<LookAtCamera>();
            lookAtCamera.xzOnly = true;
            lookAtCamera.invert = true;
            ModCore.UseManualBillboard = false;
        }
        catch (Exception ex)
        {
            // When LookAtCamera cannot be added, the 180-degree turn below is skipped for the text
            // and the bar.
            ModCore.UseManualBillboard = true;
            LoggerBridge.Warn($"LookAtCamera not found; using manual billboard. ({ex.Message})");
        }

        var textGO = new GameObject("HPText");
        textGO.transform.SetParent(uiGO.transform, false);

        var hpText = textGO.AddComponent<TMPro.TextMeshProUGUI>();
        hpText.alignment = TMPro.TextAlignmentOptions.Center;
        hpText.fontSize = 32;
        hpText.font = HpFontCatalog.GetFontAsset(ModConfig.FontName);
        hpText.color = HpPalette.FromPercent(1f);
        hpText.text = "100";

        var barImage = CreateHpBar(uiGO, out var barRoot, out var barFillRect, out var barFullWidth);

        if (!ModCore.UseManualBillboard)
        {
            hpText.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
            if (barRoot != null)
            {
                barRoot.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
            }
        }

        // Set in world space after parenting, so the label starts at the head position plus the
        // configured offset.
        uiGO.transform.position = __instance.GetHeadPosition() + new Vector3(0f, ModConfig.VerticalOffset, 0f);

        var context = new EnemyUiContext(uiGO, textGO, hpText, barRoot, barImage, barFillRect, barFullWidth);
        // The context is registered under the id before the display mode and the first refresh are
        // applied.
        ModCore.enemyUIContextsById[id] = context;
        ModCore.ApplyDisplayModeToContext(context);

        // A label created while the UI is toggled off stays inactive until SetGlobalVisibility
        // shows and refreshes it.
        uiGO.SetActive(ModCore.ShowUI);
        if (ModCore.ShowUI)
        {
            EnemyUpdatePatch.UpdateEnemyUI(__instance, id);
        }
    }

    /// <summary>
    /// Builds a 60 x 8 dark background centred on the canvas, with a fill child inset by 0.2 on
    /// each side. With the numbers here, barFullWidth is 59.6 and the fill is 7.6 tall.
    /// </summary>
    private static UnityEngine.UI.Image CreateHpBar(GameObject parent, out GameObject barRoot, out RectTransform fillRect, out float barFullWidth)
    {
        const float BAR_WIDTH = 60f;
        const float BAR_HEIGHT = 8f;
        const float INNER_PADDING = 0.2f;

        barRoot = new GameObject("HPBar");
        barRoot.transform.SetParent(parent.transform, false);

        var barRect = barRoot.AddComponent<RectTransform>();
        barRect.anchorMin = new Vector2(0.5f, 0.5f);
        barRect.anchorMax = new Vector2(0.5f, 0.5f);
        barRect.pivot = new Vector2(0.5f, 0.5f);
        barRect.sizeDelta = new Vector2(BAR_WIDTH, BAR_HEIGHT);
        barRect.anchoredPosition = Vector2.zero;

        var background = barRoot.AddComponent<UnityEngine.UI.Image>();
        background.color = new Color(0f, 0f, 0f, 0.7f);
        background.raycastTarget = false;

        var fillGO = new GameObject("Fill");
        fillGO.transform.SetParent(barRoot.transform, false);

        fillRect = fillGO.AddComponent<RectTransform>();
        fillRect.anchorMin = new Vector2(0.5f, 0.5f);
        fillRect.anchorMax = new Vector2(0.5f, 0.5f);
        // The fill's pivot is at its left edge and its anchor at the bar centre. Offsetting it by
        // -29.8 puts its left edge at the inner left, so setting a narrower width shrinks it
        // toward the left edge.
        fillRect.pivot = new Vector2(0f, 0.5f);

        barFullWidth = Mathf.Max(0f, BAR_WIDTH - (INNER_PADDING * 2f));
        fillRect.sizeDelta = new Vector2(barFullWidth, BAR_HEIGHT - (INNER_PADDING * 2f));
        fillRect.anchoredPosition = new Vector2(-barFullWidth * 0.5f, 0f);

        var fill = fillGO.AddComponent<UnityEngine.UI.Image>();
        fill.color = HpPalette.FromPercent(1f);
        fill.raycastTarget = false;

        return fill;
    }
}

[HarmonyPatch(typeof(Enemy), nameof(Enemy.Damage))]
internal static class EnemyDamagePatch
{
    /// <summary>
    /// Builds the label for an enemy that has no record, then refreshes only while the UI is shown.
    /// A label built here is already refreshed once inside EnemyInitPatch.Postfix.
    /// </summary>
    public static void Postfix(Enemy __instance)
    {
        if (__instance == null)
        {
            return;
        }

        uint id = __instance.id;
        if (!ModCore.enemyUIContextsById.ContainsKey(id))
        {
            EnemyInitPatch.Postfix(__instance, id);
        }

        if (!ModCore.ShowUI)
        {
            return;
        }

        EnemyUpdatePatch.UpdateEnemyUI(__instance, id);
    }
}
