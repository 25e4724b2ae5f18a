/*
 * Carries a single token string, tagged PAIR.
 */
using System;
using static CricketMessage;

[Serializable]
public class PairMessage : CricketMessage
{
    public string token;

    public PairMessage() : base(PAIR) {}
}
