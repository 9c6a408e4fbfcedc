/*
 * Karma 1, 2 and 7 through RecalculateStatsAPI, for every body that is not on the player's team:
 * +10% damage, +15% attack speed, and +30% maximum health for the final bosses. At Karma 8 the
 * game's own +50% for Mithrix replaces the +30%, so he no longer gets it there.
 */
using R2API;
using RoR2;

namespace KarmaClimb
{
    internal static class KarmaStatEffects
    {
        internal static void Init()
        {
            RecalculateStatsAPI.GetStatCoefficients += (body, args) =>
            {
                int karma = KarmaRun.Level;
                if (karma < 1 || body.teamComponent.teamIndex == TeamIndex.Player)
                    return;

                args.damageMultAdd += 0.10f;
                if (karma >= 2)
                    args.attackSpeedMultAdd += 0.15f;
                if (karma >= 7 && KarmaRun.IsFinalBoss(body) && !(karma >= 8 && BrotherKarmaUtils.IsBrother(body)))
                    args.healthMultAdd += 0.30f;
            };
        }
    }
}
