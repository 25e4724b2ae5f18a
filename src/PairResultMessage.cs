/*
 * Carries a result string, tagged PAIR_RESULT.
 */
using System;
using static CricketMessage;

[Serializable]
public class PairResultMessage : CricketMessage
{
    public string result;

    public PairResultMessage() : base(PAIR_RESULT) {}
}
