/*
 * Adds medal cells for Eclipse 9-16 to the Eclipse selection screen by hooking its controller.
 * When the controller wakes, the vanilla cells are scanned and the highest one is cloned once per
 * added level into a new row. Each clone then gets its level and three sprites. Whenever the
 * displayed survivor changes, every medal cell outside the Karma badge row is refreshed, so
 * vanilla and added medals both show that survivor's progress.
 */
using RoR2.UI;
using UnityEngine;
using UnityEngine.UI;

namespace KarmaClimb
{
    // Adds medals for Eclipse levels 9-16 to the vanilla Eclipse selection screen.
    //
    // Each added medal is a clone of the highest vanilla medal cell, retuned to its level and given its
    // own art. The clones sit in a second row placed directly after the vanilla row.
    internal static class EclipseMenuMedals
    {
        internal static void Init()
        {
            On.RoR2.UI.EclipseRunScreenController.Awake += (orig, self) =>
            {
                // orig runs first so that the vanilla medal cells exist before they are scanned
                // and cloned.
                orig(self);
                AddMedals(self);
            };
            On.RoR2.UI.EclipseRunScreenController.UpdateDisplayedSurvivor += (orig, self) =>
            {
                // Refreshing after orig means the cells read the survivor that the vanilla code
                // has just selected.
                orig(self);
                RefreshAll(self);
            };
        }

        // Re-syncs every medal cell against the newly chosen survivor, except the cells in the Karma
        // badge row.
        private static void RefreshAll(EclipseRunScreenController controller)
        {
            // Passing true includes inactive cells, so medals in hidden parts of the screen are
            // refreshed too.
            EclipseDifficultyMedalDisplay[] cells = controller.GetComponentsInChildren<EclipseDifficultyMedalDisplay>(true);
            foreach (EclipseDifficultyMedalDisplay cell in cells)
            {
                Transform parent = cell.transform.parent;
                bool badgeRow = parent && parent.name == EclipseMenuKarmaPanel.BadgeRowName;
                if (!badgeRow)
                {
                    cell.Refresh();
                }
            }
        }

        private static void AddMedals(EclipseRunScreenController controller)
        {
            // Clone from the highest vanilla cell present so we take its row layout too.
            EclipseDifficultyMedalDisplay template = null;
            foreach (EclipseDifficultyMedalDisplay cell in controller.GetComponentsInChildren<EclipseDifficultyMedalDisplay>(true))
            {
                // Any cell above level 8 can only be a clone made below, so finding one means this
                // controller is already extended and a second pass would duplicate the row.
                if (cell.eclipseLevel > KarmaClimbLadder.VanillaMaxLevel)
                {
                    return; // Already patched.
                }
                // With vanilla cells for levels 1-8, the template ends as the level 8 cell,
                // whatever order the search returns them in.
                if (!template || cell.eclipseLevel > template.eclipseLevel)
                {
                    template = cell;
                }
            }
            if (!template)
            {
                Log.Warning("Eclipse menu has no medal displays; levels 9-16 will have no medals.");
                return;
            }

            Transform secondRow = CreateSecondRow(template.transform.parent);

            int created = 0;
            for (int level = KarmaClimbLadder.VanillaMaxLevel + 1; level <= KarmaClimbLadder.MaxLevel; level++)
            {
                Sprite active = KarmaClimbMedalArt.Active(level);
                Sprite inactive = KarmaClimbMedalArt.Inactive(level);
                Sprite complete = KarmaClimbMedalArt.Complete(level);
                // A level gets a cell only when all three sprites loaded, so a skipped level
                // leaves the row with fewer medals.
                if (!active || !inactive || !complete)
                {
                    Log.Warning($"Missing medal art for Eclipse {level}; skipping its medal.");
                    continue;
                }

                // The clone keeps every template setting not overwritten below, and it is parented
                // to the new row instead of the vanilla one.
                GameObject cell = Object.Instantiate(template.gameObject, secondRow);
                cell.name = $"KarmaClimbMedal{level}";
                EclipseDifficultyMedalDisplay display = cell.GetComponent<EclipseDifficultyMedalDisplay>();
                display.eclipseLevel = level;
                // The unearned, incomplete and complete states map to the Inactive, Active and
                // Complete art.
                display.unearnedSprite = inactive;
                display.incompleteSprite = active;
                display.completeSprite = complete;

                if (display.iconImage)
                {
                    // White leaves the sprite untinted, so a tint carried over from the template
                    // does not recolour the new art.
                    display.iconImage.color = Color.white;
                }

                created++;
            }

            Log.Info($"Added {created} Eclipse medals to the menu (levels {KarmaClimbLadder.VanillaMaxLevel + 1}-{KarmaClimbLadder.MaxLevel}).");
        }

        // Adds a row directly after the vanilla one, with the same layout settings.
        private static Transform CreateSecondRow(Transform vanillaRow)
        {
            GameObject row = new GameObject("KarmaClimbMedalRow", typeof(RectTransform));
            row.transform.SetParent(vanillaRow.parent, false);
            // The index one past the vanilla row puts the new row right after it in the parent's
            // order.
            row.transform.SetSiblingIndex(vanillaRow.GetSiblingIndex() + 1);

            HorizontalLayoutGroup template = vanillaRow.GetComponent<HorizontalLayoutGroup>();
            HorizontalLayoutGroup layout = row.AddComponent<HorizontalLayoutGroup>();
            // If the vanilla row has no horizontal layout group, the new row keeps the component's
            // default settings.
            if (template)
            {
                layout.padding = template.padding;
                layout.spacing = template.spacing;
                layout.childAlignment = template.childAlignment;
                layout.childControlWidth = template.childControlWidth;
                layout.childControlHeight = template.childControlHeight;
                layout.childForceExpandWidth = template.childForceExpandWidth;
                layout.childForceExpandHeight = template.childForceExpandHeight;
                layout.childScaleWidth = template.childScaleWidth;
                layout.childScaleHeight = template.childScaleHeight;
                layout.reverseArrangement = template.reverseArrangement;
            }

            return row.transform;
        }
    }
}
