/*
 * Carries no fields beyond its MATCH_AUTO_REQUEST type code.
 */
using System;
using static CricketMessage;

[Serializable]
public class MatchAutoRequestMessage : CricketMessage
{
    public MatchAutoRequestMessage() : base(MATCH_AUTO_REQUEST) {}
}
