/*
 * Holds the mod's settings as static values and keeps them in step with a "key = value" text file
 * in the user data folder. Init resets to defaults, loads the file when it can, then rewrites it
 * with comments and the current values. This means a missing file gets created and an edited one
 * is normalised. ReloadFromDisk loads without rewriting, and its callers then push the values to
 * existing labels. Numbers are clamped and names are matched case-insensitively; an entry that
 * will not parse keeps its default and is logged.
 */
namespace ShowEnemyHpMod;

using System;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

internal static class ModConfig
{
    /// <summary>
    /// Read-only views; the values change only through Init and ReloadFromDisk.
    /// </summary>
    public static float Scale => _scale;
    public static float VerticalOffset => _verticalOffset;
    public static HpColorScheme ColorScheme => _colorScheme;
    public static HpDisplayMode DisplayMode => _displayMode;
    public static string FontName => _fontName;

    private const string FILE_NAME = "ShowEnemyHP.cfg";

    private const float SCALE_DEFAULT = 0.03f;
    private const float SCALE_MIN = 0.005f;
    private const float SCALE_MAX = 0.2f;

    private const float OFFSET_DEFAULT = -0.25f;
    private const float OFFSET_MIN = -5f;
    private const float OFFSET_MAX = 5f;

    private const HpColorScheme COLOR_SCHEME_DEFAULT = HpColorScheme.Classic;
    private const HpDisplayMode DISPLAY_MODE_DEFAULT = HpDisplayMode.Numeric;
    private const string FONT_DEFAULT = HpFontCatalog.DEFAULT_KEY;

    private static float _scale = SCALE_DEFAULT;
    private static float _verticalOffset = OFFSET_DEFAULT;
    private static HpColorScheme _colorScheme = COLOR_SCHEME_DEFAULT;
    private static HpDisplayMode _displayMode = DISPLAY_MODE_DEFAULT;
    private static string _fontName = FONT_DEFAULT;

    public static void Init()
    {
        // Resetting first means Init still has defaults to write out when loading fails.
        ResetToDefaults();

        if (!TryLoadFromDisk())
        {
            LoggerBridge.Warn("[ShowEnemyHP] Using default config values.");
        }

        // Runs even when loading failed, so a first start produces a file of defaults. Floats are
        // written in invariant culture so the next load can parse them.
        WriteAnnotatedFile();
    }

    public static bool ReloadFromDisk()
    {
        if (TryLoadFromDisk())
        {
            LoggerBridge.Info("[ShowEnemyHP] Config reloaded from disk.");
            return true;
        }

        LoggerBridge.Warn("[ShowEnemyHP] Config reload failed; keeping previous values.");
        return false;
    }

    private static void ResetToDefaults()
    {
        _scale = SCALE_DEFAULT;
        _verticalOffset = OFFSET_DEFAULT;
        _colorScheme = COLOR_SCHEME_DEFAULT;
        _displayMode = DISPLAY_MODE_DEFAULT;
        _fontName = FONT_DEFAULT;
    }

    /// <summary>
    /// Every load of a file starts from defaults, so a key absent from the file takes its default
    /// rather than its previous value; a missing or unreadable file leaves the values as they
    /// were. The font catalog is initialised first so Font can be resolved. Returns false only
    /// when the file is missing or unreadable. Bad individual lines are logged, keep their
    /// default, and still give true.
    /// </summary>
    private static bool TryLoadFromDisk()
    {
        HpFontCatalog.EnsureInitialized();

        var dir = PathsBridge.EnsureUserDataDir();
        var path = Path.Combine(dir, FILE_NAME);
        if (!File.Exists(path))
        {
            return false;
        }

        try
        {
            var lines = File.ReadAllLines(path);
            // Reset happens only after the read succeeded, so an unreadable file leaves the
            // current values alone.
            ResetToDefaults();
            foreach (var rawLine in lines)
            {
                if (string.IsNullOrWhiteSpace(rawLine))
                {
                    continue;
                }

                var line = rawLine.Trim();
                // Checked after trimming, so indented "#" or "//" lines are skipped as well.
                if (line.StartsWith("#", StringComparison.Ordinal) ||
                    line.StartsWith("//", StringComparison.Ordinal))
                {
                    continue;
                }

                var separatorIndex = line.IndexOf('=');
                // Skips lines with no '=' or with an empty key (index 0). It also skips lines
                // whose trimmed text ends in '=', such as "Scale =", so that key keeps its
                // default.
                if (separatorIndex <= 0 || separatorIndex == line.Length - 1)
                {
                    continue;
                }

                var key = line[..separatorIndex].Trim();
                var value = line[(separatorIndex + 1)..].Trim();

                // Keys are case-insensitive and unknown keys are ignored silently. A key that
                // appears twice takes its later value.
                switch (key.ToLowerInvariant())
                {
                    case "scale":
                        if (TryParseFloat(value, out var scale))
                        {
                            // Out-of-range values are clamped rather than rejected: Scale = 0.5
                            // becomes 0.2, and 0.001 becomes 0.005.
                            _scale = Mathf.Clamp(scale, SCALE_MIN, SCALE_MAX);
                        }
                        else
                        {
                            LoggerBridge.Warn($"[ShowEnemyHP] Invalid float for Scale: '{value}'.");
                        }

                        break;
                    case "verticaloffset":
                        if (TryParseFloat(value, out var offset))
                        {
                            _verticalOffset = Mathf.Clamp(offset, OFFSET_MIN, OFFSET_MAX);
                        }
                        else
                        {
                            LoggerBridge.Warn($"[ShowEnemyHP] Invalid float for VerticalOffset: '{value}'.");
                        }

                        break;
                    case "colorscheme":
                        if (TryParseColorScheme(value, out var scheme))
                        {
                            _colorScheme = scheme;
                        }
                        else
                        {
                            LoggerBridge.Warn($"[ShowEnemyHP] Unknown ColorScheme '{value}'.");
                        }

                        break;
                    case "font":
                        // TryResolveFont returns false for any fallback. Asking for Noto when it
                        // is absent therefore logs here and keeps the Default set by the reset.
                        if (HpFontCatalog.TryResolveFont(value, out var fontName))
                        {
                            _fontName = fontName;
                        }
                        else
                        {
                            LoggerBridge.Warn($"[ShowEnemyHP] Unknown Font '{value}'.");
                        }

                        break;
                    case "displaymode":
                        if (TryParseDisplayMode(value, out var displayMode))
                        {
                            _displayMode = displayMode;
                        }
                        else
                        {
                            LoggerBridge.Warn($"[ShowEnemyHP] Unknown DisplayMode '{value}'.");
                        }

                        break;
                }
            }

            return true;
        }
        catch (Exception ex)
        {
            LoggerBridge.Error($"[ShowEnemyHP] Failed to read config: {ex.Message}");
            return false;
        }
    }

    /// <summary>
    /// Invariant culture makes '.' the decimal separator under any system locale. "0,03" fails to
    /// parse and keeps the default.
    /// </summary>
    private static bool TryParseFloat(string raw, out float value) =>
        float.TryParse(raw, NumberStyles.Float, CultureInfo.InvariantCulture, out value);

    private static bool TryParseColorScheme(string raw, out HpColorScheme scheme) =>
        Enum.TryParse(raw, true, out scheme);

    private static bool TryParseDisplayMode(string raw, out HpDisplayMode mode) =>
        Enum.TryParse(raw, true, out mode);

    /// <summary>
    /// The option lists come from the palette and the font catalog, so Font lists only the fonts
    /// registered at that point. Write failures are logged and do not touch the loaded values.
    /// </summary>
    private static void WriteAnnotatedFile()
    {
        try
        {
            var dir = PathsBridge.EnsureUserDataDir();
            var path = Path.Combine(dir, FILE_NAME);

            var sb = new StringBuilder();
            sb.AppendLine("# Show Enemy HP configuration");
            sb.AppendLine("# Scale adjusts the size of the floating HP canvas.");
            sb.AppendLine("#   Range: 0.005 – 0.200 (default 0.03)");
            sb.AppendLine($"Scale = {_scale.ToString(CultureInfo.InvariantCulture)}");
            sb.AppendLine();

            sb.AppendLine("# VerticalOffset moves the label relative to the enemy head (positive is up).");
            sb.AppendLine("#   Range: -5.0 – 5.0 (default -0.25)");
            sb.AppendLine($"VerticalOffset = {_verticalOffset.ToString(CultureInfo.InvariantCulture)}");
            sb.AppendLine();

            sb.AppendLine("# ColorScheme controls the HP gradient.");
            sb.AppendLine($"#   Options: {string.Join(", ", HpPalette.GetSchemeSummaries())}");
            sb.AppendLine($"#   Default: {COLOR_SCHEME_DEFAULT}");
            sb.AppendLine($"ColorScheme = {_colorScheme}");
            sb.AppendLine();

            sb.AppendLine("# DisplayMode switches between numeric text and a simple bar.");
            sb.AppendLine("#   Options: Numeric, Bar (default Numeric)");
            sb.AppendLine($"DisplayMode = {_displayMode}");
            sb.AppendLine();

            sb.AppendLine("# Font selects the TextMeshPro font asset used for HP numbers.");
            sb.AppendLine($"#   Options: {string.Join(", ", HpFontCatalog.GetFontSummaries())}");
            sb.AppendLine($"#   Default: {FONT_DEFAULT}");
            sb.AppendLine($"Font = {_fontName}");

            // Written as UTF-8 without a byte-order mark, which keeps the arrow characters in the
            // scheme descriptions intact.
            File.WriteAllText(path, sb.ToString(), new UTF8Encoding(false));
        }
        catch (Exception ex)
        {
            LoggerBridge.Warn($"[ShowEnemyHP] Failed to write config: {ex.Message}");
        }
    }
}
