/*
 * When enabled at Init, hooks the Eclipse run screen's Awake and logs that screen's transform tree
 * once per process as one indented text block. Each line gives an object's name and its rounded
 * rect size if it is a RectTransform. It also gives any LayoutElement's height settings and the
 * type names of the object's components. Append recurses depth-first, so children follow their
 * parent's line.
 */
using System.Text;
using RoR2.UI;
using UnityEngine;
using UnityEngine.UI;

namespace KarmaClimb
{
    internal static class EclipseMenuDump
    {
        // A full dump of every object in the menu (names, rect, layout element and
        // component list), logged once on opening.
        private static bool enabled;
        private static bool logged;

        internal static void Init(bool logHierarchy)
        {
            enabled = logHierarchy;

            // With the flag off no hook is installed, so Dump never runs.
            if (!enabled)
                return;

            On.RoR2.UI.EclipseRunScreenController.Awake += (orig, self) =>
            {
                orig(self);
                Dump(self);
            };
        }

        private static void Dump(EclipseRunScreenController controller)
        {
            // logged is never reset, so only the first screen woken after Init is dumped and later
            // Awakes return here.
            if (logged)
                return;
            logged = true;

            StringBuilder sb = new StringBuilder();
            sb.Append("Eclipse menu hierarchy:\n");
            Append(sb, controller.transform, 0);
            Log.Info(sb.ToString());
        }

        private static void Append(StringBuilder sb, Transform transform, int depth)
        {
            // Indents two spaces per level, e.g. depth 2 gives four spaces before "- ".
            sb.Append(' ', depth * 2).Append("- ").Append(transform.name);

            if (transform is RectTransform rect)
                sb.Append("  rect=").Append(Mathf.Round(rect.rect.width)).Append('x').Append(Mathf.Round(rect.rect.height));

            LayoutElement layoutElement = transform.GetComponent<LayoutElement>();
            if (layoutElement)
                sb.Append("  LE(min=").Append(layoutElement.minHeight)
                  .Append(",pref=").Append(layoutElement.preferredHeight)
                  .Append(",flex=").Append(layoutElement.flexibleHeight)
                  .Append(",ignore=").Append(layoutElement.ignoreLayout)
                  .Append(')');

            Component[] components = transform.GetComponents<Component>();
            if (components.Length > 0)
            {
                sb.Append("  [");
                for (int i = 0; i < components.Length; i++)
                {
                    if (i > 0)
                        sb.Append(", ");
                    // A destroyed component tests false under Unity's object bool conversion and
                    // is written as "null".
                    sb.Append(components[i] ? components[i].GetType().Name : "null");
                }
                sb.Append(']');
            }

            sb.Append('\n');

            for (int i = 0; i < transform.childCount; i++)
                Append(sb, transform.GetChild(i), depth + 1);
        }
    }
}
