// Stand-in for the Unity engine's player loop, input, camera, canvas, resources and application.
// A plain replacement: it renders nothing. Engine is the stand-in's own entry point, through which
// a host (examples/GameHost, the tests) runs frames.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public static class Engine
{
    /// <summary>
    /// One frame with the given keys pressed: Start once on every behaviour not yet started, then
    /// Update, on active objects that are not destroyed.
    /// </summary>
    public static void RunFrame(params KeyCode[] pressed)
    {
        Input.Pressed = new HashSet<KeyCode>(pressed);
        var behaviours = Object.Live.OfType<MonoBehaviour>().ToList();
        foreach (var behaviour in behaviours.Where(Runs))
        {
            if (!behaviour.Started)
            {
                behaviour.Started = true;
                behaviour.Send("Start");
            }
        }

        foreach (var behaviour in behaviours.Where(Runs))
            behaviour.Send("Update");
        Input.Pressed.Clear();
    }

    private static bool Runs(MonoBehaviour behaviour) => behaviour != null && behaviour.gameObject.activeInHierarchy;
}

public enum KeyCode
{
    None,
    R,
    F2,
    LeftControl,
    RightControl,
}

public static class Input
{
    internal static HashSet<KeyCode> Pressed = new();

    /// <summary>True during the frame in which the host presses the key.</summary>
    public static bool GetKeyDown(KeyCode key) => Pressed.Contains(key);

    /// <summary>A key is held only for the frame in which it is pressed.</summary>
    public static bool GetKey(KeyCode key) => Pressed.Contains(key);
}

public static class Application
{
    public static event Action? quitting;

    public static void Quit() => quitting?.Invoke();
}

public static class Resources
{
    /// <summary>Finds a live object named like the last part of the path.</summary>
    public static T? Load<T>(string path) where T : Object
    {
        var name = path[(path.LastIndexOf('/') + 1)..];
        return FindObjectsOfTypeAll<T>().FirstOrDefault(o => o.name == name);
    }

    public static T[] FindObjectsOfTypeAll<T>() where T : Object => Object.Live.OfType<T>().ToArray();
}

public sealed class Camera : Behaviour
{
    public static Camera? main => Resources.FindObjectsOfTypeAll<Camera>().FirstOrDefault(c => c.gameObject.activeInHierarchy);
}

public enum RenderMode
{
    ScreenSpaceOverlay,
    WorldSpace,
}

[RequireComponent(typeof(RectTransform))]
public sealed class Canvas : Behaviour
{
    public RenderMode renderMode { get; set; }
    public int sortingOrder { get; set; }
}
