/*
 * Drives the campaign screen through clicks after seeding PlayerPrefs, then reads the icons,
 * locks, stars and best time by object path; the second test calls CampaignManager directly after
 * a plain start.
 */
using UnityEngine;
using Xunit;

namespace Embattle.Tests
{
    /// <summary>The campaign tab offline, from PlayerPrefs alone: levels open or closed with their stars and times, and the start.</summary>
    public class CampaignTests
    {
        /// <summary>
        /// Path prefix of the five level icons, Level0 to Level4, laid out around the centred
        /// level.
        /// </summary>
        private const string Icons = "Canvas/CampaignView/LevelPreview/Icons/";

        [Fact]
        public void TutorialLevelsFromPlayerPrefsAndStartOfAnOpenLevelOnly()
        {
            Game.ClearPrefs();
            // Saved before Start with keepPrefs so the load reads them: step 2 leaves levels 0-2
            // open, and levels 0 and 1 have 3 and 2 stars with records 50 and 75.
            PlayerPrefs.SetInt("tutorialStep", 2);
            PlayerPrefs.SetInt("tutorialLevelStars0", 3);
            PlayerPrefs.SetInt("tutorialLevelRecord0", 50);
            PlayerPrefs.SetInt("tutorialLevelStars1", 2);
            PlayerPrefs.SetInt("tutorialLevelRecord1", 75);
            Game.Start("LoadingScene", keepPrefs: true);
            // The first click must turn the button into PLAY OFFLINE before the second click can
            // enter offline.
            EngineLoop.Click("Canvas/Auth/LogInButton");
            Assert.True(Game.RunUntil(() => Game.Text("Canvas/Auth/LogInButton/Text") == "PLAY OFFLINE"));
            EngineLoop.Click("Canvas/Auth/LogInButton");
            Assert.True(Game.RunUntil(() => Game.IsActive("Canvas/CampaignView/LevelPreview")));

            // Centred on the last open level 2: icons 0-4 are levels 0-4.
            int[] stars = { 3, 2, 0, 0, 0 };
            for (int level = 0; level < 5; level++)
            {
                Assert.Equal((level + 1).ToString(), Game.Text(Icons + "Level" + level + "/Number"));
                Assert.Equal(level > 2, Game.IsActive(Icons + "Level" + level + "/Lock"));
                for (int star = 0; star < 3; star++)
                {
                    Assert.Equal(star < stars[level], Game.IsActive(Icons + "Level" + level + "/Star" + star));
                }
            }
            // Level 2 has no record saved, so no best time is shown.
            Assert.False(Game.IsActive("Canvas/CampaignView/LevelPreview/BestTime"));

            // The closed section 1 cannot be chosen.
            EngineLoop.Click("Canvas/CampaignView/Sections/Scouting");
            Assert.Equal("3", Game.Text(Icons + "Level2/Number"));

            // Level 3 is closed: start does nothing.
            EngineLoop.Click(Icons + "Level3");
            EngineLoop.Click("Canvas/TopSearching/StartButton");
            EngineLoop.RunFrames(15, EngineLoop.FixedStep);
            Assert.Equal("MainMenuScene", Game.Scene());

            // Centred on level 3, the first icon is level 1.
            EngineLoop.Click(Icons + "Level0");
            // Level 1's record of 75 seconds shows as 1:15.
            Assert.Equal("Best time:  1:15", Game.Text("Canvas/CampaignView/LevelPreview/BestTime"));
            EngineLoop.Click("Canvas/TopSearching/StartButton");
            Assert.True(Game.RunUntil(() => Game.Scene() == "BattleScene"));
            // The battle starts the tutorial level of the clicked icon, index 1.
            Assert.Equal(1, BattleManager.Instance.selectedTutorialIndex);
        }

        [Fact]
        public void LastOpenSectionIsTheFinalOneWhenEveryOneIsOpen()
        {
            Game.Start("LoadingScene");
            // Only section 1 is given, with no levels.
            CampaignManager.Instance.SetCampaignSection(new CampaignSectionData(1, true, new LevelProgressData[0], 0));
            Assert.Equal(1, CampaignManager.Instance.GetLastOpenSection());
        }
    }
}
