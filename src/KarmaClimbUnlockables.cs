/*
 * Adds Eclipse 9-16 unlockables for every survivor by wrapping the catalog's definition setup.
 * Before the catalog stores its definitions, Append finds each survivor's Eclipse 8 unlockable and
 * clones it once per added level with a new name and name token. The catalog then receives the
 * vanilla array followed by the clones.
 */
using System.Collections.Generic;
using System.Linq;
using RoR2;
using UnityEngine;

namespace KarmaClimb
{
    // Gives Eclipse 9-16 their own unlockables, one per survivor, cloned from that survivor's Eclipse 8
    // unlockable.
    //
    // Intercepts RoR2.UnlockableCatalog.SetUnlockableDefs. The new entries are appended after the
    // vanilla definitions, which are never reordered or replaced.
    internal static class KarmaClimbUnlockables
    {
        internal static void Init()
        {
            On.RoR2.UnlockableCatalog.SetUnlockableDefs += (orig, unlockableDefs) =>
            {
                // The catalog receives the extended array, so the added unlockables are registered
                // in the same pass as the vanilla ones.
                orig(Append(unlockableDefs));
            };
        }

        private static UnlockableDef[] Append(UnlockableDef[] vanillaDefs)
        {
            string vanillaSuffix = "." + KarmaClimbLadder.VanillaMaxLevel;

            Dictionary<string, UnlockableDef> vanillaByBaseName = new Dictionary<string, UnlockableDef>();
            foreach (UnlockableDef def in vanillaDefs)
            {
                if (def == null)
                {
                    continue;
                }
                string cached = def.cachedName;
                // Only names shaped Eclipse.S.8 pass, so Eclipse.S.1 to Eclipse.S.7 and every
                // other unlockable are ignored.
                if (string.IsNullOrEmpty(cached) || !cached.StartsWith("Eclipse.") || !cached.EndsWith(vanillaSuffix))
                {
                    continue;
                }
                // For Eclipse.S.8, this skips the 8 character prefix and drops the 2 character
                // suffix, leaving S. Dots inside a base name are kept, and a repeated base name
                // replaces the earlier entry.
                string baseName = cached.Substring("Eclipse.".Length, cached.Length - "Eclipse.".Length - vanillaSuffix.Length);
                vanillaByBaseName[baseName] = def;
            }

            if (vanillaByBaseName.Count == 0)
            {
                Log.Error("Found no vanilla Eclipse level-8 unlockables; levels 9-16 will be unreachable.");
                // Returning the input unchanged leaves the catalog with only the vanilla
                // definitions.
                return vanillaDefs;
            }

            List<UnlockableDef> added = new List<UnlockableDef>(vanillaByBaseName.Count * KarmaClimbLadder.AddedLevelCount);

            foreach (KeyValuePair<string, UnlockableDef> pair in vanillaByBaseName)
            {
                for (int level = KarmaClimbLadder.VanillaMaxLevel + 1; level <= KarmaClimbLadder.MaxLevel; level++)
                {
                    // Each clone copies the Eclipse 8 unlockable's other settings, so only the
                    // fields set below differ.
                    UnlockableDef def = Object.Instantiate(pair.Value);

                    // The object name is kept equal to cachedName.
                    def.cachedName = KarmaClimbLadder.UnlockableName(pair.Key, level);
                    def.name = def.cachedName;
                    def.nameToken = KarmaClimbLadder.UnlockableNameToken(level);

                    added.Add(def);
                }
            }

            Log.Info($"Added {added.Count} Eclipse unlockables across {vanillaByBaseName.Count} survivors (levels {KarmaClimbLadder.VanillaMaxLevel + 1}-{KarmaClimbLadder.MaxLevel}).");
            // Vanilla entries keep their order, followed by each survivor's levels 9 to 16 in
            // turn; for example, 10 survivors give 80 added entries.
            return vanillaDefs.Concat(added).ToArray();
        }
    }
}
