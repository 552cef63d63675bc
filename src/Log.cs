/*
 * The add-on's log. Init creates a BepInEx log source named after the plugin and writes the given
 * message; every other file then writes through Log.Write.
 */
using BepInEx.Logging;

internal static class Log
{
    /// <summary>
    /// Null until Init runs, so Init must be the first thing Awake does.
    /// </summary>
    public static ManualLogSource Write;

    public static void Init(string message)
    {
        Write = Logger.CreateLogSource(ModInfo.Name);
        Write.LogInfo(message);
    }
}
