/*
 * Carries a session id and an app version, tagged SESSION_RESUME.
 */
using System;
using static CricketMessage;

[Serializable]
public class SessionResumeMessage : CricketMessage
{
    public string sessionId;
    public string appVersion;

    public SessionResumeMessage() : base(SESSION_RESUME) {}
}
