/*
 * Carries an email and password, tagged with the CREATE_USER code.
 */
using System;
using static CricketMessage;

[Serializable]
public class CreateUserMessage : CricketMessage
{
    public string email;
    public string password;

    public CreateUserMessage() : base(CREATE_USER) {}
}
