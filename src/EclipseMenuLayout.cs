using RoR2;
using RoR2.UI;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace KarmaClimb
{
    internal static class EclipseMenuLayout
    {
        // Extra width given to the right panel.
        private static float extraWidth;

        /// <summary>
        /// A width of zero or less leaves the right panel's width untouched; the height changes
        /// still apply.
        /// </summary>
        internal static void Init(float rightPanelExtraWidth)
        {
            extraWidth = rightPanelExtraWidth;

            On.RoR2.UI.EclipseRunScreenController.Awake += (orig, self) =>
            {
                orig(self);
                Apply(self);
            };
        }

        private static void Apply(EclipseRunScreenController controller)
        {
            Widen(controller);
            FreeHeights(controller);
        }

        private static void Widen(EclipseRunScreenController controller)
        {
            if (extraWidth <= 0f)
                return;

            Transform panel = controller.transform.Find("Main Panel/RightPanel");
            if (!panel)
            {
                Log.Warning("No 'Main Panel/RightPanel'; leaving the Eclipse menu width alone.");
                return;
            }

            RectTransform rect = panel.GetComponent<RectTransform>();
            if (!rect)
                return;

            Vector2 size = rect.sizeDelta;
            size.x += extraWidth;
            rect.sizeDelta = size;

            // Keep the right edge in place so the panel grows leftwards.
            Vector2 position = rect.anchoredPosition;
            // Moving left by the fraction of the growth that lies right of the pivot keeps the
            // right edge fixed; with pivot x of 0.5 and 100 extra width, the panel shifts 50 left.
            position.x -= (1f - rect.pivot.x) * extraWidth;
            rect.anchoredPosition = position;

            Log.Debug($"Widened the Eclipse right panel by {extraWidth}.");
        }

        private static void FreeHeights(EclipseRunScreenController controller)
        {
            // Free the description text's fixed height.
            LanguageTextMeshController description = controller.eclipseDifficultyDescription;
            if (!description)
                return;

            Release(description.GetComponent<LayoutElement>());

            // Its parent block is freed the same way, and any fitter on it removed.
            Transform block = description.transform.parent;
            Transform rightPanel = controller.transform.Find("Main Panel/RightPanel");
            if (block)
            {
                Release(block.GetComponent<LayoutElement>());
                SizeToChildren(block.GetComponent<VerticalLayoutGroup>());

                ContentSizeFitter textFitter = block.GetComponent<ContentSizeFitter>();
                if (textFitter)
                    Object.Destroy(textFitter);
            }

            if (!rightPanel)
                return;

            // Every child keeps its own vertical preferred height; only the border and blur panel,
            // which track their parent instead of driving it, are left where they are.
            foreach (Transform child in rightPanel)
            {
                // Matched by substring, so any child whose name contains Border or Blur is
                // skipped.
                if (child.name.Contains("Border") || child.name.Contains("Blur"))
                    continue;

                Release(child.GetComponent<LayoutElement>());
                SizeToChildren(child.GetComponent<VerticalLayoutGroup>());
            }

            VerticalLayoutGroup rightLayout = rightPanel.GetComponent<VerticalLayoutGroup>();
            SizeToChildren(rightLayout);

            if (rightLayout)
            {
                // Once heights are freed, children are also stretched to the panel's width,
                // including the width it gained.
                rightLayout.childControlWidth = true;
                rightLayout.childForceExpandWidth = true;
            }

            // Keep the right panel's top edge where it is while it grows.
            PinTopEdge(rightPanel as RectTransform);

            // The fitter is added or reset last, after the pivot is pinned, so growth happens
            // downward only.
            ContentSizeFitter fitter = rightPanel.GetComponent<ContentSizeFitter>();
            if (!fitter)
                fitter = rightPanel.gameObject.AddComponent<ContentSizeFitter>();
            fitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
            fitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
        }

        // A ContentSizeFitter grows the panel about its pivot, so a centred pivot pushes the top
        // edge up by half of every pixel gained. The pivot is moved to the top edge without
        // moving anything else.
        private static void PinTopEdge(RectTransform rect)
        {
            if (!rect || Mathf.Approximately(rect.pivot.y, 1f))
                return;

            Vector3[] corners = new Vector3[4];
            rect.GetWorldCorners(corners);
            float top = corners[1].y; // 0 bottom-left, 1 top-left, 2 top-right, 3 bottom-right

            // Changing the pivot moves the rect, so the top edge is measured before and after and
            // the position corrected by the difference.
            rect.pivot = new Vector2(rect.pivot.x, 1f);

            rect.GetWorldCorners(corners);
            rect.position += new Vector3(0f, top - corners[1].y, 0f);
        }

        // Let the group size its children by their preferred heights.
        private static void SizeToChildren(VerticalLayoutGroup layout)
        {
            if (!layout)
                return;

            layout.childControlHeight = true;
            layout.childForceExpandHeight = false;
        }

        private static void Release(LayoutElement layoutElement)
        {
            if (!layoutElement)
                return;

            // A value of -1 clears each fixed height, so the layout uses the content's preferred
            // height instead.
            layoutElement.preferredHeight = -1f;
            layoutElement.minHeight = -1f;
            layoutElement.flexibleHeight = -1f;
        }
    }
}
