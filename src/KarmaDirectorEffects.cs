/*
 * The server's Karma effects on the stage's directors and teleporter: kill gold +4% a Karma level
 * up to +20% at Karma 5, a Shrine of the Mountain stack on the teleporter from Karma 3, monster
 * credits +20% from Karma 5 and interactable credits +20% from Karma 7.
 */
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace KarmaClimb
{
    internal static class KarmaDirectorEffects
    {
        private const float GoldPerLevel = 0.04f;
        private const int GoldMaxLevel = 5;

        internal static void Init()
        {
            On.RoR2.CombatDirector.Awake += (orig, self) =>
            {
                orig(self);
                int karma = KarmaRun.Level;
                if (!NetworkServer.active || karma < 1)
                    return;

                self.goldRewardCoefficient *= 1f + GoldPerLevel * Mathf.Min(karma, GoldMaxLevel);
                if (karma >= 5)
                    self.creditMultiplier *= 1.2f;
            };

            SceneDirector.onPrePopulateSceneServer += director =>
            {
                if (KarmaRun.Level >= 7)
                    director.interactableCredit = Mathf.RoundToInt(director.interactableCredit * 1.2f);
            };

            On.RoR2.TeleporterInteraction.Start += (orig, self) =>
            {
                orig(self);
                if (NetworkServer.active && KarmaRun.Level >= 3)
                    self.AddShrineStack();
            };
        }
    }
}
