// Server stand-in: a plain match engine. Each delivery draws one skill card of the bowler and one of the batter and a
// result weighted by the two cards' values and chance. No part of the game.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServerStandIn
{
    /// <summary>One match of two clubs (team 0 at home), numbered the way the client's Scorer replays it.</summary>
    public class MatchPlay
    {
        public const int Overs = 2;
        // Per Result (in enum order): the runs it scores and its weight before skill.
        static readonly int[] Runs = { 0, 0, 0, 0, 0, 1, 1, 0, 1, 1, 1, 1, 1, 1, 2, 2, 2, 2, 2, 2, 3, 4, 6 };
        static readonly int[] Weights = { 3, 4, 1, 2, 1, 1, 1, 30, 3, 2, 22, 1, 1, 3, 1, 1, 8, 1, 1, 1, 2, 8, 4 };

        public readonly string Id = Guid.NewGuid().ToString("N");
        public readonly Fixture Fixture;
        public readonly Club[] Clubs;
        public readonly int UserTeam = -1;
        readonly List<Cricketer>[] batters = new List<Cricketer>[2], bowlers = new List<Cricketer>[2];
        readonly Cricketer[] keepers = new Cricketer[2];
        readonly Random random;

        public int State, TeamWonToss;
        public bool ChoseToBat, Auto, Finished, BatterReady;
        public int Innings, Over, Ball, Striker, NonStriker, NextBatter, PowerUp;
        public readonly int[] Score = new int[2], Wickets = new int[2];
        public readonly List<Delivery> Deliveries = new List<Delivery>();
        public Connection Connection;

        public MatchPlay(Game game, Fixture fixture, Random random)
        {
            Fixture = fixture;
            this.random = random;
            Clubs = new[] { game.Clubs[fixture.HomeClubId], game.Clubs[fixture.AwayClubId] };
            for (int t = 0; t < 2; t++)
            {
                bool user = Clubs[t] == game.UserClub;
                if (user) UserTeam = t;
                // A computer club plays its squad places as NewGame made them: 0-10 bat, 6 keeps wicket, 7-10 bowl.
                batters[t] = user ? game.Batters : Clubs[t].Cricketers.GetRange(0, 11);
                bowlers[t] = user ? game.Bowlers : Clubs[t].Cricketers.GetRange(7, 4);
                keepers[t] = user ? game.Wicketkeeper : Clubs[t].Cricketers[6];
            }
        }

        // The toss winner's choice fixes who bats first; the sides swap in the second innings.
        public int BattingTeam => (ChoseToBat ? TeamWonToss : 1 - TeamWonToss) ^ Innings;
        public Cricketer Bowler => bowlers[1 - BattingTeam][Over % bowlers[1 - BattingTeam].Count];
        public Cricketer Keeper => keepers[1 - BattingTeam];

        public void StartInnings(int innings)
        {
            Innings = innings;
            Over = Ball = 0;
            Striker = batters[BattingTeam][0].Id;
            NonStriker = batters[BattingTeam][1].Id;
            NextBatter = 2;
        }

        /// <summary>Plays the next delivery; a power-up (its value) lifts the user's card. Moves on to the next ball,
        /// over or innings, or finishes the match (all out, overs done, or the target passed in the second innings).</summary>
        public Delivery Bowl(int powerUp = 0)
        {
            int bat = BattingTeam, bowl = 1 - bat, bowlSlot = random.Next(20), batSlot = random.Next(20);
            Cricketer bowler = Bowler;
            Skill bowlSkill = bowler.Skills[Skill.BOWLER][bowlSlot], batSkill = Clubs[bat].GetCricketer(Striker).Skills[Skill.BATTER][batSlot];
            Delivery d = new Delivery
            {
                Innings = (byte)Innings, Over = (short)Over, DeliveryNumber = (byte)Ball, BowlerId = bowler.Id, BatterId = Striker, NonStrikerId = NonStriker,
                BowlerSlot = (byte)bowlSlot, BowlerSkillValue = (byte)bowlSkill.Value, BowlerSkillVariant = (byte)bowlSkill.Variant,
                BatterSlot = (byte)batSlot, BatterSkillValue = (byte)batSkill.Value, BatterSkillVariant = (byte)batSkill.Variant,
                Fielder1Id = -1, Fielder2Id = -1, Seconds = (short)random.Next(15, 46),
            };
            int edge = batSkill.Value - bowlSkill.Value;
            if (powerUp > 0 && UserTeam == bowl) { d.BowlerSkillVariant = 127; d.BowlerSkillValue = (byte)powerUp; edge -= 3; }
            if (powerUp > 0 && UserTeam == bat) { d.BatterSkillVariant = 127; d.BatterSkillValue = (byte)powerUp; edge += 3; }
            // Wickets grow less likely and runs of two or more more likely as the batter's card beats the bowler's.
            double[] w = Weights.Select((x, r) => x * Math.Exp(0.3 * edge * (r <= 6 ? -1 : r == 16 || r >= 20 ? 1 : 0))).ToArray();
            double roll = random.NextDouble() * w.Sum();
            int result = 0;
            while (result < w.Length - 1 && (roll -= w[result]) > 0) result++;
            d.Result = (Result)result;
            d.Runs = (byte)Runs[result];
            List<Cricketer> field = batters[bowl];
            if (d.Result == Result.OUT_BATTER_C) d.Fielder1Id = field.Where(x => x != bowler).ElementAt(random.Next(10)).Id;
            if (d.Result == Result.OUT_BATTER_ST) d.Fielder1Id = Keeper.Id;
            if (d.Result == Result.RUNS_1_OUT_BATTER_RO || d.Result == Result.RUNS_1_OUT_NON_STRIKER_RO)
            {
                d.Fielder1Id = field[random.Next(11)].Id;
                if (d.Fielder1Id != Keeper.Id && random.Next(2) == 0) d.Fielder2Id = Keeper.Id;
            }
            Deliveries.Add(d);
            Score[Innings] += d.Runs;
            // The batters cross for each run taken as the Scorer counts them: none on a boundary or a wicket, and
            // the first run of a wide or no-ball is not run.
            bool wicket = result <= 6, extra = d.Result is Result.WIDE_1 or Result.WIDE_2 or Result.NOBALL_1 or Result.NOBALL_2;
            int crossed = wicket || d.Runs == 4 || d.Runs == 6 ? 0 : extra ? d.Runs - 1 : d.Runs;
            if (crossed % 2 == 1) (Striker, NonStriker) = (NonStriker, Striker);
            if (wicket && ++Wickets[Innings] < 10)
            {
                int next = batters[bat][NextBatter++].Id;
                if (d.Result == Result.RUNS_1_OUT_NON_STRIKER_RO) NonStriker = next; else Striker = next;
            }
            if (++Ball == 6)
            {
                Ball = 0;
                Over++;
                (Striker, NonStriker) = (NonStriker, Striker);
            }
            if (Wickets[Innings] == 10 || Over == Overs || Innings == 1 && Score[1] > Score[0])
            {
                if (Innings == 0) StartInnings(1); else Finished = true;
            }
            return d;
        }

        // A tie goes to the away team, as the client's result screens show it.
        public int Winner()
        {
            Score[] s = TeamScores();
            return s[0].Runs > s[1].Runs ? 0 : 1;
        }

        /// <summary>Each team's runs, wickets and overs, home first.</summary>
        public Score[] TeamScores()
        {
            Score[] s = { new Score(), new Score() };
            int first = ChoseToBat ? TeamWonToss : 1 - TeamWonToss;
            foreach (Delivery d in Deliveries)
            {
                Score x = s[first ^ d.Innings];
                x.Runs += (short)Runs[(int)d.Result];
                if ((int)d.Result <= 6) x.Wickets++;
                if (++x.OversBalls == 6) { x.Overs++; x.OversBalls = 0; }
            }
            return s;
        }
    }
}
