using System;
using UnityEngine;

namespace SlotPlayer
{
    // dotnet run --project player [prefs-file] [seed]: starts the game at its splash and reads commands.
    public static class Program
    {
        public static void Main(string[] args)
        {
            var host = new Host(args.Length > 0 ? args[0] : "PlayerPrefs.json", Console.Out,
                args.Length > 1 ? int.Parse(args[1]) : Environment.TickCount);
            host.Start();
            string line;
            while (!Engine.HasQuit && (line = Console.ReadLine()) != null)
            {
                if (Console.IsInputRedirected) Console.WriteLine("> " + line);
                host.Execute(line);
            }
            host.Execute("quit");
        }
    }
}
