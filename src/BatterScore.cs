/// <summary>
/// Accumulates one batter's innings figures and can merge another BatterScore into this one. Each
/// Add call adds runs off the bat and every kind of extra to the running totals. It counts
/// boundaries from the runs value and recomputes the strike ratio. The overload that takes another
/// score sums its totals and recomputes the ratio the same way.
/// </summary>
public class BatterScore
{
    public Cricketer Cricketer;
    public string OutDescription;
    public int Runs;
    public int Score;
    public int Balls;
    public int Seconds;
    public int Fours;
    public int Sixes;
    public float StrikeRatio;
    public int StartTime;
    public int ExtraByes;
    public int ExtraLegByes;
    public int ExtraWides;
    public int ExtraNoBalls;
    public int Extras;


    public BatterScore() {}


    public BatterScore(Cricketer cricketer, int startTime)
    {
        this.Cricketer = cricketer;
        StartTime = startTime;
    }

    /// <summary>
    /// Score grows by runs plus all four extras, while Runs grows only by runs off the bat. For
    /// example, runs 1 with wides 1 adds 1 to Runs and 2 to Score.
    /// </summary>
    public void Add(int runs = 0, short seconds = 0, int balls = 0, int byes = 0, int legByes = 0, int wides = 0, int noBalls = 0, string outDescription = null)
    {
        int extras = byes + legByes + wides + noBalls;
        Extras += extras;

        Score += runs + extras;
        ExtraByes += byes;
        ExtraLegByes += legByes;
        ExtraWides += wides;
        ExtraNoBalls += noBalls;

        Runs += runs;
        Seconds += seconds;
        Balls += balls;

        // Only a runs value of exactly 4 or 6 counts as a boundary; 5 runs counts as neither.
        if (runs == 4)
            Fours++;
        else if(runs == 6)
            Sixes++;

        // This is overwritten on every call, so a later call without an out description sets it
        // back to null.
        OutDescription = outDescription;
        // Integer division happens before the float is stored: Runs 7 over Balls 3 gives 700 / 3 =
        // 233, stored as 233.0. Zero balls gives 0 instead of a division by zero.
        StrikeRatio = Balls > 0 ? ((Runs * 100) / Balls) : 0;
    }

    /// <summary>
    /// Sums the other score's counters into this one, then recomputes the strike ratio from the
    /// combined Runs and Balls.
    /// </summary>
    public void Add(BatterScore other)
    {
        Runs += other.Runs;
        Score += other.Score;
        Extras += other.Extras;
        ExtraByes += other.ExtraByes;
        ExtraLegByes += other.ExtraLegByes;
        ExtraWides += other.ExtraWides;
        ExtraNoBalls += other.ExtraNoBalls;
        Balls += other.Balls;
        Fours += other.Fours;
        Sixes += other.Sixes;

        if(Balls > 0)
            StrikeRatio = (Runs * 100) / Balls;
        else
            StrikeRatio = 0;
    }
}
