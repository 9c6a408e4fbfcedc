/*
 * Knows the current run's Karma level: set from the run's Eclipse level when a run starts (0 for
 * any run that is not Eclipse, or below Eclipse 9) and back to 0 when it ends. Also tells the final
 * bosses apart by their body names.
 */
using System.Linq;
using RoR2;

namespace KarmaClimb
{
    internal static class KarmaRun
    {
        // Voidling, False Son and Solus Wing, every phase; Mithrix is told by BrotherKarmaUtils.
        private static readonly string[] FinalBossBodyPrefixes = { "MiniVoidRaidCrabBody", "VoidRaidCrabBody", "FalseSonBoss", "SolusWing" };

        internal static int Level { get; private set; }

        internal static void Init()
        {
            Run.onRunStartGlobal += run => Level = run is EclipseRun
                ? KarmaClimbLadder.KarmaLevelFor(EclipseRun.GetEclipseLevelFromRuleBook(run.ruleBook))
                : 0;
            Run.onRunDestroyGlobal += run => Level = 0;
        }

        internal static bool IsFinalBoss(CharacterBody body)
        {
            return BrotherKarmaUtils.IsBrother(body) || (body && FinalBossBodyPrefixes.Any(prefix => body.name.StartsWith(prefix)));
        }
    }
}
