/*
 * Plays tutorial levels through simulated mouse, key and frame input. StartLevel clears prefs,
 * stores the tutorial step, starts that battle and waits until it is past loading. The helpers
 * turn seconds into fixed-step frames and world coordinates into presses. Guide dialogs are moved
 * on with Continue and read with DialogText. StartProtectBattle builds on StartLevel(6) and brings
 * level 6 to the point where tower 3 has become a defensive tower, which both protect tests start
 * from.
 */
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
            // The step is stored before the start, which keeps prefs, so the game opens on this
            // tutorial step.
            PlayerPrefs.SetInt("tutorialStep", level);
            Game.Start("LoadingScene", keepPrefs: true);
            BattleManager.Instance.StartTutorialBattle(level);
            Assert.True(Game.RunUntil(() => BattleManager.Instance.ActiveBattle != null && BattleManager.Instance.ActiveBattle.State != BattleState.LOADING));
            return BattleManager.Instance.ActiveBattle;
        }

        private static void Frames(float seconds)
        {
            // Seconds turn into frames at 30 per second, truncated: 0.1 s gives 3 frames, 0.5 s
            // gives 15.
            EngineLoop.RunFrames((int)(seconds * 30), EngineLoop.FixedStep);
        }

        private static void Click(float x, float y, int button = 0)
        {
            // Press and release land on the same point. The tests use button 1 on a tower to send
            // the selected towers' soldiers to it.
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

        // A frame dragged from one corner to the other selects the player's towers in it.
        private static void SelectInFrame(float left, float top, float right, float bottom)
        {
            // The button stays down through both moves and half a second of frames, and is
            // released only at the far corner.
            EngineLoop.Mouse("down", 0, left, top);
            EngineLoop.Mouse("move", 0, left + 0.05f, top - 0.05f);
            EngineLoop.Mouse("move", 0, right, bottom);
            Frames(0.5f);
            EngineLoop.Mouse("up", 0, right, bottom);
            Frames(0.1f);
        }

        // Level 6 up to its protect phase: the guide's transform of tower 3 (0.15, 0) into a defensive tower.
        private static BattleController StartProtectBattle()
        {
            BattleController battle = StartLevel(6);
            Frames(4f);
            Continue(6);
            // no enemy tower and no enemy squad: the plain rule would call it a win already
            Frames(2f);
            Assert.Equal(BattleState.PLAY, battle.State);

            Click(0.15f, -0.2f); // the transform buttons of tower 3, then the defensive one
            Click(0.15f, 0.3f);
            Assert.StartsWith("The transformation takes", DialogText(6));
            // The transform takes time, so this waits until tower 3 is a DefensiveTower.
            Assert.True(Game.RunUntil(() => battle.FindTowerByID(3) is DefensiveTower));
            return battle;
        }

        // Drags a rune from the first rune button onto the tower at x, y.
        private static void UseFirstRune(float x, float y)
        {
            // Clicking the button picks the rune up, and the release at x, y drops it there; the
            // first button is always used.
            Assert.True(EngineLoop.Click("BattleViewCanvas(Clone)/Runes/Buttons/RuneButton(Clone)"));
            EngineLoop.Mouse("up", 0, x, y);
            Frames(0.2f);
        }

        [Fact]
        public void FirstLevelOfANewPlayerAdvancesItsGuideWhenTheFireTreeIsSelected()
        {
            Game.Start("LoadingScene");
            EngineLoop.Click("Canvas/Auth/LogInButton");
            // No server is started in this test, so the first click turns the button into "PLAY
            // OFFLINE", and the second click starts offline.
            Assert.True(Game.RunUntil(() => Game.Text("Canvas/Auth/LogInButton/Text") == "PLAY OFFLINE"));
            EngineLoop.Click("Canvas/Auth/LogInButton");
            Assert.True(Game.RunUntil(() => Game.IsActive("TutorialView0(Clone)/Dialog(Clone)/Text") && DialogText(0).StartsWith("Select your tower")));
            Assert.Equal(0, BattleManager.Instance.selectedTutorialIndex);

            // The point (-1.3, 0) is the tower the guide asks the player to select.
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
            SelectInFrame(-1.5f, 0.7f, -0.8f, -0.7f); // the player's towers 0, 1 and 2
            Assert.StartsWith("Now attack the defensive tower", DialogText(2));

            // A right click sends from the three selected towers, so exactly three squads must
            // exist.
            Click(0.3f, 0f, 1);
            SoldierSquad[] squads = Object.FindObjectsOfType<SoldierSquad>();
            Assert.Equal(3, squads.Length);
            // The powers are saved in the same order as squads, so Where's index compares each
            // squad with its own power when it was sent.
            float[] sent = squads.Select(s => s.Power).ToArray();
            Assert.True(Game.RunUntil(() => Object.FindObjectsOfType<BaseBullet>().Length > 0));
            Assert.True(Game.RunUntil(() => squads.Where((s, i) => s.Power < sent[i]).Any()));
            // Tower 7 is still player 3's after being attacked.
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
            // Clicking the ready altar puts it into PREPARE_SPELL and adds its rune after the two
            // level-loss runes, at index 2.
            Assert.True(Game.RunUntil(() => altar.altarState == AltarState.WAIT_USE_SPELL));
            Click(-0.9f, 0f);
            Assert.Equal(AltarState.PREPARE_SPELL, altar.altarState);
            Assert.Equal(3, battle.controlledBattlePlayer.runes.Count);
            Assert.Equal(RuneType.DEAL_DAMAGE, battle.controlledBattlePlayer.runes[2].runeType);

            // UseFirstRune always takes the first button, so both level-loss runes are spent
            // before the collected damage rune.
            UseFirstRune(1.4f, 0f); // the two level-loss runes left, on towers 10 and 11
            UseFirstRune(0.6f, 0.4f);
            BaseTower target = battle.FindTowerByID(9);
            float before = target.SoldierCount;
            UseFirstRune(1.3f, -0.5f); // the collected damage rune
            Assert.Empty(battle.controlledBattlePlayer.runes);
            // The damage rune should leave about 70% of the soldiers, within half a soldier: 20
            // before gives 13.5 to 14.5.
            Assert.InRange(target.SoldierCount, before * 0.7f - 0.5f, before * 0.7f + 0.5f);
            Assert.StartsWith("Great!", DialogText(5));
        }

        [Fact]
        public void ProtectBattleIsLostWhenNobodyFeedsTheDefensiveTowers()
        {
            BattleController battle = StartProtectBattle();
            Frames(5f);
            Assert.Equal(BattleState.PLAY, battle.State);
            Assert.InRange(int.Parse(Game.Text("BattleViewCanvas(Clone)/Top/LevelTimer")), 170, 179);
            // Enemy player 3 already sends squads from towers with IDs of 9 and above.
            Assert.Contains(Object.FindObjectsOfType<SoldierSquad>(), s => s.PlayerID == 3 && s.SourceTowerID >= 9);

            Assert.True(Game.RunUntil(() => battle.State == BattleState.END, 60));
            // The battle ends while time is still left on the timer, so the loss is not a timeout.
            Assert.True(int.Parse(Game.Text("BattleViewCanvas(Clone)/Top/LevelTimer")) > 0);
            Frames(3f);
            Assert.Equal("DEFEAT", Game.Text("Canvas/BattleResult(Clone)/Main/Lose/Text"));
            // After the defeat the stored tutorial step stays on this level.
            Assert.Equal(6, PlayerPrefs.GetInt("tutorialStep"));
        }

        [Fact]
        public void ProtectBattleIsWonByFeedingTheTowersTheWavesHitAndGivingThemStrengthRunes()
        {
            BattleController battle = StartProtectBattle();
            EngineLoop.Key(KeyCode.Alpha4);
            AltarTower altar = battle.FindTowerByID<AltarTower>(0);
            int runes = 0;
            // At most 60 rounds, each ending with five seconds of frames, and the loop stops as
            // soon as the battle ends.
            for (int i = 0; i < 60 && battle.State != BattleState.END; i++)
            {
                if (altar.altarState == AltarState.WAIT_USE_SPELL)
                {
                    Click(-1.35f, 0f);
                    Frames(0.2f);
                    // The first rune taken from the altar pauses the battle for a guide dialog,
                    // which must be continued.
                    if (battle.State == BattleState.PAUSED)
                    {
                        Continue(6); // the guide's word on the strength rune
                    }
                    Frames(1f); // the rune flies to its button
                }
                if (battle.controlledBattlePlayer.runes.Count > 0)
                {
                    // The rune targets cycle through towers 3, 5 and 6 by the rune count: the
                    // fourth rune goes back to tower 3.
                    BaseTower target = battle.FindTowerByID(new byte[] { 3, 5, 6 }[runes++ % 3]);
                    UseFirstRune(target.transform.position.x, target.transform.position.y);
                }
                // all five houses send to the defensive tower the waves have worn most, or to the altar when it runs low
                SelectInFrame(-0.95f, 0.65f, -0.3f, -0.65f);
                // The altar is fed first once it drops below 12 soldiers; otherwise the defensive
                // tower with the fewest soldiers is fed.
                BaseTower weakest = altar.SoldierCount < 12 ? altar : battle.GetTowers().OfType<DefensiveTower>().OrderBy(t => t.SoldierCount).First();
                Click(weakest.transform.position.x, weakest.transform.position.y, 1);
                Frames(5f);
            }
            // Every defensive tower must have at least 3 of the damage buff from the runes.
            Assert.All(battle.GetTowers().OfType<DefensiveTower>(), t => Assert.True(t.GetEffectValue(TowerEffectType.ATTACK_DAMAGE_BUFF) >= 3));
            Frames(3f);

            Assert.Equal("VICTORY", Game.Text("Canvas/BattleResult(Clone)/Main/Win/Text"));
            // The win moves the tutorial step on to 7 and records stars for level 6.
            Assert.Equal(7, PlayerPrefs.GetInt("tutorialStep"));
            Assert.True(PlayerPrefs.GetInt("tutorialLevelStars6") > 0);
            Assert.True(Tutorial.TutorialManager.Instance.isBattlesStepComplite);
        }
    }
}
