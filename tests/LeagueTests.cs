using System;
using System.Linq;
using CricketHost;
using GameServerStandIn;
using Xunit;

// Choose a country, create a club, the league table; and the world the server stand-in makes for it.
public class LeagueTests
{
    /// <summary>
    /// Returns "" when the league table opened, otherwise the create-club message; when the button
    /// is not interactable nothing is pressed and the message left by the fields' own checks is
    /// returned.
    /// </summary>
    static string CreateClub(Host host, string name, string city = "Testford")
    {
        host.Execute("set ClubNameField " + name);
        host.Execute("set CityNameField " + city);
        CreateClubMenuHandler menu = host.Menu<CreateClubMenuHandler>();
        if (menu.CreateClubButton.interactable)
        {
            host.Execute("OnCreateClubButton");
            // The RunUntil result is not asserted here: a timeout surfaces as whatever message
            // (possibly "") the caller then compares.
            host.RunUntil(() => host.CurrentMenu == "LeagueTableScreen" || menu.Message.Text.text != "");
        }
        return host.CurrentMenu == "LeagueTableScreen" ? "" : menu.Message.Text.text;
    }

    // The table's club names top down, and the highlighted row's club, as the host shows them.
    static (string[] clubs, string highlighted) Table(Host host)
    {
        string[] lines = host.Show().Split('\n');
        // Marks the highlighted row; the line after it in the dump holds that row's club name
        // between the first pair of quotes.
        int h = Array.FindIndex(lines, l => l.Contains("Table/Row \"highlighted\""));
        // Club names are collected in dump order, which is the table's top-down order.
        return (lines.Where(l => l.Contains("Table/Row/Club ")).Select(l => l.Split('"')[1]).ToArray(), lines[h + 1].Split('"')[1]);
    }

    [Fact]
    public void ChoosingACountryShowsItsNameOnCreateClub()
    {
        var (server, host) = Harness.Start("league-country");
        // SignUp is given the code "AUS"; the create-club screen must show the full country name.
        try { Assert.Contains("CountryName \"Australia\"", SeasonTests.SignUp(host, "country@x.org", "AUS").Show()); }
        finally { Harness.Stop(server); }
    }

    [Fact]
    public void ClubAndCityNamesNeedThreeAllowedCharacters()
    {
        var (server, host) = Harness.Start("league-names");
        try
        {
            SeasonTests.SignUp(host, "names@x.org");
            // The club name's length is checked before its characters, and both before the city,
            // so each case trips only the first rule it breaks.
            Assert.Equal("name must be at least three letters", CreateClub(host, "ab"));
            // '#' is outside the allowed set even though the name is long enough.
            Assert.Equal("name can be letters, numbers and punctuation.", CreateClub(host, "Test XI#"));
            Assert.Equal("City name must be at least three letters", CreateClub(host, "Test XI", "Xy"));
            // An underscore is rejected in the city name just as '#' is in the club name.
            Assert.Equal("City name can be letters, numbers and punctuation.", CreateClub(host, "Test XI", "Town_1"));
            Assert.Equal("Please complete both fields", CreateClub(host, "", "Town"));
            // Spaces, a period, an apostrophe, parentheses and digits are all accepted, so the
            // button becomes interactable.
            host.Execute("set ClubNameField St. Ann's (1902)");
            Assert.True(host.Menu<CreateClubMenuHandler>().CreateClubButton.interactable);
            // "set" with no value empties the field, and the button is disabled again.
            host.Execute("set ClubNameField");
            Assert.False(host.Menu<CreateClubMenuHandler>().CreateClubButton.interactable);
        }
        finally { Harness.Stop(server); }
    }

    [Fact]
    public void CreatingAClubRefusesATakenNameThenOpensTheLeagueTableOfTheNewGame()
    {
        var (server, host) = Harness.Start("league-create");
        try
        {
            // The first account creates "Test XI", then goes back to MainMenu so a second account
            // can sign up on the same host.
            Assert.Equal("", CreateClub(SeasonTests.SignUp(host, "first@x.org"), "Test XI"));
            host.Execute("OnBackButton");
            Assert.True(host.RunUntil(() => host.CurrentMenu == "MainMenu"));
            // "test xi" clashes with "Test XI", so the taken-name check ignores case.
            Assert.Equal("Sorry that club name already exists. Try another.", CreateClub(SeasonTests.SignUp(host, "second@x.org"), "test xi"));
            // After the refusal the button stays enabled, so the same screen can try another name
            // at once.
            Assert.True(host.Menu<CreateClubMenuHandler>().CreateClubButton.interactable);
            Assert.Equal("", CreateClub(host, "Second XI"));
            Game game = Main.Instance.GetSession().Game;
            // Testford is CreateClub's default city, and ENG is the country SignUp falls back to
            // when none is given.
            Assert.Equal(("Second XI", "Testford", "ENG"), (game.UserClub.Name, game.UserClub.CityName, game.CountryCode.GetCode()));
        }
        finally { Harness.Stop(server); }
    }

    [Fact]
    public void LeagueTableShowsTheDivisionAndHighlightsTheClubAndItsButtonsLeadOn()
    {
        var (server, host) = Harness.Start("league-table");
        try
        {
            CreateClub(SeasonTests.SignUp(host, "table@x.org"), "Test XI");
            // The title names the country and the new club's division and week.
            Assert.Contains("Title \"England & Wales - Division 2 - 0 Week 1\"", host.Show());
            var (clubs, highlighted) = Table(host);
            // Ten rows: the division holds ten of the world's twenty clubs, with the new club
            // highlighted.
            Assert.Equal((10, "Test XI"), (clubs.Length, highlighted));
            foreach (var (button, menu) in new[] { ("OnSquadButton", "SquadScreen"), ("OnShopButton", "GearShopScreen"), ("OnSettingsButton", "SettingsMenu"),
                ("OnOrdersButton", "MatchOrdersScreen"), ("OnMatchButton", "NextFixtureMenu") })
            {
                host.Execute(button);
                Assert.True(host.RunUntil(() => host.CurrentMenu == menu), button);
                // The test returns by switching menu directly, so no screen's own back button is
                // involved.
                Main.Instance.SwitchMenu("LeagueTableScreen");
                Assert.True(host.RunUntil(() => host.CurrentMenu == "LeagueTableScreen"));
            }
        }
        finally { Harness.Stop(server); }
    }

    [Fact]
    public void TableSortsByPointsThenNetRunRateThenHigherIdFirst()
    {
        var (server, host) = Harness.Start("league-sort");
        try
        {
            CreateClub(SeasonTests.SignUp(host, "sort@x.org"), "Test XI");
            Game game = Main.Instance.GetSession().Game;
            // Local helper that sets a club's points in the live game and returns the club so
            // further fields can be chained.
            Club Set(int id, short points) { game.Clubs[id].Points = points; return game.Clubs[id]; }
            Set(13, 4);
            // Club 11 gets a for-score of 60 runs in 10 overs, the only non-zero run rate among
            // the clubs on 2 points.
            Set(11, 2).ForScore = new Score { Runs = 60, Overs = 10 };
            Set(12, 2); Set(10, 2);
            // Visiting Settings and coming back makes the league table screen build its rows again
            // from the edited clubs.
            host.Execute("OnSettingsButton");
            Assert.True(host.RunUntil(() => host.CurrentMenu == "SettingsMenu"));
            host.Execute("OnBackButton");
            Assert.True(host.RunUntil(() => host.CurrentMenu == "LeagueTableScreen"));
            var (clubs, highlighted) = Table(host);
            // Order traced: 13 leads on 4 points; 11 is next on 2 points with the better run rate;
            // 12 and 10 tie on 2 points and rate, so the higher id goes first; the zero-point
            // clubs follow from 19 down to 14.
            Assert.Equal(new[] { 13, 11, 12, 10, 19, 18, 17, 16, 15, 14 }.Select(id => game.Clubs[id].Name), clubs);
            // The user's club is id 10, and it stays highlighted wherever it sorts.
            Assert.Equal(game.Clubs[10].Name, highlighted);
        }
        finally { Harness.Stop(server); }
    }

    [Fact]
    public void NewWorldRoundTripsThroughGameCodecWithItsLeaguesAndTeam()
    {
        // The game is saved, loaded and saved again; identical bytes show that Load keeps
        // everything Save writes.
        byte[] saved = new GameCodec().Save(new GameServer(1, 5).NewGame("Test XI", "Testford", "ENG"));
        Game game = new GameCodec().Load(saved);
        Assert.Equal(saved, new GameCodec().Save(game));
        // A new world starts at year 0, week 0, with twenty clubs.
        Assert.Equal((0, 0, "ENG", 20), (game.Year, game.Week, game.CountryCode.GetCode(), game.Clubs.Count));
        Assert.Equal(new[] { 0, 1 }, game.Leagues.Select(l => l.Level));
        // The user's club sits in the second league, the one at level 1.
        Assert.True(game.UserLeague == game.Leagues[1] && game.UserClub.League == game.UserLeague && game.UserClub.Name == "Test XI");
        // The team is eleven distinct cricketers, with null slots ignored.
        Assert.Equal(11, game.Batters.Distinct().Count(p => p != null));
        // Exactly four of the bowlers are also in the batting order.
        Assert.Equal(4, game.Bowlers.Count(game.Batters.Contains));
        // The wicketkeeper bats but does not bowl.
        Assert.Contains(game.Wicketkeeper, game.Batters.Except(game.Bowlers));
    }
}
