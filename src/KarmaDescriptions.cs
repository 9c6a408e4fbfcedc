/*
 * Registers text for the Karma section through LanguageAPI: its heading, its hover hint, and a
 * title and body for each Karma level 1-8. TitleToken and BodyToken build the token names, so code
 * that displays a level can rebuild the same token from the level number. Each body joins that
 * level's General text and Mithrix text, with a Mithrix heading between them. Nothing here changes
 * gameplay; the strings only describe effects.
 */
using R2API;

namespace KarmaClimb
{
    // Tooltip text for the Karma section of the Eclipse menu.
    internal static class KarmaDescriptions
    {
        /// <summary>
        /// These keys are registered once, independent of any Karma level.
        /// </summary>
        internal const string HeadingToken = "KARMACLIMB_MENU_KARMA_HEADING";
        internal const string HintToken = "KARMACLIMB_MENU_KARMA_HINT";

        internal static string TitleToken(int karmaLevel) => $"KARMACLIMB_KARMA_{karmaLevel}_TITLE";
        /// <summary>
        /// For Karma 3, the tokens are KARMACLIMB_KARMA_3_TITLE and KARMACLIMB_KARMA_3_BODY.
        /// </summary>
        internal static string BodyToken(int karmaLevel) => $"KARMACLIMB_KARMA_{karmaLevel}_BODY";

        internal static void Register()
        {
            LanguageAPI.Add(HeadingToken, "Karma");
            LanguageAPI.Add(HintToken, "<style=cSub>Hover over a Karma level to see what it adds.</style>");
            // The loop reads indices 1 to 8 of both arrays, so each array needs at least nine
            // entries, and a shorter one throws when Register runs.
            for (int level = 1; level <= KarmaClimbLadder.AddedLevelCount; level++)
            {
                LanguageAPI.Add(TitleToken(level), $"Karma {level}");
                // The body is two paragraphs joined by a Mithrix heading in the cSub style, with a
                // blank line on either side.
                LanguageAPI.Add(BodyToken(level), General[level] + "\n\n<style=cSub>— Mithrix —</style>\n\n" + Mithrix[level]);
            }
        }

        /// <summary>
        /// Indexed by Karma level. Entry 0 is null and never read, so array positions match level
        /// numbers. The kill gold lines add 4% per level to give the running totals shown, for
        /// example 5 × 4% = 20% at Karma 5.
        /// </summary>
        private static readonly string[] General =
        {
            null,
            // Karma 1
            "All enemies and bosses deal <style=cIsDamage>+10% damage</style>.\n\nKill gold <style=cIsUtility>+4%</style>.",
            // Karma 2
            "All enemies and bosses gain <style=cIsDamage>+15% attack speed</style>.\n\nKill gold <style=cIsUtility>+4%</style> (<style=cIsUtility>+8%</style> total).",
            // Karma 3
            "The teleporter starts with a <style=cIsUtility>Shrine of the Mountain</style> stack: one extra boss, and one extra item when the bosses are beaten.\n\nKill gold <style=cIsUtility>+4%</style> (<style=cIsUtility>+12%</style> total).",
            // Karma 4
            "Voidling, False Son and Solus Wing gain a <style=cIsUtility>shell</style> each time they lose <style=cIsHealth>33%</style> of their maximum health, taking <style=cIsUtility>80% less damage for 5 seconds</style>.\n\nKill gold <style=cIsUtility>+4%</style> (<style=cIsUtility>+16%</style> total).",
            // Karma 5
            "Monster credits <style=cIsDamage>+20%</style> on every stage.\n\nKill gold <style=cIsUtility>+4%</style> (<style=cIsUtility>+20%</style> total), which cancels Eclipse's <style=cIsHealth>-20%</style> Enemy Gold Drops.",
            // Karma 6
            "<style=cIsDamage>Voidtouched</style> and <style=cIsDamage>Perfected</style> elites can spawn on every stage, at the cost of Malachite-tier elites.",
            // Karma 7
            "Final bosses (Mithrix, Voidling, False Son, Solus Wing) gain <style=cIsHealing>+30% maximum health</style>.\n\nInteractable credits <style=cIsUtility>+20%</style>: more chests, shrines and drones.",
            // Karma 8
            "Final bosses spawn with a random <style=cIsDamage>elite aspect</style>: Blazing, Overloading, Glacial or Mending, the same one for every phase of the fight.",
        };

        /// <summary>
        /// Same layout as General: entry 0 is an unused null, and entries 1 to 8 hold the
        /// Mithrix-specific text appended after each level's general text. Style names such as
        /// cIsDamage, cIsHealth and cSub are rich text styles that the game's text rendering
        /// applies.
        /// </summary>
        private static readonly string[] Mithrix =
        {
            null,
            // Karma 1
            "Gains a crystal cluster on his hammer, and one further crystal piece at each Karma level up to 7.\n\nIn phases 1, 3 and 4, once he has taken damage equal to <style=cIsDamage>10%</style> of his maximum health he gains a <style=cIsUtility>5 second shell</style> that reduces every hit he takes to 1 damage.\n\nHis damage bonus is the <style=cIsDamage>+10%</style> above, replacing vanilla's +1% per Karma level.",
            // Karma 2
            "<style=cIsUtility>Movement speed +30%</style>. His attack speed bonus is the <style=cIsDamage>+15%</style> above, replacing vanilla's +30%.\n\nSky Leap drops four bombs at the cardinal points that detonate once he lands, each releasing a ring of shockwaves for <style=cIsDamage>400% damage</style> that <style=cIsUtility>Cripple</style>. A gravity well also forms above his landing point and pulls players in while he is airborne.\n\nHis dash leaves three crystal spikes dealing <style=cIsDamage>200% damage</style> and applying <style=cIsDamage>Lunar Ruin</style>.\n\nIn phase 2, the throne grants items to monsters on his team every <style=cIsUtility>25 seconds</style>.",
            // Karma 3
            "Hammer Smash adds crawling waves and a ring of crystal spikes.\n\nHammer Swing releases a fan of five crystal spike trails.\n\nNeedle Barrage and Needle Burst travel faster and leave <style=cIsDamage>Lunar Ruin</style> spikes where they strike terrain.\n\nIn phase 2, monsters that die erupt into lines of flame.",
            // Karma 4
            "His subtitle becomes <style=cIsUtility>Apocalypse Aspirant</style>.\n\nHis Sky Leap landing calls down a meteor storm that damages every character in the arena.\n\nHis dash grants <style=cIsUtility>knockback immunity for 5 seconds</style>.\n\nIn phase 4, Lunar Orbs also send out spiralling crystal spike trails.",
            // Karma 5
            "<style=cIsDamage>Karmic Spires</style>: at the start of phases 1 and 3 he summons up to six spires roughly 75m away.\n\nIn phase 2, the throne periodically fires a blast at a player.",
            // Karma 6
            "After Big Spinny and Forbidden Pizza he resummons spires, up to six.\n\nIn phase 3, Shock Wave adds pairs of crawling waves that apply <style=cIsDamage>Lunar Ruin</style>, and his dash launches a homing bomb.\n\nMonsters from the director in phase 3 gain the <style=cIsDamage>Perfected</style> affix, and the <style=cIsDamage>Twisted</style> affix if Seekers of the Storm is enabled.\n\nIn phase 4, at 50% health or less, he gains a mortar volley, Lunar Chimera Golems and Lunar Chimera Wisps.\n\n<style=cSub>Vanilla also halves his cooldowns here, but Eclipse already halves every enemy's cooldowns, and the two do not stack.</style>",
            // Karma 7
            "No new mechanics at this level.",
            // Karma 8
            "<style=cIsHealing>Maximum health +50%</style>, replacing the +30% from Karma 7.\n\nThe sky above the arena changes, and he uses different spawn lines, including separate lines when a player is the Heretic."
        };
    }
}
