/*
 * Opens the Eclipse run screen through Game and checks the parts the plugin adds to it: a second
 * medal row for levels 9 to 16 that follows the chosen survivor, a karma box of eight badges with
 * tooltips, a right panel widened by the configured 100, Escape acting as the back button, and a
 * hierarchy log written once. Corner reads a RectTransform's world corners, so placements are
 * compared in world space rather than through parent-relative values.
 */
using System.Linq;
using System.Text.RegularExpressions;
using HostStandIn;
using RoR2;
using RoR2.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace KarmaClimb.Tests
{
    public class MenuTests
    {
        public MenuTests() => Host.Load();

        /// <summary>
        /// The index follows Unity's GetWorldCorners order: 0 bottom-left, 1 top-left, 2 top-right,
        /// 3 bottom-right.
        /// </summary>
        private static Vector3 Corner(Transform rect, int index)
        {
            Vector3[] corners = new Vector3[4];
            ((RectTransform)rect).GetWorldCorners(corners);
            return corners[index];
        }

        [Fact]
        public void Medals_9To16_ShowTheDisplayedSurvivorsProgress()
        {
            // Mage has level 10 unlocked, so 9 shows as completed, 10 as the one to play and 11
            // onward as locked, as the asserts below check.
            Game.Unlock("Mage", 10);
            EclipseRunScreenController screen = Game.OpenEclipseScreen();
            Transform row = screen.transform.Find("Main Panel/RightPanel/KarmaClimbMedalRow");
            // The new row must sit directly after the vanilla MedalRow among RightPanel's
            // children.
            Assert.Equal(screen.transform.Find("Main Panel/RightPanel/MedalRow").GetSiblingIndex() + 1, row.GetSiblingIndex());
            EclipseDifficultyMedalDisplay[] medals = row.GetComponentsInChildren<EclipseDifficultyMedalDisplay>(true);
            Assert.Equal(Enumerable.Range(9, 8), medals.Select(m => m.eclipseLevel));

            Game.ChooseSurvivor(screen, "Mage");
            Assert.Same(KarmaClimbMedalArt.Complete(9), medals[0].iconImage.sprite);
            Assert.Same(KarmaClimbMedalArt.Active(10), medals[1].iconImage.sprite);
            Assert.Same(KarmaClimbMedalArt.Inactive(11), medals[2].iconImage.sprite);

            // Huntress has nothing unlocked here, so even level 9 turns inactive, which shows the
            // row redraws for each chosen survivor.
            Game.ChooseSurvivor(screen, "Huntress");
            Assert.Same(KarmaClimbMedalArt.Inactive(9), medals[0].iconImage.sprite);
        }

        [Fact]
        public void KarmaBox_HasEightBadgesWithTooltips_PlacedUnderTheParagraph()
        {
            EclipseRunScreenController screen = Game.OpenEclipseScreen();
            Game.Step();
            Transform box = screen.transform.Find("Main Panel/GenericMenuButtonPanel/KarmaClimbKarmaPanel");
            Assert.Equal("KARMACLIMB_MENU_KARMA_HEADING", box.Find("KarmaHeading").GetComponent<LanguageTextMeshController>().token);
            Assert.Equal("KARMACLIMB_MENU_KARMA_HINT", box.Find("KarmaHint").GetComponent<LanguageTextMeshController>().token);

            Transform row = box.Find("KarmaBadgeRow");
            Assert.Equal(8, row.childCount);
            // Badges are plain images, not medal displays, so none of the row's eight children
            // counts as a medal.
            Assert.Empty(row.GetComponentsInChildren<EclipseDifficultyMedalDisplay>(true));
            for (int level = 1; level <= 8; level++)
            {
                Transform badge = row.GetChild(level - 1);
                TooltipProvider tooltip = badge.GetComponent<TooltipProvider>();
                Assert.Equal(KarmaDescriptions.TitleToken(level), tooltip.titleToken);
                Assert.Equal(KarmaDescriptions.BodyToken(level), tooltip.bodyToken);
                // Each badge reuses the very sprite of the karma rule choice for its level.
                Assert.Same(RuleCatalog.FindChoiceDef("Karma.InitialLevel." + level).sprite, badge.GetComponent<Image>().sprite);
            }

            Vector3 under = Corner(box.parent.Find("Description"), 0);
            // The box's top-left corner lies 32 units below the description's bottom-left at the
            // same x, so the box hangs under the paragraph.
            Assert.Equal(new[] { under.x, under.y - 32f }, new[] { Corner(box, 1).x, Corner(box, 1).y });
        }

        [Fact]
        public void Layout_WidensTheRightPanelByTheConfigWidth_KeepingItsRightAndTopEdges()
        {
            EclipseRunScreenController screen = Game.OpenEclipseScreen();
            RectTransform right = (RectTransform)screen.transform.Find("Main Panel/RightPanel");
            // 740 is the panel's base width of 640 plus the config's RightPanelExtraWidth of 100.
            Assert.Equal(740f, right.rect.width);
            // The top-right corner stays at (880, 400), so the extra width grows to the left.
            Assert.Equal(new[] { 880f, 400f }, new[] { Corner(right, 2).x, Corner(right, 2).y });
            // -1 is LayoutElement's unset value, leaving the description's height to the layout.
            Assert.Equal(-1f, screen.eclipseDifficultyDescription.GetComponent<LayoutElement>().preferredHeight);
            Assert.Equal(ContentSizeFitter.FitMode.PreferredSize, right.GetComponent<ContentSizeFitter>().verticalFit);
        }

        [Fact]
        public void Escape_ClicksBack_UnlessBackIsNotInteractable()
        {
            EclipseRunScreenController screen = Game.OpenEclipseScreen();
            Game.Step();
            screen.transform.Find("Main Panel/BackButton").GetComponent<Button>().interactable = false;
            Game.Step(0f, KeyCode.Escape);
            // The screen object still tests true, so Escape did nothing while Back could not be
            // clicked.
            Assert.True(screen);

            screen.transform.Find("Main Panel/BackButton").GetComponent<Button>().interactable = true;
            Game.Step();
            Assert.True(screen);
            Game.Step(0f, KeyCode.Escape);
            // Once Back is interactable, Escape clicks it and the screen is destroyed, so the
            // object tests false.
            Assert.False(screen);
        }

        [Fact]
        public void Hierarchy_IsLoggedOnce_WithTheAddedParts()
        {
            Game.OpenEclipseScreen();
            // Opening the screen twice must still produce a single hierarchy dump.
            Game.OpenEclipseScreen();
            Assert.Single(Regex.Matches(Host.Log, "Eclipse menu hierarchy:"));
            // The indentation shows Description and KarmaClimbKarmaPanel as children of
            // GenericMenuButtonPanel, with the panel listed after the paragraph.
            Assert.Matches(@"\n    - GenericMenuButtonPanel.*\n      - Description.*\n      - KarmaClimbKarmaPanel", Host.Log);
            // Each logged node ends with its component names in brackets.
            Assert.Matches(@"\n      - KarmaClimbMedalRow .*\[RectTransform, HorizontalLayoutGroup\]", Host.Log);
        }
    }
}
