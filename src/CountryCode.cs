/// <summary>
/// Maps a fixed set of eleven cricket nations to index-based instances. Names and codes are
/// parallel arrays and an instance stores only its index, so GetCode and GetName read the same
/// position from each. The constructor is private, so instances come only from GetByCode, which
/// returns a new object on each call and null for an unknown code.
/// </summary>
public class CountryCode
{
    private int Id;

    private static readonly string[] names =  { "Afghanistan", "Australia", "Bangladesh", "England & Wales", "India",
        "Ireland", "New Zealand", "Pakistan", "South Africa", "Sri Lanka", "West Indies"};

    private static readonly string[] codes = { "AFG", "AUS", "BGD", "ENG", "IND", "IRL", "NZL", "PAK", "ZAF", "LKA", "WIN"};

    private CountryCode(int id)
    {
        Id=id;
    }

    public int GetId()
    {
        return Id;
    }

    public string GetCode()
    {
        return codes[Id];
    }

    public string GetName()
    {
        return names[Id];
    }

    public static CountryCode GetByCode(string code)
    {
        for (int i = 0; i < codes.Length; i++)
        {
            // The comparison is exact and case-sensitive, so "aus" finds nothing.
            if (codes[i] == code)
                return new CountryCode(i);
        }

        return null;
    }
}
