/*
 * Groups the clubs of one league level with its fixtures; both lists start empty.
 */
using System.Collections.Generic;

public class League
{
    public List<Club> Clubs;
    public List<Fixture> Fixtures;
    public int Level;

    public League()
    {
        Clubs = new List<Club>();
        Fixtures = new List<Fixture>();
    }
}
