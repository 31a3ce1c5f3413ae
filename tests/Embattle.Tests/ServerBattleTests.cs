/*
 * Plays battles that a GameServer runs in real time. The game is logged in through the menu, and
 * when a second player is needed, a SecondGame joins on the same port. LogIn marks both names with
 * tutorialIndex 7 and sets the matching pref, so the menu opens past the tutorial. WaitForPlay
 * polls until the active battle reaches PLAY, and WatchBobsBattle starts a lone search for the
 * second player, then clicks a watch button once one shows. Battle commands are simulated keys and
 * mouse presses at the towers' world positions, and every test stops its server in finally.
 */
using Battle;
using Battle.Controller;
using EmbattleServer;
using UnityEngine;
using Utils;
using Xunit;

namespace Embattle.Tests
{
    /// <summary>
    /// Battles the server stand-in runs: a multiplayer search paired, a campaign level won, a search cancelled, a battle
    /// watched.
    /// </summary>
    public class ServerBattleTests
    {
        /// <summary>
        /// The battle type buttons are clones with one name; the #2 path picks the second clone,
        /// the one the paired-search test uses for PROTECT.
        /// </summary>
        private const string CaptureButton = "Canvas/MultiplayerView/BattleTypes/MultiplayerBattleTypeButton(Clone)/_backgroundTriggImage";
        private const string ProtectButton = "Canvas/MultiplayerView/BattleTypes/MultiplayerBattleTypeButton(Clone)#2/_backgroundTriggImage";

        // A server whose players have finished the tutorial; the game logged in as Ann, in the main menu.
        private static GameServer LogIn(PlayerStore players)
        {
            bool isNew;
            foreach (string name in new[] { "Ann", "Bob" })
            {
                // Seeds both names; the isNew result is not used.
                players.GetOrCreate(name, out isNew).tutorialIndex = 7;
            }
            GameServer server = new GameServer(players, 0);
            server.Start(21121);
            Game.ClearPrefs();
            PlayerPrefs.SetInt("tutorialStep", 7);
            // The nickname argument fills in the name field, so this only clicks the log-in
            // button.
            Game.Start("LoadingScene", nickname: "Ann", keepPrefs: true);
            EngineLoop.Click("Canvas/Auth/LogInButton");
            Assert.True(Game.RunUntil(() => Game.IsActive("Canvas/Menu")));
            EngineLoop.RunFrames(2, EngineLoop.FixedStep);
            return server;
        }

        // The server's battles run in real time: a countdown of 3 s, squads at 0.19 a second.
        private static BattleController WaitForPlay()
        {
            // The limit of 20 s covers the search, the load and the 3 s countdown.
            Assert.True(Game.RunUntil(() => BattleManager.Instance.ActiveBattle != null && BattleManager.Instance.ActiveBattle.State == BattleState.PLAY, 20));
            return BattleManager.Instance.ActiveBattle;
        }

        // Bob plays the bot alone after 5 s; the watch button then shows his battle, as player 100.
        private static BattleController WatchBobsBattle(SecondGame bob, string watchButton)
        {
            // The search runs alone; the watch button appears once the server starts his battle,
            // up to 15 s later.
            bob.Search(BattleType.CAPTURE);
            Assert.True(Game.RunUntil(() => Game.IsActive("Canvas/MultiplayerView/Statistic/Watch"), 15));
            bob.LoadTheBattleWhenFound();
            // The second player's battle is loaded before the click, and the watcher then joins as
            // player 100.
            EngineLoop.Click(watchButton);
            BattleController battle = WaitForPlay();
            Assert.Equal(100, battle.ControlledPlayerID);
            return battle;
        }

        [Fact]
        public void SearchIsPairedWithAnotherPlayerOfItsTypeTheServerAnswersCommandsAndSurrenderLoses()
        {
            GameServer server = LogIn(new PlayerStore(null));
            try
            {
                SecondGame bob = new SecondGame("Bob");
                // This search is sent before the game's, whose request only leaves 3 s after
                // Start, so the second player gets ID 1.
                bob.Search(BattleType.PROTECT);
                EngineLoop.Click(ProtectButton); // the second battle type
                EngineLoop.Click("Canvas/TopSearching/StartButton");
                EngineLoop.RunFrames(100, EngineLoop.FixedStep); // the search request leaves after 3 s
                bob.LoadTheBattleWhenFound();
                BattleController battle = WaitForPlay();
                // Bob searched first: he is player 1, Ann player 2
                Assert.Equal(2, battle.ControlledPlayerID);
                Assert.Equal("Bob", battle.GetBattlePlayer(1).playerName);

                // tower 6 (1.3, 0) is Ann's, tower 4 (0.6, 0.55) neutral with 5
                EngineLoop.Key(KeyCode.Alpha4);
                EngineLoop.Mouse("down", 0, 1.3f, 0f);
                EngineLoop.Mouse("up", 0, 1.3f, 0f);
                EngineLoop.Mouse("down", 1, 0.6f, 0.55f);
                EngineLoop.Mouse("up", 1, 0.6f, 0.55f);
                // Exactly one squad must be on its way.
                Assert.True(Game.RunUntil(() => Object.FindObjectsOfType<Battle.Squad.SoldierSquad>().Length == 1));
                // From (1.3, 0) to (0.6, 0.55) is about 0.89 units, roughly 4.7 s at 0.19 a
                // second, which fits well inside the 20 s limit.
                Assert.True(Game.RunUntil(() => battle.FindTowerByID(4).PlayerID == 2, 20));

                // surrender: the battle ends, as a loss
                EngineLoop.Click("BattleViewCanvas(Clone)/Surrender");
                Assert.True(Game.RunUntil(() => Game.IsActive("Canvas/BattleResult(Clone)/Main/Lose/Text")));
                Assert.Equal("DEFEAT", Game.Text("Canvas/BattleResult(Clone)/Main/Lose/Text"));
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public void CampaignLevelWonAgainstTheBotGivesItsStarsAndARecordWhoseReplayPlaysToTheEnd()
        {
            PlayerStore players = new PlayerStore(null);
            GameServer server = LogIn(players);
            try
            {
                EngineLoop.Click("Canvas/Menu/Campaign");
                Assert.True(Game.RunUntil(() => Game.Text("Canvas/CampaignView/Records/Message") == "NO RECORDS YET"));
                Assert.False(Game.IsActive("Canvas/CampaignView/Records/Watch"));
                // In the campaign view, Start opens the level against the bot, which is player 2.
                EngineLoop.Click("Canvas/TopSearching/StartButton");
                BattleController battle = WaitForPlay();
                Assert.Equal(BattleMemberKind.BOT, battle.GetBattlePlayer(2).memberKind);

                // level 1's map: Ann's tower 0 (-1, 0) against the bot's tower 3 (1, 0)
                EngineLoop.Key(KeyCode.Alpha4);
                EngineLoop.Mouse("down", 0, -1f, 0f);
                EngineLoop.Mouse("up", 0, -1f, 0f);
                EngineLoop.Mouse("down", 1, 1f, 0f);
                EngineLoop.Mouse("up", 1, 1f, 0f);
                // The 2 units from (-1, 0) to (1, 0) take about 10.5 s at 0.19 a second, so the
                // limit is 20 s.
                Assert.True(Game.RunUntil(() => Game.IsActive("Canvas/BattleResult(Clone)/Main/Win/Text"), 20));
                Assert.Equal("VICTORY", Game.Text("Canvas/BattleResult(Clone)/Main/Win/Text"));
                // The win gives section 1 level 0 four stars and opens level 1.
                Assert.Equal(4, CampaignManager.Instance.GetCampaignSectionData(1).GetLevelStars(0));
                Assert.True(CampaignManager.Instance.IsLevelOpen(1, 1));
                bool isNew;
                // The server's own record must hold exactly WIN_EXP.
                Assert.Equal(ServerBattle.WIN_EXP, players.GetOrCreate("Ann", out isNew).exp);

                // back in the menu, the level's records list the win; its replay plays the battle again to its end
                EngineLoop.Click("Canvas/BattleResult(Clone)/Main/Next/Button");
                Assert.True(Game.RunUntil(() => Game.IsActive("Canvas/Menu")));
                EngineLoop.Click("Canvas/Menu/Campaign");
                Assert.True(Game.RunUntil(() => Game.IsActive("Canvas/CampaignView/Records/List/CampaignRecordRow(Clone)")));
                Assert.Equal("Ann", Game.Text("Canvas/CampaignView/Records/List/CampaignRecordRow(Clone)/Name"));
                // The row must show the stored record in the format of TimeSecToString.
                Assert.Equal(MyMathfUtils.TimeSecToString(CampaignManager.Instance.GetCampaignSectionData(1).GetLevelRecord(0)),
                    Game.Text("Canvas/CampaignView/Records/List/CampaignRecordRow(Clone)/Record"));
                EngineLoop.Click("Canvas/CampaignView/Records/List/CampaignRecordRow(Clone)");
                EngineLoop.Click("Canvas/CampaignView/Records/Watch");
                Assert.True(Game.RunUntil(() => BattleManager.Instance.ActiveBattle is ReplayBattleController));
                BattleController replay = BattleManager.Instance.ActiveBattle;
                Assert.True(Game.RunUntil(() => replay.State == BattleState.PLAY));
                // The replay starts from the battle's first state, so tower 3 must belong to the
                // bot before it turns to player 1.
                Assert.Equal(2, replay.FindTowerByID(3).PlayerID); // the bot's tower, as the battle began
                Assert.True(Game.RunUntil(() => replay.FindTowerByID(3).PlayerID == 1));
                Assert.True(Game.RunUntil(() => Game.IsActive("Canvas/BattleResult(Clone)/Main/Win/Text")));
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public void CancelledSearchStopsAndNoBattleComes()
        {
            GameServer server = LogIn(new PlayerStore(null));
            try
            {
                EngineLoop.Click(CaptureButton);
                EngineLoop.Click("Canvas/TopSearching/StartButton");
                // The flag is set at the click, before any request goes out.
                Assert.True(MainMenu.MainMenuModel.Instance.isSearchingMultiplayerBattle);
                EngineLoop.RunFrames(100, EngineLoop.FixedStep); // the search request leaves after 3 s
                EngineLoop.Click("Canvas/TopSearching/Search/Cancel");
                Assert.False(MainMenu.MainMenuModel.Instance.isSearchingMultiplayerBattle);
                EngineLoop.RunFrames(2, EngineLoop.FixedStep);

                // The server's timers run on wall-clock time, so the thread sleeps for real; 6 s
                // is more than the 5 s a lone search waits before the bot is added.
                System.Threading.Thread.Sleep(6000); // longer than a lone search waits for the bot
                // These frames let the game handle anything that arrived during the sleep.
                EngineLoop.RunFrames(30, EngineLoop.FixedStep);
                Assert.Equal("MainMenuScene", Game.Scene());
            }
            finally
            {
                server.Stop();
            }
        }
    
        [Fact]
        public void RunningBattleIsWatchedWithItsSquadsAndItsEnd()
        {
            GameServer server = LogIn(new PlayerStore(null));
            try
            {
                SecondGame bob = new SecondGame("Bob");
                BattleController battle = WatchBobsBattle(bob, "Canvas/MultiplayerView/Statistic/Watch");
                Assert.Equal("Bob", battle.GetBattlePlayer(1).playerName);
                // Tower 0 starts as the second player's.
                Assert.Equal(1, battle.FindTowerByID(0).PlayerID);

                // He sends every soldier of tower 0 to tower 1, and the watcher must see the
                // squad.
                bob.Attack(1, 0, 1);
                Assert.True(Game.RunUntil(() => Object.FindObjectsOfType<Battle.Squad.SoldierSquad>().Length == 1));
                // Once he surrenders, the watcher sees the Win result.
                bob.Surrender();
                Assert.True(Game.RunUntil(() => Game.IsActive("Canvas/BattleResult(Clone)/Main/Win/Text")));
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public void WatchWithNoBattleRunningKeepsTheMenuThenTheListsWatchShowsARunningBattleToItsEnd()
        {
            GameServer server = LogIn(new PlayerStore(null));
            try
            {
                Assert.True(Game.RunUntil(() => Game.IsActive("Canvas/MultiplayerView/Statistic")));
                // The statistic panel's Watch stays hidden while no battle runs.
                Assert.False(Game.IsActive("Canvas/MultiplayerView/Statistic/Watch"));
                // The list's Watch with no battle running must leave the game in the menu, with no
                // active battle after 1 s.
                EngineLoop.Click("Canvas/MultiplayerView/OnlineBattles/Watch");
                Game.RunUntil(() => false, 1);
                Assert.Equal("MainMenuScene", Game.Scene());
                Assert.Null(BattleManager.Instance.ActiveBattle);

                BattleController battle = WatchBobsBattle(new SecondGame("Bob"), "Canvas/MultiplayerView/OnlineBattles/Watch");

                // a draw: nobody wins, so the watcher's result has no player
                MyNetwork.BattleMessage.BattleEndResult draw = new MyNetwork.BattleMessage.BattleEndResult();
                // The bytes are parsed by BattleEndResult and handed straight to the controller,
                // without passing through the server.
                draw.wrap(new byte[] { 0, 2, 1, 0, 5, 0, 0, 0, 0, 10, 0, 0, 0, 2, 0, 5, 0, 0, 0, 0, 10, 0, 0, 0 });
                ((NetMsgExecutorBattleControler)battle).OnHandleBattleMessage(draw);
                Assert.True(Game.RunUntil(() => Game.IsActive("Canvas/BattleResult(Clone)/Main/Next/Button")));
                // A watcher with no winner sees DEFEAT under the Lose text.
                Assert.Equal("DEFEAT", Game.Text("Canvas/BattleResult(Clone)/Main/Lose/Text"));
            }
            finally
            {
                server.Stop();
            }
        }
    }
}
