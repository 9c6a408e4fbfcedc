/*
 * At Karma 4 or higher, gives final bosses other than Mithrix a server-side armor trigger that
 * grants a custom buff, and cuts the damage they take while that buff is up. Init must run before
 * any of this: it creates and registers the buff, then hooks body start, damage processing and
 * first buff gain. Body start adds the trigger component, damage processing scales incoming hits,
 * and the first stack of the buff shows a fading overlay on the boss model.
 */
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace KarmaClimb
{
    // Karma 4: final bosses other than Mithrix gain a shell each time they lose 33% of their maximum
    // health, taking 80% less damage for 5 seconds.
    //
    // The trigger is the vanilla BrotherSuperArmorController, added to the boss with its own buff and
    // settings; the damage reduction is applied here while that buff is active.
    internal static class KarmaBossShell
    {
        private const int RequiredKarma = 4;
        private const float HealthThreshold = 0.33f;
        private const float Duration = 5f;
        /// <summary>
        /// This is the multiplier on incoming damage while shelled: a 500 damage hit becomes 100,
        /// which is the 80% reduction.
        /// </summary>
        private const float DamageTakenMult = 0.2f;

        /// <summary>
        /// Created once in Init and shared by every shell component, the damage hook and the
        /// overlay hook.
        /// </summary>
        private static BuffDef shellBuff;

        internal static void Init()
        {
            shellBuff = ScriptableObject.CreateInstance<BuffDef>();
            shellBuff.name = "bdKarmaClimbShell";
            shellBuff.canStack = false;
            shellBuff.isDebuff = false;
            // The icon is copied from the vanilla armor buff when a shell is first added.
            R2API.ContentAddition.AddBuffDef(shellBuff);

            CharacterBody.onBodyStartGlobal += AddShell;

            On.RoR2.HealthComponent.TakeDamageProcess += (orig, self, damageInfo) =>
            {
                // Scaling happens before orig, so the reduced value is what the game then
                // processes. Every body holding the buff is affected, not only bosses.
                if (self.body && self.body.HasBuff(shellBuff))
                {
                    damageInfo.damage *= DamageTakenMult;
                }
                orig(self, damageInfo);
            };

            On.RoR2.CharacterBody.OnBuffFirstStackGained += (orig, self, buffDef) =>
            {
                orig(self, buffDef);
                if (buffDef == shellBuff)
                {
                    ShowOverlay(self);
                }
            };
        }

        private static void AddShell(CharacterBody body)
        {
            // This runs for every body that starts, so the guard leaves clients, other bodies and
            // runs below Karma 4 unchanged.
            if (!NetworkServer.active ||
                KarmaRun.Level < RequiredKarma ||
                !KarmaRun.IsFinalBoss(body) ||
                BrotherKarmaUtils.IsBrother(body))
            {
                return;
            }

            // Mithrix's own armor controller supplies the icon and the application effect.
            GameObject brotherBody = BodyCatalog.FindBodyPrefab("BrotherBody");
            BrotherSuperArmorController reference = brotherBody
                ? brotherBody.GetComponent<BrotherSuperArmorController>()
                : null;

            // The icon is copied only while the buff has none, so the first qualifying boss sets
            // it and it is kept afterwards. Without the Mithrix prefab or its buff, the icon stays
            // empty.
            if (!shellBuff.iconSprite && reference && reference.buffToApply)
            {
                shellBuff.iconSprite = reference.buffToApply.iconSprite;
            }

            BrotherSuperArmorController shell = body.gameObject.AddComponent<BrotherSuperArmorController>();
            shell.healthThreshold = HealthThreshold;
            shell.buffToApply = shellBuff;
            shell.buffDuration = Duration;
            shell.requiredKarma = RequiredKarma;
            // With no reference controller, the shell still applies its buff but has no
            // application effect prefab.
            shell.applicationEffectPrefab = reference ? reference.applicationEffectPrefab : null;
        }

        // Shows a temporary overlay on the boss's model for the shell's duration.
        private static void ShowOverlay(CharacterBody body)
        {
            Transform modelTransform = body.modelLocator ? body.modelLocator.modelTransform : null;
            CharacterModel model = modelTransform ? modelTransform.GetComponent<CharacterModel>() : null;
            // Without a model or the shared shield overlay material, no overlay is shown, and the
            // damage reduction is unaffected.
            if (!model || !CharacterModel.shieldBoosterOverlay)
            {
                return;
            }

            TemporaryOverlayInstance overlay = TemporaryOverlayManager.AddOverlay(body.gameObject);
            overlay.duration = Duration;
            overlay.animateShaderAlpha = true;
            overlay.alphaCurve = OverlayAlpha;
            // With a duration of 5 seconds, the alpha curve keeps half strength for 4 seconds and
            // fades over the last one, after which the overlay removes itself.
            overlay.destroyComponentOnEnd = true;
            overlay.originalMaterial = CharacterModel.shieldBoosterOverlay;
            overlay.AddToCharacterModel(model);
        }

        // Holds at half strength, then fades out over the last fifth of the shell.
        private static readonly AnimationCurve OverlayAlpha = new AnimationCurve(new[]
        {
            new Keyframe(0f, 0.5f),
            new Keyframe(0.8f, 0.5f),
            new Keyframe(1f, 0f)
        });
    }
}
