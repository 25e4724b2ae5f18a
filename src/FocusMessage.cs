/*
 * Carries a single focus flag, tagged FOCUS.
 */
using System;
using static CricketMessage;

[Serializable]
public class FocusMessage : CricketMessage
{
    public bool focus;

    public FocusMessage() : base(FOCUS) {}
}
