/*
 * Shows one cricketer in a roster: portrait, name, rank number, in-team background, and a bar and
 * level for one chosen skill. SetCricketer must come first, because it stores the cricketer and
 * measures the full size of the power bar that SetSkillView scales. It then shows the batting
 * skill and clears the highlight and in-team state. Clicking the portrait raises OnCricketerClick
 * with the stored cricketer.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CricketerCard : MonoBehaviour
{
    public UnityEvent<Cricketer> OnCricketerClick;

    public GameObject InTeamBackground;
    public GameObject DefaultBackground;
    public Image Portrait;
    public Shader PortraitShader;
    public TMP_Text Name;
    public TMP_Text Level;
    public TMP_Text Number;
    public Image Highlight;

    public Image SkillImage;
    public Image PowerBar;
    public Material BatterIcon;
    public Material BowlerIcon;
    public Material FielderIcon;
    public Material WicketkeeperIcon;

    private Cricketer cricketer;
    private int index;
    private RectTransform barRect;
    private float barWidth;
    private float barHeight;
    private bool inTeam;

    /// <summary>
    /// skill is one of the Skill.* values and indexes SkillLevelPoints and SkillLevel; an
    /// unknown value leaves the icon as it was.
    /// </summary>
    public void SetSkillView(int skill)
    {
        switch(skill)
        {
            case Skill.BATTER:
                SkillImage.material = BatterIcon;
                break;
            case Skill.BOWLER:
                SkillImage.material = BowlerIcon;
                break;
            case Skill.FIELDER:
                SkillImage.material = FielderIcon;
                break;
            case Skill.WICKETKEEPER:
                SkillImage.material = WicketkeeperIcon;
                break;
        }

        // Points are treated as a percentage of the measured bar width: 40 points on a 200-wide
        // bar gives a width of 80.
        float width = cricketer.SkillLevelPoints[skill] * barWidth / 100f;
        barRect.sizeDelta = new Vector2(width, barHeight);

        Level.text = "Level: " + cricketer.SkillLevel[skill];
    }

    public void OnPortraitClick()
    {
        OnCricketerClick.Invoke(cricketer);
    }

    public void SetCricketer(Cricketer cricketer, Texture2D texture)
    {
        this.cricketer = cricketer;

        // The bar's width and height are read from its current rect on each call and serve as the
        // 100-point size.
        barRect = PowerBar.GetComponent<RectTransform>();
        barWidth = barRect.rect.width;
        barHeight = barRect.rect.height;

        name = cricketer.Name;

        Material mat = new Material(PortraitShader);
        mat.mainTexture = texture;
        mat.SetFloat("_Metallic", 1f);
        mat.SetFloat("_Glossiness", 0f);
        mat.color = Color.white;

        // The sprite covers the whole texture, with its pivot at the bottom-left corner and 100
        // pixels per unit.
        Portrait.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0f, 0f), 100f);
        Name.text = cricketer.Name;
        Highlight.enabled = false;
        SetSkillView(Skill.BATTER);
        SetInTeam(false);
    }

    public bool IsInTeam()
    {
        return inTeam;
    }

    public string GetRank()
    {
        // Rank is one-based, so index 0 gives "#1". It reflects the last SetIndex call and is 0
        // (showing "#1") before one.
        return "#" + (index + 1);
    }

    public void SetIndex(int index, int total)
    {
        this.index = index;
        Number.text = "#" + (index + 1);
    }

    public void SetInTeam(bool on)
    {
        // The two backgrounds are set opposite, so exactly one of them is visible.
        inTeam = on;
        InTeamBackground.SetActive(inTeam);
        DefaultBackground.SetActive(!inTeam);
    }

    public Cricketer GetCricketer()
    {
        return cricketer;
    }

    public void SetHighlight(bool on)
    {
        Highlight.enabled = on;
    }
}
