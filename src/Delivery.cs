/// <summary>
/// Records one bowled ball: its place in the match, the bowler's and batter's slots and skill
/// picks, the result and runs, the ids of the players involved, and its duration in seconds.
/// </summary>
public class Delivery
{
    public byte Innings;
    public short Over;
    public byte DeliveryNumber;
    public byte BowlerSlot;
    public byte BowlerSkillVariant;
    public byte BowlerSkillValue;
    public byte BatterSlot;
    public byte BatterSkillVariant;
    public byte BatterSkillValue;
    public Result Result;
    public byte Runs;
    public int BowlerId;
    public int BatterId;
    public int NonStrikerId;
    public int Fielder1Id;
    public int Fielder2Id;
    public short Seconds;
}
