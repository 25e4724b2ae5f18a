/*
 * Shows one club save slot as a card and turns clicks on it into events carrying the slot number.
 * SetClub stores the slot, the club and whether it is selected, then paints the card. The click
 * handlers read those stored values later, so SetClub must run before any click is handled.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ClubCard : MonoBehaviour
{
    public UnityEvent<int> OnSlotSwitch;
    public UnityEvent<int> OnSlotDelete;
    public UnityEvent<int> OnSlotAdd;

    public TMP_Text Slot;
    public TMP_Text ClubName;
    public Color FilledSlotBackground;
    public Color EmptySlotBackground;
    public Color SelectedBorder;
    public Color UnselectedBorder;
    public GameObject DeleteButton;

    public Image Background;
    public Image Border;

    private Club club;
    private int slot;
    private bool selected;

    public void SetClub(int slot, Club club, bool selected)
    {
        this.club = club;
        this.slot = slot;
        this.selected = selected;

        if (club == null)
        {
            DeleteButton.SetActive(false);
            ClubName.text = "-- Empty Slot --";

            Background.color = EmptySlotBackground;
            Border.color = UnselectedBorder;
        }
        else
        {
            // The delete button shows only on a filled slot that is not the selected one, so the
            // active club cannot be deleted from its own card.
            DeleteButton.SetActive(!selected);
            ClubName.text = club.Name;

            Background.color = FilledSlotBackground;
            Border.color = selected ? SelectedBorder : UnselectedBorder;
        }

        // The slot is zero-based and the label is one-based, so slot 0 shows "1".
        Slot.text = (slot + 1).ToString();
    }

    public void OnDeleteButton()
    {
        OnSlotDelete.Invoke(slot);
    }

    /// <summary>
    /// An empty slot raises OnSlotAdd and a filled, unselected slot raises OnSlotSwitch. Clicking
    /// the selected slot raises nothing.
    /// </summary>
    public void OnClick()
    {
        if (club == null)
        {
            OnSlotAdd.Invoke(slot);
        }
        else
        {
            if (!selected)
            {
                OnSlotSwitch.Invoke(slot);
            }
        }
    }
}
