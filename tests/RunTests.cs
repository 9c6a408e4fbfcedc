/*
 * Plays Eclipse runs through Game and checks the karma level the plugin derives from the Eclipse
 * level, which the asserts show as the level minus 8 (12 gives 4, 16 gives 8, 8 gives 0). It then
 * checks what each karma level changes: a karma value that cannot move, next-level unlocks, karma
 * rule lookups, a damage shell on final bosses, enemy and boss stats, director credits and elite
 * tiers. Every test ends its run with Game.WinRun, mostly in finally blocks, because the run and
 * KarmaRun.Level are shared by all tests, which run one at a time. Hits, StageAt and
 * SpawnableElites each start a run, take their readings and win it before returning.
 */
using System.Collections.Generic;
using System.Linq;
using HostStandIn;
using RoR2;
using Xunit;

namespace KarmaClimb.Tests
{
    public class RunTests
    {
        public RunTests() => Host.Load();

        [Fact]
        public void EclipseRun12_SelectsItsDifficultyAndKarma4_AndKarmaStaysPut()
        {
            EclipseRun run = Game.StartEclipseRun(12, "Commando");
            try
            {
                Assert.True(KarmaClimbDifficulties.TryGetDifficultyIndex(12, out DifficultyIndex index));
                // Level 12 must select the plugin's own difficulty rather than a vanilla one.
                Assert.Equal(index, run.ruleBook.FindDifficulty());
                Assert.Equal(4, run.karmaManager.karma);
                Assert.Equal(4, KarmaRun.Level);
                // Karma is locked at 4 for the run, so adding 2 leaves it at 4.
                run.karmaManager.ModifyKarma(2);
                Assert.Equal(4, run.karmaManager.karma);
            }
            finally
            {
                Game.WinRun();
            }
            // Winning ends the run and resets the shared karma level to 0.
            Assert.Equal(0, KarmaRun.Level);
        }

        [Fact]
        public void Winning_UnlocksTheNextLevel_UpTo16()
        {
            EclipseRun run = Game.StartEclipseRun(8, "Commando");
            Assert.Equal(0, run.karmaManager.karma);
            Assert.Equal(0, KarmaRun.Level);
            // WinRun returns the unlock it granted: beating level 8 opens level 9 for Commando.
            Assert.Equal("Eclipse.Commando.9", Game.WinRun());

            Game.StartEclipseRun(16, "Commando");
            Assert.Equal(8, KarmaRun.Level);
            // Beating 16 grants nothing, as no level 17 exists.
            Assert.Null(Game.WinRun());
        }

        [Fact]
        public void KarmaRules_AreRemappedOnlyInsideTheEclipseOverride()
        {
            Dictionary<string, string> found = new Dictionary<string, string>();
            // The probe runs inside the Eclipse difficulty override, records what each karma rule
            // name resolves to there, then defers to the original.
            On.RoR2.EclipseRun.hook_GetEclipseDifficultyIndex probe = (orig, level) =>
            {
                foreach (string name in new[] { "Karma.InitialLevel.7", "Karma.InitialLevel.9", "Karma.InitialLevel.KarmaDisabled", "Karma.InitialLevel.x" })
                    found[name] = RuleCatalog.FindChoiceDef(name)?.globalName;
                return orig(level);
            };
            On.RoR2.EclipseRun.GetEclipseDifficultyIndex += probe;
            try
            {
                Game.StartEclipseRun(12, "Commando");
            }
            finally
            {
                // Unhooking before WinRun keeps the probe from firing in other tests' runs.
                On.RoR2.EclipseRun.GetEclipseDifficultyIndex -= probe;
                Game.WinRun();
            }

            // Inside the override, the level-7 name maps to KarmaDisabled, the level-9 name to
            // karma 9 − 8 = 1, KarmaDisabled passes through, and an unknown name stays null.
            Assert.Equal("Karma.InitialLevel.KarmaDisabled", found["Karma.InitialLevel.7"]);
            Assert.Equal("Karma.InitialLevel.1", found["Karma.InitialLevel.9"]);
            Assert.Equal("Karma.InitialLevel.KarmaDisabled", found["Karma.InitialLevel.KarmaDisabled"]);
            Assert.Null(found["Karma.InitialLevel.x"]);
            // Outside the override the level-9 name does not exist.
            Assert.Null(RuleCatalog.FindChoiceDef("Karma.InitialLevel.9"));
        }

        // Hits for a fifth of maximum health: two, five seconds, then one more.
        private static float[] Hits(int level, string bodyName, out CharacterBody body)
        {
            // Each reading is damage taken divided by the hit size, so 1 means full damage and 0.2
            // means an 80% cut.
            Game.StartEclipseRun(level, "Commando");
            try
            {
                body = Game.Spawn(bodyName);
                // C# forbids capturing an out parameter in a lambda, so the Select below uses this
                // copy.
                CharacterBody target = body;
                // Four hits of a fifth each take at most 80% of health, so the body survives all
                // of them.
                float hit = body.maxHealth * 0.2f;
                List<float> taken = Enumerable.Range(0, 3).Select(_ => Game.Hit(target, hit) / hit).ToList();
                // Five seconds pass, enough for a five-second shell to lapse before the last hit.
                Game.Step(5f);
                taken.Add(Game.Hit(body, hit) / hit);
                return taken.ToArray();
            }
            finally
            {
                Game.WinRun();
            }
        }

        [Fact]
        public void Shell_CutsDamageBy80PercentForFiveSeconds_OnFinalBossesOtherThanMithrixFromKarma4()
        {
            // At karma 4 the third hit on False Son is cut to a fifth, the fourth lands in full
            // after the wait, and the shell's single overlay lasts 5 seconds.
            Assert.Equal(new[] { 1f, 1f, 0.2f, 1f }, Hits(12, "FalseSonBossBody", out CharacterBody boss), new Close());
            Assert.Equal(5f, boss.modelLocator.modelTransform.GetComponent<CharacterModel>().temporaryOverlays.Single().duration);

            // Mithrix gets no shell even at karma 8, Voidling at level 11 is only karma 3, and
            // ordinary monsters never get one.
            Assert.Equal(new[] { 1f, 1f, 1f, 1f }, Hits(16, "BrotherBody", out _), new Close());
            Assert.Equal(new[] { 1f, 1f, 1f, 1f }, Hits(11, "MiniVoidRaidCrabBodyPhase1", out _), new Close());
            Assert.Equal(new[] { 1f, 1f, 1f, 1f }, Hits(12, "LemurianBody", out _), new Close());
        }

        [Fact]
        public void Stats_DamageAndAttackSpeedForEnemies_HealthForFinalBosses()
        {
            Game.StartEclipseRun(10, "Commando");
            CharacterBody monster = Game.Spawn("LemurianBody");
            CharacterBody player = Game.Spawn("CommandoBody");
            CharacterBody boss = Game.Spawn("FalseSonBossBody");
            Game.WinRun();
            // Stats are read after the run ends, and the bodies keep what was computed during it.
            // At karma 2 the monster shows raised damage and attack speed, and the player is
            // checked too, so the buffs must not reach survivors.
            Assert.Equal(new[] { 12.1f, 1.15f, 480f }, new[] { monster.damage, monster.attackSpeed, monster.maxHealth }, new Close());
            Assert.Equal(new[] { 12f, 1f, 110f }, new[] { player.damage, player.attackSpeed, player.maxHealth }, new Close());
            // This Assert.Equal overload compares the values rounded to three decimal places.
            Assert.Equal(2000f, boss.maxHealth, 3);

            Game.StartEclipseRun(15, "Commando");
            // At karma 7 both False Son and Mithrix reach 2600 health, while the ordinary monster
            // keeps 480.
            Assert.Equal(2600f, Game.Spawn("FalseSonBossBody").maxHealth, 3);
            Assert.Equal(2600f, Game.Spawn("BrotherBody").maxHealth, 3);
            Assert.Equal(480f, Game.Spawn("LemurianBody").maxHealth, 3);
            Game.WinRun();

            Game.StartEclipseRun(16, "Commando");
            // At karma 8 Mithrix is back at 2000 while Solus Wing has 2600.
            Assert.Equal(2000f, Game.Spawn("BrotherBody").maxHealth, 3);
            Assert.Equal(2600f, Game.Spawn("SolusWingBody").maxHealth, 3);
            Game.WinRun();
        }

        private static Stage StageAt(int level)
        {
            Game.StartEclipseRun(level, "Commando");
            try
            {
                // The stage is returned after the run is won, and its directors keep the values
                // set when it started.
                return Game.StartStage();
            }
            finally
            {
                Game.WinRun();
            }
        }

        [Fact]
        public void Directors_GoldCreditsAndMountainStack_FollowTheKarmaLevel()
        {
            Stage karma2 = StageAt(10);
            // Karma 2 raises gold to 1.08 but leaves credits at 1 and adds no mountain shrine
            // stack.
            Assert.Equal(1.08f, karma2.combatDirectors[0].goldRewardCoefficient, 4);
            Assert.Equal(1f, karma2.combatDirectors[0].creditMultiplier);
            Assert.Equal(0, karma2.teleporter.shrineBonusStacks);

            Stage karma5 = StageAt(13);
            // At karma 5 every combat director has 1.2 for both gold and credits, the teleporter
            // starts with one shrine stack, two bosses and two rewards, and scene credit is 200.
            Assert.All(karma5.combatDirectors, director => Assert.Equal(new[] { 1.2f, 1.2f }, new[] { director.goldRewardCoefficient, director.creditMultiplier }, new Close()));
            Assert.Equal(new[] { 1, 2, 2 }, new[] { karma5.teleporter.shrineBonusStacks, karma5.teleporter.bossCount, karma5.teleporter.rewardCount });
            Assert.Equal(200, karma5.sceneDirector.interactableCredit);

            Stage karma7 = StageAt(15);
            // Karma 7 raises scene credit to 240, while the second director's gold stays at 1.2,
            // as at karma 5.
            Assert.Equal(240, karma7.sceneDirector.interactableCredit);
            Assert.Equal(1.2f, karma7.combatDirectors[1].goldRewardCoefficient, 4);

            // Level 8, karma 0, leaves gold untouched.
            Assert.Equal(1f, StageAt(8).combatDirectors[0].goldRewardCoefficient);
        }

        private static string[] SpawnableElites(int level)
        {
            Game.StartEclipseRun(level, "Commando");
            // Lists each elite in a tier available under default rules as its name and tier cost,
            // so presence and cost are checked together.
            string[] elites = CombatDirector.eliteTiers.Where(tier => tier.isAvailable(SpawnCard.EliteRules.Default))
                .SelectMany(tier => tier.eliteTypes.Select(elite => $"{elite.name} x{tier.costMultiplier}")).ToArray();
            Game.WinRun();
            return elites;
        }

        [Fact]
        public void Elites_VoidtouchedAndPerfectedFromKarma6_AtTheMalachiteCost()
        {
            // The malachite cost is read from whichever tier holds the Poison elite, so the test
            // follows that tier's value rather than a fixed number.
            float malachite = CombatDirector.eliteTiers.Single(tier => tier.eliteTypes.Contains(RoR2Content.Elites.Poison)).costMultiplier;
            Assert.Contains($"Voidtouched x{malachite}", SpawnableElites(14));
            Assert.Contains($"Perfected x{malachite}", SpawnableElites(14));
            // Level 13, karma 5, spawns neither elite.
            Assert.DoesNotContain(SpawnableElites(13), elite => elite.StartsWith("Voidtouched") || elite.StartsWith("Perfected"));
        }

        [Fact]
        public void Elites_AtKarma8_EveryPhaseOfAFinalBossHasTheStagesAspect()
        {
            // Level 16 is karma 8, and a stage is started because the aspect belongs to the stage.
            Game.StartEclipseRun(16, "Commando");
            Game.StartStage();
            EquipmentIndex[] aspects = { Game.Spawn("BrotherBody").inventory.GetEquipmentIndex(), Game.Spawn("BrotherHurtBody").inventory.GetEquipmentIndex() };
            EquipmentIndex monster = Game.Spawn("LemurianBody").inventory.GetEquipmentIndex();
            Game.WinRun();

            EliteDef[] four = { RoR2Content.Elites.Fire, RoR2Content.Elites.Lightning, RoR2Content.Elites.Ice, DLC1Content.Elites.Earth };
            Assert.Contains(four, elite => elite.eliteEquipmentDef.equipmentIndex == aspects[0]);
            // Both Mithrix phases must carry the same aspect.
            Assert.Equal(aspects[0], aspects[1]);
            // Ordinary monsters get no aspect from this rule.
            Assert.Equal(EquipmentIndex.None, monster);
        }

        /// <summary>
        /// Floats count as equal within 0.001. GetHashCode returns 0 for every value, so
        /// equal-but-not-identical floats never land in different hash buckets.
        /// </summary>
        private class Close : IEqualityComparer<float>
        {
            public bool Equals(float a, float b) => System.Math.Abs(a - b) < 1e-3f;
            public int GetHashCode(float value) => 0;
        }
    }
}
