using System.Linq;
using Battle;
using Battle.Controller;
using Battle.Squad;
using UnityEngine;
using Xunit;

namespace Embattle.Tests
{
    /// <summary>The tutorial levels with guides: their steps, defensive towers, altar runes and the protect battle.</summary>
    public class TutorialLevelsTests
    {
        private static BattleController StartLevel(int level)
        {
            Game.ClearPrefs();
            PlayerPrefs.SetInt("tutorialStep", level);
            Game.Start("LoadingScene", keepPrefs: true);
            BattleManager.Instance.StartTutorialBattle(level);
            Assert.True(Game.RunUntil(() => BattleManager.Instance.ActiveBattle != null && BattleManager.Instance.ActiveBattle.State != BattleState.LOADING));
            return BattleManager.Instance.ActiveBattle;
        }

        private static void Frames(float seconds)
        {
            EngineLoop.RunFrames((int)(seconds * 30), EngineLoop.FixedStep);
        }

        private static void Click(float x, float y, int button = 0)
        {
            EngineLoop.Mouse("down", button, x, y);
            EngineLoop.Mouse("up", button, x, y);
            Frames(0.1f);
        }

        // The dialog fades its old text out before the new one shows.
        private static string DialogText(int view)
        {
            Frames(0.5f);
            return Game.Text("TutorialView" + view + "(Clone)/Dialog(Clone)/Text");
        }

        private static void Continue(int view)
        {
            Assert.True(EngineLoop.Click("TutorialView" + view + "(Clone)/Dialog(Clone)/Continue"));
            Frames(0.2f);
        }

        // Drags a rune from the first rune button onto the tower at x, y.
        private static void UseFirstRune(float x, float y)
        {
            Assert.True(EngineLoop.Click("BattleViewCanvas(Clone)/Runes/Buttons/RuneButton(Clone)"));
            EngineLoop.Mouse("up", 0, x, y);
            Frames(0.2f);
        }

        [Fact]
        public void FirstLevelOfANewPlayerAdvancesItsGuideWhenTheFireTreeIsSelected()
        {
            Game.Start("LoadingScene");
            EngineLoop.Click("Canvas/Auth/LogInButton");
            Assert.True(Game.RunUntil(() => Game.Text("Canvas/Auth/LogInButton/Text") == "PLAY OFFLINE"));
            EngineLoop.Click("Canvas/Auth/LogInButton");
            Assert.True(Game.RunUntil(() => Game.IsActive("TutorialView0(Clone)/Dialog(Clone)/Text") && DialogText(0).StartsWith("Select your tower")));
            Assert.Equal(0, BattleManager.Instance.selectedTutorialIndex);

            Click(-1.3f, 0f);
            Assert.StartsWith("Now click the neutral tower", DialogText(0));
        }

        [Fact]
        public void DefensiveTowerShootsAtTheSquadsAttackingIt()
        {
            BattleController battle = StartLevel(2);
            Frames(3f);
            Continue(2);
            EngineLoop.Key(KeyCode.Alpha4);
            // a frame around the player's towers 0, 1 and 2 selects them all
            EngineLoop.Mouse("down", 0, -1.5f, 0.7f);
            EngineLoop.Mouse("move", 0, -1.45f, 0.65f);
            EngineLoop.Mouse("move", 0, -0.8f, -0.7f);
            Frames(0.5f);
            EngineLoop.Mouse("up", 0, -0.8f, -0.7f);
            Frames(0.1f);
            Assert.StartsWith("Now attack the defensive tower", DialogText(2));

            Click(0.3f, 0f, 1);
            SoldierSquad[] squads = Object.FindObjectsOfType<SoldierSquad>();
            Assert.Equal(3, squads.Length);
            float[] sent = squads.Select(s => s.Power).ToArray();
            Assert.True(Game.RunUntil(() => Object.FindObjectsOfType<BaseBullet>().Length > 0));
            Assert.True(Game.RunUntil(() => squads.Where((s, i) => s.Power < sent[i]).Any()));
            Assert.Equal(3, battle.FindTowerByID(7).PlayerID);
        }

        [Fact]
        public void AltarRuneIsCollectedAndUsedOnAnEnemyTower()
        {
            BattleController battle = StartLevel(5);
            Frames(3f);
            Continue(5);
            UseFirstRune(1.3f, 0.5f); // a level-loss rune given by the guide, on enemy house 8
            Assert.Equal(0, battle.FindTowerByID(8).Level);
            Continue(5);

            AltarTower altar = battle.FindTowerByID<AltarTower>(4);
            Assert.True(Game.RunUntil(() => altar.altarState == AltarState.WAIT_USE_SPELL));
            Click(-0.9f, 0f);
            Assert.Equal(AltarState.PREPARE_SPELL, altar.altarState);
            Assert.Equal(3, battle.controlledBattlePlayer.runes.Count);
            Assert.Equal(RuneType.DEAL_DAMAGE, battle.controlledBattlePlayer.runes[2].runeType);

            UseFirstRune(1.4f, 0f); // the two level-loss runes left, on towers 10 and 11
            UseFirstRune(0.6f, 0.4f);
            BaseTower target = battle.FindTowerByID(9);
            float before = target.SoldierCount;
            UseFirstRune(1.3f, -0.5f); // the collected damage rune
            Assert.Empty(battle.controlledBattlePlayer.runes);
            Assert.InRange(target.SoldierCount, before * 0.7f - 0.5f, before * 0.7f + 0.5f);
            Assert.StartsWith("Great!", DialogText(5));
        }

        [Fact]
        public void ProtectBattleDoesNotEndBeforeItsTimerAndWavesComeFromTheSpawnPoints()
        {
            BattleController battle = StartLevel(6);
            Frames(4f);
            Continue(6);
            // no enemy tower and no enemy squad: the plain rule would call it a win already
            Frames(2f);
            Assert.Equal(BattleState.PLAY, battle.State);

            Click(-0.2f, 0.1f); // the transform buttons of tower 3, then the defensive one
            Click(-0.2f, 0.6f);
            Assert.StartsWith("The transformation takes", DialogText(6));
            Assert.True(Game.RunUntil(() => battle.FindTowerByID(3) is DefensiveTower));
            Frames(5f);

            Assert.Equal(BattleState.PLAY, battle.State);
            Assert.InRange(int.Parse(Game.Text("BattleViewCanvas(Clone)/Top/LevelTimer")), 170, 179);
            Assert.Contains(Object.FindObjectsOfType<SoldierSquad>(), s => s.PlayerID == 3 && s.SourceTowerID >= 9);
        }
    }
}
