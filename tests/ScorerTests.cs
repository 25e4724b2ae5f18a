/*
 * Builds a Scorer over a hand-made two-club game and a fixture's delivery list, steps it one
 * delivery at a time with NextDelivery, and checks strike changes, totals, dismissal wording and
 * innings changeover.
 */
using System.Collections.Generic;
using Xunit;

public class ScorerTests
{
    static Club NewClub(int id, params (int id, string name)[] cricketers)
    {
        Club club = new Club { Id = id, Name = "Club " + id, Cricketers = new List<Cricketer>() };
        foreach ((int cid, string name) in cricketers) club.Cricketers.Add(new Cricketer { Id = cid, ClubId = id, Name = name });
        return club;
    }

    static Scorer NewScorer(List<Delivery> deliveries)
    {
        Game game = new Game();
        game.Clubs = new List<Club>
        {
            NewClub(0, (1, "Ann Opener"), (2, "Bea Second"), (3, "Cat Third")),
            NewClub(1, (11, "Dan Quick"), (12, "Eve Safehands")),
        };
        // The away club (1) won the toss and chose not to bat, so club 0 bats first.
        Fixture fixture = new Fixture { HomeClubId = 0, AwayClubId = 1, TeamWonToss = 1, ChoseToBat = false, Deliveries = deliveries };
        return new Scorer(game, fixture);
    }

    /// <summary>
    /// Ball defaults to bowler 11 (Dan Quick) with no fielder, so only the catch names one.
    /// </summary>
    static Delivery Ball(int innings, int over, int number, Result result, int batter, int nonStriker, int bowler = 11, int fielder = -1) =>
        new Delivery { Innings = (byte)innings, Over = (short)over, DeliveryNumber = (byte)number, Result = result, BatterId = batter,
            NonStrikerId = nonStriker, BowlerId = bowler, Fielder1Id = fielder, Fielder2Id = -1, Seconds = 10 };

    [Fact]
    public void ShortInningsCountsRunsExtrasWicketAndEnds()
    {
        Scorer scorer = NewScorer(new List<Delivery>
        {
            Ball(0, 0, 0, Result.RUNS_1, 1, 2),
            Ball(0, 0, 1, Result.WIDE_2, 2, 1),
            Ball(0, 0, 2, Result.OUT_BATTER_C, 1, 2, fielder: 12),
            Ball(0, 0, 3, Result.RUNS_4, 3, 2),
            Ball(0, 0, 4, Result.LEGBYE_1, 3, 2),
            Ball(0, 0, 5, Result.RUNS_0, 2, 3),
        });

        scorer.NextDelivery();
        Assert.Equal(0, scorer.BattingTeam); // the away club won the toss and chose to field
        Assert.Equal(2, scorer.Batter.Id);   // one run changes the ends
        scorer.NextDelivery();
        Assert.Equal(1, scorer.Batter.Id);   // a wide of two: one extra run changes them back
        while (!scorer.IsFinished()) scorer.NextDelivery();

        InningsScore innings = scorer.InningsScore[0];
        // Traced: 1 + 2 (wide) + 0 + 4 + 1 (leg bye) + 0 = 8; batters' runs are 1 + 4 = 5; extras
        // are 2 wides + 1 leg bye = 3.
        Assert.Equal((8, 5, 1, 3, 2, 1), (innings.Score, innings.Runs, innings.Wickets, innings.Extras, innings.ExtraWides, innings.ExtraLegByes));
        Assert.Equal((1, 0), (innings.Overs, innings.OversBalls));
        // The catch uses the fielder's and the bowler's surnames.
        Assert.Equal("c Safehands b Quick", scorer.BatterScores[0][1].OutDescription);
        // After Ann Opener (1) is caught, Bea Second (2) and Cat Third (3) are the batters in.
        Assert.Equal(new[] { 2, 3 }, scorer.CurrentBatters.ConvertAll(b => b.Cricketer.Id));
        // One over does not end this innings.
        Assert.False(scorer.IsEndOfInnings());
        // A fixture without a list shares the scorer's, so a replay of it is finished at once.
        Assert.True(NewScorer(null).IsFinished());
    }

    [Fact]
    public void SecondInningsSwapsSidesAndSetsTheTarget()
    {
        Scorer scorer = NewScorer(new List<Delivery>
        {
            Ball(0, 19, 5, Result.RUNS_6, 1, 2),
            Ball(1, 0, 0, Result.RUNS_2, 11, 12, bowler: 3),
        });
        scorer.NextDelivery();
        // The last ball of over 19, the twentieth over, ends the first innings.
        Assert.True(scorer.IsEndOfInnings());
        scorer.NextDelivery();
        // Club 1 now bats; the target is the first innings' 6 plus one, and club 1 has 2.
        Assert.Equal((1, 7, 2), (scorer.BattingTeam, scorer.TargetScore, scorer.TotalScore[1].Score));
        Assert.Equal(11, scorer.Batter.Id); // two runs leave the ends as they were
    }
}
