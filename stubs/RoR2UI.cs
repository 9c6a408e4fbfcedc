// Stand-in for the game's RoR2.UI types that the mod calls: the Eclipse screen's controller, its
// medal cells, its text controllers and tooltips.
using HostStandIn;
using UnityEngine;
using UnityEngine.UI;

namespace RoR2.UI
{
    public class LanguageTextMeshController : MonoBehaviour
    {
        public string token;
    }

    public class TooltipProvider : MonoBehaviour
    {
        public string titleToken, bodyToken;
        public Color titleColor;
    }

    public class EclipseRunScreenController : MonoBehaviour
    {
        public LanguageTextMeshController eclipseDifficultyName, eclipseDifficultyDescription;

        private void Awake() => On.RoR2.UI.EclipseRunScreenController.Wrap(new On.RoR2.UI.EclipseRunScreenController.orig_Awake(self => { }))(this);

        public void UpdateDisplayedSurvivor() => On.RoR2.UI.EclipseRunScreenController.Wrap(new On.RoR2.UI.EclipseRunScreenController.orig_UpdateDisplayedSurvivor(self => { }))(this);
    }

    public class EclipseDifficultyMedalDisplay : MonoBehaviour
    {
        public int eclipseLevel;
        public Sprite unearnedSprite, incompleteSprite, completeSprite;
        public Image iconImage;

        // Complete below the displayed survivor's highest unlocked level, incomplete at it, unearned above.
        public void Refresh()
        {
            int highest = Game.HighestEclipseLevel(Game.DisplayedSurvivor);
            iconImage.sprite = eclipseLevel < highest ? completeSprite : eclipseLevel == highest ? incompleteSprite : unearnedSprite;
        }
    }
}
