/*
 * Carries an optional club id as a string, tagged MATCH_CREATE.
 */
using System;

[Serializable]
public class MatchCreateMessage : CricketMessage
{
    public string clubId;


    public MatchCreateMessage(Club club) : base(MATCH_CREATE)
    {
        // A null club gives a null clubId; otherwise the numeric Id is sent as decimal text, so 12
        // becomes "12".
        clubId = club == null ? null : club.Id.ToString();
    }
}
