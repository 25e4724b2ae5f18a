/*
 * Carries a reward code, asset balances before the reward and the reward amounts, both as maps
 * from asset id to float, plus a match id.
 */
using System.Collections.Generic;
using System;
using static CricketMessage;

[Serializable]
public class RewardMessage : CricketMessage
{
    public string rewardCode;
    public Dictionary<string, float> beforeAssets;
    public Dictionary<string, float> rewardAssets;
    public string matchId;

    public RewardMessage() : base(REWARD) {}
}
