// Host example: the console program standing in for the app's player: boots the game, runs about 60 frames a second
// and between frames carries out the lines typed on stdin (README, "Start"). No part of the game.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;

namespace CricketHost
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            // The game connects to CRICKET_SERVER_ADDRESS; unset, to the server stand-in's default place on this machine.
            if (Environment.GetEnvironmentVariable("CRICKET_SERVER_ADDRESS") == null)
                Environment.SetEnvironmentVariable("CRICKET_SERVER_ADDRESS", "ws://127.0.0.1:9001/");
            Host host = new Host(args.Length > 0 ? args[0] : Path.Combine("run", "prefs.json"));
            BlockingCollection<string> lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                for (string line; (line = Console.ReadLine()) != null;) lines.Add(line);
                lines.Add("quit");
            }) { IsBackground = true }.Start();
            host.Boot();
            while (!host.Quitting)
                host.Run(1, () =>
                {
                    while (!host.Quitting && lines.TryTake(out string line))
                    {
                        string output = host.Execute(line);
                        Console.WriteLine("> " + line + (output == "" ? "" : "\n" + output));
                    }
                    return host.Quitting;
                });
            Environment.Exit(0);
        }
    }
}
