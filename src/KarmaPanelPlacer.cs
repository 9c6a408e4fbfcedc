using UnityEngine;

namespace KarmaClimb
{
    /// <summary>
    /// Every frame, puts the Karma box's top-left corner gap pixels below its anchor's bottom-left
    /// corner, so the box follows the paragraph as the layout moves it.
    /// </summary>
    internal class KarmaPanelPlacer : MonoBehaviour
    {
        public RectTransform anchor;
        public float gap;

        private readonly Vector3[] corners = new Vector3[4];

        private void LateUpdate()
        {
            if (!anchor)
                return;

            anchor.GetWorldCorners(corners);
            Vector3 target = corners[0] - new Vector3(0f, gap, 0f);

            RectTransform box = (RectTransform)transform;
            box.GetWorldCorners(corners);
            box.position += target - corners[1];
        }
    }
}
