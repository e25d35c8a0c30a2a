/*
 * Maps a health fraction to a colour through a three-stop gradient picked by the configured
 * scheme. It also lists the schemes with short descriptions for the config file and the log.
 */
namespace ShowEnemyHpMod;

using System.Collections.Generic;
using UnityEngine;

internal readonly struct HpPaletteDefinition
{
    public HpPaletteDefinition(Color low, Color mid, Color high)
    {
        Low = low;
        Mid = mid;
        High = high;
    }

    public Color Low { get; }
    public Color Mid { get; }
    public Color High { get; }

    /// <summary>
    /// The input is clamped to 0..1; the lower half blends Low to Mid and the upper half blends Mid
    /// to High. For example, 0.25 gives t = 0.5, halfway from Low to Mid, and 0.75 gives t2 = 0.5,
    /// halfway from Mid to High. Exactly 0.5 takes the second branch with t2 = 0, giving Mid.
    /// </summary>
    public Color Evaluate(float pct)
    {
        pct = Mathf.Clamp01(pct);

        if (pct < 0.5f)
        {
            float t = pct / 0.5f;
            return Color.Lerp(Low, Mid, t);
        }

        float t2 = (pct - 0.5f) / 0.5f;
        return Color.Lerp(Mid, High, t2);
    }
}

internal static class HpPalette
{
    /// <summary>
    /// Yields schemes in ORDERED_SCHEMES order rather than dictionary order, as "Name
    /// (description)". A scheme with no description is skipped.
    /// </summary>
    public static IEnumerable<string> GetSchemeSummaries()
    {
        foreach (var scheme in ORDERED_SCHEMES)
        {
            if (DESCRIPTIONS.TryGetValue(scheme, out var description))
            {
                yield return $"{scheme} ({description})";
            }
        }
    }

    /// <summary>
    /// Reads ModConfig.ColorScheme on every call, so a reload changes colours at the next refresh.
    /// Any value other than Cosmic, Electric or Aurora falls through to Classic.
    /// </summary>
    public static Color FromPercent(float pct)
    {
        var palette = ModConfig.ColorScheme switch
        {
            HpColorScheme.Cosmic => COSMIC,
            HpColorScheme.Electric => ELECTRIC,
            HpColorScheme.Aurora => AURORA,
            _ => CLASSIC,
        };

        return palette.Evaluate(pct);
    }

    private static readonly HpPaletteDefinition CLASSIC = new(
        new Color(0.95f, 0.12f, 0.12f),
        new Color(1f, 0.85f, 0.05f),
        new Color(0.08f, 0.9f, 0.3f));

    private static readonly HpPaletteDefinition COSMIC = new(
        new Color(1f, 0.18f, 0.722f),
        new Color(1f, 0.478f, 0f),
        new Color(0.431f, 0.184f, 0.961f));

    private static readonly HpPaletteDefinition ELECTRIC = new(
        new Color(0.039f, 0.141f, 0.388f),
        new Color(0f, 0.549f, 1f),
        new Color(1f, 0.831f, 0f));

    private static readonly HpPaletteDefinition AURORA = new(
        new Color(0.659f, 0.937f, 1f),
        new Color(0.557f, 0.176f, 0.886f),
        new Color(0f, 0.902f, 0.463f));

    private static readonly HpColorScheme[] ORDERED_SCHEMES =
    {
        HpColorScheme.Classic,
        HpColorScheme.Cosmic,
        HpColorScheme.Electric,
        HpColorScheme.Aurora,
    };

    private static readonly Dictionary<HpColorScheme, string> DESCRIPTIONS = new()
    {
        { HpColorScheme.Classic, "red→yellow→green" },
        { HpColorScheme.Cosmic, "pink→orange→purple" },
        { HpColorScheme.Electric, "dark blue→blue→yellow" },
        { HpColorScheme.Aurora, "ice blue→violet→emerald" },
    };
}
