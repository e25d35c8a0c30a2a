// Stand-in for the one HarmonyX member that the mod calls and Lib.Harmony lacks.
namespace HarmonyLib;

public static class HarmonyXExtensions
{
    /// <summary>Removes every patch that this Harmony instance made.</summary>
    public static void UnpatchSelf(this Harmony harmony) => harmony.UnpatchAll(harmony.Id);
}
