/*
 * Carries the innings number and the bowling and batting club ids. Match passes it to its Scorer
 * and then lowers batterReady.
 */
using System;
using static CricketMessage;

[Serializable]
public class InningsStartMessage : CricketMessage
{
    public int innings;
    public int bowlingClubId;
    public int battingClubId;

    public InningsStartMessage() : base(INNINGS_START) {}
}
