/*
 * Carries a single agreed flag, tagged MATCH_AUTO_RESPONSE.
 */
using System;
using static CricketMessage;

[Serializable]
public class MatchAutoResponseMessage : CricketMessage
{
    public bool agreed;

    public MatchAutoResponseMessage() : base(MATCH_AUTO_RESPONSE) {}
}
