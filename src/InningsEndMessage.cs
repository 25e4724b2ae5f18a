/*
 * Carries no fields beyond its INNINGS_END type code.
 */
using System;
using static CricketMessage;

[Serializable]
public class InningsEndMessage : CricketMessage
{
    public InningsEndMessage() : base(INNINGS_END) {}
}
