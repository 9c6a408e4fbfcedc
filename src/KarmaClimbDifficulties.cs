/*
 * Creates one DifficultyDef per added level, registers it through DifficultyAPI, and records the
 * returned index in two dictionaries. Other code can then map an Eclipse level to its difficulty
 * and back. Registration stops at the first refused level, so only the levels before it are
 * mapped, and lookups for the rest return false.
 */
using System.Collections.Generic;
using R2API;
using RoR2;
using UnityEngine;

namespace KarmaClimb
{
    // Registers the eight new Eclipse difficulty levels with R2API and maps each to its Eclipse level
    // (9-16).
    //
    // Each uses scaling value 3, the Eclipse 8 icon path and the hard difficulty colour, and counts as
    // hard mode.
    internal static class KarmaClimbDifficulties
    {
        /// <summary>
        /// Filled only by Register; before it runs, both lookups return false.
        /// </summary>
        private static readonly Dictionary<int, DifficultyIndex> LevelToIndex = new Dictionary<int, DifficultyIndex>();
        private static readonly Dictionary<DifficultyIndex, int> IndexToLevel = new Dictionary<DifficultyIndex, int>();

        internal static void Register()
        {
            for (int level = KarmaClimbLadder.VanillaMaxLevel + 1; level <= KarmaClimbLadder.MaxLevel; level++)
            {
                DifficultyDef def = new DifficultyDef(
                    scalingValue: 3f,
                    nameToken: KarmaClimbLadder.NameToken(level),
                    iconPath: "Textures/DifficultyIcons/texDifficultyEclipse8Icon",
                    descriptionToken: KarmaClimbLadder.DescriptionToken(level),
                    color: ColorCatalog.GetColor(ColorCatalog.ColorIndex.HardDifficulty),
                    serverTag: "mn",
                    countsAsHardMode: true);

                // The level's own medal art replaces the icon where it could be loaded.
                Sprite medal = KarmaClimbMedalArt.Active(level);
                // When the art is missing, the def keeps the Eclipse 8 icon path set above.
                if (medal)
                {
                    def.iconSprite = medal;
                    def.foundIconSprite = true; // uses iconSprite above instead of loading iconPath
                }

                DifficultyIndex index = DifficultyAPI.AddDifficulty(def, true, true);
                if (index == DifficultyIndex.Invalid)
                {
                    Log.Error($"R2API refused the difficulty for Eclipse {level}; the ladder will stop at {level - 1}.");
                    // Returning instead of continuing keeps the mapped levels contiguous, so no
                    // level is mapped above a gap.
                    return;
                }

                LevelToIndex[level] = index;
                IndexToLevel[index] = level;
                // For example, Eclipse 12 logs Karma 4.
                Log.Debug($"Eclipse {level} registered as DifficultyIndex {(int)index} (Karma {KarmaClimbLadder.KarmaLevelFor(level)}).");
            }
        }

        internal static bool TryGetDifficultyIndex(int eclipseLevel, out DifficultyIndex index)
        {
            return LevelToIndex.TryGetValue(eclipseLevel, out index);
        }

        internal static bool TryGetEclipseLevel(DifficultyIndex index, out int eclipseLevel)
        {
            return IndexToLevel.TryGetValue(index, out eclipseLevel);
        }

        /// <summary>
        /// Exposes the level-to-index dictionary itself, in that dictionary's own enumeration
        /// order.
        /// </summary>
        internal static IEnumerable<KeyValuePair<int, DifficultyIndex>> RegisteredLevels => LevelToIndex;
    }
}
