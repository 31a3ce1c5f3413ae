/*
 * Plays tutorial level 1 through simulated mouse and keys or direct controller calls after a fresh
 * start with tutorialStep 1 saved, then checks towers, squads, saved progress and the result
 * window. Frames turns seconds into frame counts, and SendSquad clicks two tower positions and
 * lets the send run.
 */
using Battle;
using Battle.Controller;
using UnityEngine;
using Xunit;

namespace Embattle.Tests
{
    /// <summary>
    /// Tutorial level 1 played through the player's mouse and keys: tower 0 (-1, 0) is the player's with 12 soldiers,
    /// towers 1 (0, 0.5) and 2 (0, -0.5) are neutral with 3, tower 3 (1, 0) is the enemy's with 3.
    /// </summary>
    public class LocalBattleTests
    {
        private static BattleController StartLevel1()
        {
            // Prefs are cleared and then set before Start, so nothing from a previous test remains
            // and tutorial level 1 is the open one.
            Game.ClearPrefs();
            PlayerPrefs.SetInt("tutorialStep", 1);
            Game.Start("LoadingScene", keepPrefs: true);
            BattleManager.Instance.StartTutorialBattle(1);
            Assert.True(Game.RunUntil(() => BattleManager.Instance.ActiveBattle != null && BattleManager.Instance.ActiveBattle.State == BattleState.PLAY));
            Frames(1f); // a tower sends at most every 0.7 s from the battle's start
            return BattleManager.Instance.ActiveBattle;
        }

        private static void Frames(float seconds)
        {
            // 30 frames per second asked, truncated: 0.2 s runs 6 frames, 1 s runs 30.
            EngineLoop.RunFrames((int)(seconds * 30), EngineLoop.FixedStep);
        }

        // Left click on a tower (selects it), right click on another (sends the selected towers' squads at the attack ratio).
        private static void SendSquad(float fromX, float fromY, float toX, float toY)
        {
            // Button 0 is the left click and 1 the right; coordinates are tower positions as in
            // the class summary.
            EngineLoop.Mouse("down", 0, fromX, fromY);
            EngineLoop.Mouse("up", 0, fromX, fromY);
            EngineLoop.Mouse("down", 1, toX, toY);
            EngineLoop.Mouse("up", 1, toX, toY);
            Frames(0.2f);
        }

        private static int SquadCount()
        {
            // Counts the squads still in the scene.
            return Object.FindObjectsOfType<Battle.Squad.SoldierSquad>().Length;
        }

        [Fact]
        public void SquadTravelsArrivesAndCapturesNeutralTower()
        {
            BattleController battle = StartLevel1();
            // Key 4 sets the ratio that sends the whole tower, which is why tower 0 is left at
            // about 0 below.
            EngineLoop.Key(KeyCode.Alpha4);
            SendSquad(-1f, 0f, 0f, 0.5f);
            Battle.Squad.SoldierSquad squad = Object.FindObjectsOfType<Battle.Squad.SoldierSquad>()[0];
            Vector3 start = squad.transform.position;
            Assert.Equal(0, battle.FindTowerByID(0).SoldierCount, 1);

            Frames(1f);
            Assert.NotEqual(start, squad.transform.position);
            Frames(8f);
            BaseTower captured = battle.FindTowerByID(1);
            // 12 soldiers meet 3 neutral ones, so the player takes tower 1 with about 9 left and
            // it becomes FIRE.
            Assert.Equal(1, captured.PlayerID);
            Assert.Equal(ElementType.FIRE, captured.Element);
            Assert.True(captured.SoldierCount >= 9f);
        }

        [Fact]
        public void AttackRatioKeySendsThatShareOfTheSoldiers()
        {
            BattleController battle = StartLevel1();
            // Key 1 sends a quarter: of 12 soldiers, 3 leave and 9 stay; the short wait lets the
            // key take effect before counting.
            EngineLoop.Key(KeyCode.Alpha1);
            Frames(0.1f);
            float before = battle.FindTowerByID(0).SoldierCount;
            SendSquad(-1f, 0f, 0f, 0.5f);

            Battle.Squad.SoldierSquad squad = Object.FindObjectsOfType<Battle.Squad.SoldierSquad>()[0];
            // Power must match a quarter of before to one decimal, and the tower's rest three
            // quarters to a whole number.
            Assert.Equal(before * 0.25f, squad.Power, 1);
            Assert.Equal(before * 0.75f, battle.FindTowerByID(0).SoldierCount, 0);

            // two more sends within 0.7 s wait their turn; the second finds the soldiers the first took gone
            EngineLoop.Key(KeyCode.Alpha4);
            SendSquad(-1f, 0f, 0f, 0.5f);
            SendSquad(-1f, 0f, 0f, 0.5f);
            Frames(1.5f);
            Assert.True(battle.FindTowerByID(0).SoldierCount >= 0f);
            float sent = 0f;
            foreach (Battle.Squad.SoldierSquad s in Object.FindObjectsOfType<Battle.Squad.SoldierSquad>())
            {
                sent += s.Power;
            }
            // Adds every squad's Power: the total must stay under what the tower held before the
            // first send plus 3, so the queued sends did not take the same soldiers twice.
            Assert.True(sent < before + 3f);
        }

        [Fact]
        public void MobileTapSelectsTheTowerAndShowsNoTransformButtonsTheLevelForbids()
        {
            // A static flag; finally resets it so the next tests run as desktop.
            EngineLoop.IsMobile = true;
            try
            {
                BattleController battle = StartLevel1();
                EngineLoop.Mouse("down", 0, -1f, 0f);
                EngineLoop.Mouse("up", 0, -1f, 0f);
                Frames(0.2f);
                Assert.True(battle.FindTowerByID(0).isSelected);
                // TransformButtons is looked up among inactive children too, so the test finds it
                // and checks that it stays hidden.
                Assert.False(battle.FindTowerByID(0).GetComponentInChildren<TransformButtons>(true).gameObject.activeSelf);
            }
            finally
            {
                EngineLoop.IsMobile = false;
            }
        }

        [Fact]
        public void TowerThePlayerDoesNotOwnSendsNothing()
        {
            BattleController battle = StartLevel1();
            EngineLoop.Key(KeyCode.Alpha4);
            // Left click on the enemy's tower 3 and right click on tower 2: no squad leaves.
            SendSquad(1f, 0f, 0f, -0.5f);
            Assert.Equal(0, SquadCount());

            // Asked directly for player 1 from tower 3, the controller refuses too, and tower 2
            // keeps its neutral owner 0 and 3 soldiers.
            Assert.False(battle.TrySendSquad(1, 3, 2, 2f));
            battle.TrySendSquads(1, new byte[] { 3 }, 2, 1f);
            Frames(0.2f);
            Assert.Equal(0, SquadCount());
            Assert.Equal(0, battle.FindTowerByID(2).PlayerID);
            Assert.Equal(3f, battle.FindTowerByID(2).SoldierCount);
        }

        [Fact]
        public void WinningSavesProgressAndOffersTheNextLevel()
        {
            BattleController battle = StartLevel1();
            EngineLoop.Key(KeyCode.Alpha4);
            // All 12 soldiers go at the enemy's tower 3 with its 3.
            SendSquad(-1f, 0f, 1f, 0f);
            Assert.True(Game.RunUntil(() => battle.State == BattleState.END));
            Frames(3f);

            Assert.Equal("VICTORY", Game.Text("Canvas/BattleResult(Clone)/Main/Win/Text"));
            Assert.True(Game.IsActive("Canvas/BattleResult(Clone)/Main/Win/Star2"));
            Assert.Equal(2, PlayerPrefs.GetInt("tutorialStep"));
            // Winning moves tutorialStep to 2, saves stars and a record for level 1, and
            // IsLevelOpen(0, 2) now holds.
            Assert.Equal(4, PlayerPrefs.GetInt("tutorialLevelStars1"));
            Assert.True(PlayerPrefs.GetInt("tutorialLevelRecord1") > 0);
            Assert.True(CampaignManager.Instance.IsLevelOpen(0, 2));

            EngineLoop.Click("Canvas/BattleResult(Clone)/Main/Next/Button");
            Assert.Equal(2, BattleManager.Instance.selectedTutorialIndex);
        }

        [Fact]
        public void SurrenderLosesAndRestartPlaysTheLevelAgain()
        {
            StartLevel1();
            EngineLoop.Click("BattleViewCanvas(Clone)/Surrender");
            Frames(3f);

            Assert.Equal("DEFEAT", Game.Text("Canvas/BattleResult(Clone)/Main/Lose/Text"));
            // A defeat leaves tutorialStep at 1.
            Assert.Equal(1, PlayerPrefs.GetInt("tutorialStep"));
            EngineLoop.Click("Canvas/BattleResult(Clone)/Main/Restart/Button");
            Assert.True(Game.RunUntil(() => BattleManager.Instance.ActiveBattle != null && BattleManager.Instance.ActiveBattle.State == BattleState.PLAY));
            Assert.Equal(1, BattleManager.Instance.selectedTutorialIndex);
            // Restart builds the level afresh: tower 0 is back at 12 soldiers.
            Assert.Equal(12f, BattleManager.Instance.ActiveBattle.FindTowerByID(0).SoldierCount);
        }
    }
}
