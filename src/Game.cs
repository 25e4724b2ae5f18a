/*
 * Holds a session's game world: its clubs and leagues, the season position, and the user's club,
 * league and selected players.
 */
using System.Collections.Generic;

public class Game
{
    public List<Club> Clubs;
    public List<League> Leagues;
    public CountryCode CountryCode;
    public short Year;
    public short Week;
    public Club UserClub;
    public League UserLeague;
    public Cricketer Wicketkeeper;
    public List<Cricketer> Batters;
    public List<Cricketer> Bowlers;

    /// <summary>
    /// Only Clubs and Leagues are created here. Match uses a club id as a position in Clubs.
    /// </summary>
    public Game()
    {
        Clubs = new List<Club>();
        Leagues = new List<League>();
    }
}
