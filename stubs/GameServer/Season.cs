// Server stand-in: NEXT_SEASON (promotion and relegation, a new year with new fixtures). No part of the game.
using System.Collections.Generic;
using System.Linq;

namespace GameServerStandIn
{
    public partial class GameServer
    {
        const float PromotionZingers = 50;

        [Handles(CricketMessage.NEXT_SEASON)]
        void OnNextSeason(Connection c, NextSeasonMessage message, byte[] data)
        {
            ServerUser user = c.Session?.User;
            Game game = user?.Game;
            if (game == null || NextFixture(game) != null)
            {
                Log("NEXT_SEASON before the user's club has played all its fixtures: no new season");
                return;
            }
            // The top two of each lower league go up, the bottom two of the league above go down (leagues ordered by level).
            List<List<Club>> tables = game.Leagues.Select(l => l.Clubs.OrderByDescending(x => x.Points)
                .ThenByDescending(x => x.GetNetRunRatio()).ThenByDescending(x => x.Id).ToList()).ToList();
            List<Club> promoted = new List<Club>(), relegated = new List<Club>();
            for (int level = 1; level < tables.Count; level++)
            {
                promoted.AddRange(tables[level].Take(2));
                relegated.AddRange(tables[level - 1].Skip(tables[level - 1].Count - 2));
            }
            foreach (Club club in promoted) MoveClub(game, club, -1);
            foreach (Club club in relegated) MoveClub(game, club, 1);
            game.Year++;
            game.Week = 0;
            game.UserLeague = game.UserClub.League;
            foreach (League league in game.Leagues)
            {
                foreach (Club club in league.Clubs)
                {
                    club.MatchesPlayed = club.Won = club.Points = 0;
                    club.ForScore = new Score();
                    club.AgainstScore = new Score();
                }
                league.Fixtures = RoundRobin(league.Clubs).ToList();
            }
            if (promoted.Contains(game.UserClub)) Reward(c, "league_promoted", new Dictionary<string, float> { ["ZINGER"] = PromotionZingers });
            SendSessionInfo(c);
            SendGameData(c);
            c.Send(new NextSeasonResultMessage { promotedClubIds = promoted.Select(x => x.Id).ToArray(), relegatedClubIds = relegated.Select(x => x.Id).ToArray() });
        }

        // REWARD with the assets before it, then the reward added to the user's assets.
        void Reward(Connection c, string code, Dictionary<string, float> reward, string matchId = null)
        {
            Dictionary<string, float> assets = c.Session.User.Assets;
            c.Send(new RewardMessage { rewardCode = code, matchId = matchId, beforeAssets = new Dictionary<string, float>(assets), rewardAssets = reward });
            foreach (var r in reward) assets[r.Key] = assets.GetValueOrDefault(r.Key) + r.Value;
        }

        static void MoveClub(Game game, Club club, int by)
        {
            club.League.Clubs.Remove(club);
            club.League = game.Leagues[club.League.Level + by];
            club.League.Clubs.Add(club);
        }
    }
}
