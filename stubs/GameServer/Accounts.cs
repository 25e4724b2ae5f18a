// Server stand-in: accounts (create a user, log in) and what a logged-in session is sent. No part of the game.
using System;
using System.Collections.Generic;

namespace GameServerStandIn
{
    public partial class GameServer
    {
        // Users by e-mail, in memory while the server runs.
        internal readonly Dictionary<string, ServerUser> Users = new Dictionary<string, ServerUser>();

        // ZINGERs a skill upgrade to each level costs (index: the level reached, up to 10).
        internal static readonly int[] SkillUpgradeCost = { 0, 0, 10, 20, 35, 50, 70, 90, 120, 150, 200 };

        // CRICKET_SERVER_APP_VERSION, when set, is the app version the server takes; a resume from another
        // version (the client reports "platform|version|build date") is answered "app_version".
        internal static bool IsAppOutOfDate(string appVersion)
        {
            string required = Environment.GetEnvironmentVariable("CRICKET_SERVER_APP_VERSION");
            return !string.IsNullOrEmpty(required) && ((appVersion ?? "") + "||").Split('|')[1] != required;
        }

        // SESSION_INFO, COSTS and the game (when the user has a club) of a logged-in session.
        internal void SendLoggedIn(Connection c)
        {
            SendSessionInfo(c);
            c.Send(new CostsMessage { skillUpgradeCost = SkillUpgradeCost });
            if (c.Session.User.Game != null) SendGameData(c);
        }

        [Handles(CricketMessage.CREATE_USER)]
        void OnCreateUser(Connection c, CreateUserMessage message, byte[] data)
        {
            string email = message.email ?? "";
            if (!email.Contains('@') || !email.Contains('.'))
            {
                c.Send(new CreateUserFailMessage { reason = "email/invalid" });
                return;
            }
            if (Users.ContainsKey(email))
            {
                c.Send(new CreateUserFailMessage { reason = "already_exists" });
                return;
            }
            ServerUser user = new ServerUser { UserId = Guid.NewGuid().ToString("N"), Email = email, Password = message.password };
            Users[email] = user;
            c.Session.User = user;
            SendLoggedIn(c);
            c.Send(new CreateUserSuccessMessage { userId = user.UserId });
        }

        [Handles(CricketMessage.LOGIN)]
        void OnLogin(Connection c, LoginMessage message, byte[] data)
        {
            if (message.authType != AuthTypes.EmailPassword)
            {
                c.Send(new LoginResultMessage { result = false, reason = "authType/unknown" });
                return;
            }
            if (message.identity == null || !Users.TryGetValue(message.identity, out ServerUser user) || user.Password != message.authorization)
            {
                c.Send(new LoginResultMessage { result = false, reason = "bad_credentials" });
                return;
            }
            c.Session.User = user;
            SendLoggedIn(c);
            c.Send(new LoginResultMessage { result = true, sessionId = c.Session.Id });
        }
    }
}
