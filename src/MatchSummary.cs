/*
 * Replays a finished match for the summary screen. SetScorer gives panel 0 the team batting first,
 * starts a timer and clears the scorer. Update then advances about 50 deliveries per second of
 * fixed time and rebuilds after each advance. Build fills both team panels and writes the result
 * or state of play into the footer.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;

public class MatchSummary : MonoBehaviour
{
  public UnityEvent OnClose;
  public UnityEvent OnScoreCard;
  public MatchSummaryTeam[] MatchSummaryTeams;

  public Scorer Scorer;
  public TMP_Text Footer;
  public ScoreCard ScoreCard;

  private float startTime;

  public void SetScorer(Scorer scorer)
  {
    Scorer = scorer;

    int battingTeam;
    if (scorer.TeamWonToss == Match.TEAM_HOME)
      battingTeam = (scorer.ChoseToBat) ? 0 : 1;
    else
      battingTeam = (scorer.ChoseToBat) ? 1 : 0;

    MatchSummaryTeams[0].Initialize(scorer, battingTeam);
    MatchSummaryTeams[1].Initialize(scorer, 1 - battingTeam);

    startTime = Time.fixedTime;

    // Clearing lets Update replay deliveries from the start.
    scorer.Clear();
  }

  public void Build()
  {
    for (int team = 0; team < 2; ++team)
      MatchSummaryTeams[team].Build();

    // A tie counts team 1 as the winner.
    int winningTeam = (Scorer.TotalScore[0].Score > Scorer.TotalScore[1].Score) ? 0 : 1;
    int losingTeam = 1 - winningTeam;

    if (Scorer.IsFinished())
    {
      int wonBy = Scorer.TotalScore[winningTeam].Score - Scorer.TotalScore[losingTeam].Score;
      Footer.text = Scorer.Clubs[winningTeam].Name + " win by " + wonBy + " run";
      if (wonBy > 1)
        Footer.text += "s";
    }
    else
    {
      if (Scorer.Innings == 0)
      {
        Footer.text = "";
        return;
      }

      int battingTeam = Scorer.BattingTeam;
      int bowlingTeam = Scorer.BowlingTeam;

      int difference = Scorer.TotalScore[battingTeam].Score - Scorer.TotalScore[bowlingTeam].Score;
      if (Scorer.TotalScore[battingTeam].Score > Scorer.TotalScore[bowlingTeam].Score)
      {
        Footer.text = Scorer.Clubs[battingTeam].Name + " winning by " + difference + " run";
        if (difference > 1)
          Footer.text += "s";
      }
      else
      {
        // Example: batting 120 against 150 gives difference -30 and target 31.
        Footer.text = " Target: " + (difference * -1 + 1);
      }
    }
  }

  public void Update()
  {
    if (Scorer != null)
    {
      // Example: 2 seconds gives 100 deliveries due; at index 90 this frame plays 10, and a
      // negative result plays none.
      int catchUp = (int)((Time.fixedTime - startTime) * 50f) - Scorer.DeliveryIndex;
      bool dirty = false;
      for (int c = 0; c < catchUp; ++c)
      {
        if (!Scorer.IsFinished())
        {
          Scorer.NextDelivery();
          dirty = true;
        }
      }

      if (dirty)
        Build();
    }
  }

  public void OnScoreCardButton()
  {
    ScoreCard.LoadFromScorer(Scorer);
  }

  public void OnCloseButton()
  {
    OnClose.Invoke();
    gameObject.SetActive(false);
    Destroy(gameObject);
  }
}
