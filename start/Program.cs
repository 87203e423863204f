// The program: `dotnet run --project start -- [--seconds N] [--data DIR]`. Boots the game (scene
// "Loading") and runs the engine loop at the engine's pace (one frame per 1/30 s of wall-clock time,
// so game time and the server's clock never run ahead of the clock) until the game quits or N
// seconds of game time have passed.
// While a device alert is open, the chosen button's number is read from standard input.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;

namespace Start
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            double seconds = double.PositiveInfinity;
            string dataDir = Environment.GetEnvironmentVariable("GAME_DATA_DIR") ?? "save";
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--seconds" && i + 1 < args.Length) seconds = double.Parse(args[++i], CultureInfo.InvariantCulture);
                else if (args[i] == "--data" && i + 1 < args.Length) dataDir = args[++i];
                else
                {
                    Console.Error.WriteLine("usage: Start [--seconds N] [--data DIR]");
                    return 2;
                }
            }

            // Standard input is read on its own thread; the lines are consumed on the loop thread.
            ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
            Thread reader = new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null) lines.Enqueue(line);
            });
            reader.IsBackground = true;
            reader.Start();

            GameStart.Boot(dataDir);
            EventManager.System.SceneChanged += (now, before) => Console.WriteLine("=== Scene: " + now + " ===");
            Stopwatch wall = Stopwatch.StartNew();
            while (!EngineLoop.QuitRequested && Time.time < seconds)
            {
                if (Prime31.EtceteraAndroid.OpenAlert != null && lines.TryDequeue(out string answer))
                {
                    if (!int.TryParse(answer.Trim(), out int button) || !Prime31.EtceteraAndroid.AnswerAlert(button))
                        Console.WriteLine("No such button: " + answer.Trim());
                }
                double ahead = Time.time - wall.Elapsed.TotalSeconds;
                if (ahead > 0) Thread.Sleep(TimeSpan.FromSeconds(ahead));
                EngineLoop.Step();
            }
            Console.WriteLine(EngineLoop.QuitRequested ? "Quit requested." : "Time limit reached (" + Time.time.ToString("F1", CultureInfo.InvariantCulture) + " s).");
            return 0;
        }
    }
}
