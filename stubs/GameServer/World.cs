// Server stand-in: the user's game world (leagues, clubs, squads, fixtures), GAME_CREATE and GAME_DATA. No part of the game.
// Names come from the small made-up lists below.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServerStandIn
{
    public partial class GameServer
    {
        static readonly string[] FirstNames = { "Alf", "Bert", "Cal", "Dev", "Ern", "Finn", "Gus", "Hal", "Ike", "Jem", "Kit", "Lew", "Mo", "Ned", "Oz", "Pip" };
        static readonly string[] LastNames = { "Ashby", "Barlow", "Crick", "Dunmore", "Elwood", "Fenwick", "Garside", "Holt", "Inchley", "Jessop", "Kettle", "Lumb", "Marsh", "Noakes", "Oddie", "Pell" };
        static readonly string[] Places = { "Oak", "Ash", "Elm", "Stone", "River", "Hill", "Mill", "Fern", "Brook", "Thorn" };
        static readonly string[] PlaceEnds = { "field", "ford", "wood", "ton", "bury", "dale", "ham", "worth" };
        static readonly string[] ClubEnds = { "CC", "Rovers", "Wanderers", "XI", "Strikers", "Nomads" };
        const int SquadSize = 15;

        // Club names taken by users' games, compared without case.
        readonly HashSet<string> takenClubNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        // GAME_DATA: the user's game, saved with the project's own GameCodec.
        internal void SendGameData(Connection c) =>
            c.Send(new GameDataMessage { data = new GameCodec().Save(c.Session.User.Game) });

        [Handles(CricketMessage.GAME_CREATE)]
        void OnGameCreate(Connection c, GameCreateMessage message, byte[] data)
        {
            if (!takenClubNames.Add(message.name.Trim()))
            {
                c.Send(new GameCreateResultMessage { result = false, reason = "name/duplicate" });
                return;
            }
            c.Session.User.Game = NewGame(message.name, message.cityName, message.countryCode);
            SendGameData(c);
            c.Send(new GameCreateResultMessage { result = true });
        }

        /// <summary>A new world: two leagues of ten clubs, the user's club first in the lower one, year and week 0.</summary>
        internal Game NewGame(string clubName, string cityName, string countryCode)
        {
            Game game = new Game { CountryCode = CountryCode.GetByCode(countryCode) };
            int cricketerId = 0;
            for (int level = 0; level < 2; level++)
            {
                League league = new League { Level = level };
                game.Leagues.Add(league);
                for (int i = 0; i < 10; i++)
                {
                    bool user = level == 1 && i == 0;
                    string city = user ? cityName : Pick(Places) + Pick(PlaceEnds);
                    string name = user ? clubName : city + " " + Pick(ClubEnds);
                    while (!user && (game.Clubs.Any(o => o.Name == name) || name == clubName)) name = Pick(Places) + Pick(PlaceEnds) + " " + Pick(ClubEnds);
                    Club club = new Club
                    {
                        Id = game.Clubs.Count, Name = name, CityName = city, CountryCode = game.CountryCode, League = league,
                        ForScore = new Score(), AgainstScore = new Score(),
                        JerseyColour = Random.Next(0x1000000), ArmsColour = Random.Next(0x1000000), CollarColour = Random.Next(0x1000000),
                    };
                    for (int n = 0; n < SquadSize; n++) club.Cricketers.Add(NewCricketer(cricketerId++, club.Id, n));
                    game.Clubs.Add(club);
                    league.Clubs.Add(club);
                }
                league.Fixtures.AddRange(RoundRobin(league.Clubs));
            }
            game.UserLeague = game.Leagues[1];
            game.UserClub = game.UserLeague.Clubs[0];
            List<Cricketer> squad = game.UserClub.Cricketers;
            game.Batters = squad.GetRange(0, 11);
            game.Wicketkeeper = squad[6];
            game.Bowlers = squad.GetRange(7, 4);
            return game;
        }

        // Squad places 0-5 bat, 6 keeps wicket, 7-10 bowl, the rest field; each is a little better at its own part.
        Cricketer NewCricketer(int id, int clubId, int place)
        {
            int role = place < 6 ? Skill.BATTER : place == 6 ? Skill.WICKETKEEPER : place < 11 ? Skill.BOWLER : Skill.FIELDER;
            Cricketer cricketer = new Cricketer
            {
                Id = id, ClubId = clubId, Name = Pick(FirstNames) + " " + Pick(LastNames), FaceType = Random.Next(3),
                FaceParts = Enumerable.Range(0, 6).Select(_ => Random.Next(8)).ToArray(),
            };
            cricketer.ImageHash = cricketer.FaceType + "-" + string.Join(".", cricketer.FaceParts);
            for (int s = 0; s < Skill.NUM_SKILLS; s++)
                cricketer.Skills[s] = Enumerable.Range(0, Cricketer.NUM_SKILL_SLOTS)
                    .Select(_ => new Skill { Value = Random.Next(1, 4) + (s == role ? 1 : 0), Variant = Random.Next(4) }).ToArray();
            return cricketer;
        }

        // Each club meets every other once (circle method): nine weeks of five fixtures, home and away alternating.
        static IEnumerable<Fixture> RoundRobin(List<Club> clubs)
        {
            int n = clubs.Count;
            for (int week = 0; week < n - 1; week++)
                for (int i = 0; i < n / 2; i++)
                {
                    int a = i == 0 ? 0 : 1 + (week + i - 1) % (n - 1), b = 1 + (week + n - 2 - i) % (n - 1);
                    bool swap = (week + i) % 2 == 1;
                    yield return new Fixture
                    {
                        HomeClubId = clubs[swap ? b : a].Id, AwayClubId = clubs[swap ? a : b].Id, HomeScore = new Score(), AwayScore = new Score(),
                        Week = (short)week, Deliveries = new List<Delivery>(),
                    };
                }
        }

        string Pick(string[] list) => list[Random.Next(list.Length)];
    }
}
