/*
 * Keeps a small registry of TextMeshPro font assets for HP text, keyed case-insensitively by
 * "Default" and "NotoSansSC". The registry is filled once, on first use. Default comes from the
 * TMP settings, and Noto is added if any of three searches finds an asset with its exact name.
 * Config parsing calls TryResolveFont to turn a user string into a key. Label code calls
 * GetFontAsset to turn that key into an asset, and it falls back to Default whenever Noto is
 * absent.
 */
namespace ShowEnemyHpMod;

using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// Pairs a catalog key with its asset; a null description is stored as an empty string.
/// </summary>
internal readonly struct HpFontInfo
{
    public HpFontInfo(string key, TMP_FontAsset asset, string description = "")
    {
        Key = key;
        Asset = asset;
        Description = description ?? string.Empty;
    }

    public string Key { get; }
    public TMP_FontAsset Asset { get; }
    public string Description { get; }
}

internal static class HpFontCatalog
{
    public const string DEFAULT_KEY = "Default";
    public const string NOTO_KEY = "NotoSansSC";
    private const string NOTO_ASSET_NAME = "NotoSansSC-Bold SDF";

    /// <summary>
    /// Paths tried in order with Resources.Load before the wider scans of loaded assets and TMP
    /// fallbacks.
    /// </summary>
    private static readonly string[] NotoResourcePaths =
    {
        "Fonts & Materials/NotoSansSC-Bold SDF",
        "TextMesh Pro/Resources/Fonts & Materials/NotoSansSC-Bold SDF",
    };

    /// <summary>
    /// Case-insensitive lookup, so "notosanssc" and "NotoSansSC" hit the same entry.
    /// </summary>
    private static readonly Dictionary<string, HpFontInfo> _fonts = new(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Remembers registration order, so summaries list Default before Noto.
    /// </summary>
    private static readonly List<string> _orderedKeys = new();
    private static bool _initialized;

    public static void EnsureInitialized()
    {
        if (_initialized)
        {
            return;
        }

        // The flag is set before registration, so a run that finds no fonts is never retried and
        // later calls keep the empty catalog.
        _initialized = true;
        _fonts.Clear();
        _orderedKeys.Clear();

        RegisterDefaultFromSettings();
        RegisterNotoIfPresent();

        if (_fonts.Count == 0)
        {
            LoggerBridge.Warn("[ShowEnemyHP] No TMP fonts registered (Default/Noto).");
        }
    }

    /// <summary>
    /// This is an iterator, so initialisation and the key walk happen only when the result is
    /// enumerated, not when the method is called.
    /// </summary>
    public static IEnumerable<string> GetFontSummaries()
    {
        EnsureInitialized();
        foreach (var key in _orderedKeys)
        {
            if (_fonts.TryGetValue(key, out var info))
            {
                yield return info.Key;
            }
        }
    }

    /// <summary>
    /// Returns true only for "Default", or for Noto when its asset is registered; the Noto check
    /// also accepts the asset name. Every other input sets Default and returns false: "Arial", a
    /// blank string or an absent Noto all give Default with false. This lets the caller tell a
    /// fallback from a match.
    /// </summary>
    public static bool TryResolveFont(string? raw, out string normalizedName)
    {
        EnsureInitialized();

        if (string.IsNullOrWhiteSpace(raw))
        {
            normalizedName = DEFAULT_KEY;
            return false;
        }

        if (string.Equals(raw, NOTO_KEY, StringComparison.OrdinalIgnoreCase) ||
            string.Equals(raw, NOTO_ASSET_NAME, StringComparison.OrdinalIgnoreCase))
        {
            if (_fonts.ContainsKey(NOTO_KEY))
            {
                normalizedName = NOTO_KEY;
                return true;
            }

            LoggerBridge.Warn("[ShowEnemyHP] Requested NotoSansSC but asset not found; using Default.");
            normalizedName = DEFAULT_KEY;
            return false;
        }

        normalizedName = DEFAULT_KEY;
        return string.Equals(raw, DEFAULT_KEY, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Any key other than a registered Noto gives the Default asset, so null and "Arial" both
    /// return Default. It throws when Default is missing, even if Noto exists.
    /// </summary>
    public static TMP_FontAsset GetFontAsset(string? key)
    {
        EnsureInitialized();

        if (string.IsNullOrEmpty(key))
        {
            key = DEFAULT_KEY;
        }

        if (string.Equals(key, NOTO_KEY, StringComparison.OrdinalIgnoreCase) &&
            _fonts.TryGetValue(NOTO_KEY, out var noto))
        {
            return noto.Asset;
        }

        if (_fonts.TryGetValue(DEFAULT_KEY, out var defaultInfo))
        {
            return defaultInfo.Asset;
        }

        throw new InvalidOperationException("No TextMeshPro font assets are registered.");
    }

    private static void RegisterDefaultFromSettings()
    {
        try
        {
            // Any exception from reading the TMP settings is logged and leaves Default
            // unregistered.
            var defaultAsset = TMP_Settings.defaultFontAsset;
            if (defaultAsset != null)
            {
                Register(DEFAULT_KEY, defaultAsset, "TMP default");
            }
            else
            {
                LoggerBridge.Warn("[ShowEnemyHP] TMP_Settings.defaultFontAsset is null.");
            }
        }
        catch (Exception ex)
        {
            LoggerBridge.Warn($"[ShowEnemyHP] Failed to get TMP default font: {ex.Message}");
        }
    }

    private static void RegisterNotoIfPresent()
    {
        // Each search stops at the first asset whose name matches exactly (case-sensitive). Each
        // search is wrapped so that a failure moves on to the next one.
        TMP_FontAsset? noto = null;

        // 1) Direct hits by path
        foreach (var path in NotoResourcePaths)
        {
            try
            {
                var candidate = Resources.Load<TMP_FontAsset>(path);
                if (candidate != null &&
                    string.Equals(candidate.name, NOTO_ASSET_NAME, StringComparison.Ordinal))
                {
                    noto = candidate;
                    break;
                }
            }
            catch
            {
                // ignore and try next path
            }
        }

        // 2) Scan all loaded TMP_FontAsset objects (IL2CPP array -> iterate by Length)
        if (noto == null)
        {
            try
            {
                // Il2CppArrayBase<TMPro.TMP_FontAsset>
                var assetsArray = Resources.FindObjectsOfTypeAll<TMP_FontAsset>();

                int len = assetsArray.Length;
                for (int i = 0; i < len; i++)
                {
                    var asset = assetsArray[i];
                    if (asset == null) continue;

                    if (string.Equals(asset.name, NOTO_ASSET_NAME, StringComparison.Ordinal))
                    {
                        noto = asset;
                        break;
                    }
                }
            }
            catch
            {
                // ignore
            }
        }

        // 3) Fallback: scan TMP_Settings.fallbackFontAssets (List<TMPro.TMP_FontAsset>)
        if (noto == null)
        {
            try
            {
                var fallbackList = TMP_Settings.fallbackFontAssets;
                if (fallbackList != null)
                {
                    int count = fallbackList.Count;
                    for (int i = 0; i < count; i++)
                    {
                        var item = fallbackList[i];
                        if (item == null) continue;

                        if (string.Equals(item.name, NOTO_ASSET_NAME, StringComparison.Ordinal))
                        {
                            noto = item;
                            break;
                        }
                    }
                }
            }
            catch
            {
                // ignore
            }
        }

        if (noto != null)
        {
            Register(NOTO_KEY, noto, "Noto");
        }
    }

    /// <summary>
    /// Null assets, empty keys and keys already present are ignored, so the first registration for
    /// a key wins and _orderedKeys never holds duplicates.
    /// </summary>
    private static void Register(string key, TMP_FontAsset font, string description)
    {
        if (font == null || string.IsNullOrEmpty(key))
        {
            return;
        }

        if (_fonts.ContainsKey(key))
        {
            return;
        }

        _fonts[key] = new HpFontInfo(key, font, description);
        _orderedKeys.Add(key);
    }
}
