/*
 * Carries a result flag and a reason string, tagged GAME_CREATE_RESULT.
 */
using System;
using static CricketMessage;

[Serializable]
public class GameCreateResultMessage : CricketMessage
{
    public bool result;
    public string reason;

    public GameCreateResultMessage() : base(GAME_CREATE_RESULT) {}
}
