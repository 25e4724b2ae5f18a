/*
 * Carries no fields beyond its OVER_END type code.
 */
using System;
using static CricketMessage;

[Serializable]
public class OverEndMessage : CricketMessage
{
    public OverEndMessage() : base(OVER_END) {}
}
