// Stand-in for Il2CppInterop's class injector: a plain replacement that records the registered
// types, so that the engine stand-in lets them be added as components.
using System;
using System.Collections.Generic;

namespace Il2CppInterop.Runtime.Injection;

public static class ClassInjector
{
    internal static readonly HashSet<Type> Registered = new();

    public static void RegisterTypeInIl2Cpp<T>() where T : class => Registered.Add(typeof(T));
}
