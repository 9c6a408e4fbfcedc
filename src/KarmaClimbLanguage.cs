/*
 * Registers English text for the extended ladder through LanguageAPI: a replacement Eclipse
 * gamemode description, plus a name, description and unlockable name for each level 9-16. Each
 * level description lists the eight inherited Eclipse modifiers, then ends with a line giving that
 * level's locked Karma value. Must run before the difficulties that use these tokens are shown.
 */
using System.Linq;
using System.Text;
using R2API;

namespace KarmaClimb
{
    internal static class KarmaClimbLanguage
    {
        internal static void Register()
        {
            // Replaces the Eclipse gamemode description to cover the extended ladder.
            LanguageAPI.Add("ECLIPSE_GAMEMODE_DESCRIPTION", new StringBuilder()
                .Append("<style=cIsUtility>Eclipse</style> is a gamemode that adds stacking challenge modifiers to your run.\n\n")
                .Append("Each time you <style=cIsUtility>beat the game</style>, your Eclipse level <style=cIsUtility>permanently increases</style> ")
                .Append($"with that Survivor, up to a maximum of <style=cIsUtility>{KarmaClimbLadder.MaxLevel}</style> times.\n\n")
                .Append($"Levels <style=cIsUtility>{KarmaClimbLadder.VanillaMaxLevel + 1}-{KarmaClimbLadder.MaxLevel}</style> keep every ")
                .Append($"Eclipse {KarmaClimbLadder.VanillaMaxLevel} modifier and add <style=cIsUtility>Karma</style>, ")
                .Append("which stays <style=cIsUtility>locked at its starting level</style> for the whole run.")
                .ToString());

            // Range(9, 8) yields the levels 9 through 16.
            foreach (int level in Enumerable.Range(KarmaClimbLadder.VanillaMaxLevel + 1, KarmaClimbLadder.AddedLevelCount))
            {
                int karma = KarmaClimbLadder.KarmaLevelFor(level);
                LanguageAPI.Add(KarmaClimbLadder.NameToken(level), $"Eclipse ({level})");
                LanguageAPI.Add(KarmaClimbLadder.DescriptionToken(level), BuildDescription(level, karma));
                // The unlockable name reuses the same Eclipse (n) text as the difficulty name.
                LanguageAPI.Add(KarmaClimbLadder.UnlockableNameToken(level), $"Eclipse ({level})");
            }
        }

        private static string BuildDescription(int level, int karma)
        {
            StringBuilder builder = new StringBuilder();
            // The cSub style opened here stays open across every listed modifier and is closed by
            // the last Append below.
            builder.Append("Starts at baseline Monsoon difficulty. <style=cSub>\n");

            for (int i = 0; i < InheritedEffects.Length; i++)
            {
                // The mspace tag gives the bracketed numbers a fixed width so the entries line up.
                // The numbering comes from the array position, 1 to 8.
                builder.Append("\n<mspace=0.5em>(").Append(i + 1).Append(")</mspace> ").Append(InheritedEffects[i]).Append(' ');
            }

            // The final entry is numbered with the level itself, so for Eclipse 12 the list runs
            // (1) to (8) and then shows (12) Karma: locked at 4.
            builder
                .Append("\n<mspace=0.5em>(").Append(level).Append(")</mspace> Karma: ")
                .Append("<style=cIsHealth>locked at ").Append(karma).Append("</style>")
                .Append("</style>");

            return builder.ToString();
        }

        // The modifiers of Eclipse 1-8, listed in order.
        private static readonly string[] InheritedEffects =
        {
            // Eclipse 1
            "Ally Starting Health: <style=cIsHealth>-50%</style>",
            // Eclipse 2
            "Teleporter Radius: <style=cIsHealth>-50%</style>",
            // Eclipse 3
            "Ally Fall Damage: <style=cIsHealth>+100% and lethal</style>",
            // Eclipse 4
            "Enemy Speed: <style=cIsHealth>+40%</style>",
            // Eclipse 5
            "Ally Healing: <style=cIsHealth>-50%</style>",
            // Eclipse 6
            "Enemy Gold Drops: <style=cIsHealth>-20%</style>",
            // Eclipse 7
            "Enemy Cooldowns: <style=cIsHealth>-50%</style>",
            // Eclipse 8
            "Allies recieve <style=cIsHealth>permanent damage</style>"
        };
    }
}
