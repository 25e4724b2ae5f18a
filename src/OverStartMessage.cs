/*
 * Carries the over number, bowler id and wicketkeeper id; Match passes it on to its Scorer.
 */
using System;
using static CricketMessage;

[Serializable]
public class OverStartMessage : CricketMessage
{
    public int over;
    public int bowlerId;
    public int wicketkeeperId;

    public OverStartMessage() : base(OVER_START) {}
}
