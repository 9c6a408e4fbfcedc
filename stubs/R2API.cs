// Stand-in for the R2API modules that the mod calls: plugin GUIDs, NetworkCompatibility,
// DifficultyAPI, LanguageAPI, EliteAPI, RecalculateStatsAPI and ContentAddition.
using System;
using System.Collections.Generic;
using RoR2;

namespace R2API
{
    public static class R2API
    {
        public const string PluginGUID = "com.bepis.r2api";
    }

    public static class DifficultyAPI
    {
        public const string PluginGUID = "com.bepis.r2api.difficulty";
        internal static readonly Dictionary<DifficultyIndex, DifficultyDef> Added = new Dictionary<DifficultyIndex, DifficultyDef>();

        // Each def gets the next index above the game's own; the game's rule catalog offers them all.
        public static DifficultyIndex AddDifficulty(DifficultyDef difficultyDef, bool preferPositiveIndex, bool hidden)
        {
            // preferPositiveIndex and hidden are ignored in this stub, unlike R2API, which uses
            // them to choose the sign of the new index and whether the difficulty is offered in
            // the lobby.
            DifficultyIndex index = DifficultyIndex.Eclipse8 + 1 + Added.Count;
            Added[index] = difficultyDef;
            return index;
        }
    }

    public static class LanguageAPI
    {
        public const string PluginGUID = "com.bepis.r2api.language";
        // Read before the game's own strings.
        internal static readonly Dictionary<string, string> Strings = new Dictionary<string, string>();

        public static void Add(string key, string value) => Strings[key] = value;
    }

    public static class EliteAPI
    {
        public const string PluginGUID = "com.bepis.r2api.elites";

        public static int AddCustomEliteTier(CombatDirector.EliteTierDef eliteTierDef)
        {
            List<CombatDirector.EliteTierDef> tiers = new List<CombatDirector.EliteTierDef>(CombatDirector.eliteTiers) { eliteTierDef };
            CombatDirector.eliteTiers = tiers.ToArray();
            return tiers.Count - 1;
        }
    }

    public static class RecalculateStatsAPI
    {
        public const string PluginGUID = "com.bepis.r2api.recalculatestats";

        public class StatHookEventArgs
        {
            public float damageMultAdd, attackSpeedMultAdd, healthMultAdd;
        }

        public delegate void StatHookEventHandler(CharacterBody sender, StatHookEventArgs args);

        public static event StatHookEventHandler GetStatCoefficients;

        internal static StatHookEventArgs Collect(CharacterBody body)
        {
            StatHookEventArgs args = new StatHookEventArgs();
            GetStatCoefficients?.Invoke(body, args);
            return args;
        }
    }

    public static class ContentAddition
    {
        private static int buffCount;

        // A buff takes effect on bodies only once it is added here.
        public static bool AddBuffDef(BuffDef buffDef)
        {
            // This stub gives the buff its index at once, while R2API leaves the index to be
            // assigned later, when the game builds its buff catalog from the added content.
            if (buffDef.buffIndex != BuffIndex.None)
                return false;
            buffDef.buffIndex = (BuffIndex)buffCount++;
            return true;
        }
    }
}

namespace R2API.Utils
{
    public enum CompatibilityLevel { NoNeedForSync, EveryoneMustHaveMod }
    public enum VersionStrictness { DifferentModVersionsAreOk, EveryoneNeedSameModVersion }

    [AttributeUsage(AttributeTargets.Class)]
    public class NetworkCompatibility : Attribute
    {
        public CompatibilityLevel CompatibilityLevel { get; }
        public VersionStrictness VersionStrictness { get; }
        public NetworkCompatibility(CompatibilityLevel compatibility, VersionStrictness versionStrictness)
        {
            CompatibilityLevel = compatibility;
            VersionStrictness = versionStrictness;
        }
    }
}
