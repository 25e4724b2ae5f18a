/*
 * Carries one bowled delivery: innings, over and ball number, both players' slots and skill picks,
 * a result code, runs, the players involved and elapsed seconds. Match passes it on to its Scorer.
 */
using System;
using static CricketMessage;

[Serializable]
public class DeliveryMessage : CricketMessage
{
    public byte innings;
    public short over;
    public byte delivery;
    public byte bowlerSlot;
    public byte bowlerSkillVariant;
    public byte bowlerSkillValue;
    public byte batterSlot;
    public byte batterSkillVariant;
    public byte batterSkillValue;
    /// <summary>
    /// Held as a raw byte here, whereas Delivery keeps its result as a Result value.
    /// </summary>
    public byte result;
    public byte runs;
    public int bowlerId;
    public int batterId;
    public int nonStrikerId;
    public int fielder1Id;
    public int fielder2Id;
    public short seconds;

    public DeliveryMessage() : base(DELIVERY) {}
}
