/*
 * Holds the handles to one enemy's floating HP display as EnemyInitPatch builds it: the canvas
 * root, the text and bar subtrees, and the bar fill with its width at full health. Every value is
 * fixed at construction.
 */
namespace ShowEnemyHpMod;

using TMPro;
using UnityEngine;
using UnityEngine.UI;

internal sealed class EnemyUiContext
{
    public EnemyUiContext(
        GameObject root,
        GameObject numericRoot,
        TextMeshProUGUI numericText,
        GameObject barRoot,
        Image barFill,
        RectTransform barFillRect,
        float barFullWidth)
    {
        Root = root;
        NumericRoot = numericRoot;
        NumericText = numericText;
        BarRoot = barRoot;
        BarFill = barFill;
        BarFillRect = barFillRect;
        BarFullWidth = barFullWidth;
    }

    public GameObject Root { get; }
    public GameObject NumericRoot { get; }
    public TextMeshProUGUI NumericText { get; }
    public GameObject BarRoot { get; }
    public Image BarFill { get; }
    public RectTransform BarFillRect { get; }
    public float BarFullWidth { get; }
}
