/*
 * Carries a result flag, a reason and a session id, tagged SESSION_RESUME_RESULT.
 */
using System;
using static CricketMessage;

[Serializable]
public class SessionResumeResultMessage : CricketMessage
{
    public bool result;
    public string reason;
    public string sessionId;

    public SessionResumeResultMessage() : base(SESSION_RESUME_RESULT) {}
}
