/*
 * Entry point that BepInEx loads. Awake sets up logging, registers text, difficulties and
 * unlockables, then installs the gameplay and menu hooks, passing two config values to the menu
 * code. The attributes make the listed R2API modules load first and require every player in a
 * session to run this mod at the same version.
 */
using BepInEx;
using R2API;
using R2API.Utils;
using RoR2;

namespace KarmaClimb
{
    [NetworkCompatibility(CompatibilityLevel.EveryoneMustHaveMod, VersionStrictness.EveryoneNeedSameModVersion)]
    [BepInDependency(R2API.R2API.PluginGUID)]
    [BepInDependency(DifficultyAPI.PluginGUID)]
    [BepInDependency(LanguageAPI.PluginGUID)]
    [BepInDependency("com.bepis.r2api.content_management")]
    [BepInDependency(EliteAPI.PluginGUID)]
    [BepInDependency(RecalculateStatsAPI.PluginGUID)]
    [BepInPlugin(PluginGuid, PluginName, PluginVersion)]
    public class KarmaClimbPlugin : BaseUnityPlugin
    {
        public const string PluginAuthor = "rensavel";
        public const string PluginName = "KarmaClimb";
        public const string PluginGuid = PluginAuthor + "." + PluginName;
        public const string PluginVersion = "2.0.0";

        public void Awake()
        {
            // Logging is set up first so every later step can report through Log.
            Log.Init(Logger);

            // Text and difficulties are registered before the hooks that rely on them.
            KarmaClimbLanguage.Register();
            KarmaDescriptions.Register();
            KarmaClimbDifficulties.Register();
            KarmaClimbUnlockables.Init();
            EclipseLadderHooks.Init();
            EclipseKarmaLock.Init();
            KarmaRun.Init();
            KarmaStatEffects.Init();
            KarmaBossShell.Init();
            KarmaDirectorEffects.Init();
            KarmaEliteEffects.Init();
            EclipseMenuMedals.Init();
            EclipseMenuKarmaPanel.Init();
            // Init receives the width as read here at startup, not the config entry itself; the
            // default widens the column by 260 pixels.
            EclipseMenuLayout.Init(Config.Bind(
                "Eclipse menu",
                "RightPanelExtraWidth",
                260f,
                "Pixels to widen the Eclipse menu's right-hand column by, growing leftwards. 0 disables.").Value);
            EclipseMenuEscape.Init();
            // Defaults to off, and like the width it is read once here.
            EclipseMenuDump.Init(Config.Bind(
                "Debug",
                "LogEclipseMenuHierarchy",
                false,
                "Logs the Eclipse menu's transform tree once, to position the Karma section against the real hierarchy. Turn off when the layout is settled.").Value);

            Log.Info($"{PluginName} {PluginVersion} ready: Eclipse now climbs to {KarmaClimbLadder.MaxLevel}.");
        }
    }
}
