using System.Linq;
using CricketHost;
using GameServerStandIn;
using UnityEngine;
using Xunit;

// The end of a season, and the promotion and relegation the server stand-in makes for it.
public class SeasonTests
{
    internal static void Go(Host host, string command, string menu)
    {
        host.Execute(command);
        // The failure message joins the command with the menu actually reached, so a stalled flow
        // shows where it stopped.
        Assert.True(host.RunUntil(() => host.CurrentMenu == menu), command + ": " + host.CurrentMenu);
    }

    // Signs up through the menus up to CreateClubMenu for the country.
    internal static Host SignUp(Host host, string email, string country = "ENG")
    {
        Go(host, "OnEmailSignupButton", "CreateAccountMenu");
        // The same password goes into both password fields before the create-account button is
        // pressed.
        foreach (string line in new[] { "set EmailField " + email, "set PasswordField Secret1!x", "set PasswordConfirmField Secret1!x" }) host.Execute(line);
        Go(host, "OnCreateAccountButton", "CountrySelectionMenu");
        Go(host, "OnFlagClick " + country, "CreateClubMenu");
        return host;
    }

    // The user's club gets id 10, first of the lower league.
    internal static void CreateClub(Host host)
    {
        foreach (string line in new[] { "set ClubNameField Season XI", "set CityNameField Testford" }) host.Execute(line);
        Go(host, "OnCreateClubButton", "LeagueTableScreen");
    }

    internal static void SignUpWithClub(Host host, string email)
    {
        SignUp(host, email);
        CreateClub(host);
    }

    // Every fixture played in the server's state: the club with the lower id wins, or the higher.
    static Game PlayOut(GameServer server, string email, bool lowerWins)
    {
        lock (server.Lock)
        {
            Game game = server.Users[email].Game;
            foreach (Fixture f in game.Leagues.SelectMany(l => l.Fixtures))
            {
                // The winner is chosen by comparing ids against lowerWins: home 10 against away 12
                // gives true, so with lowerWins true home wins, and with false away 12 wins.
                Club home = game.Clubs[f.HomeClubId], away = game.Clubs[f.AwayClubId], winner = (home.Id < away.Id) == lowerWins ? home : away;
                // Any non-null MatchId counts as played; the new-season check counts null MatchIds
                // as unplayed fixtures.
                f.MatchId = "played";
                home.MatchesPlayed++;
                away.MatchesPlayed++;
                winner.Won++;
                // Each win adds two points, so a club that beats all nine of its rivals ends on
                // 18.
                winner.Points += 2;
            }
            return game;
        }
    }

    [Fact]
    public void TheLastFixturePlayedEndsTheSeasonWithPromotionARewardAndANewYear()
    {
        var (server, host) = Harness.Start("season");
        try
        {
            SignUpWithClub(host, "season@x.org");
            PlayOut(server, "season@x.org", true);
            // A new Host built from the saved prefs file boots again and loads the state that
            // PlayOut changed on the server.
            host = new Host(PlayerPrefs.FilePath);
            host.Boot();
            Assert.True(host.RunUntil(() => host.CurrentMenu == "LeagueTableScreen"));
            // Year 0 is over: the title reads Final Results, the next-match button is hidden and
            // the next-season button is shown.
            Assert.Contains("Title \"England & Wales - Division 2 - 0 Final Results\"\n  NextMatchButton [button] [hidden]\n  NextSeasonButton [button]\n", host.Show());

            Go(host, "OnEndSeasonButton", "SeasonEndScreen");
            string end = host.Show();
            Assert.Contains("Title \"England & Wales Cricket League - 1\"", end);
            Assert.Contains("PromotionsTable/Row/Club \"Season XI\"\n  PromotionsTable/Row/Division \"1\"", end);
            // Splitting on the row text and subtracting one counts its occurrences, so exactly two
            // clubs are listed as relegated to division 2.
            Assert.Equal(2, end.Split("RelegationsTable/Row/Division \"2\"").Length - 1);

            host.Execute("OnOKButton");
            Assert.Contains("Title \"Your team has been promoted!\"", host.Show());
            // The single InventoryItem whose parent is named Inventory is the one that shows
            // ZINGERs.
            InventoryItem zingers = Engine.FindObjectsOfType<InventoryItem>().Single(i => i.transform.parent.name == "Inventory");
            Assert.Equal(0, zingers.GetAssetCount());
            host.Execute("RewardsDialog.OnTakeButton");
            Assert.True(host.RunUntil(() => zingers.GetAssetCount() == 50));
            Assert.True(host.RunUntil(() => host.CurrentMenu == "LeagueTableScreen"));
            Assert.Contains("Title \"England & Wales - Division 1 - 1 Week 1\"", host.Show());
            Assert.Equal(50f, Main.Instance.GetSession().GetAssetBalance("ZINGER"));
            // Every winner had a points value starting with 2 in the played season, and no such
            // value remains after the new year starts.
            Assert.DoesNotContain("Pts \"2", host.Show());
            // Each league has 10 clubs, so a single round of fixtures gives 10 × 9 / 2 = 45, and
            // all of them are unplayed again.
            Assert.All(server.Users["season@x.org"].Game.Leagues, l => Assert.Equal(45, l.Fixtures.Count(f => f.MatchId == null)));
        }
        finally { Harness.Stop(server); }
    }

    [Fact]
    public void NextSeasonWaitsForTheLastFixtureAndAClubNotPromotedGetsNoReward()
    {
        var (server, host) = Harness.Start("season-wait");
        try
        {
            SignUpWithClub(host, "wait@x.org");
            host.Execute("OnEndSeasonButton");
            // With a frame limit of 1 the menu never changes and RunUntil returns false, because
            // the season still has unplayed fixtures.
            Assert.False(host.RunUntil(() => host.CurrentMenu != "LeagueTableScreen", 1));
            Assert.Equal(0, server.Users["wait@x.org"].Game.Year);

            // With higher ids winning, club 19 beats everyone in the lower league and the user's
            // club 10 loses every match.
            Game game = PlayOut(server, "wait@x.org", false);
            Go(host, "OnEndSeasonButton", "SeasonEndScreen");
            // The two highest-id clubs, 18 and 19, move into Leagues[0], and ids 0 and 1, which
            // finished at its bottom, leave it.
            Assert.Equal(new[] { 2, 3, 4, 5, 6, 7, 8, 9, 18, 19 }, game.Leagues[0].Clubs.Select(c => c.Id).OrderBy(id => id));
            Go(host, "OnOKButton", "LeagueTableScreen");
            Assert.Contains("Title \"England & Wales - Division 2 - 1 Week 1\"", host.Show());
            // Club 10 finished last and was not promoted, so the server holds no assets at all for
            // the user.
            Assert.Empty(server.Users["wait@x.org"].Assets);
        }
        finally { Harness.Stop(server); }
    }
}
