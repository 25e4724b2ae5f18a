/*
 * Carries a result flag, a reason and a session id, tagged LOGIN_RESULT.
 */
using System;
using static CricketMessage;

[Serializable]
public class LoginResultMessage : CricketMessage
{
    public bool result;
    public string reason;
    public string sessionId;

    public LoginResultMessage() : base(LOGIN_RESULT) {}
}
