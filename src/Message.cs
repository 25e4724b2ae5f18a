/// <summary>
/// Defines two independent sets of integer codes, one for actions and one for responses. Both start
/// at 0, so the same number means different things depending on which set a value belongs to.
/// </summary>
public class Message
{
    public const int ACTION_MESSAGE  = 0;
    public const int ACTION_AUTO_MATCH = 1;
    public const int ACTION_AUTO_MATCH_DECLINE = 2;
    public const int ACTION_AUTO_MATCH_WON = 3;
    public const int ACTION_AUTO_MATCH_LOST = 4;

    public const int RESPONSE_DELETE = 0;
    public const int RESPONSE_ACCEPT_MATCH = 1;
    public const int RESPONSE_DECLINE_MATCH = 2;
}
