/// <summary>
/// Called with a received message's type code and the message object made from it.
/// </summary>
public delegate void NetworkCallback(byte type, object message);
