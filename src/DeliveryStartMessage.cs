/*
 * Carries the delivery number and the batter and non-striker ids. Match passes it on to its
 * Scorer.
 */
using System;
using static CricketMessage;

[Serializable]
public class DeliveryStartMessage : CricketMessage
{
    public int delivery;
    public int batterId;
    public int nonStrikerId;

    public DeliveryStartMessage() : base(DELIVERY_START) {}
}
