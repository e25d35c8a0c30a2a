// Stand-in for the host game's billboard component: a plain replacement holding its two settings.
using UnityEngine;

public class LookAtCamera : MonoBehaviour
{
    public bool xzOnly;
    public bool invert;
}
