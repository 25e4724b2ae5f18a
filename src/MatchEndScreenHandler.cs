/*
 * Shows a finished match from the session: the winner in the title and the loser's result below,
 * with scores and wickets unless the match was forfeited. Going back clears the session's match
 * before returning to the league table.
 */
using TMPro;
using UnityEngine;

public class MatchEndScreenHandler : CricketMenu
{
    public TMP_Text ScoreText;
    public TMP_Text TitleText;
    public ScoreCard ScoreCard;
    private Match match;

    public override void OnStart()
    {
        match = GetSession().Match;
        ScoreCard.SetActive(false);

        int winningTeam = match.WinningTeam;
        // Teams are indexed 0 and 1, so a WinningTeam of 1 makes team 0 the loser.
        int losingTeam = 1 - match.WinningTeam;
        Scorer scorer = match.Scorer;
        // show forfeit
        if (match.isForfeited) {
            TitleText.text = match.clubs[winningTeam].Name + " Wins!";
            ScoreText.text = match.clubs[losingTeam].Name + " forefeited!";
        } else {
            TitleText.text = match.clubs[winningTeam].Name + " Wins! - " +
                scorer.TotalScore[winningTeam].Score + "/" + scorer.TotalScore[winningTeam].Wickets;
            ScoreText.text = match.clubs[losingTeam].Name + " - " +
                scorer.TotalScore[losingTeam].Score + "/" + scorer.TotalScore[losingTeam].Wickets;
        }
    }

    public void OnBackButton()
    {
        // With no match left in the session, MatchOrdersScreenHandler opens in squad mode next
        // time.
        GetSession().Match = null;
        SwitchMenu("LeagueTableScreen");
    }

    public void OnScoreCardButton()
    {
        ScoreCard.LoadFromMatch(GetSession().Match);
    }
}
