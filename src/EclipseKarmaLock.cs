/*
 * Discards every Karma change while the current run is an Eclipse run; other runs change Karma as
 * usual.
 */
using RoR2;

namespace KarmaClimb
{
    internal static class EclipseKarmaLock
    {
        internal static void Init()
        {
            On.RoR2.KarmaManager.ModifyKarma += (orig, self, amount) =>
            {
                if (Run.instance is EclipseRun)
                    return;
                
                orig(self, amount);
            };
        }
    }
}
