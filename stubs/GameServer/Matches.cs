// Server stand-in: the user's match against a computer club (next fixture, toss, live play, auto play, power-ups,
// forfeit, resume) and the week's results in the user's game. No part of the game.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GameServerStandIn
{
    public partial class GameServer
    {
        // The computer's pause before it calls, chooses or is ready to bat.
        const int PauseMs = 500;
        const int WinPoints = 2;
        readonly Dictionary<ServerUser, MatchPlay> matches = new Dictionary<ServerUser, MatchPlay>();

        internal string MatchIdOf(ServerUser user) => user != null && matches.TryGetValue(user, out MatchPlay m) ? m.Id : null;

        MatchPlay MatchOf(Connection c)
        {
            if (c.Session?.User == null || !matches.TryGetValue(c.Session.User, out MatchPlay m)) return null;
            m.Connection = c;
            return m;
        }

        // Runs the computer's move after a pause, if the match is still where it was.
        void Later(MatchPlay m, Func<bool> still, Action move) => Task.Delay(PauseMs).ContinueWith(_ =>
        {
            lock (Lock)
                try { if (!m.Finished && still()) move(); }
                catch (Exception e) { Log("computer's move failed: " + e.Message); }
        });

        [Handles(CricketMessage.NEXT_FIXTURE)]
        void OnNextFixture(Connection c, NextFixtureMessage message, byte[] data)
        {
            Game game = c.Session?.User?.Game;
            Fixture fixture = game == null ? null : NextFixture(game);
            if (fixture == null) return;
            MatchPlay m = matches[c.Session.User] = new MatchPlay(game, fixture, Random) { Auto = message.autoMatch, Connection = c };
            SendMatchCreate(m);
        }

        // The user's club's first fixture not yet played, or null when the season is over for it.
        static Fixture NextFixture(Game game) =>
            game.UserLeague.Fixtures.FirstOrDefault(f => f.MatchId == null && (f.HomeClubId == game.UserClub.Id || f.AwayClubId == game.UserClub.Id));

        void SendMatchCreate(MatchPlay m) => m.Connection.Send(new MatchCreateSuccessMessage
        {
            id = m.Id, cityName = m.Clubs[0].CityName, homeClubId = m.Clubs[0].Id, awayClubId = m.Clubs[1].Id, autoMatch = m.Auto,
        });

        void SendState(MatchPlay m, int state)
        {
            m.State = state;
            SendState(m);
        }

        void SendState(MatchPlay m) => m.Connection.Send(new MatchStateMessage
        {
            awayWonToss = m.TeamWonToss == 1, choseToBat = m.ChoseToBat, autoMatchRequestTeam = m.UserTeam, state = m.State,
            numInnings = 2, numOvers = MatchPlay.Overs,
        });

        // The state first, then one image per cricketer of both clubs: the order the match start screen counts them.
        void SendStateAndImages(MatchPlay m, int state)
        {
            SendState(m, state);
            foreach (Club club in m.Clubs)
                foreach (Cricketer cricketer in club.Cricketers) SendCricketerImage(m.Connection, cricketer);
        }

        [Handles(CricketMessage.MATCH_READY)]
        void OnMatchReady(Connection c, MatchReadyMessage message, byte[] data)
        {
            MatchPlay m = MatchOf(c);
            if (m == null) return;
            // The start screen's ready (which counts the images) leads to the orders, the next one (the toss screen's) to the toss.
            if (m.State == Match.STATE_START) SendStateAndImages(m, Match.STATE_ORDERS);
            else SendState(m, m.State == Match.STATE_ORDERS ? Match.STATE_COIN_TOSS_CALL : m.State);
            if (m.State == Match.STATE_COIN_TOSS_CALL && m.UserTeam == Match.TEAM_HOME)
                Later(m, () => m.State == Match.STATE_COIN_TOSS_CALL, () => Toss(m, Random.Next(2) == 0));
            if (m.State == Match.STATE_PLAY) SendPosition(m, true, true);
        }

        [Handles(CricketMessage.COIN_TOSS_CALL)]
        void OnCoinTossCall(Connection c, CoinTossCallMessage message, byte[] data)
        {
            MatchPlay m = MatchOf(c);
            if (m?.State == Match.STATE_COIN_TOSS_CALL && m.UserTeam == Match.TEAM_AWAY) Toss(m, message.awayCalledHeads);
        }

        // The away side calls; the coin lands heads or tails. A computer winner chooses now and says so after a pause.
        void Toss(MatchPlay m, bool awayCalledHeads)
        {
            m.TeamWonToss = (Random.Next(2) == 0) == awayCalledHeads ? Match.TEAM_AWAY : Match.TEAM_HOME;
            if (m.TeamWonToss != m.UserTeam) m.ChoseToBat = Random.Next(2) == 0;
            SendState(m, Match.STATE_COIN_TOSS_CHOOSE);
            m.Connection.Send(new CoinTossResultMessage { awayWonToss = m.TeamWonToss == Match.TEAM_AWAY });
            ComputerChooses(m);
        }

        void ComputerChooses(MatchPlay m)
        {
            if (m.TeamWonToss != m.UserTeam)
                Later(m, () => m.State == Match.STATE_COIN_TOSS_CHOOSE, () =>
                {
                    Choose(m, m.ChoseToBat);
                    SendState(m);
                    m.Connection.Send(new CoinTossChoiceMessage(m.ChoseToBat));
                });
        }

        void Choose(MatchPlay m, bool bat)
        {
            m.ChoseToBat = bat;
            m.State = Match.STATE_PLAY;
            m.StartInnings(0);
        }

        [Handles(CricketMessage.COIN_TOSS_CHOICE)]
        void OnCoinTossChoice(Connection c, CoinTossChoiceMessage message, byte[] data)
        {
            MatchPlay m = MatchOf(c);
            if (m?.State == Match.STATE_COIN_TOSS_CHOOSE && m.TeamWonToss == m.UserTeam) Choose(m, message.choseToBat);
        }

        // Where play stands: the innings and over when asked for, the next delivery, and a computer batter's readiness.
        void SendPosition(MatchPlay m, bool innings, bool over, bool live = true)
        {
            Connection c = m.Connection;
            int bat = m.BattingTeam;
            if (innings) c.Send(new InningsStartMessage { innings = m.Innings, battingClubId = m.Clubs[bat].Id, bowlingClubId = m.Clubs[1 - bat].Id });
            if (over) c.Send(new OverStartMessage { over = m.Over, bowlerId = m.Bowler.Id, wicketkeeperId = m.Keeper.Id });
            c.Send(new DeliveryStartMessage { delivery = m.Ball, batterId = m.Striker, nonStrikerId = m.NonStriker });
            int ball = m.Deliveries.Count;
            m.BatterReady = false;
            if (live && bat != m.UserTeam)
                Later(m, () => m.State == Match.STATE_PLAY && m.Deliveries.Count == ball, () =>
                {
                    m.BatterReady = true;
                    m.Connection.Send(new BatterReadyMessage());
                });
        }

        [Handles(CricketMessage.BOWL)]
        void OnBowl(Connection c, BowlMessage message, byte[] data)
        {
            MatchPlay m = MatchOf(c);
            if (m?.State == Match.STATE_PLAY && m.BattingTeam != m.UserTeam && m.BatterReady) Play(m);
        }

        [Handles(CricketMessage.BATTER_READY)]
        void OnBatterReady(Connection c, BatterReadyMessage message, byte[] data)
        {
            MatchPlay m = MatchOf(c);
            if (m?.State == Match.STATE_PLAY && m.BattingTeam == m.UserTeam) Play(m);
        }

        static DeliveryMessage ToMessage(Delivery d) => new DeliveryMessage
        {
            innings = d.Innings, over = d.Over, delivery = d.DeliveryNumber, bowlerSlot = d.BowlerSlot, bowlerSkillVariant = d.BowlerSkillVariant,
            bowlerSkillValue = d.BowlerSkillValue, batterSlot = d.BatterSlot, batterSkillVariant = d.BatterSkillVariant, batterSkillValue = d.BatterSkillValue,
            result = (byte)d.Result, runs = d.Runs, bowlerId = d.BowlerId, batterId = d.BatterId, nonStrikerId = d.NonStrikerId,
            fielder1Id = d.Fielder1Id, fielder2Id = d.Fielder2Id, seconds = d.Seconds,
        };

        // One delivery and what follows it: the next delivery, over or innings, or the match's end.
        void Play(MatchPlay m, bool live = true)
        {
            int innings = m.Innings;
            Connection c = m.Connection;
            c.Send(ToMessage(m.Bowl(m.PowerUp)));
            m.PowerUp = 0;
            c.Send(new DeliveryEndMessage());
            bool newInnings = m.Finished || m.Innings != innings;
            if (newInnings) c.Send(new InningsEndMessage());
            else if (m.Ball == 0) c.Send(new OverEndMessage());
            if (m.Finished) EndMatch(m, Match.MATCH_END_WIN, m.Winner());
            else SendPosition(m, newInnings, m.Ball == 0, live);
        }

        [Handles(CricketMessage.MATCH_AUTO_REQUEST)]
        void OnMatchAutoRequest(Connection c, MatchAutoRequestMessage message, byte[] data)
        {
            MatchPlay m = MatchOf(c);
            if (m == null) return;
            c.Send(new MatchAutoResponseMessage { agreed = true });
            if (m.State < Match.STATE_PLAY)
            {
                m.TeamWonToss = Random.Next(2);
                Choose(m, Random.Next(2) == 0);
                SendState(m);
                SendPosition(m, true, true, false);
            }
            while (!m.Finished) Play(m, false);
        }

        [Handles(CricketMessage.USE_POWER_UP)]
        void OnUsePowerUp(Connection c, UsePowerUpMessage message, byte[] data)
        {
            MatchPlay m = MatchOf(c);
            Dictionary<string, float> assets = c.Session.User?.Assets;
            if (m?.State != Match.STATE_PLAY || message.value < 1 || assets.GetValueOrDefault(message.id) < message.value) return;
            assets[message.id] -= message.value;
            m.PowerUp = message.value;
            c.Send(new InAppPurchaseResultMessage { result = true, productId = message.id, assets = assets });
        }

        [Handles(CricketMessage.MATCH_FORFEIT)]
        void OnMatchForfeit(Connection c, ForfeitMatchMessage message, byte[] data)
        {
            MatchPlay m = MatchOf(c);
            if (m != null) EndMatch(m, Match.MATCH_END_FORFEIT, 1 - m.UserTeam);
        }

        // Everything the client needs to rebuild the match, then MATCH_RESUME.
        [Handles(CricketMessage.MATCH_RESUME)]
        void OnMatchResume(Connection c, MatchResumeMessage message, byte[] data)
        {
            MatchPlay m = MatchOf(c);
            if (m == null) return;
            SendMatchCreate(m);
            SendStateAndImages(m, Math.Max(m.State, Match.STATE_ORDERS));
            foreach (Delivery d in m.Deliveries) c.Send(ToMessage(d));
            if (m.State == Match.STATE_COIN_TOSS_CHOOSE) ComputerChooses(m);
            c.Send(new MatchResumeMessage());
        }

        void EndMatch(MatchPlay m, int endType, int winner)
        {
            Connection c = m.Connection;
            ServerUser user = c.Session.User;
            m.Finished = true;
            matches.Remove(user);
            c.Send(new MatchEndMessage { winningTeam = winner, endType = endType });
            Score[] s = m.TeamScores();
            if (endType == Match.MATCH_END_WIN)
                c.Send(new StatisticsMatchMessage
                {
                    id = Guid.NewGuid().ToString("N"), matchId = m.Id, clubId = m.Clubs.Select(x => x.Id).ToArray(),
                    runs = s.Select(x => (int)x.Runs).ToArray(), wickets = s.Select(x => (int)x.Wickets).ToArray(),
                    overs = s.Select(x => (int)x.Overs).ToArray(), oversBalls = s.Select(x => (int)x.OversBalls).ToArray(),
                    teamWonToss = m.TeamWonToss, choseToBat = m.ChoseToBat, createdTimestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
                });
            if (winner == m.UserTeam)
                Reward(c, "match_win", new Dictionary<string, float> { ["ZINGER"] = 10, ["BATTER1"] = 1, ["BOWLER1"] = 1 }, m.Id);
            PlayWeek(user.Game, m, winner);
            SendSessionInfo(c);
            SendGameData(c);
        }

        // The user's fixture is stored, the week's other fixtures in every league are played out, and the tables follow.
        void PlayWeek(Game game, MatchPlay m, int winner)
        {
            game.Week = m.Fixture.Week;
            Record(game, m, winner);
            foreach (Fixture f in game.Leagues.SelectMany(l => l.Fixtures).Where(f => f.Week == game.Week && f.MatchId == null).ToList())
            {
                MatchPlay o = new MatchPlay(game, f, Random) { TeamWonToss = Random.Next(2) };
                Choose(o, Random.Next(2) == 0);
                while (!o.Finished) o.Bowl();
                Record(game, o, o.Winner());
            }
        }

        static void Record(Game game, MatchPlay m, int winner)
        {
            Score[] s = m.TeamScores();
            Fixture f = m.Fixture;
            f.MatchId = m.Id;
            f.HomeScore = s[0];
            f.AwayScore = s[1];
            f.TeamWonToss = (byte)m.TeamWonToss;
            f.ChoseToBat = m.ChoseToBat;
            f.Year = game.Year;
            f.Deliveries = m.Deliveries;
            for (int t = 0; t < 2; t++)
            {
                Club club = m.Clubs[t];
                club.MatchesPlayed++;
                if (t == winner) { club.Won++; club.Points += WinPoints; }
                Add(club.ForScore, s[t]);
                Add(club.AgainstScore, s[1 - t]);
            }
        }

        static void Add(Score to, Score s)
        {
            int balls = to.OversBalls + s.OversBalls;
            to.Runs += s.Runs;
            to.Wickets += s.Wickets;
            to.Overs += (short)(s.Overs + balls / 6);
            to.OversBalls = (short)(balls % 6);
        }
    }
}
