/*
 * Carries a session id, tagged SESSION_CREATE_SUCCESS.
 */
using System;
using static CricketMessage;

[Serializable]
public class SessionCreateSuccessMessage : CricketMessage
{
    public string sessionId;

    public SessionCreateSuccessMessage() : base(SESSION_CREATE_SUCCESS) {}
}
