/*
 * Checks the main menu reached by logging in through the loading scene to a GameServer whose store
 * holds one prepared player. LogInToMenu builds that store, starts the server on 21121 and waits
 * for the menu; the caller must Stop the returned server. AssertTab checks that exactly one of the
 * three tab views is active and that only its caption has the selected colour. Each test clears
 * prefs first and keeps them through Game.Start, so a tutorialStep set beforehand reaches the
 * game.
 */
using EmbattleServer;
using MainMenu;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Embattle.Tests
{
    /// <summary>The main menu after a log-in: tabs, the player panel and its pop windows, quit, the first tab.</summary>
    public class MainMenuTests
    {
        /// <summary>
        /// The selected tab's caption colour, built from a hex RGB value.
        /// </summary>
        private static readonly Color SelectedCaptionColor = MyMathfUtils.HexToColor(0xFFF33B);

        // A server whose player "Bob" (level 3, 65 experience) has won the tutorial up to tutorialIndex; logs in and waits for the menu.
        private static GameServer LogInToMenu(int tutorialIndex)
        {
            PlayerStore players = new PlayerStore(null);
            bool isNew;
            PlayerRecord bob = players.GetOrCreate("Bob", out isNew);
            bob.level = 3;
            bob.exp = 65;
            bob.tutorialIndex = tutorialIndex;
            GameServer server = new GameServer(players, 0);
            // Callers stop this server in their finally blocks, since every test reuses port
            // 21121.
            server.Start(21121);

            // keepPrefs keeps values the test set just before, such as tutorialStep.
            Game.Start("LoadingScene", keepPrefs: true);
            EngineLoop.Type("Canvas/Auth/NameField", "Bob");
            EngineLoop.Click("Canvas/Auth/LogInButton");
            Assert.True(Game.RunUntil(() => Game.IsActive("Canvas/Menu")));
            // Two more fixed frames run before the caller's checks begin.
            EngineLoop.RunFrames(2, EngineLoop.FixedStep);
            return server;
        }

        private static void AssertTab(string caption, string submenu)
        {
            // All three tabs are checked, not just the chosen one, so a second active view or a
            // second highlighted caption fails the test.
            foreach (string other in new[] { "Multiplayer", "Campaign", "About" })
            {
                Assert.Equal(other == caption, Game.IsActive("Canvas/" + other + "View"));
                Text text = EngineLoop.Find("Canvas/Menu/" + other + "/Text").GetComponent<Text>();
                Assert.Equal(other == caption ? SelectedCaptionColor : Color.white, text.color);
            }
            // submenu is passed separately because the caller names the view it expects to be
            // open.
            Assert.True(Game.IsActive(submenu));
        }

        [Fact]
        public void TabsPlayerPanelAndQuit()
        {
            Game.ClearPrefs();
            GameServer server = LogInToMenu(2);
            try
            {
                Assert.Equal("Bob", Game.Text("Canvas/PlayerMenu/Name"));
                Assert.Equal("3", Game.Text("Canvas/PlayerMenu/Level"));
                // Level 3 with 65 experience must give an experience bar 100 units wide.
                Assert.Equal(100f, ((RectTransform)EngineLoop.Find("Canvas/PlayerMenu/ExpBar").transform).sizeDelta.x);
                Assert.Equal("CAMPAIGN", Game.Text("Canvas/Menu/Campaign/Text"));
                AssertTab("Campaign", "Canvas/CampaignView");

                EngineLoop.Click("Canvas/Menu/Multiplayer/Text");
                AssertTab("Multiplayer", "Canvas/MultiplayerView");
                EngineLoop.Click("Canvas/Menu/About/Text");
                AssertTab("About", "Canvas/AboutView");

                EngineLoop.Click("Canvas/PlayerMenu/SkillTreeButton");
                Assert.True(Game.IsActive("Canvas/SkillTreeView"));
                Assert.Equal(Color.white, EngineLoop.Find("Canvas/PlayerMenu/SkillTreeButton").GetComponent<Image>().color);
                EngineLoop.Click("Canvas/PlayerMenu/InventoryButton");
                // Opening the inventory closes the skill tree. The pressed button turns white and
                // the other one gray.
                Assert.False(Game.IsActive("Canvas/SkillTreeView"));
                Assert.Equal(PopWindowKind.INVENTORY, MainMenuModel.Instance.activePopWindlowKind);
                Assert.Equal(Color.gray, EngineLoop.Find("Canvas/PlayerMenu/SkillTreeButton").GetComponent<Image>().color);
                Assert.Equal(Color.white, EngineLoop.Find("Canvas/PlayerMenu/InventoryButton").GetComponent<Image>().color);

                // Back from a battle, the menu opens on the tab it left.
                GameManager.Instance.ChangeScene(GameScene.MAIN_MENU);
                EngineLoop.RunFrames(15, EngineLoop.FixedStep);
                AssertTab("About", "Canvas/AboutView");

                EngineLoop.Click("Canvas/Menu/Quit/Text");
                // Quit is only recorded in EngineLoop.QuitRequested, so the test process keeps
                // running.
                Assert.True(EngineLoop.QuitRequested);
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public void FirstTabIsMultiplayerOnlyWhenConnectedAndAvailable()
        {
            Game.ClearPrefs();
            // A tutorialStep of 7 in prefs plus tutorialIndex 7 on the server make Multiplayer the
            // first tab while connected.
            PlayerPrefs.SetInt("tutorialStep", 7);
            GameServer server = LogInToMenu(7);
            try
            {
                AssertTab("Multiplayer", "Canvas/MultiplayerView");
            }
            finally
            {
                server.Stop();
            }

            // The server has stopped, so this log-in without a name fails. PLAY OFFLINE then opens
            // the menu on Campaign, because the game is not connected.
            Game.Start("LoadingScene", keepPrefs: true);
            EngineLoop.Click("Canvas/Auth/LogInButton");
            Assert.True(Game.RunUntil(() => Game.Text("Canvas/Auth/LogInButton/Text") == "PLAY OFFLINE"));
            EngineLoop.Click("Canvas/Auth/LogInButton");
            Assert.True(Game.RunUntil(() => Game.IsActive("Canvas/Menu")));
            EngineLoop.RunFrames(2, EngineLoop.FixedStep);
            AssertTab("Campaign", "Canvas/CampaignView");
        }
    }
}
