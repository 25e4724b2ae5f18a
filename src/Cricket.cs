/*
 * Builds a running cricket scorecard by passing deliveries through Scorer, and keeps per-session
 * client state in Session. Deliveries are either replayed from a fixture's stored list with
 * NextDelivery or arrive live as network messages. Scorer works out the batting side from the toss
 * and the innings number, creates batter and bowler records when a player first appears in an
 * innings, then calls one result handler per outcome to add to the innings, team, bowler and
 * batter totals and move the strike. In live play, HandleMatchState must come before any delivery.
 * Session holds login data, game data, cricketer textures, costs and asset balances, and works out
 * skill levels and ranks for the user's club.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using Color = UnityEngine.Color;

/// <summary>
/// Replays or follows a match ball by ball. All tallies are kept in public arrays indexed by
/// innings, or by team 0/1 for TotalScore, so screens can read them between deliveries.
/// </summary>
public 
class Scorer
{
    public List<Delivery> Deliveries;
    public Game Game;
    public int NumOvers;
    public int TeamWonToss;
    public bool ChoseToBat;
    public Fixture Fixture;

    /// <summary>
    /// Sizes every per-innings array. An innings number of 3 or more passed to SetInnings would
    /// index past them.
    /// </summary>
    private static readonly int MAX_INNINGS = 3;
    
    /// <summary>
    /// Innings and Over start at -1 from Clear, so the first delivery's innings 0 and over 0 count
    /// as changes in SetInnings and SetOver.
    /// </summary>
    public int Innings;
    public int Over;
    public int Delivery;
    /// <summary>
    /// Sum of the Seconds of every delivery handled so far. New batter and bowler records take it
    /// as their starting time.
    /// </summary>
    public int MatchTime;
    public Club[] Clubs;
    /// <summary>
    /// Copied from Over and Delivery at the end of HandleDelivery, so IsEndOfInnings looks at the
    /// ball just scored.
    /// </summary>
    public int LastBallOver;
    public int LastBallDelivery;

    public int BattingTeam;
    public Club BattingClub;
    public int BowlingTeam;
    public Club BowlingClub;
    /// <summary>
    /// InningsScore is indexed by innings and created in SetInnings. TotalScore is indexed by
    /// batting team, so both innings of one side add to the same entry.
    /// </summary>
    public InningsScore[] InningsScore;
    public InningsScore[] TotalScore;
    /// <summary>
    /// Batters of the current innings who have not been dismissed, in the order they first
    /// appeared. Dismissal handlers remove them, and SetInnings replaces the list.
    /// </summary>
    public List<BatterScore> CurrentBatters;
    public int TargetScore;

    public Cricketer Batter;
    public Cricketer NonStriker;
    public Cricketer Bowler;

    /// <summary>
    /// One dictionary per innings, created by SetInnings. The score handlers look players up
    /// without checking, so SetBatter, SetNonStriker and SetBowler must have added the entry first.
    /// </summary>
    public Dictionary<int, BatterScore>[] BatterScores; //Key is Cricketer.id
    public Dictionary<int, BowlerScore>[] BowlerScores; //Key is Cricketer.id

    /// <summary>
    /// Position of the next stored delivery for NextDelivery. Clear resets it to 0.
    /// </summary>
    public int DeliveryIndex;
    
    /// <summary>
    /// NumOvers is fixed at 20 here. The toss fields come from the fixture, but HandleMatchState
    /// can overwrite them later.
    /// </summary>
    public Scorer(Game game, Fixture fixture)
    {
        this.Game = game;
        this.TeamWonToss = fixture.TeamWonToss;
        this.ChoseToBat = fixture.ChoseToBat;
        this.Fixture = fixture;
        this.NumOvers = 20;
        this.LastBallOver = 0;
        // -1 means no ball has been scored yet, so IsEndOfInnings stays false before the first
        // delivery.
        this.LastBallDelivery = -1;
        this.Clubs = new Club[2];
        this.Clubs[Match.TEAM_HOME] = game.Clubs[fixture.HomeClubId];
        this.Clubs[Match.TEAM_AWAY] = game.Clubs[fixture.AwayClubId];
        // This is the fixture's list object (a new one is given to a fixture without one), so
        // deliveries added live in HandleDeliveryMessage also land in the fixture.
        this.Deliveries = this.Fixture.Deliveries;
        // A fixture with no list gets a new one, stored on both this scorer and the fixture.
        if (this.Deliveries == null) {
            this.Fixture.Deliveries = this.Deliveries = new List<Delivery>();
        }
        
        // Clear sets up the empty arrays and counters that HandleDelivery needs. Without it the
        // per-innings arrays would be null.
        Clear();
    }


    /// <summary>
    /// Resets all scoring state but keeps the fixture and its deliveries, so calling NextDelivery
    /// until IsFinished rebuilds the same scorecard from the start.
    /// </summary>
    public void Clear()
    {
        this.MatchTime = 0;
        this.Over = -1;
        this.Innings = -1;
        this.Batter = this.NonStriker = this.Bowler = null;
        // InningsScore, BowlerScores and BatterScores get fresh null slots that are only filled by
        // SetInnings. TotalScore entries are created here for the two teams only.
        this.TotalScore = new InningsScore[MAX_INNINGS];
        this.InningsScore = new InningsScore[MAX_INNINGS];
        this.BowlerScores = new Dictionary<int, BowlerScore>[MAX_INNINGS];
        this.BatterScores = new Dictionary<int, BatterScore>[MAX_INNINGS];
        this.CurrentBatters = new List<BatterScore>();
        this.TotalScore[0] = new InningsScore();
        this.TotalScore[1] = new InningsScore();
        this.DeliveryIndex = 0;
    }

    /// <summary>
    /// Scores the next stored delivery and moves the index on. Once every delivery has been used it
    /// does nothing, so it is safe to call repeatedly.
    /// </summary>
    public void NextDelivery()
    {
        if (this.DeliveryIndex < this.Fixture.Deliveries.Count) {
            this.HandleDelivery(this.Fixture.Deliveries[this.DeliveryIndex++]);         
        }
    }

    /// <summary>
    /// True when the index has reached the list's length. For a fixture with no deliveries this
    /// holds right after Clear.
    /// </summary>
    public bool IsFinished() {
        return this.DeliveryIndex == this.Fixture.Deliveries.Count;
    }

    /// <summary>
    /// Scores one delivery. The order matters: innings and over first, then team sides, then
    /// players, which creates their records, then the shared time and ball counts, then the
    /// result-specific totals.
    /// </summary>
    public void HandleDelivery(Delivery delivery)
    {
        SetInnings(delivery.Innings);
        SetOver(delivery.Over);
        this.Delivery = delivery.DeliveryNumber;
        this.MatchTime += delivery.Seconds;

        // Example: the away side (1) wins the toss and chooses to field, so team 0 bats in innings
        // 0. In innings 1 the odd-number swap below makes team 1 bat.
        this.BattingTeam = (ChoseToBat ? TeamWonToss : 1 - TeamWonToss); //The wonner of the toss chose to bat or field, so calculate which team its batting

        // Odd innings flip the batting side, so the sides alternate innings by innings.
        if (this.Innings % 2 > 0)
            this.BattingTeam = 1 - this.BattingTeam;
        this.BowlingTeam = 1 - this.BattingTeam;
        this.BowlingClub = Clubs[this.BowlingTeam];
        this.BattingClub = Clubs[this.BattingTeam];

        // These calls come before any lookup in BatterScores or BowlerScores because they create
        // the records on a player's first appearance in the innings.
        SetBatter(this.BattingClub.GetCricketer(delivery.BatterId));
        SetNonStriker(this.BattingClub.GetCricketer(delivery.NonStrikerId));
        SetBowler(this.BowlingClub.GetCricketer(delivery.BowlerId));

        // Every delivery adds its seconds and a count of 1 to the bowler's record, whatever the
        // result, including wides and no-balls.
        this.BowlerScores[this.Innings][this.Bowler.Id].Add(0, 0, 0, 0, 0, delivery.Seconds, 1);
        // Both batters get the delivery's seconds, but only the striker gets the 1 in the third
        // position.
        this.BatterScores[this.Innings][this.Batter.Id].Add(0, delivery.Seconds, 1, 0, 0, 0, 0, null);
        this.BatterScores[this.Innings][this.NonStriker.Id].Add(0, delivery.Seconds, 0, 0, 0, 0, 0, null);

        // OversBalls counts balls into the current over, with delivery numbers starting at 0. When
        // it reaches Match.NUM_DELIVERIES it rolls over: the last ball of over 3 is shown as 4
        // overs and 0 balls.
        this.InningsScore[Innings].Overs = delivery.Over;
        this.InningsScore[Innings].OversBalls = delivery.DeliveryNumber + 1;
        if (this.InningsScore[Innings].OversBalls >= Match.NUM_DELIVERIES) { 
            this.InningsScore[Innings].Overs = delivery.Over + 1;
            this.InningsScore[Innings].OversBalls = 0;
        }

        // Each result sends its run count to a shared handler. Outcome names that differ only in
        // runs reuse the same method.
        switch (delivery.Result) {
            case Result.OUT_BATTER_B:
                this.ResultOutBatterBowled(delivery);
                break;

            case Result.OUT_BATTER_C:
                this.ResultOutBatterCaught(delivery);
                break;


            case Result.OUT_BATTER_C_B:
                this.ResultOutBatterCaughtAndBowled(delivery);
                break;

            case Result.OUT_BATTER_LBW:
                this.ResultOutBatterLBW(delivery);
                break;

            case Result.OUT_BATTER_ST:
                this.ResultOutBatterStumped(delivery);
                break;

            case Result.RUNS_1_OUT_BATTER_RO:
                this.ResultOutBatterRunOut(delivery, 1);
                break;

            case Result.RUNS_1_OUT_NON_STRIKER_RO:
                this.ResultOutNonStrikerRunOut(delivery, 1);
                break;

            // A dot ball changes nothing beyond the shared time and ball counts above.
            case Result.RUNS_0:
                this.ResultNoRuns(delivery);
                break;

            case Result.LEGBYE_1:
                this.ResultLegBye(delivery, 1);
                break;

            case Result.BYE_1:
                this.ResultBye(delivery, 1);
                break;

            case Result.RUNS_1:
                this.ResultRuns(delivery, 1);
                break;

            case Result.RUNS_1_MISSED_CATCH:
                this.ResultRunsMissedCatch(delivery, 1);
                break;

            case Result.NOBALL_1:
                this.ResultNoBall(delivery, 1);
                break;

            case Result.WIDE_1:
                this.ResultWide(delivery, 1);
                break;

            case Result.BYE_2:
                this.ResultBye(delivery, 2);
                break;

            case Result.LEGBYE_2:
                this.ResultLegBye(delivery, 2);
                break;

            case Result.RUNS_2:
                this.ResultRuns(delivery, 2);
                break;

            case Result.RUNS_2_MISSED_CATCH:
                this.ResultRunsMissedCatch(delivery, 2);
                break;
            case Result.NOBALL_2:
                this.ResultNoBall(delivery, 2);
                break;

            case Result.WIDE_2:
                this.ResultWide(delivery, 2);
                break;

            case Result.RUNS_3:
                this.ResultRuns(delivery, 3);
                break;

            case Result.RUNS_4:
                this.ResultRuns(delivery, 4);
                break;

            case Result.RUNS_6:
                this.ResultRuns(delivery, 6);
                break;
            // Unlisted results are only logged. The time and ball counts above have still been
            // added.
            default:
                Debug.Log("UNKNOWN RESULT = ["+ (int)delivery.Result);
                break;
        }
        // Recorded after the result so IsEndOfInnings sees the ball that has just been scored.
        LastBallOver = Over;
        LastBallDelivery = Delivery;
    }

    public void DumpState()
    {
        Debug.Log("SCORER STATE");
        Debug.Log("BOWLER] " + this.Bowler.Name + " (" + this.Bowler.Id + ")");
        int i = 0;
        foreach (BatterScore batterScore in this.CurrentBatters)
        {
            Debug.Log(
                "BATTER " + i + "] " + batterScore.Cricketer.Name + " (" + batterScore.Cricketer.Id + ") " + batterScore.Runs);
            i++;
        }

        Debug.Log("-------------");

    }
    
    /// <summary>
    /// Takes the text after the last space. A one-word name is returned whole.
    /// </summary>
    string GetLastName(Cricketer cricketer)
    {
        string[] names = cricketer.Name.Split(" ");

        return (names[names.Length - 1]);
    }

    /// <summary>
    /// Produces text such as "run out (A)", or "run out (A/B)" when a second fielder is recorded. A
    /// Fielder2Id of -1 means there is none.
    /// </summary>
    string GetRunOutDescription(Delivery delivery) {
        string description = "run out (";

        description += GetLastName(BowlingClub.GetCricketer(delivery.Fielder1Id));
        if (delivery.Fielder2Id != -1) {
            description = description + "/" + GetLastName(BowlingClub.GetCricketer(delivery.Fielder2Id));
        }
        return description + ")";
    }
    /// <summary>
    /// Runs only when the innings number changes, so HandleInningsStart and the deliveries that
    /// follow it don't reset the innings twice. Each new innings gets an empty batter list, empty
    /// score dictionaries and a new score.
    /// </summary>
    void SetInnings(int innings)
    {
        if (Innings != innings)
        {
            Innings = innings;
            CurrentBatters = new List<BatterScore>();
            BowlerScores[Innings] = new Dictionary<int, BowlerScore>();
            BatterScores[Innings] = new Dictionary<int, BatterScore>();
            InningsScore[Innings] = new InningsScore();
            // The target is one more than the previous innings' score. For example, 150 in innings
            // 0 gives a target of 151.
            if (Innings > 0)
            {
                TargetScore = InningsScore[Innings - 1].Score + 1;
            }
        }


    }

    void SetOver(int over)
    {
        if (Over != over)
        {
            Over = (short)over;
        }
    }

    /// <summary>
    /// Changes only when a different bowler appears. HandleOverStart and the following
    /// HandleDelivery name the same bowler, so the fifth count is added once, not twice.
    /// </summary>
    void SetBowler(Cricketer cricketer)
    {
        if (this.Bowler != cricketer)
        {
            this.Bowler = cricketer;
            var bowlerScore = this.BowlerScores[this.Innings].GetValueOrDefault(this.Bowler.Id, null);
            if (bowlerScore == null)
            {
                bowlerScore = new BowlerScore(this.Bowler, this.MatchTime);
                this.BowlerScores[this.Innings][this.Bowler.Id] = bowlerScore;
            }
            // The count of 1 in the fifth position is added each time this bowler takes over from
            // another, not on every ball.
            bowlerScore.Add(0,0,0,0,1,0, 0);
        }
        
    }
    /// <summary>
    /// Creates a batter record and adds it to CurrentBatters only the first time the batter appears
    /// in the innings. A dismissed batter keeps the dictionary entry, so they are not added to the
    /// list again.
    /// </summary>
    void SetBatter(Cricketer cricketer)
    {
        if (this.Batter != cricketer)
        {
            this.Batter = cricketer;
            BatterScore batterScore = this.BatterScores[this.Innings].GetValueOrDefault(this.Batter.Id, null);
            if (batterScore == null)
            {
                batterScore = new BatterScore(this.Batter, this.MatchTime);             
                this.BatterScores[this.Innings][this.Batter.Id] = batterScore;
                this.CurrentBatters.Add(batterScore);
            }           
        }
    }
    /// <summary>
    /// Mirrors SetBatter for the non-striker, sharing the same dictionary and list. A player is
    /// recorded once, whichever end they first appear at.
    /// </summary>
    void SetNonStriker(Cricketer cricketer)
    {
        if (this.NonStriker != cricketer)
        {
            this.NonStriker = cricketer;
            BatterScore batterScore = this.BatterScores[this.Innings].GetValueOrDefault(this.NonStriker.Id, null);
            if (batterScore == null)
            {
                batterScore = new BatterScore(this.NonStriker, this.MatchTime);              
                this.BatterScores[this.Innings][this.NonStriker.Id] = batterScore;
                this.CurrentBatters.Add(batterScore);
            }     
        }
    }

    /// <summary>
    /// Removes only the first entry with a matching Id and stops. A player not in the list is
    /// ignored.
    /// </summary>
    void RemoveBatterScore(Cricketer cricketer)
    {
        for (int i = 0; i < this.CurrentBatters.Count; i++) {
            if (this.CurrentBatters[i].Cricketer.Id == cricketer.Id) {
                this.CurrentBatters.RemoveAt(i);
                return;
            }
        }
    }
    
    /// <summary>
    /// Swaps striker and non-striker once per run. For example, 3 runs gives three swaps and leaves
    /// the ends changed, while 2 runs leaves them as they were. The next delivery's SetBatter then
    /// sees the changed fields.
    /// </summary>
    void PerformRuns(int runs)
    {
        // Boundaries of 4 and 6 never change the strike.
        if (runs == 4 || runs == 6)
            return;
        for (int i = 0; i < runs; i++) {
            var temp = this.NonStriker;
            this.NonStriker = this.Batter;
            this.Batter = temp;
        } 
    }
    /// <summary>
    /// Wide runs go to the fifth InningsScore slot, the bowler's first slot and the batter's sixth
    /// slot.
    /// </summary>
    void ResultWide(Delivery delivery, int runs)
    {   
          this.InningsScore[Innings].Add(0, 0, 0, 0, runs, 0);
          this.TotalScore[this.BattingTeam].Add(0, 0, 0, 0, runs, 0);  
        this.BowlerScores[this.Innings][this.Bowler.Id].Add(runs, 0, 0, 0, 0, 0, 0);
        this.BatterScores[this.Innings][this.Batter.Id].Add(0, 0, 0, 0, 0, runs, 0, null);
        
        // One run of a wide is not run. WIDE_1 keeps the strike, and WIDE_2 swaps it once.
        if (runs > 1) {
            this.PerformRuns(runs - 1);
        }
    }

    /// <summary>
    /// Same as ResultWide but with the no-ball slots. One run is not run, so NOBALL_2 swaps the
    /// strike once.
    /// </summary>
    void ResultNoBall(Delivery delivery, int runs)
    {
        this.InningsScore[Innings].Add(0, 0, 0, 0, 0, runs);
        this.TotalScore[this.BattingTeam].Add(0, 0, 0, 0, 0, runs);
        this.BowlerScores[this.Innings][this.Bowler.Id].Add(0, runs, 0, 0, 0, 0, 0);
        this.BatterScores[this.Innings][this.Batter.Id].Add(0, 0, 0, 0, 0, 0, runs, null);
        if (runs > 1) {
            this.PerformRuns(runs - 1);
        }
    }

    /// <summary>
    /// Byes and leg byes count against the bowler in the same third slot as runs off the bat, but
    /// the batter's record keeps them in separate slots.
    /// </summary>
    void ResultBye(Delivery delivery, int runs)
    {
        this.InningsScore[Innings].Add(0, 0, runs, 0, 0, 0);
        this.TotalScore[this.BattingTeam].Add(0, 0, runs, 0, 0, 0);
        this.BowlerScores[this.Innings][this.Bowler.Id].Add(0, 0, runs, 0, 0, 0, 0);
        this.BatterScores[this.Innings][this.Batter.Id].Add(0, 0, 0, runs, 0, 0, 0, null);
        this.PerformRuns(runs);
    }
    void ResultLegBye(Delivery delivery, int runs)
    {
        this.InningsScore[Innings].Add(0, 0, 0, runs, 0, 0);
        this.TotalScore[this.BattingTeam].Add(0, 0, 0, runs, 0, 0);
        this.BowlerScores[this.Innings][this.Bowler.Id].Add(0, 0, runs, 0, 0, 0, 0);
        this.BatterScores[this.Innings][this.Batter.Id].Add(0, 0, 0, 0, runs, 0, 0, null);
        this.PerformRuns(runs);
    }
    /// <summary>
    /// Scored exactly like ResultRuns. The dropped catch adds nothing extra to any record.
    /// </summary>
    void ResultRunsMissedCatch(Delivery delivery, int runs)
    {
        this.InningsScore[Innings].Add(runs, 0, 0, 0, 0, 0);         
        this.TotalScore[this.BattingTeam].Add(runs, 0, 0, 0, 0, 0); 
        this.BowlerScores[this.Innings][this.Bowler.Id].Add(0, 0, runs, 0, 0, 0, 0);
        this.BatterScores[this.Innings][this.Batter.Id].Add(runs, 0, 0, 0, 0, 0, 0, null);
        this.PerformRuns(runs);
    }
    void ResultRuns(Delivery delivery, int runs)
    {
        this.InningsScore[Innings].Add(runs, 0, 0, 0, 0, 0);
        this.TotalScore[this.BattingTeam].Add(runs, 0, 0, 0, 0, 0); 
         this.BowlerScores[this.Innings][this.Bowler.Id].Add(0, 0, runs, 0, 0, 0, 0);
         this.BatterScores[this.Innings][this.Batter.Id].Add(runs, 0, 0, 0, 0, 0, 0, null);
        this.PerformRuns(runs);
    }

    /// <summary>
    /// Left empty: a dot ball needs nothing beyond the shared bookkeeping in HandleDelivery.
    /// </summary>
    void ResultNoRuns(Delivery delivery)
    {
 
    }

    /// <summary>
    /// Adds the runs and one wicket. The striker is credited with the runs, and the non-striker
    /// gets the dismissal text. PerformRuns is not called, so the strike doesn't move.
    /// </summary>
    void ResultOutNonStrikerRunOut(Delivery delivery, int runs)
    {
        this.InningsScore[Innings].Add(runs, 1, 0, 0, 0, 0);
        this.TotalScore[this.BattingTeam].Add(runs, 1, 0, 0, 0, 0); 
        this.BowlerScores[this.Innings][this.Bowler.Id].Add(0, 0, runs, 1, 0, 0, 0);
        this.BatterScores[this.Innings][this.Batter.Id].Add(runs, 0, 0, 0, 0, 0, 0, null);
        this.BatterScores[this.Innings][this.NonStriker.Id].Add(0, 0, 0, 0, 0, 0, 0, GetRunOutDescription(delivery));
        // The dismissed non-striker leaves CurrentBatters but keeps their dictionary record for
        // the scorecard.
        this.RemoveBatterScore(NonStriker);
    }
    /// <summary>
    /// Like the non-striker run out, but the striker gets both the runs and the dismissal text.
    /// </summary>
    void ResultOutBatterRunOut(Delivery delivery, int runs)
    {
        this.InningsScore[Innings].Add(runs, 1, 0, 0, 0, 0);
        this.TotalScore[this.BattingTeam].Add(runs, 1, 0, 0, 0, 0); 
        this.BowlerScores[this.Innings][this.Bowler.Id].Add(0, 0, runs, 1, 0, 0, 0);
        this.BatterScores[this.Innings][this.Batter.Id].Add(runs, 0, 0, 0, 0, 0, 0, GetRunOutDescription(delivery));
        
        this.RemoveBatterScore(Batter);
    }
    /// <summary>
    /// Dismissal text takes the form "st Keeper b Bowler", with the keeper taken from Fielder1Id in
    /// the bowling club.
    /// </summary>
    void ResultOutBatterStumped(Delivery delivery)
    {
        this.InningsScore[Innings].Add(0, 1, 0, 0, 0, 0);
        this.TotalScore[this.BattingTeam].Add(0, 1, 0, 0, 0, 0); 
        this.BowlerScores[this.Innings][this.Bowler.Id].Add(0, 0, 0, 1, 0, 0, 0);
        this.BatterScores[this.Innings][this.Batter.Id].Add(0, 0, 0, 0, 0, 0, 0,
            "st " + GetLastName(this.BowlingClub.GetCricketer(delivery.Fielder1Id)) + " b " + GetLastName(this.Bowler));
        this.RemoveBatterScore(Batter);
    }

    /// <summary>
    /// Same wicket bookkeeping as the other dismissals. Only the "lbw b" text differs, and no
    /// fielder is involved.
    /// </summary>
    void ResultOutBatterLBW(Delivery delivery)
    {
        this.InningsScore[Innings].Add(0, 1, 0, 0, 0, 0);
        this.TotalScore[this.BattingTeam].Add(0, 1, 0, 0, 0, 0);
        this.BowlerScores[this.Innings][this.Bowler.Id].Add(0, 0, 0, 1, 0, 0, 0);
        this.BatterScores[this.Innings][this.Batter.Id].Add(0,0,0, 0,0,0,0, 
            $"lbw b {GetLastName(this.Bowler)}");
        this.RemoveBatterScore(Batter);
    }

    /// <summary>
    /// Uses the bowler alone in the "c&amp;b" text and ignores the fielder ids.
    /// </summary>
    void ResultOutBatterCaughtAndBowled(Delivery delivery)
    {
        this.InningsScore[Innings].Add(0, 1, 0, 0, 0, 0);        
        this.TotalScore[this.BattingTeam].Add(0, 1, 0, 0, 0, 0); 
        this.BowlerScores[this.Innings][this.Bowler.Id].Add(0, 0, 0, 1, 0, 0, 0);
        this.BatterScores[this.Innings][this.Batter.Id].Add(0, 0, 0, 0, 0, 0, 0,
            "c&b " + GetLastName(this.Bowler));        
        this.RemoveBatterScore(Batter);
    }

    /// <summary>
    /// Uses Fielder1Id as the catcher in the form "c Fielder b Bowler".
    /// </summary>
    void ResultOutBatterCaught(Delivery delivery)
    {
        this.InningsScore[Innings].Add(0, 1, 0, 0, 0, 0);
        this.TotalScore[this.BattingTeam].Add(0, 1, 0, 0, 0, 0); 
        this.BowlerScores[this.Innings][this.Bowler.Id].Add(0, 0, 0, 1, 0, 0, 0);
        this.BatterScores[this.Innings][this.Batter.Id].Add(0, 0, 0, 0, 0, 0, 0,
            "c " + GetLastName(this.BowlingClub.GetCricketer(delivery.Fielder1Id)) + " b " + GetLastName(this.Bowler));
        this.RemoveBatterScore(Batter);
    }
    /// <summary>
    /// Uses the bowler alone in the text. All of these dismissals add 0 runs and don't move the
    /// strike.
    /// </summary>
    void ResultOutBatterBowled(Delivery delivery)
    {
        this.InningsScore[Innings].Add(0, 1, 0, 0, 0, 0);
        this.TotalScore[this.BattingTeam].Add(0, 1, 0, 0, 0, 0); 
        this.BowlerScores[this.Innings][this.Bowler.Id].Add(0, 0, 0, 1, 0, 0, 0);
        this.BatterScores[this.Innings][this.Batter.Id].Add(0, 0, 0, 0, 0, 0, 0,
            "b " + GetLastName(this.Bowler));
        this.RemoveBatterScore(Batter);
    }

    /// <summary>
    /// Live path: finds the teams from the message's club ids instead of the toss. Any club id that
    /// isn't home's id counts as away.
    /// </summary>
    public void HandleInningsStart(InningsStartMessage msg)
    {
        this.BowlingClub = this.Game.Clubs[msg.bowlingClubId];
        this.BattingClub = this.Game.Clubs[msg.battingClubId];
        this.BowlingTeam = (this.Clubs[Match.TEAM_HOME].Id == msg.bowlingClubId ? Match.TEAM_HOME : Match.TEAM_AWAY);
        this.BattingTeam = 1 - this.BowlingTeam;
        this.SetInnings(msg.innings);
    }

    /// <summary>
    /// Sets the bowler before the over's deliveries arrive, so the first DeliveryMessage for that
    /// bowler doesn't count a change of bowler again.
    /// </summary>
    public void HandleOverStart(OverStartMessage msg)
    {
        this.SetBowler(this.BowlingClub.GetCricketer(msg.bowlerId));
        this.SetOver(msg.over);
    }

    /// <summary>
    /// Sets the delivery number and the batters ahead of the DeliveryMessage. New batters start
    /// their records at the current MatchTime.
    /// </summary>
    public void HandleDeliveryStart(DeliveryStartMessage msg)
    {
        Delivery = msg.delivery;
        this.SetBatter(this.BattingClub.GetCricketer(msg.batterId));
        this.SetNonStriker(this.BattingClub.GetCricketer(msg.nonStrikerId));
    }

    /// <summary>
    /// Turns the network message into a stored Delivery and scores it straight away.
    /// </summary>
    public void HandleDeliveryMessage(DeliveryMessage msg)
    {
        Delivery delivery = new Delivery
        {
            Innings = msg.innings,
            Over = msg.over,
            DeliveryNumber = msg.delivery,
            BowlerSlot = msg.bowlerSlot,
            BowlerSkillValue = msg.bowlerSkillValue,
            BowlerSkillVariant = msg.bowlerSkillVariant,
            BatterSkillVariant = msg.batterSkillVariant,
            BatterSkillValue = msg.batterSkillValue,
            Result = (Result)msg.result,
            Runs = msg.runs,
            BatterId = msg.batterId,
            NonStrikerId = msg.nonStrikerId,
            BowlerId = msg.bowlerId,
            Fielder1Id = msg.fielder1Id,
            Fielder2Id = msg.fielder2Id,
            Seconds = msg.seconds
        };
        // Deliveries is the fixture's own list, so this ball is also kept for later replay.
        this.Deliveries.Add(delivery);
        HandleDelivery(delivery);
    }

    /// <summary>
    /// Must be handled before deliveries are scored, because HandleDelivery works out the batting
    /// side from these two fields.
    /// </summary>
    public void HandleMatchState(MatchStateMessage msg)
    {
        this.TeamWonToss = msg.awayWonToss ? Match.TEAM_AWAY : Match.TEAM_HOME;
        this.ChoseToBat = msg.choseToBat;
    }

    /// <summary>
    /// True after the ball numbered 5 of the last over, for example over 19 with the 20 overs set
    /// in the constructor. Innings ended by wickets or a reached target are not detected here.
    /// </summary>
    public bool IsEndOfInnings()
    {
        return this.LastBallDelivery == 5 && this.LastBallOver == this.NumOvers - 1;
    }
}

/// <summary>
/// Holds the state of one logged-in client between screens. Network handlers fill it, and menus
/// read it.
/// </summary>
public class Session
{
    public string Id;
    public long LoginTimestamp;
    public CricketUser User;
    public string UserId;
    public CountryCode SelectedCountryCode;
    public int SelectedSlot;
    public Match Match;
    public Cricketer CurrentCricketer;
    public int CricketerIndex;
    public String DestinationMenu;
    public Game Game;
    public NextSeasonResultMessage NextSeasonResultMessage;
    public Scorer MatchEndScorer;
    public string MatchId;
    public Dictionary<string,float> Assets;
    public List<RewardMessage> Rewards = new List<RewardMessage>();
    
    /// <summary>
    /// Keys are the cricketer id and image type joined as text, so id 12 with type 0 becomes "120".
    /// </summary>
    private Dictionary<string, Texture2D> cricketerTextures;
    /// <summary>
    /// Passes the skill being ranked to CricketerCompare, which List.Sort can't give an extra
    /// argument.
    /// </summary>
    private int sortSkill;
    private int[] skillUpgradeCost;
    private string pairToken;

    public Session()
    {
        this.cricketerTextures = new Dictionary<string, Texture2D>();
        this.User = null;
        this.Match = null;
        this.Game = null;
        this.SelectedSlot = 0;
    }

    /// <summary>
    /// Makes a copy of the base material so each cricketer gets their own texture without changing
    /// the shared material.
    /// </summary>
    public Material GetCricketerMaterial(Material baseMaterial, int id, int type = 0)
    {
        Material material = new Material(baseMaterial);
        material.mainTexture = this.GetCricketerTexture(id, type);
        material.name = "Material_" + material.mainTexture.name;
        return material;
    }

    public Texture2D GetCricketerTexture(int id, int type)
    {
        // Throws if the image for this id and type has not arrived through HandleCricketerImage.
        return cricketerTextures[id + "" + type];
    }

    public void HandleGameData(GameDataMessage msg, byte[] data)
    {
       
        this.Game = new GameCodec().Load(data);
    }

    /// <summary>
    /// LoadImage resizes the 2x2 placeholder to fit the decoded image. An existing texture with the
    /// same key is replaced.
    /// </summary>
    public void HandleCricketerImage(CricketerImageMessage msg, byte[] data)
    {
        Texture2D texture = new Texture2D(2, 2);
        texture.LoadImage(data);
        texture.name = "CricketerImage_" + msg.imageType + "_" + data.GetHashCode();
        string key = msg.cricketerId + "" + msg.imageType;
        
        if (this.cricketerTextures.ContainsKey(key)) {
            this.cricketerTextures.Remove(key);
        }
        this.cricketerTextures.Add(key, texture);
    }
    /// <summary>
    /// Rebuilds the skill arrays of the user club's cricketers from their slot values, then ranks
    /// the squad on each skill separately.
    /// </summary>
    public void UpdateCricketerStatistics() {
        List<Cricketer> sortList = new List<Cricketer>();
        foreach (Cricketer cricketer in this.Game.UserClub.Cricketers) {
            cricketer.SkillRank = new int[Skill.NUM_SKILLS];
            cricketer.SkillValues = new int[Skill.NUM_SKILLS];
            cricketer.SkillLevelPoints = new int[Skill.NUM_SKILLS];
            cricketer.SkillDisplayValues = new int[Skill.NUM_SKILLS];
            cricketer.SkillLevel = new int[Skill.NUM_SKILLS];
            for (int skill = 0; skill < Skill.NUM_SKILLS; skill++) {
                cricketer.SkillValues[skill] = 0;
                cricketer.SkillDisplayValues[skill] = 0;
                for (int slot = 0; slot < Cricketer.NUM_SKILL_SLOTS; slot++) {
                    // Each slot counts as one less than its value, so a slot at 1 adds nothing.
                    cricketer.SkillValues[skill] += cricketer.Skills[skill][slot].Value - 1; //Take away 1 so 1 = 0 therefore the rating minimum is 0 (out of the highest)
                    cricketer.SkillDisplayValues[skill] += cricketer.Skills[skill][slot].Value;
                }
                // Example: SkillValues 43 gives 215. The points are 15 (215 % 100), and the level
                // is 3 (215 / 100 + 1).
                int skillDotsX100 = (int)(cricketer.SkillValues[skill] * 5d); //100 = 5 dots etc .. YOU PUT IN THE VALUE ACTUAL AND IT REVERTS BACK AS THE MULTIPLE YOUD SEE
                cricketer.SkillLevelPoints[skill] = skillDotsX100 % 100;
                cricketer.SkillLevel[skill] = (skillDotsX100 / 100) + 1;
            }
            sortList.Add(cricketer);
        }
        // Ranks start at 0 for the highest value. Cricketers with equal values are ordered by Id,
        // so ranks are stable from run to run.
        for (int skill = 0; skill < Skill.NUM_SKILLS; skill++) {
            this.sortSkill = skill;
            sortList.Sort(CricketerCompare);
            int rank = 0;
            foreach (Cricketer cricketer in sortList) {
                cricketer.SkillRank[skill] = rank;
                rank++;
            }

        }
    }
    /// <summary>
    /// Sorts in descending order of the current skill's value, breaking ties by ascending Id.
    /// </summary>
    private int CricketerCompare(Cricketer a, Cricketer b) {
        if (a.SkillValues[this.sortSkill] < b.SkillValues[this.sortSkill])
            return 1;
        if (a.SkillValues[this.sortSkill] > b.SkillValues[this.sortSkill])
            return -1;
        return a.Id.CompareTo(b.Id);
    }

    public void HandleInAppPurchaseResult(InAppPurchaseResultMessage msg)
    {
        Assets = msg.assets;
    }

    /// <summary>
    /// A null userId clears User but still stores the assets, match id and session id.
    /// </summary>
    public void HandleSessionInfo(SessionInfoMessage msg)
    {
        if (msg.userId == null) {
            User = null;
        } else {
            CricketUser user = new()
            {
                id = msg.userId,
                isActivated = msg.isActivated,
                createdTimestamp = msg.userCreatedTimestamp
            };            
            User = user;
        }
        UserId = msg.userId;
        this.Assets = msg.assets;
        this.MatchId = msg.matchId;
        // Saves the session id to PlayerPrefs at once so it survives a restart.
        PlayerPrefs.SetString("session_id", msg.sessionId);
        PlayerPrefs.Save();
    }
    /// <summary>
    /// Needs HandleCosts to have run first. The level indexes the cost array directly.
    /// </summary>
    public int GetSkillUpgradeCost(int level) {
        return this.skillUpgradeCost[level];
    }
    public void HandleCosts(CostsMessage msg) {
        this.skillUpgradeCost = msg.skillUpgradeCost;
    }
    public void SetPairToken(string token) {
        this.pairToken = token;
    }
    public string GetPairToken() {
        return this.pairToken;
    }
    
    public void HandleNextSeasonResult(NextSeasonResultMessage nextSeasonResultMessage)
    {
        this.NextSeasonResultMessage = nextSeasonResultMessage;
    }

    /// <summary>
    /// An unknown code gives 0. Assets must already be set by HandleSessionInfo or
    /// HandleInAppPurchaseResult.
    /// </summary>
    public float GetAssetBalance(string code)
    {
        return Assets.GetValueOrDefault(code, 0f);
    }

    /// <summary>
    /// Each successful create replaces any current match with a new one bound to this session.
    /// </summary>
    public void HandleMatchCreateSuccess(MatchCreateSuccessMessage matchCreateSuccessMessage)
    {
        Match = new Match(this);
        Match.HandleMatchCreateSuccess(matchCreateSuccessMessage);
    }

    public void ClearMatch()
    {
        Match = null;
    }

    public void HandleReward(RewardMessage rewardMessage)
    {
        Rewards.Add(rewardMessage);
    }
}
