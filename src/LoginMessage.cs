/*
 * Carries an auth type, an identity and an authorization string, tagged LOGIN.
 */
using System;
using static CricketMessage;

[Serializable]
public class LoginMessage : CricketMessage
{
    public int authType;
    public string identity;
    public string authorization;

    public LoginMessage() : base(LOGIN) {}
}
