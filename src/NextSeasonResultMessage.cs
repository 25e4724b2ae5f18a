/*
 * Carries arrays of promoted and relegated club ids, tagged NEXT_SEASON_RESULT.
 */
using System;
using static CricketMessage;

[Serializable]
public class NextSeasonResultMessage : CricketMessage
{
    public int[] promotedClubIds;
    public int[] relegatedClubIds;

    public NextSeasonResultMessage() : base(NEXT_SEASON_RESULT) {}
}
