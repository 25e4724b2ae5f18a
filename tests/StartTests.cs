/*
 * Covers the game's start: a session id stored on first launch is reused by a restarted host, an
 * injected out-of-sequence message ends on the exception menu, and five failed connection tries
 * end there too until Connect finds a started server.
 */
using System;
using GameServerStandIn;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void GameStartsOnMainMenuAndResumesItsSessionAfterARestart()
    {
        var (server, host) = Harness.Start("start");
        try
        {
            Assert.Contains("TestLoginButton [button] [hidden]", host.Show());
            string session = PlayerPrefs.GetString("session_id");
            Assert.NotEqual("", session);
            // After quit, a new host reads the same prefs file, so it must find the stored session
            // id.
            host.Execute("quit");
            CricketHost.Host again = new CricketHost.Host(PlayerPrefs.FilePath);
            again.Boot();
            Assert.True(again.RunUntil(() => again.CurrentMenu == "MainMenu"));
            Assert.Equal(session, PlayerPrefs.GetString("session_id"));
        }
        finally { Harness.Stop(server); }
    }

    [Fact]
    public void FrameOutOfSequenceEndsOnExceptionMenu()
    {
        var (server, host) = Harness.Start("sequence");
        try
        {
            // The PING is fed straight into NetworkManager as if it had been received.
            NetworkManager.Instance.OnMessage(9, CricketMessage.PING, "{}", 0, null);
            Assert.True(host.RunUntil(() => host.CurrentMenu == "ExceptionMenu"));
            Assert.Equal("Problem with server messages", host.Menu<ExceptionMenuHandler>().Message.text);
        }
        finally { Harness.Stop(server); }
    }

    [Fact]
    public void FiveFailedConnectionTriesEndOnExceptionMenuUntilConnectFindsTheServer()
    {
        // RECONNECT_DELAY is static, so its value is saved here and restored in finally, leaving
        // other tests unaffected.
        float delay = NetworkManager.RECONNECT_DELAY;
        int tries = 0;
        Action<string> count = line => tries += line.StartsWith("WebSocketMessageTransport: Connect") ? 1 : 0;
        // A short delay lets the five retries finish quickly.
        NetworkManager.RECONNECT_DELAY = 0.05f;
        Debug.Logged += count;
        int port = Harness.FreePort();
        // The server is created on a free port but not started, so every connection try fails
        // until Start is called below.
        GameServer server = new GameServer(port);
        try
        {
            var host = Harness.Boot("noserver", port);
            Assert.True(host.RunUntil(() => host.CurrentMenu == "ExceptionMenu"));
            Assert.Equal(5, tries);
            Assert.Equal("Can't connect to server", host.Menu<ExceptionMenuHandler>().Message.text);
            Assert.Equal("Connect", host.Menu<ExceptionMenuHandler>().ButtonText.text);
            server.Start();
            host.Execute("OnConnectButton");
            Assert.True(host.RunUntil(() => host.CurrentMenu == "MainMenu"));
        }
        finally
        {
            Debug.Logged -= count;
            NetworkManager.RECONNECT_DELAY = delay;
            server.Stop();
        }
    }
}
