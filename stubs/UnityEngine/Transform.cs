// Stand-in for Unity's Transform and RectTransform: a plain replacement. A position is the
// parent's position plus the local one; the parent's rotation and scale don't move children here.
using System;
using System.Collections.Generic;

namespace UnityEngine;

public class Transform : Component
{
    internal readonly List<Transform> children = new();

    public Transform? parent { get; private set; }
    public Vector3 localPosition { get; set; }
    public Vector3 localScale { get; set; } = Vector3.one;
    public Quaternion localRotation { get; set; } = Quaternion.identity;
    public int childCount => children.Count;

    public Vector3 position
    {
        get => parent == null ? localPosition : parent.position + localPosition;
        set => localPosition = parent == null ? value : value - parent.position;
    }

    /// <summary>
    /// An index out of range throws ArgumentOutOfRangeException here, where Unity throws
    /// UnityException.
    /// </summary>
    public Transform GetChild(int index) => children[index];

    public void SetParent(Transform? newParent, bool worldPositionStays)
    {
        var world = position;
        parent?.children.Remove(this);
        parent = newParent;
        newParent?.children.Add(this);
        if (worldPositionStays)
            position = world;
    }

    /// <summary>Turns the forward axis towards the target.</summary>
    public void LookAt(Transform target)
    {
        var d = target.position - position;
        float yaw = MathF.Atan2(d.x, d.z) * Mathf.Rad2Deg;
        float pitch = -MathF.Atan2(d.y, MathF.Sqrt(d.x * d.x + d.z * d.z)) * Mathf.Rad2Deg;
        localRotation = Quaternion.Euler(pitch, yaw, 0f);
    }

    public void Rotate(Vector3 axis, float angle) => localRotation *= Quaternion.AngleAxis(angle, axis);

    /// <summary>Hands this transform's place, parent and children to its replacement.</summary>
    internal void MoveTo(Transform replacement)
    {
        replacement.localPosition = localPosition;
        replacement.localScale = localScale;
        replacement.localRotation = localRotation;
        if (parent != null)
            parent.children[parent.children.IndexOf(this)] = replacement;
        replacement.parent = parent;
        foreach (var child in children)
        {
            child.parent = replacement;
            replacement.children.Add(child);
        }

        gameObject.Attach(replacement);
        DestroyNow();
    }
}

public sealed class RectTransform : Transform
{
    public Vector2 anchorMin { get; set; }
    public Vector2 anchorMax { get; set; }
    public Vector2 pivot { get; set; }
    public Vector2 sizeDelta { get; set; }
    /// <summary>
    /// These are plain values: setting anchoredPosition leaves localPosition as it is, unlike
    /// Unity, where it moves the transform.
    /// </summary>
    public Vector2 anchoredPosition { get; set; }
}
