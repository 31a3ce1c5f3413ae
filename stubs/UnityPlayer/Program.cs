// Stand-in for the Unity player of a built game: runs the frame loop from LoadingScene at 1/30 s in real time and takes typed commands.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Threading;
using UnityEngine;

namespace UnityPlayer
{
    public static class Program
    {
        private const string EndOfInput = "\0eof";

        // Options: --mobile, --webgl, --edit. Commands (one a line): click <path>, type <path> <text>, key <KeyCode>,
        // mouse <move|down|up> <button> <x> <y>, wait <seconds>, dump [<path>], quit.
        public static int Main(string[] args)
        {
            foreach (string arg in args)
            {
                if (arg == "--mobile")
                {
                    EngineLoop.IsMobile = true;
                }
                else if (arg == "--webgl")
                {
                    EngineLoop.IsWebGL = true;
                }
                else if (arg == "--edit")
                {
                    EngineLoop.IsPlaying = false;
                }
                else
                {
                    Console.Error.WriteLine("unknown option " + arg + " (options: --mobile, --webgl, --edit)");
                    return 2;
                }
            }

            BlockingCollection<string> commands = new BlockingCollection<string>();
            Thread reader = new Thread(delegate()
            {
                string line;
                while ((line = Console.In.ReadLine()) != null)
                {
                    commands.Add(line);
                }
                commands.Add(EndOfInput);
            });
            reader.IsBackground = true;
            reader.Start();

            EngineLoop.Reset();
            Guard(delegate() { EngineLoop.Start("LoadingScene"); });

            System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
            double nextFrame = EngineLoop.FixedStep;
            int waitFrames = 0;
            while (!EngineLoop.QuitRequested)
            {
                string command;
                while (waitFrames == 0 && !EngineLoop.QuitRequested && commands.TryTake(out command))
                {
                    if (command == EndOfInput || !Execute(command.Trim(), ref waitFrames))
                    {
                        return 0;
                    }
                }
                if (waitFrames > 0)
                {
                    waitFrames--;
                }
                double sleep = nextFrame - clock.Elapsed.TotalSeconds;
                if (sleep > 0)
                {
                    Thread.Sleep(TimeSpan.FromSeconds(sleep));
                }
                nextFrame += EngineLoop.FixedStep;
                Guard(delegate() { EngineLoop.RunFrames(1, EngineLoop.FixedStep); });
            }
            return 0;
        }

        // Like the Unity player: an exception is logged and the game goes on.
        private static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        // false = quit.
        private static bool Execute(string command, ref int waitFrames)
        {
            if (command.Length == 0)
            {
                return true;
            }
            string[] words = command.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            try
            {
                switch (words[0])
                {
                    case "quit":
                        return false;
                    case "click":
                        EngineLoop.Click(Rest(command, 1));
                        break;
                    case "type":
                        EngineLoop.Type(words[1], words.Length > 2 ? Rest(command, 2) : "");
                        break;
                    case "key":
                        EngineLoop.Key((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
                        break;
                    case "mouse":
                        EngineLoop.Mouse(words[1], int.Parse(words[2], CultureInfo.InvariantCulture),
                            float.Parse(words[3], CultureInfo.InvariantCulture), float.Parse(words[4], CultureInfo.InvariantCulture));
                        break;
                    case "wait":
                        waitFrames = (int)Math.Ceiling(float.Parse(words[1], CultureInfo.InvariantCulture) / EngineLoop.FixedStep - 1e-4);
                        break;
                    case "dump":
                        Console.Out.Write(EngineLoop.Dump(words.Length > 1 ? Rest(command, 1) : null));
                        Console.Out.Flush();
                        break;
                    default:
                        Console.Error.WriteLine("unknown command: " + command);
                        break;
                }
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException || e is OverflowException)
            {
                Console.Error.WriteLine("bad command: " + command + " (" + e.Message + ")");
            }
            return true;
        }

        // The words from index on, as typed (paths and texts may hold spaces).
        private static string Rest(string command, int index)
        {
            string rest = command;
            for (int i = 0; i < index; i++)
            {
                rest = rest.TrimStart();
                int space = rest.IndexOf(' ');
                rest = space < 0 ? "" : rest.Substring(space + 1);
            }
            return rest.Trim();
        }
    }
}
