/*
 * Carries a team selection as arrays of bowler and batter cricketer ids plus one wicketkeeper id,
 * tagged UPDATE_TEAM.
 */
using System;
using static CricketMessage;

[Serializable]
public class UpdateTeamMessage : CricketMessage
{
    public int[] bowlerCricketerIds;
    public int[] batterCricketerIds;
    public int wicketkeeperCricketerId;

    public UpdateTeamMessage() : base(UPDATE_TEAM) {}
}
