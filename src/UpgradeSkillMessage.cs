/*
 * Carries a cricketer id, a skill type and a skill slot, tagged UPGRADE_SKILL.
 */
using System;
using static CricketMessage;

[Serializable]
public class UpgradeSkillMessage : CricketMessage
{
    public int cricketerId;
    public int skillType;
    public int skillSlot;

    public UpgradeSkillMessage() : base(UPGRADE_SKILL) {}
}
