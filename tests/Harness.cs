using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using CricketHost;
using GameServerStandIn;
using Xunit;

// Starts the game as the README does, in-process: the server stand-in on a free loopback port, then the host with fresh prefs.
public static class Harness
{
    public static (GameServer server, Host host) Start(string name)
    {
        GameServer server = new GameServer(FreePort());
        server.Start();
        Host host = Boot(name, server.Port);
        Assert.True(host.RunUntil(() => host.CurrentMenu == "MainMenu"), "MainMenu not reached: " + host.CurrentMenu);
        return (server, host);
    }

    // A host booted against the port (a server there or not), with a fresh prefs file.
    public static Host Boot(string name, int port)
    {
        Environment.SetEnvironmentVariable("CRICKET_SERVER_ADDRESS", $"ws://127.0.0.1:{port}/");
        Host host = new Host(Path.Combine(Path.GetTempPath(), $"cricket-{name}-{Guid.NewGuid():N}.json"));
        host.Boot();
        return host;
    }

    public static int FreePort()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    public static void Stop(GameServer server) => server.Stop();
}
