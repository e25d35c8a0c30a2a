// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component,
// MonoBehaviour). A plain replacement, not Unity: it keeps the live objects in a list, with only
// the members that the mod and examples/GameHost call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Il2CppInterop.Runtime.Injection;

namespace UnityEngine;

public enum HideFlags
{
    None,
    HideAndDontSave,
}

public class Object
{
    /// <summary>Every object not yet destroyed, in creation order.</summary>
    internal static readonly List<Object> Live = new();

    public Object()
    {
        Live.Add(this);
    }

    public string name { get; set; } = string.Empty;
    public HideFlags hideFlags { get; set; }

    public static void Destroy(Object obj)
    {
        if (obj != null)
            obj.DestroyNow();
    }

    /// <summary>There is one scene here and it is never unloaded, so nothing needs keeping.</summary>
    public static void DontDestroyOnLoad(Object target) { }

    internal virtual void DestroyNow()
    {
        Destroyed = true;
        Live.Remove(this);
    }

    internal bool Destroyed { get; private set; }

    // Unity's null rule: a destroyed object compares equal to null.
    public static bool operator ==(Object? a, Object? b) =>
        IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);

    public static bool operator !=(Object? a, Object? b) => !(a == b);

    public override bool Equals(object? other) => ReferenceEquals(this, other);

    public override int GetHashCode() => base.GetHashCode();

    private static bool IsNull(Object? o) => o is null || o.Destroyed;
}

/// <summary>Unity adds the named component first when a component that needs it is added.</summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public sealed class RequireComponent : Attribute
{
    public RequireComponent(Type requiredComponent) => RequiredType = requiredComponent;

    public Type RequiredType { get; }
}

public sealed class GameObject : Object
{
    private static nint _nextPointer;
    private readonly List<Component> _components = new();
    private bool _active = true;

    public GameObject(string name)
    {
        this.name = name;
        Attach(new Transform());
    }

    public Transform transform => (Transform)_components[0];
    public bool activeSelf => _active;
    public bool activeInHierarchy => _active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

    public void SetActive(bool value) => _active = value;

    public T GetComponent<T>() => _components.Where(c => c != null).OfType<T>().FirstOrDefault()!;

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    /// <summary>
    /// Adding a RectTransform makes it the object's transform. A type with an IntPtr constructor is
    /// created through it, as IL2CPP does for injected types, and must be registered first.
    /// </summary>
    public Component AddComponent(Type type)
    {
        if (type == typeof(RectTransform))
        {
            if (transform is not RectTransform)
                transform.MoveTo(new RectTransform());
            return transform;
        }

        foreach (var required in type.GetCustomAttributes<RequireComponent>(true))
        {
            if (_components.All(c => !required.RequiredType.IsInstanceOfType(c)))
                AddComponent(required.RequiredType);
        }

        var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        var pointerConstructor = type.GetConstructor(flags, new[] { typeof(nint) });
        Component component;
        if (pointerConstructor != null)
        {
            if (!ClassInjector.Registered.Contains(type))
                throw new InvalidOperationException($"{type.Name} is not registered in IL2CPP.");
            component = (Component)pointerConstructor.Invoke(new object[] { ++_nextPointer });
        }
        else
        {
            component = (Component)Activator.CreateInstance(type, nonPublic: true)!;
        }

        Attach(component);
        return component;
    }

    internal void Attach(Component component)
    {
        component.gameObject = this;
        if (component is Transform && _components.Count > 0)
            _components[0] = component;
        else
            _components.Add(component);
    }

    /// <summary>
    /// Calls OnDestroy on the object's components, then destroys them and the children, and
    /// takes the object out of its parent.
    /// </summary>
    internal override void DestroyNow()
    {
        if (Destroyed)
            return;
        foreach (var behaviour in _components.OfType<MonoBehaviour>().ToList())
            behaviour.Send("OnDestroy");
        foreach (var component in _components)
            component.DestroyNow();
        foreach (var child in transform.children.ToList())
            child.gameObject.DestroyNow();
        transform.SetParent(null, true);
        base.DestroyNow();
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; } = null!;
    public Transform transform => gameObject.transform;

    public T GetComponent<T>() => gameObject.GetComponent<T>();
}

public class Behaviour : Component { }

public class MonoBehaviour : Behaviour
{
    public MonoBehaviour() { }

    public MonoBehaviour(nint pointer) { }

    internal bool Started;

    /// <summary>Calls a message method such as Update, private or not, as Unity does.</summary>
    internal void Send(string message)
    {
        var method = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
        try
        {
            method?.Invoke(this, null);
        }
        catch (TargetInvocationException e)
        {
            // Unity logs an exception thrown by a script and goes on with the frame.
            Console.WriteLine($"[Unity] {GetType().Name}.{message}: {e.InnerException}");
        }
    }
}
