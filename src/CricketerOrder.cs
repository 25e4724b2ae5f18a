/*
 * Edits a team's batting order and role slots by pointer drags over a column of Match.NUM_PLAYERS
 * name plates, and accepts cricketer cards dropped in from elsewhere. Load must run first: it
 * builds the plates one plate height apart and a hidden placeholder. Pressing the left part of a
 * plate drags the plate to reorder it, and pressing its rightmost, slot-icon-wide strip drags its
 * role to another plate. External drops go through StartDrop and UpdateDropPosition, then
 * CommitDrop or RevertDrop. Committed changes set isDirty, and GetUpdateTeamMessage turns the
 * current order and roles into a message.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CricketerOrder : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerMoveHandler, IPointerExitHandler
{
    public GameObject NamePlate;
    public GameObject PlaceHolderNamePlate;
    /// <summary>
    /// List order is the batting order. While a plate is dragged it is out of this list, so Count
    /// is one less and indices after its row shift up.
    /// </summary>
    private List<CricketerNamePlate> namePlates;
    public TMP_Text Title;
    public Color HighlightColor;
    public Color CardColor;
    public Image SlotIcon;

    /// <summary>
    /// dragPlate, dragSlot and dropCricketerCard mark the three gestures; OnPointerDown starts
    /// nothing while any of them is active.
    /// </summary>
    private CricketerNamePlate dragPlate;
    private GameObject placeHolderNamePlate;
    private Vector2 namePlateSize;
    /// <summary>
    /// Row that an external drop would fill, or -1 when no row is chosen.
    /// </summary>
    private int orderPos;
    private bool interactable;
    private CricketerCard dropCricketerCard;
    private int dragSlot;
    private Color titleColor;
    private int skillView;
    /// <summary>
    /// Offset from the pointer to the dragged item's top-left corner in local space, so the item
    /// follows the pointer without jumping.
    /// </summary>
    private Vector2 handle;
    /// <summary>
    /// Row where the current drag started, used to put the plate or role back.
    /// </summary>
    private int originalPosition;
    private bool isDirty;
    private float slotIconWidth;

    public void Load()
    {
        skillView = Skill.BATTER;

        namePlateSize = NamePlate.GetComponent<RectTransform>().sizeDelta;
        slotIconWidth = SlotIcon.GetComponent<RectTransform>().sizeDelta.x;

        placeHolderNamePlate = Instantiate(PlaceHolderNamePlate);
        placeHolderNamePlate.transform.SetParent(transform, false);
        placeHolderNamePlate.SetActive(false);

        namePlates = new List<CricketerNamePlate>();

        for (int i = 0; i < Match.NUM_PLAYERS; i++)
        {
            GameObject namePlate = Instantiate(NamePlate);
            namePlate.transform.SetParent(transform, false);
            // Row i sits i plate heights below the origin, because local y grows upward.
            namePlate.transform.localPosition = new Vector3(0f, -namePlateSize.y * i, 0f);
            namePlates.Add(namePlate.GetComponent<CricketerNamePlate>());
        }

        orderPos = -1;
        titleColor = Title.color;
        interactable = true;
        SlotIcon.gameObject.SetActive(false);
    }

    public void UpdateCards()
    {
        foreach (CricketerNamePlate namePlate in namePlates)
        {
            namePlate.UpdateCard();
        }
    }

    public UpdateTeamMessage GetUpdateTeamMessage()
    {
        // A dragged role is off every plate until it is released, so no message is built mid-drag.
        if (dragSlot != CricketerNamePlate.SLOT_NONE)
        {
            return null;
        }

        UpdateTeamMessage message = new UpdateTeamMessage();
        message.batterCricketerIds = new int[namePlates.Count];
        message.bowlerCricketerIds = new int[Match.NUM_BOWLERS];

        // Batter ids follow list order. Role code k (1 to 4) writes bowler index k-1, and the
        // wicketkeeper is stored separately. A role no plate holds leaves its id at the int
        // default 0.
        for (int i = 0; i < namePlates.Count; i++)
        {
            CricketerNamePlate cricketerNamePlate = namePlates[i];
            int cricketerId = cricketerNamePlate.GetCricketer().Id;
            switch (cricketerNamePlate.GetSlot())
            {
                case CricketerNamePlate.SLOT_BOWL_1:
                    message.bowlerCricketerIds[0] = cricketerId;
                    break;
                case CricketerNamePlate.SLOT_BOWL_2:
                    message.bowlerCricketerIds[1] = cricketerId;
                    break;
                case CricketerNamePlate.SLOT_BOWL_3:
                    message.bowlerCricketerIds[2] = cricketerId;
                    break;
                case CricketerNamePlate.SLOT_BOWL_4:
                    message.bowlerCricketerIds[3] = cricketerId;
                    break;
                case CricketerNamePlate.SLOT_WICKETKEEPER:
                    message.wicketkeeperCricketerId = cricketerId;
                    break;
            }
            message.batterCricketerIds[i] = cricketerId;
        }

        return message;
    }

    /// <summary>
    /// index must be within namePlates. The current skill view is applied so the new plate matches
    /// the others.
    /// </summary>
    public CricketerNamePlate AddCricketerCard(int index, CricketerCard card)
    {
        CricketerNamePlate namePlate = namePlates[index];
        namePlate.SetCricketerCard(index, card);
        namePlate.SetSkillView(skillView);
        return namePlate;
    }

    public void SetSkillView(int skill)
    {
        this.skillView = skill;

        foreach (CricketerNamePlate namePlate in namePlates)
        {
            namePlate.SetSkillView(skill);
        }
    }

    /// <summary>
    /// Needs orderPos set by UpdateDropPosition, since it re-shows the row hidden under the
    /// placeholder.
    /// </summary>
    public void RevertDrop()
    {
        namePlates[orderPos].gameObject.SetActive(true);
        placeHolderNamePlate.SetActive(false);
        dropCricketerCard = null;
        orderPos = -1;
    }

    public void SetInteractable(bool on)
    {
        interactable = on;

        for (int i = 0; i < namePlates.Count; i++)
        {
            CricketerNamePlate namePlate = namePlates[i];
            namePlate.SetInteractable(on);
        }

        if (on)
        {
            Title.color = titleColor;
        }
        else
        {
            Title.color = new Color(titleColor.r, titleColor.g, titleColor.b, 0.30f);
        }
    }

    /// <summary>
    /// Works in the parent's local space with y negated so that down is positive. The height is the
    /// row count times the plate height, not the rect's own height. Edges count as outside, and the
    /// result is always false while not interactable.
    /// </summary>
    public bool IsInside(Vector2 mouse)
    {
        if (!interactable)
        {
            return false;
        }

        RectTransform rectTransform = GetComponent<RectTransform>();
        float mouseX = mouse.x;
        float mouseY = -mouse.y;
        float rectLeft = this.transform.localPosition.x;
        float rectTop = -this.transform.localPosition.y;
        float rectRight = this.transform.localPosition.x + rectTransform.rect.width;
        float rectBottom = -this.transform.localPosition.y + namePlateSize.y * namePlates.Count;
        return mouseX > rectLeft && mouseX < rectRight && mouseY > rectTop && mouseY < rectBottom;
    }

    /// <summary>
    /// Rectangle-overlap test of the plate against the column bounds in the same flipped
    /// coordinates; any overlap counts, and full containment is not required.
    /// </summary>
    public bool IsInside(GameObject namePlate)
    {
        if (!interactable)
        {
            return false;
        }

        RectTransform rectTransform = GetComponent<RectTransform>();
        RectTransform otherRect = namePlate.GetComponent<RectTransform>();
        float left = namePlate.transform.localPosition.x;
        float top = -namePlate.transform.localPosition.y;
        float right = namePlate.transform.localPosition.x + otherRect.rect.width;
        float bottom = -namePlate.transform.localPosition.y + otherRect.rect.height;
        float leftBound = transform.localPosition.x;
        float topBound = -transform.localPosition.y;
        float rightBound = transform.localPosition.x + rectTransform.rect.width;
        float bottomBound = -transform.localPosition.y + namePlateSize.y * namePlates.Count;

        return right > leftBound && left < rightBound && bottom > topBound && top < bottomBound;
    }

    /// <summary>
    /// Places the dropped card in row orderPos and returns the card it displaced. If the dropped
    /// cricketer is already in the team, the plate holding it receives the displaced card, so the
    /// two swap. For example, dropping the cricketer from row 4 onto row 1 swaps rows 1 and 4.
    /// Roles stay with the plates because SetCricketerCard does not change a slot. Needs orderPos
    /// set by UpdateDropPosition.
    /// </summary>
    public CricketerCard CommitDrop()
    {
        CricketerCard replacedCard;


        CricketerNamePlate namePlate = namePlates[orderPos];
        replacedCard = namePlate.GetCricketerCard();

        if (dropCricketerCard.IsInTeam())
        {
            for (int i = 0; i < namePlates.Count; i++)
            {
                // Cricketers are matched by Id, not by card reference.
                if (namePlates[i].GetCricketer().Id == dropCricketerCard.GetCricketer().Id)
                {
                    namePlates[i].SetCricketerCard(i, replacedCard);
                    break;
                }
            }
        }


        namePlate.SetCricketerCard(orderPos, dropCricketerCard);
        namePlate.SetSkillView(skillView);
        namePlate.gameObject.SetActive(true);
        placeHolderNamePlate.gameObject.SetActive(false);
        dropCricketerCard = null;
        orderPos = -1;
        isDirty = true;


        return replacedCard;


    }

    public bool IsDirty()
    {
        return isDirty;
    }

    public void SetDirty(bool on)
    {
        isDirty = on;
    }

    /// <summary>
    /// The row is the distance below the column's top divided by the plate height. With the top at
    /// 0, the pointer at y -130 and 50-high plates, the row is 2. The row is not range-checked
    /// here, so the pointer must be inside the column.
    /// </summary>
    public void UpdateDropPosition(Vector2 mouse)
    {
        float topBound = -transform.localPosition.y;
        int row = (int)((-mouse.y - topBound) / namePlateSize.y);

        if (orderPos != row)
        {
            // The previously hidden row is shown again before the new one is hidden, so at most
            // one row sits under the placeholder.
            if (orderPos != -1)
            {
                namePlates[orderPos].gameObject.SetActive(true);
            }
            orderPos = row;
            namePlates[orderPos].gameObject.SetActive(false);
            placeHolderNamePlate.transform.localPosition = new Vector2(0f, -orderPos * namePlateSize.y);
        }
    }

    public void StartDrop(CricketerCard cricketerCard)
    {
        dropCricketerCard = cricketerCard;
        placeHolderNamePlate.SetActive(true);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (dragPlate != null || dropCricketerCard != null || dragSlot != CricketerNamePlate.SLOT_NONE)
        {
            return;
        }

        if (!TransformMousePosition(eventData, out Vector2 position))
        {
            return;
        }

        // Rows extend downward from local y 0, so the row is the truncated -y divided by the plate
        // height. With 40-high plates, y -95 gives row 2.
        int index = (int)(-position.y / namePlateSize.y);
        if (index < 0 || index >= namePlates.Count)
        {
            return;
        }

        float namePlateHeightPosition = -index * namePlateSize.y;

        CricketerNamePlate clickedNamePlate = namePlates[index];
        float handleX = namePlateSize.x - slotIconWidth;
        // The strip right of handleX is the role handle. A press there on a plate with no role
        // starts no drag.
        if (position.x > handleX)
        {
            handle = new Vector2(handleX - position.x, namePlateHeightPosition - position.y);
            dragSlot = clickedNamePlate.GetSlot();

            if (dragSlot != CricketerNamePlate.SLOT_NONE)
            {
                originalPosition = index;

                SlotIcon.gameObject.SetActive(true);
                SlotIcon.material = clickedNamePlate.GetSlotMaterial();
                SlotIcon.transform.localPosition = new Vector3(position.x + handle.x, position.y + handle.y, 0f);
                SlotIcon.transform.SetAsLastSibling();

                // The role is taken off the plate for the length of the drag, so it shows on no
                // plate until released.
                clickedNamePlate.SetSlot(CricketerNamePlate.SLOT_NONE);
            }
        }
        else
        {
            handle = new Vector2(-position.x, namePlateHeightPosition - position.y);
            originalPosition = index;
            dragPlate = clickedNamePlate;
            dragPlate.SetColor(HighlightColor);
            // Removing the plate shifts the rows below it up one index in the list until
            // OnPointerUp reinserts it.
            namePlates.Remove(dragPlate);
        }
    }


    public void OnPointerUp(PointerEventData eventData)
    {
        if (!TransformMousePosition(eventData, out Vector2 position))
        {
            return;
        }

        // Releasing outside the rows returns the item to where it came from. A dragged plate is
        // out of the list, so its last row is one past the rest.
        int index = (int)(-position.y / namePlateSize.y);
        if (index < 0 || index >= namePlates.Count + (dragPlate != null ? 1 : 0))
        {
            index = originalPosition;
        }

        // The plate is reinserted at the release row and every row is laid out again from list
        // order.
        if (dragPlate != null)
        {
            namePlates.Insert(index, dragPlate);
            dragPlate.SetColor(CardColor);
            dragPlate = null;
            ResetPositions();
            isDirty = true;
        }
        else if (dragSlot != CricketerNamePlate.SLOT_NONE)
        {
            // The target plate takes the dragged role, and any role it held goes back to the
            // starting plate, so roles swap. Releasing on the starting plate simply restores its
            // role.
            CricketerNamePlate endPlate = namePlates[index];
            int replacedSlot = endPlate.GetSlot();
            endPlate.SetSlot(dragSlot);

            SlotIcon.gameObject.SetActive(false);
            dragSlot = CricketerNamePlate.SLOT_NONE;

            if (replacedSlot != CricketerNamePlate.SLOT_NONE)
            {
                namePlates[originalPosition].SetSlot(replacedSlot);
            }

            isDirty = true;
        }
    }

    public void OnPointerMove(PointerEventData eventData)
    {
        if (!TransformMousePosition(eventData, out Vector2 position))
        {
            return;
        }

        // Plates at or below the pointer's row move down one row to open a gap there, where the
        // placeholder goes. With the pointer on row 2, plates 0 and 1 stay and plate 2 moves to
        // row 3.
        if (dragPlate != null)
        {
            int index = (int)(-position.y / namePlateSize.y);
            for (int i = 0; i < namePlates.Count; i++)
            {
                if (i < index)
                {
                    namePlates[i].transform.localPosition = new Vector2(0f, -i * namePlateSize.y);
                }
                else
                {
                    namePlates[i].transform.localPosition = new Vector2(0f, -(i + 1) * namePlateSize.y);
                }
            }

            placeHolderNamePlate.transform.localPosition = new Vector2(0f, -index * namePlateSize.y);
            dragPlate.transform.localPosition = new Vector3(position.x + handle.x, position.y + handle.y, 0f);
        }
        else if (dragSlot != CricketerNamePlate.SLOT_NONE)
        {
            SlotIcon.transform.localPosition = new Vector3(position.x + handle.x, position.y + handle.y, 0f);
        }
    }

    private void ResetPositions()
    {
        for (int i = 0; i < namePlates.Count; i++)
        {
            namePlates[i].transform.localPosition = new Vector2(0f, -i * namePlateSize.y);
        }
    }

    /// <summary>
    /// Leaving the column cancels a plate drag by reinserting the plate at its starting row, but
    /// does not set isDirty. A role drag continues.
    /// </summary>
    public void OnPointerExit(PointerEventData eventData)
    {
        if (!TransformMousePosition(eventData, out Vector2 position))
        {
            return;
        }

        if (dragPlate != null)
        {
            namePlates.Insert(originalPosition, dragPlate);
            dragPlate.SetColor(CardColor);
            dragPlate = null;
            ResetPositions();
        }
    }

    private bool TransformMousePosition(PointerEventData eventData, out Vector2 position)
    {
        // Converts the screen point into this rectangle's local space using the press camera, and
        // returns false when the conversion fails.
        if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(GetComponent<RectTransform>(), eventData.position, eventData.pressEventCamera, out position))
        {
            return false;
        }

        return true;
    }
}
