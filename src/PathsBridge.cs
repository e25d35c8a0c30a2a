/*
 * Resolves the mod's storage directory.
 */
using System.IO;

namespace ShowEnemyHpMod;

/// <summary>BepInEx configuration directory (<see cref="BepInEx.Paths"/>).</summary>
internal static class PathsBridge
{
    public static string UserDataDir => BepInEx.Paths.ConfigPath;

    /// <summary>
    /// Creation errors are swallowed, so the returned path may still not exist, and callers writing
    /// files there must cope with that.
    /// </summary>
    public static string EnsureUserDataDir()
    {
        var dir = UserDataDir;
        if (!Directory.Exists(dir))
        {
            try
            {
                Directory.CreateDirectory(dir);
            }
            catch
            {
                // no-op
            }
        }

        return dir;
    }
}
