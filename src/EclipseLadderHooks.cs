/*
 * Raises the Eclipse ladder's top to KarmaClimbLadder.MaxLevel and maps levels to and from the
 * difficulties KarmaClimbDifficulties has registered, using the original lookups for anything not
 * registered there. While EclipseRun.OverrideRuleChoices runs, FindChoiceDef lookups are
 * redirected by TryRemap. A difficulty name matching a registered DifficultyIndex resolves to that
 * difficulty's choice in the "Difficulty" rule. A ladder Karma name resolves to the Karma choice
 * that KarmaClimbLadder.KarmaLevelFor picks. The inEclipseOverride flag is the only state the
 * hooks share.
 */
using System.Collections.Generic;
using RoR2;

namespace KarmaClimb
{
    internal static class EclipseLadderHooks
    {
        private const string DifficultyPrefix = "Difficulty.";
        private const string KarmaPrefix = "Karma.InitialLevel.";
        private const string KarmaDisabledChoice = KarmaPrefix + "KarmaDisabled";

        // FindChoiceDef is process-global. Only remap inside the Eclipse run's rule override so ordinary
        // rule lookups are unaffected.
        private static bool inEclipseOverride;

        internal static void Init()
        {
            EclipseRun.maxEclipseLevel = KarmaClimbLadder.MaxLevel;
            On.RoR2.EclipseRun.GetEclipseDifficultyIndex += (orig, eclipseLevel) =>
                KarmaClimbDifficulties.TryGetDifficultyIndex(eclipseLevel, out var mapped) ? mapped : orig(eclipseLevel);
            On.RoR2.EclipseRun.GetEclipseLevelFromRuleBook += (orig, ruleBook) =>
                KarmaClimbDifficulties.TryGetEclipseLevel(ruleBook.FindDifficulty(), out var level) ? level : orig(ruleBook);
            On.RoR2.EclipseRun.OverrideRuleChoices += (orig, self, mustInclude, mustExclude, runSeed) =>
            {
                // Cleared in finally, so an exception inside the original call cannot leave every
                // later FindChoiceDef lookup remapped.
                inEclipseOverride = true;
                try
                {
                    orig(self, mustInclude, mustExclude, runSeed);
                }
                finally
                {
                    inEclipseOverride = false;
                }
            };
            On.RoR2.RuleCatalog.FindChoiceDef += (orig, globalName) =>
                inEclipseOverride && TryRemap(orig, globalName, out var remapped) ? remapped : orig(globalName);
        }

        private static bool TryRemap(On.RoR2.RuleCatalog.orig_FindChoiceDef orig, string globalName, out RuleChoiceDef remapped)
        {
            remapped = null;
            if (string.IsNullOrEmpty(globalName))
                return false;

            if (globalName.StartsWith(DifficultyPrefix))
            {
                string difficultyName = globalName.Substring(DifficultyPrefix.Length);
                foreach (KeyValuePair<int, DifficultyIndex> entry in KarmaClimbDifficulties.RegisteredLevels)
                {
                    // Compared by the enum's ToString text, so a DifficultyIndex with no named
                    // member matches by its number, e.g. "Difficulty.12".
                    if (entry.Value.ToString() != difficultyName)
                        continue;

                    remapped = FindDifficultyChoice(entry.Value);
                    if (remapped == null)
                        Log.Error($"No rule choice for DifficultyIndex {(int)entry.Value} (Eclipse {entry.Key}).");
                    return remapped != null;
                }

                return false;
            }

            if (globalName.StartsWith(KarmaPrefix))
            {
                // A suffix that isn't an integer, such as "KarmaDisabled", falls through to the
                // original lookup unchanged.
                if (!int.TryParse(globalName.Substring(KarmaPrefix.Length), out int ladderKarma))
                    return false;
                int vanilla = KarmaClimbLadder.KarmaLevelFor(ladderKarma);
                // A mapped level of 0 or less uses the disabled choice; mapped level 3 looks up
                // "Karma.InitialLevel.3". Calling orig directly keeps this lookup from being
                // remapped again.
                remapped = orig(vanilla > 0 ? KarmaPrefix + vanilla : KarmaDisabledChoice);
                return remapped != null;
            }

            return false;
        }

        private static RuleChoiceDef FindDifficultyChoice(DifficultyIndex index)
        {
            RuleDef ruleDef = RuleCatalog.FindRuleDef("Difficulty");
            if (ruleDef == null)
                return null;

            foreach (RuleChoiceDef choice in ruleDef.choices)
                if (choice.difficultyIndex == index)
                    return choice;

            return null;
        }
    }
}
