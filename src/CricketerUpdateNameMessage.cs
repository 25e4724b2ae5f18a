/*
 * Carries a cricketer id and a new name, tagged CRICKETER_UPDATE_NAME.
 */
using System;
using static CricketMessage;

[Serializable]
public class CricketerUpdateNameMessage : CricketMessage
{
    public int cricketerId;
    public string name;

    public CricketerUpdateNameMessage() : base(CRICKETER_UPDATE_NAME) {}
}
