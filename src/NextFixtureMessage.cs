/*
 * Carries a single autoMatch flag, tagged NEXT_FIXTURE.
 */
using System;
using static CricketMessage;

[Serializable]
public class NextFixtureMessage : CricketMessage
{
    public bool autoMatch;


    public NextFixtureMessage() : base(NEXT_FIXTURE) {}
}
