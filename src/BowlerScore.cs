/// <summary>
/// Accumulates a bowler's figures from per-delivery increments passed to Add.
/// </summary>
public class BowlerScore
{
    public Cricketer Cricketer;
    public int Overs;
    public int Seconds;
    public int Runs;
    public int Score;
    public int Wickets;
    public int NoRuns;
    public int Fours;
    public int Sixes;
    public int Wides;
    public int NoBalls;
    public int StartTime;
    public int Balls;

    public BowlerScore(Cricketer cricketer, int startTime)
    {
        this.Cricketer = cricketer;
        StartTime = startTime;
    }

    /// <summary>
    /// Score takes runs plus no-balls plus wides. There are no bye or leg-bye parameters, so those
    /// never reach a bowler's Score. Fours and Sixes count only a runs value of exactly 4 or 6.
    /// </summary>
    internal void Add(int wides=0, int noBalls=0, int runs=0, int wickets=0, int overs=0, int seconds=0, int balls=0)
    {
        Wides += wides;
        NoBalls += noBalls;
        Runs += runs;
        Wickets += wickets;
        Score += runs;
        Score += noBalls;
        Score += wides;
        Overs += overs;
        Seconds += seconds;
        Balls += balls;

        if (runs == 4)
            Fours++;
        else if (runs == 6)
            Sixes++;
    }
}
