/*
 * Carries no fields beyond its LOAD_SQUAD type code.
 */
using System;
using static CricketMessage;

[Serializable]
public class LoadSquadMessage : CricketMessage
{
    public LoadSquadMessage() : base(LOAD_SQUAD) {}
}
