/*
 * Builds the user's league table from the session's game. It finds the user club's next unplayed
 * fixture, sorts the clubs, and fills one row per club with wins, losses, points, net run rate and
 * both aggregate scores. Whether a fixture remains decides both the title and whether the
 * next-match or next-season button is shown. EnableButtons and DisableButtons toggle the same
 * pair, and the next-season reply moves on to the season end screen.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class LeagueTableScreenHandler : CricketMenu
{
    public DataTable Table;
    public TMP_Text Title;
    public Button NextMatchButton;
    public Button NextSeasonButton;
    /// <summary>
    /// Null when the user club has no fixture left without a MatchId, which this screen treats as
    /// the season being over.
    /// </summary>
    private Fixture nextFixture;

    public override void OnStart()
    {
        var session = GetSession();
        // With no session the screen stays empty and no next-season listener is registered.
        if (session == null)
        {
            return;
        }
        Game game = session.Game;
        Club club = game.UserClub;
        League league = game.UserLeague;
        List<Club> sorted = new List<Club>(league.Clubs);
        nextFixture = null;
        // Fixtures are scanned in list order, and the first unplayed one involving the user club
        // counts as next.
        foreach (var fixture in league.Fixtures)
        {
            if (fixture.MatchId == null)
            {
                if (fixture.HomeClubId == club.Id ||
                    fixture.AwayClubId == club.Id)
                {
                    nextFixture = fixture;
                    break;
                }
            }
        }

        EnableButtons();
        sorted.Sort(PointsSort);
        Table.Clear();

        if (nextFixture == null)
        {
            // Level and Week are shown one higher than stored, so Level 0 reads "Division 1".
            Title.text = game.CountryCode.GetName() + " - Division " +
                (league.Level + 1) + " - " + game.Year + " Final Results";
        }
        else
        {
            Title.text = game.CountryCode.GetName() + " - Division " +
                (league.Level + 1) + " - " + game.Year + " Week " + (game.Week + 1);
        }
        // Exactly ten rows are drawn, so the league must hold at least ten clubs or indexing
        // sorted throws.
        for (int team = 0; team < 10; team++)
        {
            Club c = sorted[team];
            if (c.Id == club.Id)
            {
                // The highlight index matches the row index because rows are added in sorted
                // order.
                Table.HighlightRow = team;
            }
            Table.AddRow();
            Table.SetCell(0, c.Name);
            Table.SetIntegerCell(1, c.Won);
            // Losses are derived as matches played minus wins, so a no-result match counts as a
            // loss here.
            Table.SetIntegerCell(2, c.MatchesPlayed - c.Won);
            Table.SetIntegerCell(3, c.Points);
            float netRunRate = RunRatio(c.ForScore) - RunRatio(c.AgainstScore);
            // The first section adds a plus sign to positive values, the second keeps the minus
            // sign, and the third prints a zero rate as "0.0"; 0.76 shows as "+0.8".
            Table.SetCell(4, string.Format("{0:+#0.0;-#0.0;0.0}",
                        netRunRate));
            Table.SetCell(5, FormatScore(c.ForScore));
            Table.SetCell(6, FormatScore(c.AgainstScore));
        }
        AddNetworkListener(CricketMessage.NEXT_SEASON_RESULT, HandleNextSeasonResult);
    }

    private void HandleNextSeasonResult(byte type, object o)
    {
        SwitchMenu("SeasonEndScreen");
    }

    private void EnableButtons()
    {
        if (nextFixture == null)
        {
            NextMatchButton.gameObject.SetActive(false);
            NextSeasonButton.gameObject.SetActive(true);
            NextSeasonButton.interactable = true;
            return;
        }
        NextMatchButton.gameObject.SetActive(true);
        NextSeasonButton.gameObject.SetActive(false);
        NextMatchButton.interactable = true;
    }

    private void DisableButtons()
    {
        if (nextFixture == null)
        {
            NextMatchButton.gameObject.SetActive(false);
            NextSeasonButton.gameObject.SetActive(true);
            NextSeasonButton.interactable = false;
            return;
        }
        NextMatchButton.gameObject.SetActive(true);
        NextSeasonButton.gameObject.SetActive(false);
        NextMatchButton.interactable = false;
    }

    private float RunRatio(Score score)
    {
        // A score with no balls faced yields 0 instead of dividing by zero.
        if (score.Overs == 0 && score.OversBalls == 0)
        {
            return 0f;
        }
        // Part overs count as a fraction of Match.NUM_DELIVERIES; with no part over, 120 runs in
        // 20 overs gives 6.0.
        return score.Runs / (score.Overs + score.OversBalls / (float)Match.NUM_DELIVERIES);
    }

    private string FormatScore(Score score)
    {
        // Shows runs over overs and balls, such as 145/19.4.
        return string.Format("{0}/{1}.{2}", score.Runs, score.Overs,
            score.OversBalls);
    }

    /// <summary>
    /// Sorts in descending order, highest points first, then highest net run ratio, then highest
    /// Id. The tie-break uses Club.GetNetRunRatio, not the RunRatio values shown in the table
    /// column.
    /// </summary>
    private int PointsSort(Club a, Club b)
    {
        if (a.Points < b.Points)
        {
            return 1;
        }
        if (a.Points > b.Points)
        {
            return -1;
        }
        float aNetRunRatio = a.GetNetRunRatio();
        float bNetRunRatio = b.GetNetRunRatio();
        if (aNetRunRatio < bNetRunRatio)
        {
            return 1;
        }
        if (aNetRunRatio > bNetRunRatio)
        {
            return -1;
        }
        if (a.Id < b.Id)
        {
            return 1;
        }
        return a.Id > b.Id ? -1 : 0;
    }

    public void OnSquadButton()
    {
        SwitchMenu("SquadScreen");
    }

    public void OnShopButton()
    {
        SwitchMenu("GearShopScreen");
    }

    public void OnEndSeasonButton()
    {
        // The button stays disabled until the reply switches menus.
        DisableButtons();
        SendMessage(new NextSeasonMessage());
    }

    public void OnBackButton()
    {
        GetMain().Logout();
    }

    public void OnSettingsButton()
    {
        SwitchMenu("SettingsMenu");
    }

    public void OnOrdersButton()
    {
        SwitchMenu("MatchOrdersScreen");
    }

    public void OnMatchButton()
    {
        DisableButtons();
        SwitchMenu("NextFixtureMenu");
    }
}
