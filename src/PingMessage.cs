/*
 * Carries no fields beyond its PING type code.
 */
using System;
using static CricketMessage;

[Serializable]
public class PingMessage : CricketMessage
{
    public PingMessage() : base(PING) {}
}
