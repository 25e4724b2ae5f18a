/*
 * Carries a failure reason string, tagged with the CREATE_USER_FAIL code.
 */
using System;

[Serializable]
public class CreateUserFailMessage : CricketMessage
{
    public string reason;

    public CreateUserFailMessage() : base(CricketMessage.CREATE_USER_FAIL) {}
}
