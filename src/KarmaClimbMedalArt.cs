/*
 * Loads medal sprites on demand from PNG resources embedded in the assembly, named by level and
 * state, and caches each result by sprite name. Active, Inactive and Complete only build the name,
 * while Load does the lookup, decoding and caching. Callers share the cached sprite, so the same
 * Active art can serve both the difficulty icon and the menu medal.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace KarmaClimb
{
    // Per-Eclipse medal art for levels 9-16, loaded from PNG files embedded in the mod assembly and
    // cached by name.
    internal static class KarmaClimbMedalArt
    {
        /// <summary>
        /// Failed loads are stored as null too, so a missing or broken image is logged once and
        /// later calls return null without retrying.
        /// </summary>
        private static readonly Dictionary<string, Sprite> Cache = new Dictionary<string, Sprite>();

        internal static Sprite Active(int eclipseLevel) => Load($"texKarmaClimbMedal{eclipseLevel}Active");
        internal static Sprite Inactive(int eclipseLevel) => Load($"texKarmaClimbMedal{eclipseLevel}Inactive");

        internal static Sprite Complete(int eclipseLevel) => Load($"texKarmaClimbMedal{eclipseLevel}Complete");

        private static Sprite Load(string name)
        {
            if (Cache.TryGetValue(name, out Sprite cached))
            {
                return cached;
            }

            Sprite result = null;
            // For the Eclipse 10 active art, the resource is
            // KarmaClimb.Medals.texKarmaClimbMedal10Active.png.
            string resource = $"KarmaClimb.Medals.{name}.png";

            using (Stream stream = typeof(KarmaClimbMedalArt).Assembly.GetManifestResourceStream(resource))
            {
                if (stream == null)
                {
                    Log.Error($"Missing embedded medal art {resource}.");
                }
                else
                {
                    using (MemoryStream buffer = new MemoryStream())
                    {
                        stream.CopyTo(buffer);
                        // The 2 by 2 size is only a starting point, because LoadImage resizes the
                        // texture to the decoded image.
                        Texture2D texture = new Texture2D(2, 2, TextureFormat.RGBA32, false)
                        {
                            name = name,
                            wrapMode = TextureWrapMode.Clamp,
                            filterMode = FilterMode.Bilinear
                        };
                        if (texture.LoadImage(buffer.ToArray()))
                        {
                            // The sprite covers the whole decoded texture, with its pivot at the
                            // centre.
                            result = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                            result.name = name;
                        }
                        else
                        {
                            Log.Error($"Could not decode embedded medal art {resource}.");
                        }
                    }
                }
            }

            Cache[name] = result;
            return result;
        }
    }
}
