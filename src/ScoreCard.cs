/*
 * Builds a scrollable score card from a Scorer: a summary of both clubs' totals, then a batting
 * and a bowling table for each innings up to Scorer.Innings. LoadFromMatch and LoadFromScorer set
 * the scorer and whether the match is finished, then run Build and show the card. Build removes
 * earlier tables first, so a reload replaces them instead of adding to them. Rows in each innings
 * table are ordered by StartTime.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;

public class ScoreCard : MonoBehaviour
{
    public UnityEvent OnClose;

    public DataTable BattingTablePrefab;
    public DataTable BowlingTablePrefab;
    public DataTable ScoreTablePrefab;
    public GameObject Scrollable;
    /// <summary>
    /// When true, the summary shows the winner and the target.
    /// </summary>
    private bool MatchFinished;

    public Scorer Scorer;

    public void Start()
    {
    }

    public void SetActive(bool active)
    {
        this.gameObject.SetActive(active);
    }

    public void OnCloseButton()
    {
        SetActive(false);
        OnClose.Invoke();
    }

    public void LoadFromMatch(Match match)
    {
        this.Scorer = match.Scorer;
        this.MatchFinished = match.state == Match.STATE_FINISHED;
        this.Build();
        SetActive(true);
    }

    public void LoadFromScorer(Scorer scorer)
    {
        this.Scorer = scorer;
        // A card loaded straight from a Scorer is always treated as a finished match.
        this.MatchFinished = true;
        this.Build();
        SetActive(true);
    }


    public void Build()
    {
        foreach (Transform child in Scrollable.transform) {
            Destroy(child.gameObject);
        }

        BuildScoreTable();
        // The bound is inclusive, so Innings 1 builds tables for innings 0 and 1.
        for (int i = 0; i <= this.Scorer.Innings; i++) {
            BuildBattingTable(i);
            BuildBowlingTable(i);
        }
    }

    private void BuildScoreTable(){
        var table = GameObject.Instantiate(ScoreTablePrefab);
        table.transform.SetParent(Scrollable.transform, false);

        table.Clear();
        var scores = this.Scorer.TotalScore;

        // The leading team is the side with the higher score. On a tie it is index 1.
        int leadingTeam = scores[0].Score > scores[1].Score ? 0 : 1;
        int trailingTeam = 1 - leadingTeam;

        if (this.MatchFinished){
            table.AddRow();
            table.SetCell(0, this.Scorer.Clubs[leadingTeam].Name);
            table.SetCell(1, "wins");
            table.SetCell(2, scores[leadingTeam].Score + "/" + scores[leadingTeam].Wickets);

            table.AddRow();
            table.SetCell(0, this.Scorer.Clubs[trailingTeam].Name);
            // Shows Over + 1 of NumOvers and a target of the leader's score plus one; a leader on
            // 150 gives T:151.
            table.SetCell(1, "(" + (this.Scorer.Over+1) + "/" + this.Scorer.NumOvers + " T:" + (scores[leadingTeam].Score + 1) + ")");
            table.SetCell(2, scores[trailingTeam].Score + "/" + scores[trailingTeam].Wickets);
            return;
        }

        // An unfinished match shows the same two rows with no result text.
        table.AddRow();
        table.SetCell(0, this.Scorer.Clubs[leadingTeam].Name);
        table.SetCell(2, scores[leadingTeam].Score + "/" + scores[leadingTeam].Wickets);

        table.AddRow();
        table.SetCell(0, this.Scorer.Clubs[trailingTeam].Name);
        table.SetCell(2, scores[trailingTeam].Score + "/" + scores[trailingTeam].Wickets);
    }

    private void BuildBowlingTable(int innings)
    {
        List<BowlerScore> scores = new List<BowlerScore>();
        foreach (var score in this.Scorer.BowlerScores[innings].Values) {
            scores.Add(score);
        }
        scores.Sort(BowlerScoreCompare);

        var table = GameObject.Instantiate(BowlingTablePrefab);
        table.transform.SetParent(Scrollable.transform, false);
        table.Clear();

        foreach (var score in scores) {
            table.AddRow();
            table.SetCell(0, score.Cricketer.Name);
            table.SetIntegerCell(1, score.Overs);
            // Seconds are shown as whole minutes, so 150 shows as 2.
            table.SetIntegerCell(2, score.Seconds / 60);
            table.SetIntegerCell(3, score.Runs);
            table.SetIntegerCell(4, score.Wickets);
            // Score per over to two decimals; the cell is left blank for zero overs so no division
            // by zero happens.
            table.SetCell(5,  score.Overs > 0 ? string.Format("{0:F2}", (score.Score / score.Overs)) : "");

            table.SetIntegerCell(6, score.NoRuns);
            table.SetIntegerCell(7, score.Fours);
            table.SetIntegerCell(8, score.Sixes);
            table.SetIntegerCell(9, score.Wides);
            table.SetIntegerCell(10, score.NoBalls);
        }
    }

    private void BuildBattingTable(int innings)
    {
        List<BatterScore> scores = new List<BatterScore>();
        foreach (var score in this.Scorer.BatterScores[innings].Values) {
            scores.Add(score);
        }

        scores.Sort(StatisticsBatterCompare);

        var table = GameObject.Instantiate(BattingTablePrefab);
        table.transform.SetParent(Scrollable.transform, false);

        int team = this.GetInningsTeam(innings);
        var inningsScore = this.Scorer.InningsScore[innings];

        table.Title = this.Scorer.Clubs[team].Name;
        table.Clear();

        // Each batter score is added into this object, so its Runs and Extras hold the innings
        // totals.
        var extras = new BatterScore();

        int wickets = 0;

        foreach (var batterScore in scores) {
            table.AddRow();
            table.SetCell(0, batterScore.Cricketer.Name);
            table.SetCell(1, batterScore.OutDescription);
            table.SetIntegerCell(2, batterScore.Runs);
            table.SetIntegerCell(3, batterScore.Balls);
            table.SetIntegerCell(4, batterScore.Seconds / 60);
            table.SetIntegerCell(5, batterScore.Fours);
            table.SetIntegerCell(6, batterScore.Sixes);
            table.SetCell(7, string.Format("{0:F2}", (batterScore.StrikeRatio)));
            // A batter with any out description counts as one wicket.
            if (batterScore.OutDescription != null) {
                wickets++;
            }
            extras.Add(batterScore);
        }
        if (extras.Extras > 0) {
            table.AddRow();
            table.SetCell(0, "Extras");
            // Each kind present adds "code:n, ", and the trailing ", " is cut off afterwards. For
            // example, 2 byes and 3 wides give "(b:2, w:3)".
            string extraText = "(";
            if (extras.ExtraByes > 0) {
                extraText += "b:" + extras.ExtraByes + ", ";
            }
            if (extras.ExtraLegByes > 0) {
                extraText += "lb:" + extras.ExtraLegByes + ", ";
            }
            if (extras.ExtraNoBalls > 0) {
                extraText += "nb:" + extras.ExtraNoBalls + ", ";
            }
            if (extras.ExtraWides > 0) {
                extraText += "w:" + extras.ExtraWides + ", ";
            }
            extraText = extraText.Substring(0, extraText.Length - 2) + ")";
            table.SetCell(1, extraText);
            table.SetIntegerCell(2, extras.Extras);
        }

        table.AddTotalRow();
        table.SetCell(0, "TOTAL");

        string oversText = "";
        // A completed innings shows "20 OV"; a partial one shows "17.3 OV".
        if (inningsScore.Overs == this.Scorer.NumOvers && inningsScore.OversBalls == 0) {
            oversText = inningsScore.Overs + " OV";
        } else {
            oversText = inningsScore.Overs + "." + inningsScore.OversBalls + " OV";
        }

        // Batters' runs plus extras.
        int totalRuns = extras.Runs + extras.Extras;
        // Run rate counts the balls of a partial over as sixths of an over.
        float overs = inningsScore.Overs + inningsScore.OversBalls / (float)Match.NUM_DELIVERIES;
        if (overs > 0) {
            // 140 runs over 17.5 overs gives RR: 8.00.
            oversText += string.Format(" (RR: {0:F2})", (totalRuns / overs));
        }

        table.SetCell(1, oversText);
        table.SetCell(2, totalRuns + "/" + wickets);
    }

    /// <summary>
    /// Even innings start from team 0. The result is flipped if the toss winner is not TEAM_HOME,
    /// and flipped again if the toss winner chose to field. For example, if the toss winner is not
    /// TEAM_HOME and chose to bat, innings 0 belongs to team 1.
    /// </summary>
    private int GetInningsTeam(int innings)
    {
        int teamBatting = innings % 2;
        if (this.Scorer.TeamWonToss != Match.TEAM_HOME) {
            teamBatting = 1 - teamBatting;
        }
        if (this.Scorer.ChoseToBat) {
            return teamBatting;
        } else {
            return 1 - teamBatting;
        }
    }

    /// <summary>
    /// List.Sort is not stable, so entries with equal StartTime can appear in any order.
    /// </summary>
    private int BowlerScoreCompare(BowlerScore x, BowlerScore y)
    {
        if (x.StartTime < y.StartTime) return -1;
        if (x.StartTime > y.StartTime) return 1;
        return 0;
    }

    private int StatisticsBatterCompare(BatterScore x, BatterScore y)
    {
        if (x.StartTime < y.StartTime) return -1;
        if (x.StartTime > y.StartTime) return 1;
        return 0;
    }
}
