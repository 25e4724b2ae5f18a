// Server stand-in: starts the game server stand-in on 127.0.0.1 at the port given as the first argument, or by
// CRICKET_SERVER_PORT, or 9001. No part of the game.
using System;
using System.Threading;

namespace GameServerStandIn
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string setting = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("CRICKET_SERVER_PORT");
            GameServer server = new GameServer(int.TryParse(setting, out int port) ? port : 9001);
            server.Start();
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
