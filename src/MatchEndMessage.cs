/*
 * Carries a winning team index and an end type; Match derives isForfeited from the end type.
 */
using System;
using static CricketMessage;

[Serializable]
public class MatchEndMessage : CricketMessage
{
    public int winningTeam;
    public int endType;

    public MatchEndMessage() : base(MATCH_END) {}
}
