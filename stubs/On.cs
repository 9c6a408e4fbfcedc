// Stand-in for MMHOOK's On.* events: a hooked game method runs its hooks, the one added last
// outermost, each handed the next as orig, with the game's own body innermost.
using System;
using System.Linq;
using System.Linq.Expressions;

namespace On
{
    internal static class HookChain
    {
        /// <summary>
        /// The chain is rebuilt from the event's current handlers on every call, so added or
        /// removed hooks take effect on the next call; unlike MonoMod, which patches the method
        /// itself, a hook here runs only where stub code calls through Wrap.
        /// </summary>
        internal static TOrig Build<TOrig>(Delegate hooks, TOrig body) where TOrig : Delegate
        {
            if (hooks == null)
                return body;
            foreach (Delegate hook in hooks.GetInvocationList())
            {
                ParameterExpression[] args = typeof(TOrig).GetMethod("Invoke").GetParameters()
                    .Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
                Expression[] call = new Expression[] { Expression.Constant(body, typeof(TOrig)) }.Concat(args).ToArray();
                body = Expression.Lambda<TOrig>(Expression.Invoke(Expression.Constant(hook), call), args).Compile();
            }
            return body;
        }
    }
}

namespace On.RoR2
{
    using global::RoR2;

    /// <summary>
    /// MMHOOK generates such an event for every method of the game's types, but this stub has only
    /// the few declared in each class.
    /// </summary>
    public static class EclipseRun
    {
        public delegate DifficultyIndex orig_GetEclipseDifficultyIndex(int eclipseLevel);
        public delegate DifficultyIndex hook_GetEclipseDifficultyIndex(orig_GetEclipseDifficultyIndex orig, int eclipseLevel);
        public static event hook_GetEclipseDifficultyIndex GetEclipseDifficultyIndex;
        internal static orig_GetEclipseDifficultyIndex Wrap(orig_GetEclipseDifficultyIndex body) => HookChain.Build(GetEclipseDifficultyIndex, body);

        public delegate int orig_GetEclipseLevelFromRuleBook(RuleBook ruleBook);
        public delegate int hook_GetEclipseLevelFromRuleBook(orig_GetEclipseLevelFromRuleBook orig, RuleBook ruleBook);
        public static event hook_GetEclipseLevelFromRuleBook GetEclipseLevelFromRuleBook;
        internal static orig_GetEclipseLevelFromRuleBook Wrap(orig_GetEclipseLevelFromRuleBook body) => HookChain.Build(GetEclipseLevelFromRuleBook, body);

        public delegate void orig_OverrideRuleChoices(global::RoR2.EclipseRun self, RuleChoiceMask mustInclude, RuleChoiceMask mustExclude, ulong runSeed);
        public delegate void hook_OverrideRuleChoices(orig_OverrideRuleChoices orig, global::RoR2.EclipseRun self, RuleChoiceMask mustInclude, RuleChoiceMask mustExclude, ulong runSeed);
        public static event hook_OverrideRuleChoices OverrideRuleChoices;
        internal static orig_OverrideRuleChoices Wrap(orig_OverrideRuleChoices body) => HookChain.Build(OverrideRuleChoices, body);
    }

    public static class RuleCatalog
    {
        public delegate RuleChoiceDef orig_FindChoiceDef(string globalName);
        public delegate RuleChoiceDef hook_FindChoiceDef(orig_FindChoiceDef orig, string globalName);
        public static event hook_FindChoiceDef FindChoiceDef;
        internal static orig_FindChoiceDef Wrap(orig_FindChoiceDef body) => HookChain.Build(FindChoiceDef, body);
    }

    public static class KarmaManager
    {
        public delegate void orig_ModifyKarma(global::RoR2.KarmaManager self, int amount);
        public delegate void hook_ModifyKarma(orig_ModifyKarma orig, global::RoR2.KarmaManager self, int amount);
        public static event hook_ModifyKarma ModifyKarma;
        internal static orig_ModifyKarma Wrap(orig_ModifyKarma body) => HookChain.Build(ModifyKarma, body);
    }

    public static class UnlockableCatalog
    {
        public delegate void orig_SetUnlockableDefs(UnlockableDef[] unlockableDefs);
        public delegate void hook_SetUnlockableDefs(orig_SetUnlockableDefs orig, UnlockableDef[] unlockableDefs);
        public static event hook_SetUnlockableDefs SetUnlockableDefs;
        internal static orig_SetUnlockableDefs Wrap(orig_SetUnlockableDefs body) => HookChain.Build(SetUnlockableDefs, body);
    }

    public static class HealthComponent
    {
        public delegate void orig_TakeDamageProcess(global::RoR2.HealthComponent self, DamageInfo damageInfo);
        public delegate void hook_TakeDamageProcess(orig_TakeDamageProcess orig, global::RoR2.HealthComponent self, DamageInfo damageInfo);
        public static event hook_TakeDamageProcess TakeDamageProcess;
        internal static orig_TakeDamageProcess Wrap(orig_TakeDamageProcess body) => HookChain.Build(TakeDamageProcess, body);
    }

    public static class CharacterBody
    {
        public delegate void orig_OnBuffFirstStackGained(global::RoR2.CharacterBody self, BuffDef buffDef);
        public delegate void hook_OnBuffFirstStackGained(orig_OnBuffFirstStackGained orig, global::RoR2.CharacterBody self, BuffDef buffDef);
        public static event hook_OnBuffFirstStackGained OnBuffFirstStackGained;
        internal static orig_OnBuffFirstStackGained Wrap(orig_OnBuffFirstStackGained body) => HookChain.Build(OnBuffFirstStackGained, body);
    }

    public static class CombatDirector
    {
        public delegate void orig_Awake(global::RoR2.CombatDirector self);
        public delegate void hook_Awake(orig_Awake orig, global::RoR2.CombatDirector self);
        public static event hook_Awake Awake;
        internal static orig_Awake Wrap(orig_Awake body) => HookChain.Build(Awake, body);
    }

    public static class TeleporterInteraction
    {
        public delegate void orig_Start(global::RoR2.TeleporterInteraction self);
        public delegate void hook_Start(orig_Start orig, global::RoR2.TeleporterInteraction self);
        public static event hook_Start Start;
        internal static orig_Start Wrap(orig_Start body) => HookChain.Build(Start, body);
    }
}

namespace On.RoR2.UI
{
    public static class EclipseRunScreenController
    {
        public delegate void orig_Awake(global::RoR2.UI.EclipseRunScreenController self);
        public delegate void hook_Awake(orig_Awake orig, global::RoR2.UI.EclipseRunScreenController self);
        public static event hook_Awake Awake;
        internal static orig_Awake Wrap(orig_Awake body) => HookChain.Build(Awake, body);

        public delegate void orig_UpdateDisplayedSurvivor(global::RoR2.UI.EclipseRunScreenController self);
        public delegate void hook_UpdateDisplayedSurvivor(orig_UpdateDisplayedSurvivor orig, global::RoR2.UI.EclipseRunScreenController self);
        public static event hook_UpdateDisplayedSurvivor UpdateDisplayedSurvivor;
        internal static orig_UpdateDisplayedSurvivor Wrap(orig_UpdateDisplayedSurvivor body) => HookChain.Build(UpdateDisplayedSurvivor, body);
    }
}
