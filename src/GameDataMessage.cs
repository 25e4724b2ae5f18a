/*
 * Carries no fields beyond its GAME_DATA type code.
 */
using System;
using static CricketMessage;

[Serializable]
public class GameDataMessage : CricketMessage
{
    public GameDataMessage() : base(GAME_DATA) {}
}
