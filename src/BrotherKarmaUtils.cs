using RoR2;

namespace KarmaClimb
{
    internal static class BrotherKarmaUtils
    {
        /// <summary>
        /// True for Mithrix's bodies in every phase, whose names all start with Brother.
        /// </summary>
        internal static bool IsBrother(CharacterBody body)
        {
            return body && body.name.StartsWith("Brother");
        }
    }
}
