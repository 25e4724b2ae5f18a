/*
 * Carries no fields beyond its MATCH_RESUME type code.
 */
using System;
using static CricketMessage;

[Serializable]
public class MatchResumeMessage : CricketMessage
{
    public MatchResumeMessage() : base(MATCH_RESUME) {}
}
