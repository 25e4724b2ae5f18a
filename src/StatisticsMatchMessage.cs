/*
 * Carries one match summary: per-team arrays of club ids, runs, wickets, overs and balls, plus the
 * toss outcome and a creation timestamp. Match keeps the latest one received.
 */
using System;
using static CricketMessage;

[Serializable]
public class StatisticsMatchMessage : CricketMessage
{
    public string id;
    public string matchId;
    public int[] clubId;
    public int[] runs;
    public int[] wickets;
    public int[] overs;
    public int[] oversBalls;
    public int teamWonToss;
    public bool choseToBat;
    public long createdTimestamp;

    public StatisticsMatchMessage() : base(STATISTICS_MATCH) {}
}
