// Stand-in for the game's server: console entry point; listens on 127.0.0.1 until Ctrl+C.
// Options: --port <n>, --players <file> (players kept in that JSON file), --client-version <n> (the build version byte required).
using System;
using System.Threading;

namespace EmbattleServer
{
    public static class Program
    {
        /// <summary>The game's NetConstants.TCP_PORT and WEB_SERVER_PORT.</summary>
        public const int DEFAULT_PORT = 21121;
        public const int DEFAULT_WEB_PORT = 21122;

        public static int Main(string[] args)
        {
            int port = DEFAULT_PORT;
            string playersFile = null;
            byte clientVersion = 0;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--port" && i + 1 < args.Length)
                {
                    port = int.Parse(args[++i]);
                }
                else if (args[i] == "--players" && i + 1 < args.Length)
                {
                    playersFile = args[++i];
                }
                else if (args[i] == "--client-version" && i + 1 < args.Length)
                {
                    clientVersion = byte.Parse(args[++i]);
                }
            }

            GameServer server = new GameServer(new PlayerStore(playersFile), clientVersion);
            server.Start(port);

            ManualResetEvent stopped = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stopped.Set();
            };
            stopped.WaitOne();

            server.Stop();
            return 0;
        }
    }
}
