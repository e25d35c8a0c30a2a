/*
 * Positions and refreshes each live enemy's HP display after the game's enemy update, and drops
 * its UI and tracking entry when the enemy is destroyed or removed by the manager. Display objects
 * are looked up by enemy id in ModCore's shared tables, so UI created elsewhere must be keyed by
 * that same id.
 */
using Assets.Scripts.Actors.Enemies;
using Assets.Scripts.Managers;
using HarmonyLib;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ShowEnemyHpMod;

[HarmonyPatch(typeof(Enemy), "MyUpdate")]
internal static class EnemyUpdatePatch
{
    public static void Postfix(Enemy __instance)
    {
        if (__instance == null || !ModCore.ShowUI || __instance.hp <= 0)
            return;
        UpdateEnemyUI(__instance, __instance.id);
    }

    public static void UpdateEnemyUI(Enemy enemy, uint id)
    {
        if (!ModCore.enemyUIContextsById.TryGetValue(id, out var ctx) || ctx == null)
            return;
        GameObject? root = ctx.Root;
        if (root == null)
            return;

        if (!ModCore.ShowUI)
            return;

        root.transform.localScale = Vector3.one * ModConfig.Scale;
        root.transform.position = enemy.GetHeadPosition() + new Vector3(0f, ModConfig.VerticalOffset, 0f);

        if (ModCore.UseManualBillboard)
        {
            var camera = Camera.main;
            if (camera == null)
                return;
            // LookAt points the root's forward axis at the camera, and the half turn about up then
            // keeps world-space UI from reading mirrored.
            root.transform.LookAt(camera.transform);
            root.transform.Rotate(Vector3.up, 180f);
        }

        float hp = enemy.hp;
        if (hp <= 0f)
            return;

        float percent = EnemyHpUtil.GetHealthPercent(enemy, hp);

        if (ModConfig.DisplayMode == HpDisplayMode.Numeric)
        {
            TextMeshProUGUI? numericText = ctx.NumericText;
            if (numericText == null)
                return;
            // The font is only reassigned and the mesh rebuilt when it actually changed, which
            // avoids a rebuild every frame.
            var font = HpFontCatalog.GetFontAsset(ModConfig.FontName);
            if (numericText.font != font)
            {
                numericText.font = font;
                numericText.ForceMeshUpdate();
            }
            numericText.text = EnemyHpUtil.FormatHealthValue(hp);
            numericText.color = HpPalette.FromPercent(percent);
            return;
        }

        Image? barFill = ctx.BarFill;
        RectTransform? barFillRect = ctx.BarFillRect;
        if (barFill == null || barFillRect == null)
            return;
        var fillSize = barFillRect.sizeDelta;
        // Width scales with the clamped fraction: with BarFullWidth 100, percent 0.4 gives 40, and
        // 1.3 is held to 100.
        fillSize.x = ctx.BarFullWidth * Mathf.Clamp01(percent);
        barFillRect.sizeDelta = fillSize;
        barFill.color = HpPalette.FromPercent(percent);
    }
}

[HarmonyPatch(typeof(Enemy), "OnDestroy")]
internal static class EnemyDestroyPatch
{
    /// <summary>
    /// As a prefix this runs before the enemy's own OnDestroy, while its id is still readable.
    /// </summary>
    public static void Prefix(Enemy __instance)
    {
        if (__instance == null)
            return;
        ModCore.CleanupEnemyUI(__instance.id);
        ModCore.enemiesById.Remove(__instance.id);
    }
}

[HarmonyPatch(typeof(EnemyManager), "RemoveEnemy")]
internal static class EnemyManagerRemovePatch
{
    public static void Postfix(EnemyManager __instance, Enemy enemy)
    {
        if (enemy == null)
            return;
        ModCore.CleanupEnemyUI(enemy.id);
        ModCore.enemiesById.Remove(enemy.id);
    }
}
