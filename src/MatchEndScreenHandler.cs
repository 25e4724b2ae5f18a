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

        int win = match.WinningTeam;
        // The two clubs are indexed 0 and 1, so the loser is always 1 minus the winner.
        int los = 1 - match.WinningTeam;
        Scorer sr = match.Scorer;
        // show forfeit
        if (match.isForfeited) {
            TitleText.text = match.clubs[win].Name + " Wins!";
            ScoreText.text = match.clubs[los].Name + " forefeited!";
        } else {
            TitleText.text = match.clubs[win].Name + " Wins! - " +
                sr.TotalScore[win].Score + "/" + sr.TotalScore[win].Wickets;
            ScoreText.text = match.clubs[los].Name + " - " +
                sr.TotalScore[los].Score + "/" + sr.TotalScore[los].Wickets;
        }
    }

    public void OnBackButton()
    {
        // The finished match is dropped from the session before returning to the table.
        GetSession().Match = null;
        SwitchMenu("LeagueTableScreen");
    }

    public void OnScoreCardButton()
    {
        ScoreCard.LoadFromMatch(GetSession().Match);
    }
}
