/*
 * Holds a club's identity, squad, league record and asset balances, and answers lookups on them:
 * asset balance by id, cricketer by id, and net run ratio from the two Score totals.
 */
using System.Collections.Generic;

public class Club
{
    public int Id;
    public string Name;
    public string CityName;
    public CountryCode CountryCode;
    public Score ForScore;
    public Score AgainstScore;
    public short MatchesPlayed;
    public short Won;
    public short Points;
    public League League;
    public List<Cricketer> Cricketers;
    public int[] pictureParts;
    public int computerLevel;
    public int maxComputerLevel;
    public bool own;
    public int slot;
    public Dictionary<string, float> assets;
    public int JerseyColour;
    public int ArmsColour;
    public int CollarColour;

    public Club()
    {
        Cricketers = new List<Cricketer>();
    }

    /// <summary>
    /// A missing id gives 0. The cast cuts a stored float toward zero, so 2.9 returns 2. The call
    /// throws if assets is null.
    /// </summary>
    public int GetAssetBalance(string id)
    {
        if (!assets.ContainsKey(id))
            return 0;

        return (int) assets[id];
    }

    /// <summary>
    /// Scans Cricketers in order and returns the first one whose Id matches, or null when none
    /// does.
    /// </summary>
    public Cricketer GetCricketer(int id)
    {
        foreach (Cricketer cricketer in Cricketers)
        {
            if(cricketer.Id == id)
                return cricketer;
        }

        return null;
    }

    /// <summary>
    /// Run ratio scored minus run ratio conceded; ForScore at 6.0 and AgainstScore at 5.5 give 0.5.
    /// Both scores must be set.
    /// </summary>
    public float GetNetRunRatio()
    {
        return ForScore.GetRunRatio() - AgainstScore.GetRunRatio();
    }
}
