/*
 * Carries a device token string, tagged NOTIFICATION_PERMISSION.
 */
using System;
using static CricketMessage;

[Serializable]
public class NotificationPermissionMessage : CricketMessage
{
    public string deviceToken;

    public NotificationPermissionMessage() : base(NOTIFICATION_PERMISSION) {}
}
