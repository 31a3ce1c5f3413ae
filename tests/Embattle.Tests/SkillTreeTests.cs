/*
 * Drives the main-menu skill tree against a game server run inside the test. OpenTree sets up the
 * player record, starts the server and the client, logs in and opens the tree window. Each test
 * then clicks skill icons and reads back levels and free points through Level and FreePoints.
 * Every test stops its server in a finally block, so the next one can start a server again. The
 * save test opens the tree a second time with the same PlayerStore and kept PlayerPrefs, so what
 * comes back there must have been stored by the first run.
 */
using EmbattleServer;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Embattle.Tests
{
    /// <summary>The skill tree window of the main menu: points spent under its rules, saved, refused.</summary>
    public class SkillTreeTests
    {
        private const string Tree = "Canvas/SkillTreeView";
        private const string Attack = Tree + "/Preview/Attack/";

        // Cid, with the tutorial done and that many skill points on the server, opens his skill tree.
        private static GameServer OpenTree(PlayerStore players, int skillPoints, bool keepPrefs = false)
        {
            bool isNew;
            PlayerRecord cid = players.GetOrCreate("Cid", out isNew);
            // The record is changed before the server is built, so the client sees these values
            // when it logs in.
            cid.tutorialIndex = 7;
            cid.skillPoints = skillPoints;
            GameServer server = new GameServer(players, 0);
            server.Start(21121);
            // Prefs are cleared only when the tree is opened fresh; the save test passes keepPrefs
            // to check that the saved tree is read back from them.
            if (!keepPrefs)
            {
                Game.ClearPrefs();
            }
            // Clearing is already settled above, so the start itself is always told to keep prefs.
            Game.Start("LoadingScene", nickname: "Cid", keepPrefs: true);
            EngineLoop.Click("Canvas/Auth/LogInButton");
            Assert.True(Game.RunUntil(() => Game.IsActive("Canvas/Menu")));
            EngineLoop.RunFrames(2, EngineLoop.FixedStep);
            EngineLoop.Click("Canvas/PlayerMenu/SkillTreeButton");
            Assert.True(Game.IsActive(Tree));
            return server;
        }

        /// <summary>
        /// A hidden Count badge reads as "", so a skill not yet reachable (Skill3 before stair 1
        /// opens) differs from a reachable skill with no points ("0/3").
        /// </summary>
        private static string Level(string icon)
        {
            return Game.IsActive(icon + "/Count") ? Game.Text(icon + "/Count/Text") : "";
        }

        private static string FreePoints()
        {
            // A hidden FreePoints panel counts as "0".
            return Game.IsActive(Tree + "/FreePoints") ? Game.Text(Tree + "/FreePoints/Count") : "0";
        }

        [Fact]
        public void PointsAreSpentWithinTheFreePointsAndTheStairs()
        {
            GameServer server = OpenTree(new PlayerStore(null), 6);
            try
            {
                Assert.Equal("6", FreePoints());
                EngineLoop.Click(Attack + "Skill3"); // stair 1 opens with 5 points in stair 0
                Assert.Equal("", Level(Attack + "Skill3"));
                // Of six points, four clicks raise Skill0 only to its cap of 3/3, so three are
                // spent; two Skill1 clicks bring stair 0 to 5, which opens stair 1; Skill3 then
                // takes the sixth point.
                for (int i = 0; i < 4; i++)
                {
                    EngineLoop.Click(Attack + "Skill0");
                }
                Assert.Equal("3/3", Level(Attack + "Skill0"));
                EngineLoop.Click(Attack + "Skill1");
                EngineLoop.Click(Attack + "Skill1");
                EngineLoop.Click(Attack + "Skill3");
                Assert.Equal("1/3", Level(Attack + "Skill3"));
                Assert.Equal("0", FreePoints());
                // With no free points left, Skill4 is shown as open but stays at 0/3.
                EngineLoop.Click(Attack + "Skill4");
                Assert.Equal("0/3", Level(Attack + "Skill4"));

                // a point taken back from stair 0 closes stair 1 again: its point goes too
                EngineLoop.Click(Attack + "Skill0", PointerEventData.InputButton.Right);
                Assert.Equal("2/3", Level(Attack + "Skill0"));
                Assert.Equal("", Level(Attack + "Skill3"));
                // The Skill0 point and the dropped Skill3 point together return two of the six.
                Assert.Equal("2", FreePoints());
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public void SavedTreeGoesToPlayerPrefsAndTheServerAndComesBackAtTheNextStart()
        {
            PlayerStore players = new PlayerStore(null);
            GameServer server = OpenTree(players, 3);
            try
            {
                EngineLoop.Click(Attack + "Skill0");
                EngineLoop.Click(Tree + "/Preview/Runes/Skill1");
                // Three points less Skill0 and the rune Skill1 leave one.
                Assert.Equal("1", FreePoints());
                EngineLoop.Click(Tree + "/Save");
                // The predicate never holds, so this only runs the loop for the given limit, which
                // gives the save time to reach the server.
                Game.RunUntil(() => false, 1);
                Assert.StartsWith("0,12,1,", PlayerPrefs.GetString("skillTree0"));
                bool isNew;
                Assert.Equal(1, players.GetOrCreate("Cid", out isNew).skillTree[2]);
                EngineLoop.Click(Tree + "/Preview/Close");
                EngineLoop.Click("Canvas/PlayerMenu/SkillTreeButton"); // the campaign tab's panel follows the saved tree
                Assert.Equal("1 / 1 / 0", Game.Text("Canvas/CampaignView/PlayerPrepare/_skillsDistributionText"));
            }
            finally
            {
                server.Stop();
            }

            // A new server over the same store, with prefs kept, must restore both levels and the
            // one free point.
            server = OpenTree(players, 3, keepPrefs: true);
            try
            {
                Assert.Equal("1/3", Level(Attack + "Skill0"));
                Assert.Equal("1/4", Level(Tree + "/Preview/Runes/Skill1"));
                Assert.Equal("1", FreePoints());
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public void SaveRefusedByTheServerResetsTheView()
        {
            PlayerStore players = new PlayerStore(null);
            GameServer server = OpenTree(players, 3);
            try
            {
                bool isNew;
                players.GetOrCreate("Cid", out isNew).skillPoints = 1; // the server now counts one point only
                EngineLoop.Click(Attack + "Skill0");
                EngineLoop.Click(Attack + "Skill1");
                EngineLoop.Click(Tree + "/Save");
                // Two points were spent against the one the server now counts, so the save is
                // refused. Waiting for "3" waits for the view to fall back to the points it opened
                // with.
                Assert.True(Game.RunUntil(() => FreePoints() == "3"));
                Assert.Equal("0/3", Level(Attack + "Skill0"));
                Assert.Equal(0, players.GetOrCreate("Cid", out isNew).skillTree[2]); // the empty tree sent at log-in stays
            }
            finally
            {
                server.Stop();
            }
        }
    }
}
