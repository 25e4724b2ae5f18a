using System;
using static CricketMessage;

[Serializable]
public class SuperOverMessage : CricketMessage
{
    /// <summary>
    /// Carries no fields; the type code alone is the signal.
    /// </summary>
    public SuperOverMessage() : base(SUPER_OVER) {}
}
