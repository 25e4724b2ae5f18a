/*
 * Base type for the message classes. Each subclass passes one of these byte constants to the
 * constructor, which stores it in type so message kinds can be told apart. Subclasses add only
 * plain public fields of their own.
 */
using System;

[Serializable]
public class CricketMessage
{
    /// <summary>
    /// Type codes are distinct but not contiguous; values such as 2, 21, 24 and 25 have no
    /// constant. A new code must not reuse any value already listed, or two message kinds become
    /// indistinguishable.
    /// </summary>
    public const byte LOGIN = 0;
    public const byte LOGIN_RESULT = 1;
    public const byte SESSION_RESUME = 3;
    public const byte SESSION_RESUME_RESULT = 4;
    public const byte REWARD = 5;
    public const byte SESSION_DESTROY = 6;
    public const byte CREATE_USER = 7;
    public const byte CREATE_USER_SUCCESS = 8;
    public const byte CREATE_USER_FAIL = 9;
    public const byte SESSION_INFO = 10;
    public const byte GAME_CREATE = 11;
    public const byte GAME_CREATE_RESULT = 12;
    public const byte GAME_DATA = 13;
    public const byte MATCH_CREATE = 14;
    public const byte MATCH_CREATE_SUCCESS = 15;
    public const byte MATCH_STATE = 16;
    public const byte COIN_TOSS_CALL = 17;
    public const byte COIN_TOSS_RESULT = 18;
    public const byte COIN_TOSS_CHOICE = 19;
    public const byte INNINGS_START = 20;
    public const byte CRICKETER_IMAGE = 22;
    public const byte OVER_START = 23;
    public const byte BOWL = 26;
    public const byte DELIVERY = 27;
    public const byte DELIVERY_START = 28;
    public const byte BATTER_READY = 29;
    public const byte MATCH_READY = 30;
    public const byte OVER_END = 31;
    public const byte COMMENTARY = 32;
    public const byte PING = 34;
    public const byte MATCH_END = 35;
    public const byte INNINGS_END = 36;
    public const byte DELIVERY_END = 37;
    public const byte SUPER_OVER = 38;
    public const byte LOAD_SQUAD = 39;
    public const byte UPDATE_TEAM = 40;
    public const byte USE_POWER_UP = 41;
    public const byte MATCH_FORFEIT = 43;
    public const byte NEXT_SEASON = 44;
    public const byte NEXT_SEASON_RESULT = 45;
    public const byte IN_APP_PURCHASE = 46;
    public const byte IN_APP_PURCHASE_RESULT = 47;
    public const byte NEXT_FIXTURE = 48;
    public const byte COSTS = 50;
    public const byte UPGRADE_SKILL = 51;
    public const byte SESSION_CREATE = 52;
    public const byte SESSION_CREATE_SUCCESS = 53;
    public const byte MATCH_RESUME = 54;
    public const byte CRICKETER_UPDATE_NAME = 55;
    public const byte MATCH_AUTO_REQUEST = 61;
    public const byte MATCH_AUTO_RESPONSE = 62;
    public const byte NOTIFICATION_PERMISSION = 72;
    public const byte FOCUS = 73;
    public const byte STATISTICS_MATCH = 75;
    public const byte MATCH_CHALLENGE = 77;
    public const byte PAIR = 78;
    public const byte PAIR_RESULT = 79;

    /// <summary>
    /// [NonSerialized] keeps type and data out of serialization that honours the attribute, so
    /// neither is part of any subclass's serialized field set.
    /// </summary>
    [NonSerialized]
    public byte type;
    [NonSerialized]
    public byte[] data;

    public CricketMessage(byte type)
    {
        this.type = type;
    }
}
