/*
 * Holds the ladder's bounds and turns an Eclipse level into its Karma level and into its language
 * and unlockable names, all as pure functions of their arguments.
 */
namespace KarmaClimb
{
    // The extended ladder: Eclipse 1-8 mean exactly what they do in vanilla, and 9-16 add eight Karma
    // levels on top.
    internal static class KarmaClimbLadder
    {
        internal const int VanillaMaxLevel = 8;
        internal const int MaxLevel = 16;
        /// <summary>
        /// Eight, the count of levels 9 through 16.
        /// </summary>
        internal const int AddedLevelCount = MaxLevel - VanillaMaxLevel;

        internal static bool IsKarmaClimbLevel(int eclipseLevel)
        {
            // Both bounds are inclusive: 9 and 16 pass, while 8 and 17 fail.
            return eclipseLevel > VanillaMaxLevel && eclipseLevel <= MaxLevel;
        }

        // Eclipse 9 is Karma 1, Eclipse 16 is Karma 8. Karma is locked at this value for the whole run.
        internal static int KarmaLevelFor(int eclipseLevel)
        {
            // Any level outside 9-16 yields 0, so Eclipse 8 and Eclipse 17 both give Karma 0.
            return IsKarmaClimbLevel(eclipseLevel) ? eclipseLevel - VanillaMaxLevel : 0;
        }

        internal static string NameToken(int eclipseLevel)
        {
            return $"KARMACLIMB_ECLIPSE_{eclipseLevel}_NAME";
        }

        internal static string DescriptionToken(int eclipseLevel)
        {
            return $"KARMACLIMB_ECLIPSE_{eclipseLevel}_DESCRIPTION";
        }

        // Matches the shape of vanilla's Eclipse unlockables, "Eclipse.{survivor}.{level}".
        internal static string UnlockableName(string survivorCachedName, int eclipseLevel)
        {
            // For survivor name S and level 12, this gives Eclipse.S.12, the name the cloned
            // unlockables receive.
            return $"Eclipse.{survivorCachedName}.{eclipseLevel}";
        }

        internal static string UnlockableNameToken(int eclipseLevel)
        {
            return $"KARMACLIMB_UNLOCKABLE_ECLIPSE_{eclipseLevel}_NAME";
        }
    }
}
