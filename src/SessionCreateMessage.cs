/*
 * Carries an app version string, tagged SESSION_CREATE.
 */
using System;
using static CricketMessage;

[Serializable]
public class SessionCreateMessage : CricketMessage
{
    public string appVersion;

    public SessionCreateMessage() : base(SESSION_CREATE) {}
}
