using System.IO;

namespace ShowEnemyHpMod;

/// <summary>BepInEx configuration directory (<see cref="BepInEx.Paths"/>).</summary>
internal static class PathsBridge
{
    public static string UserDataDir => BepInEx.Paths.ConfigPath;

    public static string EnsureUserDataDir()
    {
        var d = UserDataDir;
        // A failure to create the directory is swallowed, so the returned path may not exist.
        if (!Directory.Exists(d))
        {
            try
            {
                Directory.CreateDirectory(d);
            }
            catch
            {
                // no-op
            }
        }

        return d;
    }
}
