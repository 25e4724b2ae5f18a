/// <summary>
/// The login types LoginMessage.authType takes.
/// </summary>
public class AuthTypes
{
    public const int TESTING = 0;
    public const int EmailPassword = 1;
    public const int Apple = 2;
}
