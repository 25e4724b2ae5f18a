/*
 * Records one match's clubs, scores, toss outcome, season week and the list of its deliveries.
 */
using System.Collections.Generic;

public class Fixture
{
    public string MatchId;
    public int HomeClubId;
    public Score HomeScore;
    public int AwayClubId;
    public Score AwayScore;
    /// <summary>
    /// Match sets this from awayWonToss to either Match.TEAM_HOME or Match.TEAM_AWAY.
    /// </summary>
    public byte TeamWonToss;
    public bool ChoseToBat;
    public short Year;
    public short Week;
    public List<Delivery> Deliveries;
}
