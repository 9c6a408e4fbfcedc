/*
 * Karma 6: an elite tier holding Voidtouched and Perfected, at the Malachite tier's cost, on every
 * stage. Karma 8: one aspect out of Blazing, Overloading, Glacial and Mending is drawn for each
 * stage, and every final boss body that starts on it, each phase, gets that aspect.
 */
using System.Linq;
using R2API;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace KarmaClimb
{
    internal static class KarmaEliteEffects
    {
        private const int TierKarma = 6;
        private const int AspectKarma = 8;

        private static readonly EliteDef[] FinalBossAspects =
        {
            RoR2Content.Elites.Fire, RoR2Content.Elites.Lightning, RoR2Content.Elites.Ice, DLC1Content.Elites.Earth
        };

        private static EliteDef stageAspect;

        internal static void Init()
        {
            CombatDirector.EliteTierDef malachiteTier = CombatDirector.eliteTiers.FirstOrDefault(tier => tier.eliteTypes.Contains(RoR2Content.Elites.Poison));
            if (malachiteTier == null)
            {
                Log.Error("Found no Malachite elite tier; Karma 6 adds no Voidtouched or Perfected elites.");
            }
            else
            {
                EliteAPI.AddCustomEliteTier(new CombatDirector.EliteTierDef
                {
                    costMultiplier = malachiteTier.costMultiplier,
                    eliteTypes = new[] { DLC1Content.Elites.Void, RoR2Content.Elites.Lunar },
                    isAvailable = rules => KarmaRun.Level >= TierKarma,
                    canSelectWithoutAvailableEliteDef = false
                });
            }

            Stage.onServerStageBegin += stage => stageAspect = FinalBossAspects[Random.Range(0, FinalBossAspects.Length)];

            CharacterBody.onBodyStartGlobal += body =>
            {
                if (!NetworkServer.active || KarmaRun.Level < AspectKarma || !stageAspect || !KarmaRun.IsFinalBoss(body) || !body.inventory)
                    return;
                body.inventory.SetEquipmentIndex(stageAspect.eliteEquipmentDef.equipmentIndex);
            };
        }
    }
}
