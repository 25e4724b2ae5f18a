/*
 * Carries no fields beyond its MATCH_READY type code.
 */
using System;
using static CricketMessage;

[Serializable]
public class MatchReadyMessage : CricketMessage
{
    public MatchReadyMessage() : base(MATCH_READY) {}
}
