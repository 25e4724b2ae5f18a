/*
 * A compact row in a batting order that mirrors a CricketerCard: name, rank, order number, a bar
 * and level for the chosen skill, and an icon for a bowling or wicketkeeper role. Each setter
 * stores its value and calls UpdateCard, which redraws the whole plate from stored state and does
 * nothing until a card is set. The power bar's full size is measured once, on the first
 * SetCricketerCard, before any resize.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CricketerNamePlate : MonoBehaviour
{
    public TMP_Text Name;
    public TMP_Text Number;
    public TMP_Text Level;
    public TMP_Text Rank;

    public Color TextColor;
    public Image Background;
    public Image PowerBar;
    public Image Slot;

    public Material Bowl1;
    public Material Bowl2;
    public Material Bowl3;
    public Material Bowl4;
    public Material Wicketkeeper;

    /// <summary>
    /// Slot codes: 0 means no role, 1 to 4 are the four bowling positions and 5 is the
    /// wicketkeeper.
    /// </summary>
    public const int SLOT_NONE = 0;
    public const int SLOT_BOWL_1 = 1;
    public const int SLOT_BOWL_2 = 2;
    public const int SLOT_BOWL_3 = 3;
    public const int SLOT_BOWL_4 = 4;
    public const int SLOT_WICKETKEEPER = 5;

    private CricketerCard cricketerCard;
    private int index;
    private RectTransform barRect;
    private float barWidth;
    private float barHeight;
    private int skillView = Skill.BATTER;
    private bool isInteractable = true;
    private int slot = SLOT_NONE;

    private void Initialize()
    {
        barRect = PowerBar.GetComponent<RectTransform>();
        barWidth = barRect.rect.width;
        barHeight = barRect.rect.height;
    }

    public void SetSlot(int slot)
    {
        this.slot = slot;

        UpdateCard();
    }

    public void SetCricketerCard(int index, CricketerCard cricketerCard)
    {
        // A null barRect marks the first call. Measuring only then keeps the bar's original full
        // width as the 100-point scale, since later updates shrink the bar.
        if (barRect == null)
        {
            Initialize();
        }

        this.cricketerCard = cricketerCard;
        this.index = index;

        UpdateCard();
    }

    public Material GetSlotMaterial()
    {
        return Slot.material;
    }

    public int GetSlot()
    {
        return slot;
    }

    public void UpdateCard()
    {
        if (cricketerCard == null)
        {
            return;
        }

        Cricketer cricketer = cricketerCard.GetCricketer();
        name = cricketer.Name;
        Name.text = cricketer.Name;
        Rank.text = cricketerCard.GetRank();

        // A negative index hides the order number, and index 2 shows "3". Unlike Rank, the number
        // has no "#".
        if (index >= 0)
        {
            Number.text = "" + (index + 1);
        }
        else
        {
            Number.text = "";
        }

        // Same scaling as the card: 75 points on a 160-wide bar gives a width of 120.
        float width = cricketer.SkillLevelPoints[skillView] * barWidth / 100f;
        barRect.sizeDelta = new Vector2(width, barHeight);
        Level.text = cricketer.SkillLevel[skillView] + "";

        if (isInteractable)
        {
            Number.color = Color.white;
            Name.color = TextColor;
        }
        else
        {
            // A non-interactable plate fades its number and name to 30% opaque white.
            Number.color = Name.color = new Color(1f, 1f, 1f, 0.30f);
        }

        // A value outside 0 to 5 matches no case, so the previous material stays and the icon is
        // still shown.
        switch(slot)
        {
            case SLOT_BOWL_1:
                Slot.material = Bowl1;
                break;
            case SLOT_BOWL_2:
                Slot.material = Bowl2;
                break;
            case SLOT_BOWL_3:
                Slot.material = Bowl3;
                break;
            case SLOT_BOWL_4:
                Slot.material = Bowl4;
                break;
            case SLOT_WICKETKEEPER:
                Slot.material = Wicketkeeper;
                break;
            case SLOT_NONE:
                Slot.material = null;
                break;
        }
        Slot.gameObject.SetActive(slot != SLOT_NONE);
    }

    public void SetSkillView(int skill)
    {
        this.skillView = skill;
        UpdateCard();
    }

    public void SetInteractable(bool on)
    {
        isInteractable = on;
        UpdateCard();
    }

    public int GetIndex()
    {
        return index;
    }

    public Cricketer GetCricketer()
    {
        return cricketerCard.GetCricketer();
    }

    public CricketerCard GetCricketerCard()
    {
        return cricketerCard;
    }

    public void SetColor(Color color)
    {
        Background.color = color;
    }
}
