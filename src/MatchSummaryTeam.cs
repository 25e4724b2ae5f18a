/*
 * Fills one team's panel with name, score, overs and two tables. The toss decides which innings
 * index belongs to this team. Scores show only once that innings has started. The batting table
 * lists up to four batters by runs, and the bowling table lists up to three bowlers by wickets,
 * then runs. Both tables are padded with blank rows to four rows.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class MatchSummaryTeam : MonoBehaviour
{
  public TMP_Text Title;
  public TMP_Text Score;
  public TMP_Text Overs;
  public DataTable BattingTable;
  public DataTable BowlingTable;

  private Scorer scorer;
  private int team;

  internal void Initialize(Scorer scorer, int team)
  {
    this.scorer = scorer;
    this.team = team;
  }

  public void Build()
  {
    Club club = scorer.Clubs[team];
    int battingInnings;
    // Example: if this team won the toss and chose to bat it uses innings 0; if it lost the toss
    // and the winner chose to bat it uses innings 1.
    if (scorer.TeamWonToss == team)
      battingInnings = (scorer.ChoseToBat) ? 0 : 1;
    else
      battingInnings = (scorer.ChoseToBat) ? 1 : 0;

    InningsScore inningsScore = scorer.InningsScore[battingInnings];

    Title.text = club.Name;

    // Before this team's innings starts, scores stay blank and both tables hold only empty rows.
    if (scorer.Innings >= battingInnings)
    {
      Overs.text = inningsScore.Overs + " overs";
      Score.text = inningsScore.Score + "/" + inningsScore.Wickets;

      BuildBattingTable(scorer.BatterScores[battingInnings]);
      BuildBowlingTable(scorer.BowlerScores[battingInnings]);
    }
    else
    {
      Overs.text = "";
      Score.text = "";

      BuildBattingTable(null);
      BuildBowlingTable(null);
    }
  }

  private void BuildBowlingTable(Dictionary<int, BowlerScore> dictionary)
  {
    // The bowling figures come from the same innings index as this team's batting.
    BowlingTable.name = scorer.Clubs[team].Name + "-BOWLING_SCORES";
    BowlingTable.Clear();

    int count = 0;
    if (dictionary != null)
    {
      List<BowlerScore> list = new List<BowlerScore>(dictionary.Values);
      list.Sort(SortBowlerScores);

      foreach (BowlerScore bowlerScore in list)
      {
        BowlingTable.AddRow();
        BowlingTable.SetCell(0, bowlerScore.Cricketer.Name);
        BowlingTable.SetCell(1, bowlerScore.Wickets + "-" + bowlerScore.Runs);
        BowlingTable.SetIntegerCell(2, bowlerScore.Overs);

        ++count;
        // At most three bowlers are listed, so the padding always leaves at least one blank row.
        if (count == 3)
          break;
      }
    }

    for (; count < 4; ++count)
    {
      BowlingTable.AddRow();
      BowlingTable.SetCell(0, "");
      BowlingTable.SetCell(1, "");
      BowlingTable.SetCell(2, "");
    }
  }

  private int SortBowlerScores(BowlerScore x, BowlerScore y)
  {
    // More wickets rank first, and fewer runs break ties, so 3-20 comes before 2-10, and 2-15
    // before 2-25.
    if (x.Wickets > y.Wickets)
      return -1;
    else if (x.Wickets < y.Wickets)
      return 1;
    else
    {
      if (x.Runs < y.Runs)
        return -1;
      else if (x.Runs > y.Runs)
        return 1;
      else
        return 0;
    }
  }

  private void BuildBattingTable(Dictionary<int, BatterScore> dictionary)
  {
    BattingTable.name = scorer.Clubs[team].Name + "-BATTING_SCORES";
    BattingTable.Clear();

    int count = 0;
    if (dictionary != null)
    {
      List<BatterScore> list = new List<BatterScore>(dictionary.Values);
      list.Sort(SortBatterScores);

      foreach (BatterScore batterScore in list)
      {
        BattingTable.AddRow();
        BattingTable.SetCell(0, batterScore.Cricketer.Name);
        BattingTable.SetIntegerCell(1, batterScore.Runs);
        BattingTable.SetIntegerCell(2, batterScore.Balls);

        ++count;
        // At most four batters are listed.
        if (count == 4)
          break;
      }
    }

    for (; count < 4; ++count)
    {
      BattingTable.AddRow();
      BattingTable.SetCell(0, "");
      BattingTable.SetCell(1, "");
      BattingTable.SetCell(2, "");
    }
  }

  private int SortBatterScores(BatterScore x, BatterScore y)
  {
    // Sorts by runs, highest first; List.Sort is not stable, so batters with equal runs may appear
    // in any order.
    if (x.Runs > y.Runs)
      return -1;
    else if (x.Runs < y.Runs)
      return 1;
    else
      return 0;
  }
}
