using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

namespace Triglav.Player
{
    /// <summary>
    /// The start: registers the game's scenes and prefabs (Game), loads the Boot scene (and, once its
    /// install check passed, the one --scene names) and runs the frame loop on the commands typed on
    /// stdin, one a line (`help`).
    /// Typed at a terminal, the game runs in real time between commands; with input from a pipe or
    /// a file the commands run one after another. Application.Quit, `quit` or the end of input ends it.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string scene = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--scene" && i + 1 < args.Length) scene = args[++i];
                else if (args[i].StartsWith("--scene=")) scene = args[i].Substring("--scene=".Length);
            }

            Game.register();
            Console.Write(Game.start(scene));
            if (Console.IsInputRedirected) runScript();
            else runInteractive();
            // The end of the input quits the game as its own quit does (PlayerPrefs are written).
            if (!Engine.quitRequested) Application.Quit();
            return 0;
        }

        static void runScript()
        {
            string line;
            while (!Engine.quitRequested && (line = Console.ReadLine()) != null)
            {
                Console.Write(Game.command(line));
            }
        }

        static void runInteractive()
        {
            BlockingCollection<string> lines = new BlockingCollection<string>();
            Thread reader = new Thread(() =>
            {
                string l;
                while ((l = Console.ReadLine()) != null) lines.Add(l);
                lines.CompleteAdding();
            });
            reader.IsBackground = true;
            reader.Start();

            Console.Write("> ");
            Stopwatch clock = Stopwatch.StartNew();
            double next = 0;
            while (!Engine.quitRequested && !lines.IsCompleted)
            {
                string line;
                if (lines.TryTake(out line))
                {
                    Console.Write(Game.command(line));
                    if (!Engine.quitRequested) Console.Write("> ");
                    next = clock.Elapsed.TotalSeconds;
                    continue;
                }
                Console.Write(Game.step(1));
                next += Game.frameTime;
                double wait = next - clock.Elapsed.TotalSeconds;
                if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
            }
        }
    }
}
