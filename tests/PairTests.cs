/*
 * Tests deep-link pairing and the debug dialog by sending the host "link" commands and dialog
 * clicks, then reading the session's pair token and the dialogs listed by Show().
 */
using CricketHost;
using Xunit;

// Pairing through a deep link, the debug dialog.
public class PairTests
{
    /// <summary>
    /// The token is whatever follows the final slash; with nothing after it the token is empty.
    /// </summary>
    const string Link = "link https://app-host.example/app/telegram-pair/";

    /// <summary>
    /// Shows waits a short while for the text to appear in the dump, so dialogs opened after a
    /// server reply can be seen.
    /// </summary>
    static bool Shows(Host host, string text) => host.RunUntil(() => host.Show().Contains(text), 3);

    static string Token => Main.Instance.GetSession().GetPairToken();

    [Fact]
    public void APairLinkPairsAPlayerWithAClubAndReturnsToTheLeagueTable()
    {
        var (server, host) = Harness.Start("pair");
        try
        {
            SeasonTests.SignUpWithClub(host, "pair@x.org");
            host.Execute(Link + "T0KEN");
            Assert.True(Shows(host, "dialog TelegramPairWithClubsDialog(Clone)"));
            Assert.Equal("T0KEN", Token);
            host.Execute("TelegramPairWithClubsDialog.OnPair");
            // After a successful pairing the result dialog replaces the pairing dialog.
            Assert.True(Shows(host, "dialog ResultDialog(Clone)\n  Text \"paired\""));
            Assert.DoesNotContain("TelegramPairWithClubsDialog", host.Show());
            host.Execute("ResultDialog.OnButton");
            // Dismissing the result clears the token, so the pairing is not sent again.
            Assert.Null(Token);
            Assert.DoesNotContain("dialog ", host.Show());
        }
        finally { Harness.Stop(server); }
    }

    // Logged out the token is kept and sent when the club menu opens; an empty one is "invalid". Cancel drops the token.
    [Fact]
    public void ALoggedOutPlayerPairsOnTheClubMenuAndCancelDropsTheToken()
    {
        var (server, host) = Harness.Start("pair-out");
        try
        {
            host.Execute(Link);
            Assert.True(Shows(host, "dialog TelegramPairLoggedOutDialog(Clone)"));
            // Escape closes the logged-out dialog but leaves the empty token stored.
            host.Execute("key Escape");
            Assert.Equal("", Token);
            SeasonTests.SignUp(host, "out@x.org");
            // The empty token is sent once the player signs up and the club menu opens; the reply
            // is "invalid" and the token is cleared.
            Assert.True(Shows(host, "dialog ResultDialog(Clone)\n  Text \"invalid\""));
            Assert.Null(Token);
            host.Execute("ResultDialog.OnButton"); // without a club OK only closes
            host.Execute("wait 0.5");
            Assert.Equal("CreateClubMenu", host.CurrentMenu);

            SeasonTests.CreateClub(host);
            host.Execute(Link + "T1");
            Assert.True(Shows(host, "dialog TelegramPairWithClubsDialog(Clone)"));
            // Cancelling the dialog clears the token without contacting the server.
            host.Execute("TelegramPairWithClubsDialog.OnCancel");
            Assert.Null(Token);
            Assert.DoesNotContain("dialog ", host.Show());
        }
        finally { Harness.Stop(server); }
    }

    [Fact]
    public void TheDebugButtonOpensTheDeepLinkDebugText()
    {
        var (server, host) = Harness.Start("debug");
        try
        {
            host.Execute("OnDebug");
            // The debug text lists the page URL, which is empty in the host.
            Assert.Contains("dialog DebugDialog(Clone)\n  Text \"Deep Link Debug:\nApplication.absoluteURL: []\n\"", host.Show());
        }
        finally { Harness.Stop(server); }
    }
}
