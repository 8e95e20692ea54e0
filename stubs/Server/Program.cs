// Stand-in for NezBomber's game server (not the real server): starts it on this machine.
using System;
using System.IO;
using System.Threading;

namespace NezBomber.Server
{
    public static class Program
    {
        /// <summary>
        /// Arguments: port (2048), players (2, at most 4: the map has four spawns), map (the game's level1.tmx).
        /// </summary>
        static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 2048;
            var players = args.Length > 1 ? int.Parse(args[1]) : 2;
            var map = args.Length > 2 ? args[2] : Path.Combine(AppContext.BaseDirectory, "level1.tmx");
            if (players < 1 || players > 4)
            {
                Console.WriteLine("Players: 1 to 4");
                return;
            }

            new GameServer(port, players, map).start();
            Console.WriteLine("Listening on 127.0.0.1:" + port + " for " + players + " players");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
