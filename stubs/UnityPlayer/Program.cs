// Stand-in for the Unity player of a built game: runs the frame loop from LoadingScene at 1/30 s in real time and takes typed commands.
// With --edit it plays the Unity editor's part instead: a prefab opened in edit mode and its public methods called as inspector buttons.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;

namespace UnityPlayer
{
    public static class Program
    {
        private const string EndOfInput = "\0eof";

        // Options: --mobile, --webgl, --edit [<resource>]. Commands (one a line): click <path> [right], type <path> <text>, key <KeyCode>,
        // mouse <move|down|up> <button> <x> <y>, wait <seconds>, dump [<path>], call <path> <Component>.<Method> [args], quit.
        public static int Main(string[] args)
        {
            string editedPrefab = null;
            for (int i = 0; i < args.Length; i++)
            {
                string arg = args[i];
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
                    if (i + 1 < args.Length && !args[i + 1].StartsWith("--"))
                    {
                        editedPrefab = args[++i];
                    }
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
            if (EngineLoop.IsPlaying)
            {
                Guard(delegate() { EngineLoop.Start("LoadingScene"); });
            }
            else
            {
                // The Unity project's folder that LevelDataPrefab.SerializeToXml writes to, relative to the game's assembly.
                Directory.CreateDirectory(Path.Combine(AppContext.BaseDirectory, "../../Assets/Resources/Data/LevelsXML"));
                if (editedPrefab != null)
                {
                    Guard(delegate() { OpenPrefab(editedPrefab); });
                }
            }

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
                // Each frame advances game time by exactly FixedStep. Unity's player instead
                // measures a varying Time.deltaTime. When the loop falls behind the wall clock,
                // the sleep is skipped, so the late frames run back to back at the same fixed step
                // rather than one longer frame.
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
                        string target = Rest(command, 1);
                        if (target.EndsWith(" right"))
                        {
                            EngineLoop.Click(target.Substring(0, target.Length - 6), UnityEngine.EventSystems.PointerEventData.InputButton.Right);
                        }
                        else
                        {
                            EngineLoop.Click(target);
                        }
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
                    case "call":
                        Call(words[1], words[2], words.Length > 3 ? Rest(command, 3).Split(' ') : new string[0]);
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

        // The prefab at Resources/<resource>.json put in the scene under its own name, as the editor opens it.
        private static void OpenPrefab(string resource)
        {
            GameObject asset = Resources.Load(resource) as GameObject;
            if (asset == null)
            {
                Console.Error.WriteLine("no prefab " + resource);
                return;
            }
            // Unity's Object.Instantiate names the copy after the original with a "(Clone)"
            // suffix. Setting the name back keeps the opened prefab findable by its own name in
            // the paths given to later call and dump commands.
            GameObject opened = (GameObject)UnityEngine.Object.Instantiate(asset);
            opened.name = asset.name;
        }

        // An inspector button: the public method of the component (by class name) on the object at path, with the typed arguments.
        private static void Call(string path, string componentAndMethod, string[] args)
        {
            GameObject go = EngineLoop.Find(path);
            string[] parts = componentAndMethod.Split('.');
            Component component = null;
            if (go != null)
            {
                foreach (Component candidate in go.GetComponents(typeof(Component)))
                {
                    if (candidate.GetType().Name == parts[0])
                    {
                        component = candidate;
                    }
                }
            }
            MethodInfo method = component == null || parts.Length < 2 ? null : component.GetType().GetMethod(parts[1], BindingFlags.Public | BindingFlags.Instance);
            if (method == null || method.GetParameters().Length != args.Length)
            {
                Console.Error.WriteLine("call: no public method " + componentAndMethod + " with " + args.Length + " arguments on " + path);
                return;
            }
            object[] values = new object[args.Length];
            for (int i = 0; i < args.Length; i++)
            {
                values[i] = Convert.ChangeType(args[i], method.GetParameters()[i].ParameterType, CultureInfo.InvariantCulture);
            }
            object result = null;
            Guard(delegate() { result = method.Invoke(component, BindingFlags.DoNotWrapExceptions, null, values, null); });
            Console.Out.WriteLine("called " + componentAndMethod + (result != null ? ": " + result : ""));
            Console.Out.Flush();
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
