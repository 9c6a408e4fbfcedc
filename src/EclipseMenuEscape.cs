/*
 * Lets Escape leave the Eclipse run screen: each screen's Awake attaches one EclipseMenuEscape,
 * which finds the back button in Start and clicks it from Update.
 */
using RoR2.UI;
using UnityEngine;
using UnityEngine.UI;

namespace KarmaClimb
{
    internal class EclipseMenuEscape : MonoBehaviour
    {
        // Nothing else in the chooser answers Escape, so leaving it costs a trip to the mouse.

        internal static void Init()
        {
            On.RoR2.UI.EclipseRunScreenController.Awake += (orig, self) =>
            {
                orig(self);

                // Checked so a second Awake on the same object doesn't add a second component and
                // click twice.
                if (!self.GetComponent<EclipseMenuEscape>())
                    self.gameObject.AddComponent<EclipseMenuEscape>();
            };
        }

        private Button backButton;

        private void Start()
        {
            Transform button = transform.Find("Main Panel/BackButton");
            // Falls back to the first child Button, inactive ones included, whose name contains
            // "BackButton".
            if (!button)
                foreach (Button candidate in GetComponentsInChildren<Button>(true))
                    if (candidate.name.Contains("BackButton"))
                    {
                        button = candidate.transform;
                        break;
                    }

            if (!button)
            {
                Log.Warning("No Back button in the Eclipse menu; Escape will not leave it.");
                return;
            }

            backButton = button.GetComponent<Button>();
        }

        private void Update()
        {
            if (!backButton || !Input.GetKeyDown(KeyCode.Escape))
                return;

            // A non-interactable button is left alone, just as a mouse click would be.
            if (backButton.interactable)
                backButton.onClick.Invoke();
        }
    }
}
