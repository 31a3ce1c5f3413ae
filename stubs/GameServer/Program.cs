// Stand-in for the game's server: console entry point; listens on 127.0.0.1 until Ctrl+C.
using System;
using System.Threading;

namespace EmbattleServer
{
    public static class Program
    {
        /// <summary>The game's NetConstants.TCP_PORT.</summary>
        public const int DEFAULT_PORT = 21121;

        public static int Main(string[] args)
        {
            int port = DEFAULT_PORT;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--port" && i + 1 < args.Length)
                {
                    port = int.Parse(args[++i]);
                }
            }

            GameServer server = new GameServer();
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
