/*
 * Carries no fields beyond its NEXT_SEASON type code.
 */
using System;
using static CricketMessage;

[Serializable]
public class NextSeasonMessage : CricketMessage
{
    public NextSeasonMessage() : base(NEXT_SEASON) {}
}
