/// <summary>
/// Accumulates an innings total. Each Add call puts byes, leg byes, wides and no-balls in their own
/// counters, adds their sum to Extras, and adds runs plus that sum to Score. For example, runs 2
/// with no-balls 1 adds 2 to Runs, 1 to Extras and 3 to Score. Add never changes Overs or
/// OversBalls.
/// </summary>
public class InningsScore
{
    public int Runs;
    public int Wickets;
    public int Score;
    public int Overs;
    public int OversBalls;

    public int ExtraByes;
    public int ExtraLegByes;
    public int ExtraWides;
    public int ExtraNoBalls;
    public int Extras;

    public void Add(int runs=0, int wickets=0, int byes = 0, int legByes = 0, int wides = 0, int noBalls = 0)
    {
        int extras = byes + legByes + wides + noBalls;
        int score = runs + extras;
        Runs += runs;
        Wickets += wickets;
        ExtraByes += byes;
        ExtraLegByes += legByes;
        ExtraWides += wides;
        ExtraNoBalls += noBalls;
        Extras += extras;
        Score += score;
    }
}
