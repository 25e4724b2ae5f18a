/*
 * Shows this week's results for the user's league and, after a played match, the match summary and
 * any rewards. OnStart fills the table once. The summary overlay is advanced from this screen's
 * Update, and closing it opens a rewards dialog if the session holds rewards. OK clears the match
 * and goes to the league table.
 */
using UnityEngine;
using TMPro;
using UnityEngine.Purchasing.Extension;

public class ResultScreenHandler : CricketMenu
{
        public DataTable Table;
        public TMP_Text Title;
        public MatchSummary MatchSummaryPrefab;
        public RewardsDialog RewardsDialogPrefab;

        MatchSummary matchSummary;
        RewardsDialog rewardsDialog;
        Scorer scorer;

        public override void OnStart()
    {
        Session session = GetSession();

        if (session == null)
        {
            // Without a session, the table and title are left unfilled.
            return;
        }

        if (session.MatchEndScorer != null)
        {
            scorer = session.MatchEndScorer;

            matchSummary = Instantiate<MatchSummary>(MatchSummaryPrefab);
            matchSummary.SetScorer(scorer);
            matchSummary.gameObject.SetActive(true);
            matchSummary.transform.SetParent(transform, false);

            matchSummary.OnClose.AddListener(OnMatchSummaryClose);
        }
        else
        {
            scorer = null;
        }

        Game game = session.Game;
        League league = game.UserLeague;

        Table.Clear();

        // Level and week are zero-based, so level 0 and week 3 show as "Division 1 - Week 4".
        Title.text = game.CountryCode.GetName() +
         " - Division " +
         (league.Level + 1) +
         " - Week " +
         (game.Week + 1) +
         ", matches:";

        foreach (Fixture fixture in league.Fixtures)
        {
            if (fixture.Week == game.Week)
            {
                Club winner;
                Club loser;
                Score winnerScore;
                Score loserScore;

                // Home wins only with strictly more runs, so a tie lists the away club as the
                // winner.
                if (fixture.HomeScore.Runs > fixture.AwayScore.Runs)
                {
                    winner = game.Clubs[fixture.HomeClubId];
                    loser = game.Clubs[fixture.AwayClubId];

                    winnerScore = fixture.HomeScore;
                    loserScore = fixture.AwayScore;
                }
                else
                {
                    winner = game.Clubs[fixture.AwayClubId];
                    loser = game.Clubs[fixture.HomeClubId];

                    winnerScore = fixture.AwayScore;
                    loserScore = fixture.HomeScore;
                }

                Table.AddRow();

                Table.SetCell(0, winner.Name);

                // Rows without a match id show only the two club names; the score and "beat"
                // columns stay empty.
                if (fixture.MatchId != null)
                {
                    Table.SetCell(1, winnerScore.Runs + "/" + winnerScore.Wickets);
                    Table.SetCell(2, "beat");
                    Table.SetCell(3, loserScore.Runs + "/" + loserScore.Wickets);
                }

                Table.SetCell(4, loser.Name);
            }
        }
    }

    public void OnOKButton()
    {
        GetSession().ClearMatch();

        SwitchMenu("LeagueTableScreen");
    }

    /// <summary>
    /// Advances the summary overlay by hand each frame. If OnStart found no finished match, there
    /// is no overlay to update.
    /// </summary>
    public void Update()
    {
        if (matchSummary != null)
        {
            matchSummary.Update();
        }
    }

    private void OnMatchSummaryClose()
    {
        Debug.Log("OnMatchSummaryClose");

        // The rewards dialog opens only when the session holds at least one reward.
        if (GetSession().Rewards.Count > 0)
        {
            rewardsDialog = Instantiate<RewardsDialog>(RewardsDialogPrefab);

            rewardsDialog.gameObject.SetActive(true);
            rewardsDialog.transform.SetParent(transform, false);

            rewardsDialog.Build();
        }
    }
}
