/*
 * The mod's log: Init hands it the plugin's BepInEx log source, and every later line goes through
 * that source, which tags it with its level and the plugin's name.
 */
using BepInEx.Logging;

namespace KarmaClimb
{
    internal static class Log
    {
        private static ManualLogSource source;

        internal static void Init(ManualLogSource logSource)
        {
            source = logSource;
        }

        internal static void Debug(object data) => source.LogDebug(data);
        internal static void Info(object data) => source.LogInfo(data);
        internal static void Warning(object data) => source.LogWarning(data);
        internal static void Error(object data) => source.LogError(data);
    }
}
