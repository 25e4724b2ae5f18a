/*
 * Carries a user id string, tagged with the CREATE_USER_SUCCESS code.
 */
using System;

[Serializable]
public class CreateUserSuccessMessage : CricketMessage
{
    public string userId;

    public CreateUserSuccessMessage() : base(CricketMessage.CREATE_USER_SUCCESS) {}
}
