/*
 * Carries a name, city name and country code string, tagged GAME_CREATE.
 */
using System;
using static CricketMessage;

[Serializable]
public class GameCreateMessage : CricketMessage
{
    public string name;
    public string cityName;
    public string countryCode;


    public GameCreateMessage() : base(GAME_CREATE) {}
}
