/// <summary>
/// Holds a team's runs, wickets, overs and balls, and turns them into a run ratio. GetDecimalOvers
/// adds OversBalls as a fraction of Match.NUM_DELIVERIES, so 7 overs and 3 balls give 7.5, and 45
/// runs over that give 6.0. No overs and no balls give 0 instead of a division by zero.
/// </summary>
public class Score
{
    public short Runs;
    public short Wickets;
    public short Overs;
    public short OversBalls;
    
    public float GetRunRatio()
    {
        if (Overs == 0 && OversBalls == 0) 
            return 0.0f;
        return Runs/GetDecimalOvers();
    }

    public float GetDecimalOvers()
    {
        return Overs + OversBalls / (float)Match.NUM_DELIVERIES;
    }
}
