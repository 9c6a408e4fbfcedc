/*
 * Builds a Karma box in the Eclipse run screen's left column when the screen wakes, unless the
 * column already holds one. The box borrows the right panel's backdrop and padding. It stacks a
 * heading, a row of badges and a hint, and sizes its height to them. The texts are clones of the
 * screen's difficulty name and description with Karma tokens. The badges are clones of a medal
 * display with its driver removed, given Karma rule sprites and tooltips. A KarmaPanelPlacer,
 * given the paragraph and gap, is added last. If the column, its description or any medal is
 * missing, nothing is built.
 */
using RoR2;
using RoR2.UI;
using UnityEngine;
using UnityEngine.UI;

namespace KarmaClimb
{
    internal static class EclipseMenuKarmaPanel
    {
        // A box placed below the description paragraph of the Eclipse chooser's left column:
        //
        //   Karma heading
        //   eight badges          <- one per Karma level, each with a tooltip
        //   hint
        //
        // 'GenericMenuButtonPanel/Description' is the anchor the box is placed against.

        internal const string PanelName = "KarmaClimbKarmaPanel";
        internal const string BadgeRowName = "KarmaBadgeRow";

        // Space between the paragraph and the box; KarmaPanelPlacer applies it.
        private const float GapBelowParagraph = 32f;
        private const float BadgeSpacing = 6f;

        internal static void Init()
        {
            On.RoR2.UI.EclipseRunScreenController.Awake += (orig, self) =>
            {
                orig(self);
                Build(self);
            };
        }

        private static void Build(EclipseRunScreenController controller)
        {
            Transform panel = controller.transform.Find("Main Panel/GenericMenuButtonPanel");
            // The as cast yields null when Description has no RectTransform, and the check below
            // then treats it as missing.
            RectTransform paragraph = panel ? panel.Find("Description") as RectTransform : null;

            // Inactive children are included, so a hidden medal still serves as the template.
            EclipseDifficultyMedalDisplay medalTemplate = controller.GetComponentInChildren<EclipseDifficultyMedalDisplay>(true);
            if (!panel || !paragraph || !medalTemplate)
            {
                Log.Warning("Eclipse menu is missing the left column, its description or a medal; skipping the Karma box.");
                return;
            }

            // Stops a second Awake on the same screen from adding a second box.
            if (panel.Find(PanelName))
                return; // already built
            
            GameObject box = new GameObject(PanelName, typeof(RectTransform));
            box.transform.SetParent(panel, false);

            RectTransform boxRect = (RectTransform)box.transform;
            // With centre anchors and a top-left pivot, anchoredPosition places the box's top-left
            // corner relative to the column's centre. Width copies the paragraph, and height
            // starts at 0 until the fitter below sets it.
            boxRect.anchorMin = new Vector2(0.5f, 0.5f);
            boxRect.anchorMax = new Vector2(0.5f, 0.5f);
            boxRect.pivot = new Vector2(0f, 1f);
            boxRect.sizeDelta = new Vector2(paragraph.rect.width, 0f);

            Transform rightPanel = controller.transform.Find("Main Panel/RightPanel");
            CopyBackdrop(rightPanel, box);

            VerticalLayoutGroup layout = box.AddComponent<VerticalLayoutGroup>();
            // Padding and spacing follow the right panel's group so the two boxes match; without
            // one the box uses 16 on each side and 8 between children.
            VerticalLayoutGroup source = rightPanel ? rightPanel.GetComponent<VerticalLayoutGroup>() : null;
            // A new RectOffset is built because RectOffset is a reference type; sharing
            // source.padding would tie the two groups' padding together.
            layout.padding = source ? new RectOffset(source.padding.left, source.padding.right, source.padding.top, source.padding.bottom)
                                    : new RectOffset(16, 16, 16, 16);
            layout.spacing = source ? source.spacing : 8f;
            // Children take the full inner width but only their preferred heights, which the
            // fitter sums into the box's height.
            layout.childControlWidth = true;
            layout.childControlHeight = true;
            layout.childForceExpandWidth = true;
            layout.childForceExpandHeight = false;

            ContentSizeFitter fitter = box.AddComponent<ContentSizeFitter>();
            fitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
            fitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;

            // Sibling order sets the stacking: heading, badges, hint. The backdrop copies added
            // earlier are children too but ignore layout.
            AddText(controller.eclipseDifficultyName, box.transform, "KarmaHeading", KarmaDescriptions.HeadingToken);
            AddBadgeRow(box.transform, medalTemplate);
            AddText(controller.eclipseDifficultyDescription, box.transform, "KarmaHint", KarmaDescriptions.HintToken, true);

            KarmaPanelPlacer placer = box.AddComponent<KarmaPanelPlacer>();
            placer.anchor = paragraph;
            placer.gap = GapBelowParagraph;

            Log.Info("Built the Karma box in the Eclipse menu's left column.");
        }

        // Only RightPanel's backdrop is copied: its image and the 'BlurPanel'/'BorderImage'
        // objects, stretched behind the box and kept out of its layout.
        private static void CopyBackdrop(Transform rightPanel, GameObject panel)
        {
            if (!rightPanel)
                return;

            // Sprite, slicing type, tint, material and pixels-per-unit multiplier are copied, so
            // the box's background renders like the panel's own.
            Image background = rightPanel.GetComponent<Image>();
            if (background)
            {
                Image image = panel.AddComponent<Image>();
                image.sprite = background.sprite;
                image.type = background.type;
                image.color = background.color;
                image.material = background.material;
                image.pixelsPerUnitMultiplier = background.pixelsPerUnitMultiplier;
                // The background takes no pointer events; only the badges are made hoverable.
                image.raycastTarget = false;
            }

            foreach (string name in new[] { "BlurPanel", "BorderImage" })
            {
                Transform source = rightPanel.Find(name);
                if (!source)
                    continue;

                // Instantiate copies the object with its children under the box; the name is reset
                // because Unity appends "(Clone)".
                GameObject copy = Object.Instantiate(source.gameObject, panel.transform);
                copy.name = name;

                RectTransform rect = (RectTransform)copy.transform;
                // 0–1 anchors with zero offsets stretch the copy exactly over the box, so it
                // follows the height the fitter gives.
                rect.anchorMin = Vector2.zero;
                rect.anchorMax = Vector2.one;
                rect.offsetMin = Vector2.zero;
                rect.offsetMax = Vector2.zero;

                LayoutElement layoutElement = copy.GetComponent<LayoutElement>();
                if (!layoutElement)
                    layoutElement = copy.AddComponent<LayoutElement>();
                // ignoreLayout keeps the copy out of the vertical group: it takes no slot and adds
                // nothing to the box's preferred height.
                layoutElement.ignoreLayout = true;
            }
        }

        private static LanguageTextMeshController AddText(LanguageTextMeshController template, Transform parent, string name, string token, bool sizeToText = false)
        {
            // Without a template the line is simply absent; Build ignores the return value.
            if (!template)
            {
                Log.Warning($"No text template for {name}; it will be missing from the Karma box.");
                return null;
            }

            // Instantiating the component clones its whole GameObject and returns the clone's
            // matching component.
            LanguageTextMeshController text = Object.Instantiate(template, parent);
            text.gameObject.name = name;
            text.token = token;

            if (sizeToText)
            {
                // Let the cloned text size itself to its own lines.
                foreach (LayoutElement element in text.GetComponents<LayoutElement>())
                {
                    // -1 leaves each LayoutElement value unset, so the text's own preferred height
                    // from its lines applies instead of the template's fixed one.
                    element.minHeight = -1f;
                    element.preferredHeight = -1f;
                    element.flexibleHeight = -1f;
                }
            }

            return text;
        }

        private static void AddBadgeRow(Transform parent, EclipseDifficultyMedalDisplay medalTemplate)
        {
            // The row's width is set by the box's vertical group; the badges keep their own size
            // because this group controls neither dimension.
            GameObject row = new GameObject(BadgeRowName, typeof(RectTransform));
            row.transform.SetParent(parent, false);

            HorizontalLayoutGroup layout = row.AddComponent<HorizontalLayoutGroup>();
            layout.childAlignment = TextAnchor.MiddleCenter;
            layout.childControlWidth = false;
            layout.childControlHeight = false;
            layout.childForceExpandWidth = false;
            layout.childForceExpandHeight = false;
            layout.spacing = BadgeSpacing;

            RectTransform medalRect = medalTemplate.GetComponent<RectTransform>();
            // Falls back to 64 when the template has no RectTransform or reports a height of 0 or
            // less.
            float height = medalRect && medalRect.rect.height > 0f ? medalRect.rect.height : 64f;

            // The layout element is what keeps the row as tall as a medal.
            LayoutElement rowLayout = row.AddComponent<LayoutElement>();
            rowLayout.minHeight = height;
            rowLayout.preferredHeight = height;

            // The badges are plain copies of the medal; its driver is removed.
            for (int level = 1; level <= KarmaClimbLadder.AddedLevelCount; level++)
            {
                // One badge per level from 1 to AddedLevelCount; with 8 this makes KarmaBadge1 to
                // KarmaBadge8, and level also picks the sprite and tooltip tokens.
                GameObject badge = Object.Instantiate(medalTemplate.gameObject, row.transform);
                badge.name = $"KarmaBadge{level}";
                // Activated because the template may be an inactive medal found with
                // includeInactive.
                badge.SetActive(true);

                EclipseDifficultyMedalDisplay driver = badge.GetComponent<EclipseDifficultyMedalDisplay>();
                if (driver)
                {
                    // Disabled first because Destroy only takes effect at the end of the frame, so
                    // the driver cannot update the badge before then.
                    driver.enabled = false;
                    Object.Destroy(driver);
                }

                Image image = badge.GetComponent<Image>();
                if (image)
                {
                    Sprite sprite = FindKarmaSprite(level);
                    if (sprite)
                        image.sprite = sprite;
                    // White leaves the sprite's own colours, whatever tint the medal had.
                    image.color = Color.white;
                    // The badge must receive hover for its tooltip.
                    image.raycastTarget = true;
                }

                TooltipProvider tooltip = badge.GetComponent<TooltipProvider>();
                if (!tooltip)
                    tooltip = badge.AddComponent<TooltipProvider>();

                // Title and body tokens come from the badge's level, with the title coloured by
                // the catalog's lunar coin colour.
                tooltip.titleToken = KarmaDescriptions.TitleToken(level);
                tooltip.titleColor = ColorCatalog.GetColor(ColorCatalog.ColorIndex.LunarCoin);
                tooltip.bodyToken = KarmaDescriptions.BodyToken(level);
            }
        }

        private static Sprite FindKarmaSprite(int karmaLevel)
        {
            // This lookup goes through the FindChoiceDef hook, so it is remapped only if it runs
            // while an Eclipse rule override is in progress.
            RuleChoiceDef choice = RuleCatalog.FindChoiceDef("Karma.InitialLevel." + karmaLevel);
            if (choice == null)
            {
                Log.Warning($"No Karma.InitialLevel.{karmaLevel} rule choice; the badge keeps the medal artwork.");
                return null;
            }

            return choice.sprite;
        }
    }
}
