// Server stand-in: sessions (resume, create, destroy), ping and the messages it only notes. No part of the game.
using System;
using System.Collections.Generic;

namespace GameServerStandIn
{
    /// <summary>A player's account on the stand-in.</summary>
    public class ServerUser
    {
        public string UserId;
        public string Email;
        public string Password;
        public Dictionary<string, float> Assets = new Dictionary<string, float>();
        // The user's game (null until a club is made), sent as GAME_DATA through the project's GameCodec.
        public Game Game;
    }

    public class ServerSession
    {
        public string Id;
        public ServerUser User;
    }

    public partial class GameServer
    {
        internal readonly Dictionary<string, ServerSession> Sessions = new Dictionary<string, ServerSession>();

        internal void SendSessionInfo(Connection c)
        {
            ServerSession session = c.Session;
            c.Send(new SessionInfoMessage
            {
                sessionId = session.Id,
                userId = session.User?.UserId,
                email = session.User?.Email,
                isActivated = session.User != null,
                assets = session.User?.Assets ?? new Dictionary<string, float>(),
                matchId = MatchIdOf(session.User),
            });
        }

        [Handles(CricketMessage.SESSION_RESUME)]
        void OnSessionResume(Connection c, SessionResumeMessage message, byte[] data)
        {
            if (IsAppOutOfDate(message.appVersion))
            {
                c.Send(new SessionResumeResultMessage { result = false, reason = "app_version" });
                return;
            }
            if (string.IsNullOrEmpty(message.sessionId) || !Sessions.TryGetValue(message.sessionId, out ServerSession session))
            {
                c.Send(new SessionResumeResultMessage { result = false, reason = "sessionId/null" });
                return;
            }
            c.Session = session;
            if (session.User != null) SendLoggedIn(c); else SendSessionInfo(c);
            c.Send(new SessionResumeResultMessage { result = true, sessionId = session.Id });
        }

        [Handles(CricketMessage.SESSION_CREATE)]
        void OnSessionCreate(Connection c, SessionCreateMessage message, byte[] data)
        {
            c.Session = new ServerSession { Id = Guid.NewGuid().ToString("N") };
            Sessions[c.Session.Id] = c.Session;
            SendSessionInfo(c);
            c.Send(new SessionCreateSuccessMessage { sessionId = c.Session.Id });
        }

        [Handles(CricketMessage.SESSION_DESTROY)]
        void OnSessionDestroy(Connection c, SessionDestroyMessage message, byte[] data)
        {
            if (c.Session != null) c.Session.User = null;
        }

        [Handles(CricketMessage.PING)]
        void OnPing(Connection c, PingMessage message, byte[] data) => c.Send(new PingMessage());

        [Handles(CricketMessage.FOCUS)]
        void OnFocus(Connection c, FocusMessage message, byte[] data) => Log($"focus {message.focus}");

        [Handles(CricketMessage.NOTIFICATION_PERMISSION)]
        void OnNotificationPermission(Connection c, NotificationPermissionMessage message, byte[] data) => Log($"device token {message.deviceToken}");
    }
}
