/// <summary>
/// Holds one cricketer's identity, club link, image hash, face data and skill data, which is kept
/// in parallel arrays.
/// </summary>
public class Cricketer
{
    public const int NUM_SKILL_SLOTS = 20;

    public int Id;
    public int ClubId;
    public string Name;
    public string ImageHash;
    public Skill[][] Skills;

    public int[] SkillValues;
    public int[] SkillDisplayValues;
    public int[] SkillLevel;
    public int[] SkillLevelPoints;
    public int[] SkillRank;
    public int FaceType;
    public int[] FaceParts;

    public Cricketer()
    {
        // Only the outer array of Skill.NUM_SKILLS rows is created here. Each row stays null until
        // assigned, as do all the int arrays.
        Skills = new Skill[Skill.NUM_SKILLS][];
    }
}
