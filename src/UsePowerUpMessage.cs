/*
 * Carries a power-up id and an integer value, both set only through the constructor, and is tagged
 * USE_POWER_UP.
 */
using System;
using static CricketMessage;

[Serializable]
public class UsePowerUpMessage : CricketMessage
{
    public string id;
    public int value;

    public UsePowerUpMessage(string id, int value) : base(USE_POWER_UP)
    {
        this.id = id;
        this.value = value;
    }
}
