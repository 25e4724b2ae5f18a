/*
 * Carries the new match's id, city, home and away club ids and an auto-match flag. Match builds
 * its Fixture and club pair from it.
 */
using System;
using static CricketMessage;

[Serializable]
public class MatchCreateSuccessMessage : CricketMessage
{
    public string id;
    public string cityName;
    public int homeClubId;
    public int awayClubId;
    public bool autoMatch;

    public MatchCreateSuccessMessage() : base(MATCH_CREATE_SUCCESS) {}
}
