// The start program (host side, not part of the game): `--data DIR` and `--server URL`, then frames in real
// time (about 30 a second) with the player's typed lines as input, until Application.Quit or end of input.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        // Without --data, saves go to a "data" folder under the current directory.
        string data = Path.Combine(Directory.GetCurrentDirectory(), "data");
        string server = null;
        // Arguments are read in pairs, so a flag with no value after it, or any unknown word,
        // prints the usage and exits before the game boots.
        for (int i = 0; i < args.Length; i += 2)
        {
            if (i + 1 < args.Length && args[i] == "--data")
            {
                data = args[i + 1];
            }
            else if (i + 1 < args.Length && args[i] == "--server")
            {
                server = args[i + 1];
            }
            else
            {
                Console.WriteLine("usage: Start [--data DIR] [--server URL]");
                return;
            }
        }
        var lines = new ConcurrentQueue<string>();
        // Console.ReadLine blocks, so a separate thread reads it; at end of input it queues
        // "quit", which ends the loop below. Marking it as a background thread lets the process
        // exit while it waits.
        var reader = new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                lines.Enqueue(line);
            }
            lines.Enqueue("quit");
        });
        reader.IsBackground = true;
        Game.Boot(data, server);
        reader.Start();
        var clock = Stopwatch.StartNew();
        double last = 0;
        while (!Application.quitRequested)
        {
            // This sleeps until 1/30 s after the last frame. For example, with last = 1.0 and 1.01
            // s elapsed, it sleeps (1.0333 − 1.01) × 1000 ≈ 23 ms. A late frame clamps the wait to
            // 0.
            Thread.Sleep(Math.Max(0, (int)((last + 1 / 30.0 - clock.Elapsed.TotalSeconds) * 1000)));
            // Every line typed since the last frame runs before that frame. Blank lines are
            // skipped.
            while (lines.TryDequeue(out string line))
            {
                if (line.Trim() != "" && !PlayerInput.Execute(line))
                {
                    Console.WriteLine(PlayerInput.Usage);
                }
            }
            double now = clock.Elapsed.TotalSeconds;
            // dt is the real time since the previous frame, so a slow frame passes a larger step.
            Game.Run(1, (float)(now - last));
            last = now;
        }
    }
}
