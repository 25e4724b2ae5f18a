/*
 * Carries no fields beyond its SESSION_DESTROY type code.
 */
using System;
using static CricketMessage;

[Serializable]
public class SessionDestroyMessage : CricketMessage
{
    public SessionDestroyMessage() : base(SESSION_DESTROY) {}
}
