/// <summary>
/// Holds a user's email, id, activation flag and an optional creation timestamp that is null when
/// absent.
/// </summary>
public class CricketUser
{
  public string email;
  public string id;
  public bool isActivated;
  public long? createdTimestamp;
}
