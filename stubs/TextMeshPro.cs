// Stand-in for TextMeshPro (TMPro): a plain replacement that holds text and font and draws nothing.
using System.Collections.Generic;
using UnityEngine;

namespace TMPro;

public sealed class TMP_FontAsset : Object { }

public static class TMP_Settings
{
    private static TMP_FontAsset? _defaultFontAsset;

    /// <summary>TMP's default font, created on first use like an asset loaded from the settings.</summary>
    public static TMP_FontAsset defaultFontAsset => _defaultFontAsset ??= new TMP_FontAsset { name = "LiberationSans SDF" };

    public static List<TMP_FontAsset> fallbackFontAssets { get; } = new();
}

public enum TextAlignmentOptions
{
    Center,
}

[RequireComponent(typeof(RectTransform))]
public sealed class TextMeshProUGUI : MonoBehaviour
{
    public TextAlignmentOptions alignment { get; set; }
    public float fontSize { get; set; }
    public TMP_FontAsset? font { get; set; }
    public Color color { get; set; }
    public string text { get; set; } = string.Empty;

    /// <summary>Rebuilds the text mesh in TextMeshPro; there is no mesh here.</summary>
    public void ForceMeshUpdate() { }
}
