/*
 * Pins down the rules the jobs rest on with direct calls and exact values. These are the health
 * text, the health percent, palette blending, config parsing and font lookup. None of these tests
 * runs a frame or a loader.
 */
using Assets.Scripts.Actors.Enemies;
using UnityEngine;

namespace ShowEnemyHpMod.Tests;

/// <summary>The rules that the jobs rest on.</summary>
public class RuleTests : ModTest
{
    /// <summary>
    /// Each case keeps about three significant digits: 45678 gives "45.7K" with one decimal and
    /// 456789 gives "457K" with none. The sign stays, so -1234 gives "-1.23K".
    /// </summary>
    [Theory]
    [InlineData(999.4f, "999")]
    [InlineData(-1234f, "-1.23K")]
    [InlineData(45678f, "45.7K")]
    [InlineData(456789f, "457K")]
    [InlineData(2_500_000f, "2.50M")]
    [InlineData(45_678_000f, "45.7M")]
    [InlineData(456_789_000f, "457M")]
    public void HealthKeepsAboutThreeDigitsAndItsSign(float hp, string text) =>
        Assert.Equal(text, EnemyHpUtil.FormatHealthValue(hp));

    [Fact]
    public void HealthPercentComesFromTheRatioThenMaxHpThenEnemyData()
    {
        var enemy = new GameObject("enemy").AddComponent<Enemy>();
        (enemy.hp, enemy.maxHp) = (50f, 200f);
        // With hp 50 of maxHp 200 the ratio 0.25 wins over the passed 100.
        Assert.Equal(0.25f, EnemyHpUtil.GetHealthPercent(enemy, 100f));

        enemy.hp = 0f;
        // With hp 0 the passed 50 is used against maxHp: 50 / 200 = 0.25.
        Assert.Equal(0.25f, EnemyHpUtil.GetHealthPercent(enemy, 50f));

        (enemy.maxHp, enemy.enemyData) = (1f, new EnemyData { hp = 400f });
        // A maxHp of 1 is passed over for EnemyData's 400: 50 / 400 = 0.125.
        Assert.Equal(0.125f, EnemyHpUtil.GetHealthPercent(enemy, 50f));

        (enemy.maxHp, enemy.enemyData) = (0f, null);
        // With neither a usable maxHp nor EnemyData, the percent is 1.
        Assert.Equal(1f, EnemyHpUtil.GetHealthPercent(enemy, 50f));
    }

    [Fact]
    public void ThePaletteBlendsLowToMidThenMidToHighAndClamps()
    {
        var palette = new HpPaletteDefinition(new Color(0f, 0f, 0f), new Color(1f, 0f, 0f), new Color(1f, 1f, 0f));
        // 0.25 lies halfway from low to mid and 0.75 halfway from mid to high; values outside 0..1
        // give the end colours.
        Assert.Equal(new Color(0.5f, 0f, 0f), palette.Evaluate(0.25f));
        Assert.Equal(new Color(1f, 0.5f, 0f), palette.Evaluate(0.75f));
        Assert.Equal(new Color(0f, 0f, 0f), palette.Evaluate(-1f));
        Assert.Equal(new Color(1f, 1f, 0f), palette.Evaluate(2f));
    }

    [Fact]
    public void ConfigSkipsBadLinesTakesKeysInAnyCaseAndLaterDuplicatesAndKeepsValuesWhenTheFileIsUnreadableOrGone()
    {
        // Commented lines, a line without "=", an empty key and an empty value are all skipped.
        // SCALE and scale are the same key, so the later 0.06 wins over 0.05.
        StartWith("# Scale = 0.1\n// Scale = 0.1\nScale 0.1\n= 0.1\nScale =\nSCALE = 0.05\nscale = 0.06\nverticaloffset = 1");
        Assert.Equal((0.06f, 1f), (ModConfig.Scale, ModConfig.VerticalOffset));

        // An exclusive lock makes the file unreadable: ReloadFromDisk returns false and the values
        // read before it stay.
        using (new FileStream(ConfigFile, FileMode.Open, FileAccess.Read, FileShare.None))
        {
            Assert.False(ModConfig.ReloadFromDisk());
        }

        Assert.Equal((0.06f, 1f), (ModConfig.Scale, ModConfig.VerticalOffset));

        File.Delete(ConfigFile);
        Assert.False(ModConfig.ReloadFromDisk());
        Assert.Equal((0.06f, 1f), (ModConfig.Scale, ModConfig.VerticalOffset));
    }

    [Theory]
    [InlineData("notosanssc", true, "NotoSansSC")]
    [InlineData("NotoSansSC-Bold SDF", true, "NotoSansSC")]
    [InlineData("DEFAULT", true, "Default")]
    [InlineData("Arial", false, "Default")]
    [InlineData(" ", false, "Default")]
    public void FontsResolveByKeyOrByAssetName(string raw, bool known, string name)
    {
        // Keys match ignoring case and an asset name resolves to its key; an unknown or blank name
        // returns false with Default.
        Assert.Equal(known, HpFontCatalog.TryResolveFont(raw, out var resolved));
        Assert.Equal(name, resolved);
    }
}
