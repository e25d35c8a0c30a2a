// Stand-in for Unity UI's Image (UnityEngine.UI): a plain replacement that draws nothing.
namespace UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class Image : MonoBehaviour
{
    public Color color { get; set; } = new(1f, 1f, 1f);
    public bool raycastTarget { get; set; } = true;
}
