using System;
using System.Linq;
using CricketHost;
using GameServerStandIn;
using Xunit;

// A match from the next fixture to the results, and the live Scorer rules it rests on.
public class MatchTests
{
    static void Go(Host host, string command, string menu) => SeasonTests.Go(host, command, menu);

    // Signed up with a club; the next fixture's match (full or auto) started up to the orders screen.
    static (GameServer, Host) Start(string name, string button)
    {
        var (server, host) = Harness.Start("match-" + name);
        SeasonTests.SignUpWithClub(host, name + "@x.org");
        Go(host, "OnMatchButton", "NextFixtureMenu");
        Go(host, button, "MatchOrdersScreen");
        return (server, host);
    }

    static MatchScreenHandler Screen(Host host) => host.Menu<MatchScreenHandler>();

    /// <summary>
    /// The label counts only while the button is interactable; with no match screen the
    /// null-conditional makes the comparison false and "" is returned.
    /// </summary>
    static string Offered(Host host) => Screen(host)?.GoButton.interactable == true ? Screen(host).ButtonText.text : "";

    /// <summary>
    /// Only these two labels count as ready, so "Next innings" and "Waiting.." are never pressed by
    /// Play.
    /// </summary>
    static bool Ready(Host host) => Offered(host) is "Bowl !" or "Ready !";

    // The toss (home: the computer calls; away: the first coin), bat if won, to the match screen offering its button.
    static MatchScreenHandler Toss(Host host, bool away)
    {
        Go(host, "OnGoButton", "CoinTossCallScreen");
        // On the home side the status shows that the away team calls; only the away side is
        // offered the coins.
        Assert.Equal(away ? "Call it!" : "Waiting for away team", host.Menu<CoinTossCallScreenHandler>().StatusText.text);
        if (away) host.Execute("OnCoin1Click");
        Assert.True(host.RunUntil(() => host.CurrentMenu == "CoinTossChoiceScreen"));
        // The bat choice is clicked only when the player won the toss; otherwise the winning side
        // chooses and nothing is pressed.
        if (host.Menu<CoinTossChoiceScreenHandler>().TitleText.text == "You won the toss!") host.Execute("OnBatClick");
        Assert.True(host.RunUntil(() => Ready(host)));
        return Screen(host);
    }

    // Home side, after the toss: one ball bowled, and the button offered again.
    static MatchScreenHandler BowlOneBall(Host host)
    {
        MatchScreenHandler screen = Toss(host, false);
        host.Execute("OnGoButton");
        // Waits both for the delivery to be recorded and for the button to be offered again, so
        // the caller starts from a settled ball.
        Assert.True(host.RunUntil(() => screen.GetSession().Match.Scorer.Deliveries.Count == 1 && Ready(host)));
        return screen;
    }

    // Presses Bowl or Ready whenever offered, until done.
    static bool Play(Host host, Func<bool> done) => host.RunUntil(() => (Ready(host) ? host.Execute("OnGoButton") : "") == "" && done(), 60);

    static bool Overlay(Host host, string name) => Screen(host)?.Overlays.transform.Find(name).gameObject.activeSelf == true;

    // Forfeits through the menu and its dialog: the ending overlay plays, then the results open.
    static void Forfeit(Host host)
    {
        // Opens the match menu, chooses forfeit, then confirms in the dialog, in that order.
        foreach (string click in new[] { "OnBackButton", "OnForfeitMatchButton", "AreYouSure.OnYesClick" }) host.Execute(click);
        Assert.True(host.RunUntil(() => Overlay(host, "YouForfeited")));
        Assert.True(host.RunUntil(() => host.CurrentMenu == "ResultScreen"));
    }

    [Fact]
    public void AutoMatchFromTheNextFixturePlaysOutToTheResultsAndTheTable()
    {
        var (server, host) = Harness.Start("match-auto");
        try
        {
            SeasonTests.SignUpWithClub(host, "auto@x.org");
            Go(host, "OnMatchButton", "NextFixtureMenu");
            Game game = host.Menu<NextFixtureMenuHandler>().GetSession().Game;
            Fixture f = game.UserLeague.Fixtures[0];
            // The fixture text is the home club, "versus" and the away club, each on its own line.
            Assert.Equal(game.Clubs[f.HomeClubId].Name + "\nversus\n" + game.Clubs[f.AwayClubId].Name, host.Menu<NextFixtureMenuHandler>().MatchText.text);
            Go(host, "OnAutoMatchButton", "MatchOrdersScreen");
            Assert.True(host.Menu<MatchOrdersScreenHandler>().GoButton.gameObject.activeSelf);
            // An auto match goes from the orders screen straight to the results, with no toss or
            // deliveries shown.
            Go(host, "OnGoButton", "ResultScreen");

            Session session = host.Menu<ResultScreenHandler>().GetSession();
            game = session.Game;
            f = game.UserLeague.Fixtures[0];
            // The client's Scorer took from DELIVERY the deliveries (their cards' variants too) the server stored with the result.
            Func<Delivery, object> key = d => (d.Result, d.Over, d.DeliveryNumber, d.BatterId, d.NonStrikerId, d.BowlerSkillVariant, d.BatterSkillVariant);
            Assert.Equal(f.Deliveries.Select(key), session.MatchEndScorer.Deliveries.Select(key));
            // Every league's points add up to 10: five fixtures a week among ten clubs, with 2
            // points for each win.
            Assert.All(game.Leagues, l => Assert.Equal(10, l.Clubs.Sum(c => c.Points)));
            Assert.Equal(5, host.Show().Split('"').Count(s => s == "beat"));
            // On equal runs the away club is taken as the winner here.
            bool won = (f.HomeScore.Runs > f.AwayScore.Runs ? f.HomeClubId : f.AwayClubId) == game.UserClub.Id;
            // The congratulation only shows after the match summary is closed.
            host.Execute("MatchSummary.OnCloseButton");
            Assert.Equal(won, host.Show().Contains("You won a match!"));
            Go(host, "OnOKButton", "LeagueTableScreen");
            // One match played, and 2 points only for a win.
            Assert.Equal((1, won ? 2 : 0), (game.UserClub.MatchesPlayed, (int)game.UserClub.Points));
        }
        finally { Harness.Stop(server); }
    }

    [Fact]
    public void FullMatchAwayWithPowerUpsNextInningsScoreCardAndEnding()
    {
        var (server, host) = Start("full", "OnAutoMatchButton");
        try
        {
            lock (server.Lock) server.Users["full@x.org"].Assets["BOWLER1"] = server.Users["full@x.org"].Assets["BATTER1"] = 1;
            Go(host, "OnGoButton", "ResultScreen"); // week 0 on auto: its end brings the balances
            Go(host, "OnOKButton", "LeagueTableScreen");
            Go(host, "OnMatchButton", "NextFixtureMenu");
            Go(host, "OnFullMatchButton", "MatchOrdersScreen");
            MatchScreenHandler screen = Toss(host, true);
            Match match = screen.GetSession().Match;
            // The label offered right after the toss shows which side the player is on, and so
            // whose skill a power-up changes.
            bool bowling = Offered(host) == "Bowl !";

            // A power-up is used while the balance lasts (the count drops, the delivery shows its card), then the shop opens.
            for (int count = int.Parse(screen.PowerupCount.text), n = 1; count > 0; count--, n++)
            {
                host.Execute("OnPowerupButton");
                Assert.True(host.RunUntil(() => screen.PowerupCount.text == $"{count - 1}" && match.Scorer.Deliveries.Count == n && Ready(host)));
                Delivery d = match.Scorer.Deliveries[n - 1];
                Assert.Equal((127, 1), bowling ? (d.BowlerSkillVariant, d.BowlerSkillValue) : (d.BatterSkillVariant, d.BatterSkillValue));
            }
            // With no balance left, the power-up button opens the gear shop overlay instead of
            // using a card.
            host.Execute("OnPowerupButton");
            Assert.True(screen.GearShopOverlay.gameObject.activeSelf);

            Assert.True(Play(host, () => Offered(host) == "Next innings"));
            // No target is shown in the first innings.
            Assert.False(screen.TargetBox.activeSelf);
            host.Execute("OnGoButton");
            Assert.True(host.RunUntil(() => Ready(host)));
            // In the second innings the target is the first innings score plus one.
            Assert.Equal("Target: " + (match.Scorer.InningsScore[0].Score + 1), screen.TargetText.text);
            host.Execute("OnScoreCardClick");
            // The scorecard holds one batting table for each innings.
            Assert.Equal(2, host.Show().Split('\n').Count(l => l.Contains("BattingTablePrefab(Clone)/TitleRow")));
            host.Execute("ScoreCard.OnCloseButton");

            string ending = null;
            // ??= keeps the first ending overlay seen, so a later round still passes after the
            // overlay has gone.
            Assert.True(Play(host, () => (ending ??= new[] { "Victory", "YouLost" }.FirstOrDefault(o => Overlay(host, o))) != null));
            Assert.Equal(ending == "Victory", match.clubs[match.WinningTeam].Id == screen.GetSession().Game.UserClub.Id);
            Assert.True(host.RunUntil(() => host.CurrentMenu == "ResultScreen"));
        }
        finally { Harness.Stop(server); }
    }

    [Fact]
    public void ResumedMatchGoesOnWhereItWasThenPlaysTheRestOnAuto()
    {
        var (server, host) = Start("resume", "OnFullMatchButton");
        try
        {
            MatchScreenHandler screen = BowlOneBall(host);
            string score = screen.BowlingScoreText.text;
            host.Quit(); // and start again
            // The new host opens the same prefs file, so it boots with the state the quit host
            // left behind.
            host = new Host(UnityEngine.PlayerPrefs.FilePath);
            host.Boot();
            Assert.True(host.RunUntil(() => Ready(host)));
            // The resumed match shows the same bowling score as before the quit.
            Assert.Equal(score, Screen(host).BowlingScoreText.text);

            // Finishing on auto hands the rest of the match over, and the host waits for the
            // opponent before the results open.
            foreach (string click in new[] { "OnBackButton", "OnFinishOnAutoButton", "AreYouSure.OnYesClick" }) host.Execute(click);
            Assert.Contains("Waiting for opponent's response", host.Show());
            // A longer wait allows the remaining balls to be played on auto.
            Assert.True(host.RunUntil(() => host.CurrentMenu == "ResultScreen", 20));
        }
        finally { Harness.Stop(server); }
    }

    [Fact]
    public void ForfeitEndsTheMatchForTheOpponent()
    {
        var (server, host) = Start("forfeit", "OnFullMatchButton");
        try
        {
            BowlOneBall(host);
            Forfeit(host);
            // The summary replays the ball bowled before the forfeit.
            Scorer replay = host.Menu<ResultScreenHandler>().GetSession().MatchEndScorer;
            // The result screen's Scorer replays the stored deliveries; once it is finished its
            // first innings shows the one ball bowled.
            Assert.True(host.RunUntil(() => replay.IsFinished() && replay.InningsScore[0].OversBalls == 1));
            Game game = host.Menu<ResultScreenHandler>().GetSession().Game;
            // The player was the home side, so the away club gets the win's 2 points and the
            // user's club none.
            Assert.Equal((0, 2), (game.UserClub.Points, game.Clubs[game.UserLeague.Fixtures[0].AwayClubId].Points));
        }
        finally { Harness.Stop(server); }
    }

    [Fact]
    public void ForfeitWhileTheBowlerWaitsForTheBatterEndsTheMatch()
    {
        var (server, host) = Start("forfeit-bowling", "OnFullMatchButton");
        try
        {
            MatchScreenHandler screen = Toss(host, false);
            Match match = screen.GetSession().Match;
            // Plays on to a ball the player is offered to bowl before the computer's batter is ready.
            Assert.True(host.RunUntil(() =>
            {
                // Stops at a "Bowl !" offer while the computer's batter is not yet ready; any
                // other offered button is pressed to play on.
                if (Offered(host) == "Bowl !" && !match.batterReady) return true;
                if (Offered(host) != "") host.Execute("OnGoButton");
                return false;
            }, 60));
            // Bowling then leaves the button waiting on the batter, and the forfeit is made from
            // that state.
            host.Execute("OnGoButton");
            Assert.Equal("Waiting..", screen.ButtonText.text);
            Forfeit(host);
            Assert.True(match.isForfeited);
        }
        finally { Harness.Stop(server); }
    }

    // As NetworkManager hands messages on: the overs from the first MATCH_STATE, run outs (the striker's run kept, fielders
    // named), a no-ball of two changing ends once, the innings over after its last over.
    [Fact]
    public void LiveScorerTakesOversFromTheStateAndScoresRunOuts()
    {
        Game game = new Game();
        foreach (int c in new[] { 0, 1 })
            game.Clubs.Add(new Club { Id = c, Cricketers = Enumerable.Range(c * 10, 4).Select(i => new Cricketer { Id = i, Name = "Al Name" + i }).ToList() });
        Match match = new Match(new Session { Game = game });
        match.HandleMatchCreateSuccess(new MatchCreateSuccessMessage { homeClubId = 0, awayClubId = 1 });
        // Two MATCH_STATE messages arrive; only the first one's single over counts, so the innings
        // ends after one over.
        foreach (int overs in new[] { 1, 20 }) match.HandleMatchState(new MatchStateMessage { awayWonToss = true, choseToBat = true, numOvers = overs });
        match.HandleInningsStart(new InningsStartMessage { innings = 0, bowlingClubId = 0, battingClubId = 1 });
        match.HandleOverStart(new OverStartMessage { over = 0, bowlerId = 0 });
        Scorer scorer = match.Scorer;
        (Result r, int batter, int other)[] balls = { (Result.RUNS_1_OUT_NON_STRIKER_RO, 10, 11), (Result.NOBALL_2, 10, 12),
            (Result.RUNS_1_OUT_BATTER_RO, 12, 10), (Result.BYE_1, 13, 10), (Result.RUNS_0, 10, 13), (Result.RUNS_4, 10, 13) };
        for (byte n = 0; n < balls.Length; n++)
        {
            Assert.False(scorer.IsEndOfInnings());
            match.HandleDelivery(new DeliveryMessage { delivery = n, result = (byte)balls[n].r, batterId = balls[n].batter, nonStrikerId = balls[n].other,
                fielder1Id = 1, fielder2Id = n == 0 ? 2 : -1 });
            // After the no-ball of two the ends have changed once, so 12 faces.
            if (n == 1) Assert.Equal(12, scorer.Batter.Id);
        }
        Assert.True(scorer.IsEndOfInnings());
        var b = scorer.BatterScores[0];
        // Batter 10 has 5 (1 + 4): the no-ball's two runs go to extras, not to the batter.
        Assert.Equal(("run out (Name1/Name2)", "run out (Name1)", 5), (b[11].OutDescription, b[12].OutDescription, b[10].Runs));
        InningsScore s = scorer.InningsScore[0];
        Assert.Equal((9, 2, 2, 1, 1, 0), (s.Score, s.Wickets, s.ExtraNoBalls, s.ExtraByes, s.Overs, s.OversBalls));
    }
}
