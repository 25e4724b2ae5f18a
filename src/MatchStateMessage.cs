/*
 * Carries the toss outcome, choice to bat, requesting team, state code, and innings and over
 * counts; Match copies each of them.
 */
using System;
using static CricketMessage;

[Serializable]
public class MatchStateMessage : CricketMessage
{
    public bool awayWonToss;
    public bool choseToBat;
    public int autoMatchRequestTeam;
    public int state;
    public int numInnings;
    public int numOvers;

    public MatchStateMessage() : base(MATCH_STATE) {}
}
