/*
 * Carries no fields beyond its MATCH_FORFEIT type code.
 */
using System;
using static CricketMessage;

[Serializable]
public class ForfeitMatchMessage : CricketMessage
{
    public ForfeitMatchMessage() : base(MATCH_FORFEIT) {}
}
