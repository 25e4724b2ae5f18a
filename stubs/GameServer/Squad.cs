// Server stand-in: the squad's replies (cricketer images, skill upgrades, renames, the team order). No part of the game.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GameServerStandIn
{
    public partial class GameServer
    {
        // Portraits the players sent, by user and cricketer id.
        internal readonly Dictionary<(ServerUser, int), byte[]> Portraits = new Dictionary<(ServerUser, int), byte[]>();

        // Default images by colour, drawn once each.
        readonly Dictionary<int, byte[]> defaultImages = new Dictionary<int, byte[]>();

        // The portrait the user sent for the cricketer, else a 256x256 PNG of one colour taken from its face.
        internal byte[] CricketerImage(ServerUser user, Cricketer cricketer)
        {
            if (Portraits.TryGetValue((user, cricketer.Id), out byte[] png)) return png;
            int h = cricketer.FaceType;
            foreach (int part in cricketer.FaceParts) h = h * 31 + part;
            h &= 0xFFFFFF;
            if (defaultImages.TryGetValue(h, out png)) return png;
            Color32[] pixels = new Color32[256 * 256];
            Array.Fill(pixels, new Color32((byte)h, (byte)(h >> 8), (byte)(h >> 16), 255));
            Texture2D texture = new Texture2D(256, 256);
            texture.SetPixels32(pixels);
            return defaultImages[h] = texture.EncodeToPNG();
        }

        internal void SendCricketerImage(Connection c, Cricketer cricketer) =>
            c.Send(new CricketerImageMessage { cricketerId = cricketer.Id, imageType = 0, data = CricketerImage(c.Session.User, cricketer) });

        [Handles(CricketMessage.LOAD_SQUAD)]
        void OnLoadSquad(Connection c, LoadSquadMessage message, byte[] data)
        {
            foreach (Cricketer cricketer in c.Session.User.Game.UserClub.Cricketers) SendCricketerImage(c, cricketer);
        }

        // With data the image is kept, without it forgotten; either way the cricketer's image comes back.
        [Handles(CricketMessage.CRICKETER_IMAGE)]
        void OnCricketerImage(Connection c, CricketerImageMessage message, byte[] data)
        {
            ServerUser user = c.Session.User;
            if (data != null) Portraits[(user, message.cricketerId)] = data;
            else Portraits.Remove((user, message.cricketerId));
            SendCricketerImage(c, user.Game.UserClub.GetCricketer(message.cricketerId));
        }

        // The skill goes up one when the ZINGER balance covers the next level's cost.
        [Handles(CricketMessage.UPGRADE_SKILL)]
        void OnUpgradeSkill(Connection c, UpgradeSkillMessage message, byte[] data)
        {
            ServerUser user = c.Session.User;
            Skill skill = user.Game.UserClub.GetCricketer(message.cricketerId).Skills[message.skillType][message.skillSlot];
            float balance = user.Assets.GetValueOrDefault("ZINGER");
            if (skill.Value + 1 < SkillUpgradeCost.Length && SkillUpgradeCost[skill.Value + 1] <= balance)
            {
                user.Assets["ZINGER"] = balance - SkillUpgradeCost[skill.Value + 1];
                skill.Value++;
            }
            SendGameData(c);
            c.Send(new InAppPurchaseResultMessage { result = true, assets = user.Assets });
            c.Send(new UpgradeSkillMessage { cricketerId = message.cricketerId, skillType = message.skillType, skillSlot = message.skillSlot });
        }

        [Handles(CricketMessage.CRICKETER_UPDATE_NAME)]
        void OnCricketerUpdateName(Connection c, CricketerUpdateNameMessage message, byte[] data) =>
            c.Session.User.Game.UserClub.GetCricketer(message.cricketerId).Name = message.name;

        [Handles(CricketMessage.UPDATE_TEAM)]
        void OnUpdateTeam(Connection c, UpdateTeamMessage message, byte[] data)
        {
            Game game = c.Session.User.Game;
            game.Batters = message.batterCricketerIds.Select(game.UserClub.GetCricketer).ToList();
            game.Bowlers = message.bowlerCricketerIds.Select(game.UserClub.GetCricketer).Where(b => b != null).ToList();
            game.Wicketkeeper = game.UserClub.GetCricketer(message.wicketkeeperCricketerId);
            SendGameData(c);
        }
    }
}
