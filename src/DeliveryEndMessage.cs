/*
 * Carries no fields beyond its DELIVERY_END type code.
 */
using System;
using static CricketMessage;

[Serializable]
public class DeliveryEndMessage : CricketMessage
{
    public DeliveryEndMessage() : base(DELIVERY_END) {}
}
