/*
 * Drives the loading scene's log-in through its real UI against four kinds of peer: a GameServer
 * started on TCP port 21121, a bare TcpListener that writes the reply by hand, a server with only
 * a WebSocket endpoint, and nothing listening at all. Each test starts the scene, types a nickname
 * and clicks through LogIn. It then polls with Game.RunUntil until the scene, a UI text or a
 * static value changes. Servers are stopped in finally blocks so the port is free for the next
 * test. The lost-connection test stops its server before its last checks, so the client has to
 * notice the drop itself.
 */
using System.Net;
using System.Net.Sockets;
using EmbattleServer;
using MyNetwork;
using MyNetwork.ClientMessage;
using Tutorial;
using UnityEngine;
using Utils;
using Xunit;

namespace Embattle.Tests
{
    /// <summary>The log-in of the loading scene, against the server stand-in started here, or with no server.</summary>
    public class LogInTests
    {
        /// <summary>
        /// MainMenuTests, ServerBattleTests and SecondGame write out the same port number, so all
        /// of them must change together.
        /// </summary>
        private const int TCP_PORT = 21121;

        /// <summary>
        /// Each call builds a new PlayerStore. Only the wrong-version test passes a nonzero
        /// required version.
        /// </summary>
        private static GameServer StartServer(byte requiredClientVersion = 0)
        {
            GameServer server = new GameServer(new PlayerStore(null), requiredClientVersion);
            server.Start(TCP_PORT);
            return server;
        }

        /// <summary>
        /// Returns right after the click, so callers must poll for the outcome themselves. Click's
        /// boolean result must be true.
        /// </summary>
        private static void LogIn(string nickname)
        {
            EngineLoop.Type("Canvas/Auth/NameField", nickname);
            Assert.True(EngineLoop.Click("Canvas/Auth/LogInButton"));
        }

        [Fact]
        public void NewPlayerGoesToFirstTutorialBattleAndAfterWinningItToMainMenuWithItsExperience()
        {
            GameServer server = StartServer();
            try
            {
                Game.Start("LoadingScene");
                // The 17-character nickname comes back cut to its first 15 characters, as the
                // playerName check below shows.
                LogIn("ABCDEFGHIJKLMNOPQ");
                Assert.True(Game.RunUntil(() => Game.Scene() == "BattleScene"));
                Assert.Equal("ABCDEFGHIJKLMNO", PlayerManager.Instance.playerName);
                Assert.Equal(1, PlayerManager.Instance.GetLevel(ElementType.FIRE));
                Assert.Equal(0, BattleManager.Instance.selectedTutorialIndex);

                // the first win of level 0 gives its 10 experience at once; a second win gives nothing
                NetworkManager.Instance.SendClientMessage(new OnTutorialLevelCompliteMsg(0, 42));
                // The first completion of level 0, with record 42, must bring FIRE experience to
                // exactly 10.
                Assert.True(Game.RunUntil(() => PlayerManager.Instance.GetCurrentExpirience(ElementType.FIRE) == 10));
                // Completes level 0 again with 30. RunUntil with a condition that is never true
                // just runs frames for 0.5 s, so any reply can arrive. The checks after the next
                // log-in show that experience stays 10 and the record stays 42.
                NetworkManager.Instance.SendClientMessage(new OnTutorialLevelCompliteMsg(0, 30));
                Game.RunUntil(() => false, 0.5);

                Game.Start("LoadingScene");
                // Logging in with the cut name finds the same player, who now lands in the main
                // menu instead of the tutorial battle.
                LogIn("ABCDEFGHIJKLMNO");
                Assert.True(Game.RunUntil(() => Game.Scene() == "MainMenuScene"));
                Assert.Equal(1, TutorialManager.Instance.targetTutorialBattleIndex);
                Assert.Equal(10, PlayerManager.Instance.GetCurrentExpirience(ElementType.FIRE));
                CampaignSectionData tutorial = CampaignManager.Instance.GetCampaignSectionData(0);
                // Section 0 level 0 keeps 4 stars and record 42, and only level 1 has opened after
                // it.
                Assert.Equal(4, tutorial.GetLevelStars(0));
                Assert.Equal(42, tutorial.GetLevelRecord(0));
                Assert.True(tutorial.IsLevelOpen(1));
                Assert.False(tutorial.IsLevelOpen(2));
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public void LostConnectionAfterLogInReturnsToLoadingScene()
        {
            GameServer server = StartServer();
            try
            {
                Game.Start("LoadingScene");
                LogIn("Carol");
                Assert.True(Game.RunUntil(() => Game.Scene() == "BattleScene"));
            }
            finally
            {
                server.Stop();
            }
            // The server is already stopped here, so the client must find the closed connection on
            // its own and reload the loading scene.
            Assert.True(Game.RunUntil(() => Game.Scene() == "LoadingScene"));

            // the reloaded scene's second fog screen goes whole, its image with it; the kept one fades out
            EngineLoop.RunFrames(30, EngineLoop.FixedStep);
            foreach (UnityEngine.UI.Image image in Object.FindObjectsOfType<UnityEngine.UI.Image>())
            {
                Assert.False(image.enabled && image.gameObject.name == "_foggingImage");
            }
        }

        [Fact]
        public void AnswerThatArrivesInPiecesIsPutTogether()
        {
            // A plain listener in place of GameServer lets the test write the reply bytes itself
            // and choose when each part goes out.
            TcpListener listener = new TcpListener(IPAddress.Loopback, TCP_PORT);
            listener.Start();
            try
            {
                Game.Start("LoadingScene");
                LogIn("Ann");
                // Pending turns true once the game's log-in attempt connects.
                Assert.True(Game.RunUntil(() => listener.Pending()));
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    client.NoDelay = true;
                    NetworkStream stream = client.GetStream();
                    // Only waits for the request to arrive; its bytes are never read.
                    Assert.True(Game.RunUntil(() => client.Available > 0)); // the log-in request
                    // Body in the order AuthenticationResponce reads it: result, name, a
                    // synch-data count of 0 with no blobs after it, and inBattle false.
                    BigEndianByteBuffer body = new BigEndianByteBuffer();
                    body.WriteByte((byte)MyNetwork.ServerMessage.AuthenticationResult.SUCCESS);
                    body.WriteString("Ann");
                    body.WriteShort(0);
                    body.WriteBoolean(false);
                    // the answer's first 3 bytes come a few frames before the rest
                    new GameServer.Session { sessionKey = 7, write = bytes =>
                    {
                        stream.Write(bytes, 0, 3);
                        // Frames run between the two writes, so the client first reads only the
                        // 2-byte length and the first byte of the session key. It must keep that
                        // part and wait for the rest.
                        Game.RunUntil(() => false, 0.3);
                        stream.Write(bytes, 3, bytes.Length - 3);
                    } }.Send(11, body);
                    // SESSION_KEY only becomes 7 after the split reply has been put together and
                    // parsed.
                    Assert.True(Game.RunUntil(() => NetworkManager.SESSION_KEY == 7));
                }
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void WithoutServerTheGameOffersToPlayOfflineAsGuest()
        {
            Game.Start("LoadingScene");
            // With no server the empty name never gets an answer; the connection fails and the
            // button turns into offline play.
            LogIn("");
            Assert.True(Game.RunUntil(() => Game.Text("Canvas/Auth/LogInButton/Text") == "PLAY OFFLINE"));
            Assert.Equal("Cannot connect to the server.\nCheck your internet connection.", Game.Text("Canvas/CantConnect"));
            // The TryConnection text must be hidden while the failure message shows.
            Assert.False(EngineLoop.Find("Canvas/TryConnection").GetComponent<UnityEngine.UI.Text>().enabled);

            // A second click on the same button, now reading PLAY OFFLINE, starts the battle scene
            // as Guest.
            Assert.True(EngineLoop.Click("Canvas/Auth/LogInButton"));
            Assert.True(Game.RunUntil(() => Game.Scene() == "BattleScene"));
            Assert.Equal("Guest", PlayerManager.Instance.playerName);
        }

        [Fact]
        public void WrongClientVersionShowsRequiredVersionAndOffersToPlayOffline()
        {
            GameServer server = StartServer(requiredClientVersion: 3);
            try
            {
                Game.Start("LoadingScene");
                LogIn("Dave");
                Assert.True(Game.RunUntil(() => Game.Text("Canvas/Auth/LogInButton/Text") == "PLAY OFFLINE"));
                // The server's required version 3 is shown as v3.0, and the game stays in the
                // loading scene.
                Assert.Equal("Your game version is out of date. Please update the game to version v3.0.", Game.Text("Canvas/CantConnect"));
                Assert.Equal("LoadingScene", Game.Scene());
            }
            finally
            {
                server.Stop();
            }
        }
    
        [Fact]
        public void WebBuildLogsInOverWebSocket()
        {
            PlayerStore players = new PlayerStore(null);
            bool isNew;
            // The player record is made with tutorialIndex 3 before the server starts, so the
            // log-in must reach the main menu with that index.
            players.GetOrCreate("Eve", out isNew).tutorialIndex = 3;
            GameServer server = new GameServer(players, 0);
            // TCP port 0 is passed for the game's port, and the WebSocket endpoint listens on
            // 21122.
            server.Start(0, 21122); // no TCP on the game's port: only the WebSocket endpoint answers
            // IsWebGL is static, so it stays set across tests; the finally block resets it before
            // the server stops.
            EngineLoop.IsWebGL = true;
            try
            {
                Game.Start("LoadingScene");
                LogIn("Eve");
                Assert.True(Game.RunUntil(() => Game.Scene() == "MainMenuScene"));
                Assert.Equal("Eve", PlayerManager.Instance.playerName);
                Assert.Equal(3, TutorialManager.Instance.targetTutorialBattleIndex);
            }
            finally
            {
                EngineLoop.IsWebGL = false;
                server.Stop();
            }
        }
    }
}
