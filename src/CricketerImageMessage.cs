/*
 * Carries a cricketer id and an image type, tagged CRICKETER_IMAGE.
 */
using System;
using static CricketMessage;

[Serializable]
public class CricketerImageMessage : CricketMessage
{
    public int cricketerId;
    public int imageType;

    public CricketerImageMessage() : base(CRICKETER_IMAGE) {}
}
