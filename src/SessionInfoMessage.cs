/*
 * Carries session and user details, an asset map from asset id to float, and a match id. The
 * nullable creation timestamp allows it to be absent.
 */
using System;
using System.Collections.Generic;
using static CricketMessage;

[Serializable]
public class SessionInfoMessage : CricketMessage
{
    public string sessionId;
    public string email;
    public string userId;
    public bool isActivated;
    public long? userCreatedTimestamp;
    public Dictionary<string, float> assets;
    public string matchId;

    public SessionInfoMessage() : base(SESSION_INFO) {}
}
