/*
 * Checks what loading the plugin leaves in the game's catalogs: language strings for Eclipse
 * levels 9 to 16 and the karma texts, one difficulty per level with its medal sprite, and
 * per-survivor unlockables cloned from level 8. Each constructor calls Host.Load, whose only job
 * is to run Host's static constructor once, so the plugin and game are booted before the first
 * assertion. All test classes share that one game state and run one at a time, so the test that
 * swaps the unlockable catalog reboots the game in its finally block.
 */
using System.Linq;
using HostStandIn;
using RoR2;
using Xunit;

namespace KarmaClimb.Tests
{
    public class LoadingTests
    {
        public LoadingTests() => Host.Load();

        [Fact]
        public void Awake_RegistersTheLadderAndLogsReady()
        {
            Assert.Equal("Eclipse (12)", Language.GetString(KarmaClimbLadder.NameToken(12)));
            // Range(9, 8) yields the eight levels 9 through 16, and each must map to a registered
            // difficulty.
            Assert.All(Enumerable.Range(9, 8), level => Assert.True(KarmaClimbDifficulties.TryGetDifficultyIndex(level, out _)));
            Assert.Equal(16, EclipseRun.maxEclipseLevel);
            Assert.Contains("[Info   :KarmaClimb] KarmaClimb 2.0.0 ready: Eclipse now climbs to 16.", Host.Log);
        }

        [Fact]
        public void Text_DescribesEachLevelAndEachKarma()
        {
            Assert.Contains("up to a maximum of <style=cIsUtility>16</style>", Language.GetString("ECLIPSE_GAMEMODE_DESCRIPTION"));
            string description = Language.GetString(KarmaClimbLadder.DescriptionToken(12));
            // The level-12 description also carries the lines of lower levels, such as level 8's
            // ally line, and ends with its own karma: 12 − 8 = 4.
            Assert.Contains("(8)</mspace> Allies recieve", description);
            Assert.EndsWith("(12)</mspace> Karma: <style=cIsHealth>locked at 4</style></style>", description);
            Assert.Equal("Eclipse (16)", Language.GetString(KarmaClimbLadder.UnlockableNameToken(16)));

            Assert.Equal("Karma", Language.GetString(KarmaDescriptions.HeadingToken));
            Assert.Equal("Karma 8", Language.GetString(KarmaDescriptions.TitleToken(8)));
            string body = Language.GetString(KarmaDescriptions.BodyToken(4));
            Assert.StartsWith("Voidling, False Son and Solus Wing gain a", body);
            Assert.Contains("\n\n<style=cSub>— Mithrix —</style>\n\nHis subtitle becomes", body);
        }

        [Fact]
        public void Difficulties_CarryTheLevelsMedalArt()
        {
            for (int level = 9; level <= 16; level++)
            {
                // Each level must round-trip, level to difficulty index and back to the same
                // level.
                Assert.True(KarmaClimbDifficulties.TryGetDifficultyIndex(level, out DifficultyIndex index));
                Assert.True(KarmaClimbDifficulties.TryGetEclipseLevel(index, out int back));
                Assert.Equal(level, back);
                DifficultyDef def = DifficultyCatalog.GetDifficultyDef(index);
                Assert.Equal(KarmaClimbLadder.DescriptionToken(level), def.descriptionToken);
                Assert.True(def.foundIconSprite);
                Assert.Same(KarmaClimbMedalArt.Active(level), def.iconSprite);
                Assert.Equal(64, def.iconSprite.texture.width);
            }
        }

        [Fact]
        public void Unlockables_AreClonedFromEachSurvivorsEclipse8()
        {
            UnlockableDef def = UnlockableCatalog.GetUnlockableDef("Eclipse.Huntress.16");
            Assert.Equal("Eclipse.Huntress.16", def.name);
            Assert.Equal(KarmaClimbLadder.UnlockableNameToken(16), def.nameToken);
            Assert.NotNull(UnlockableCatalog.GetUnlockableDef("Eclipse.Mage.9"));
            // The level-8 source entry stays in the catalog, so the new levels are added beside it
            // and do not replace it.
            Assert.NotNull(UnlockableCatalog.GetUnlockableDef("Eclipse.Mage.8"));
        }

        [Fact]
        public void Unlockables_WithoutEclipse8_LeaveTheCatalogAsGiven()
        {
            try
            {
                // A catalog holding only a level-7 entry offers nothing to clone, so no level-9
                // entry appears and the plugin logs that it found none.
                UnlockableCatalog.SetUnlockableDefs(new[] { new UnlockableDef { cachedName = "Eclipse.Loader.7" } });
                Assert.NotNull(UnlockableCatalog.GetUnlockableDef("Eclipse.Loader.7"));
                Assert.Null(UnlockableCatalog.GetUnlockableDef("Eclipse.Commando.9"));
                Assert.Contains("Found no vanilla Eclipse level-8 unlockables", Host.Log);
            }
            finally
            {
                // Rebooting in finally puts the normal catalog back even when an assertion fails,
                // since the other tests read the same shared catalog.
                Game.Boot();
            }
        }
    }
}
