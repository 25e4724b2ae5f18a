/*
 * Lists the user club's cricketers as a column of cards sorted by the chosen skill, and lets the
 * player drag a card into the batting order. Load creates one card per cricketer and registers
 * team members with BattingOrder, including their bowling and wicketkeeper slots. Load must run
 * before any pointer event or SetSkillView, because it creates the cards list. Pointer events
 * drive a small state machine: a press starts scrolling, a mostly horizontal move lifts a floating
 * name plate, moving over BattingOrder previews a drop, and releasing there commits it. After a
 * swap, the in-team flags on the two cards involved are updated.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using UnityEngine.Events;

public class PlayerSelector : MonoBehaviour,
    IPointerDownHandler, IPointerUpHandler, IPointerMoveHandler, IPointerExitHandler
{
    /// <summary>
    /// Pointer states. MOUSE_UP means no press is in progress. SCROLL_CARDS means the pointer is
    /// pressed and vertical movement scrolls the cards. NAME_PLATE means a plate is being dragged
    /// outside the batting order. BATTING_ORDER means the plate is over the batting order with a
    /// drop preview pending.
    /// </summary>
    enum State
    {
        MOUSE_UP,
        SCROLL_CARDS,
        NAME_PLATE,
        BATTING_ORDER,
    }

    /// <summary>
    /// Raised with the cricketer whenever any card reports a portrait click, relayed through
    /// OnPortraitClick.
    /// </summary>
    public UnityEvent<Cricketer> OnCricketerClick;

    public GameObject Card;
    public GameObject NamePlate;
    public GameObject CardsObject;
    public CricketerOrder BattingOrder;

    public Color HighlightColor;

    /// <summary>
    /// Cards in display order: card i sits at y = -cardHeight * i, which lets GetHighlightCard turn
    /// a y position back into an index into this list.
    /// </summary>
    private List<CricketerCard> cards;

    /// <summary>
    /// The pointer position at press time, local to this transform; it sets the drag-out threshold
    /// and decides which card is lifted.
    /// </summary>
    private Vector2 downPosition;
    /// <summary>
    /// Offset from the pointer to the dragged plate, kept fixed for the whole drag.
    /// </summary>
    private Vector2 handlePosition;
    /// <summary>
    /// Pointer position at the previous move; scrolling uses the difference from it.
    /// </summary>
    private Vector2 lastMouse;
    /// <summary>
    /// Read from the card prefab; used both to lay out the cards and to hit-test them.
    /// </summary>
    private float cardHeight;
    private RectTransform cardsRect;
    private float namePlateHeight;

    /// <summary>
    /// The floating plate made when a drag starts; it is null whenever no drag is in progress.
    /// </summary>
    private CricketerNamePlate dragNamePlate; 
    /// <summary>
    /// The card picked when the drag started; it is also the card the dragged plate carries.
    /// </summary>
    private CricketerCard highlightCard;
    private State state;
    private int skillView = Skill.BATTER;

    public void Load(Session session)
    {
        this.state = State.MOUSE_UP;
        this.cards = new List<CricketerCard>();
        this.cardsRect = this.CardsObject.GetComponent<RectTransform>();
        this.cardHeight = this.Card.GetComponent<RectTransform>().sizeDelta.y;
        this.namePlateHeight = this.NamePlate.GetComponent<RectTransform>().sizeDelta.y;

        Game game = session.Game;
        Club userClub = game.UserClub;

        // BattingOrder is loaded before any card is added to it through AddCricketerCard.
        BattingOrder.Load();

        foreach (var cricketer in userClub.Cricketers) {

            var go = Instantiate(Card);
            go.transform.SetParent(CardsObject.transform, false);
            // Temporary position by insertion order; SetSkillView at the end of Load re-sorts the
            // cards and places them again.
            go.transform.localPosition = new Vector3(0, -this.cardHeight * this.cards.Count, 0);

            var card = go.GetComponent<CricketerCard>();
            card.OnCricketerClick.AddListener(OnPortraitClick);
            this.cards.Add(card);
            card.SetCricketer(cricketer, session.GetCricketerTexture(cricketer.Id, 0));

            // Position of this cricketer in game.Batters, or -1 if absent. Being in the batters
            // list is what marks a cricketer as in the team.
            int index = -1;
            for (int i = 0; i < game.Batters.Count; i++) {
                if (game.Batters[i].Id == cricketer.Id) {
                    index = i;
                    break;
                }
            }

            if (index < 0) {
                card.SetInTeam(false);
            } else {
                var namePlate = this.BattingOrder.AddCricketerCard(index, card);
                card.SetInTeam(true);

                // The i-th bowler gets slot SLOT_BOWL_1 + i; for example, the third bowler gets
                // SLOT_BOWL_1 + 2. Only team members are checked for bowling slots.
                for (int i = 0; i < game.Bowlers.Count; i++) {
                    if (game.Bowlers[i].Id == cricketer.Id) {
                        namePlate.SetSlot(CricketerNamePlate.SLOT_BOWL_1 + i);
                        break;
                    }
                }

                // Runs after the bowling check, so a cricketer who is both bowler and wicketkeeper
                // receives both SetSlot calls, in that order.
                if (game.Wicketkeeper.Id == cricketer.Id) {
                    namePlate.SetSlot(CricketerNamePlate.SLOT_WICKETKEEPER);
                }
            }
        }

        this.SetSkillView(Skill.BATTER);
    }

    private void OnPortraitClick(Cricketer cricketer)
    {
        OnCricketerClick.Invoke(cricketer);
    }

    /// <summary>
    /// Any press that maps into this rect enters scroll mode; a drag can only start later, from
    /// StateScrollCards. If the mapping fails, the state is left unchanged.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        Vector2 position;
        if (!this.TransformMousePosition(eventData, out position)) {
            return;
        }
        this.downPosition = position;
        this.lastMouse = position;
        this.state = State.SCROLL_CARDS;
    }

    public int GetSkillView()
    {
        return this.skillView;
    }


    public void SetSkillView(int skill)
    {
        this.skillView = skill;
        foreach (var card in cards) {
            card.SetSkillView(skill);
        }
        this.BattingOrder.SetSkillView(skill);

        // After sorting, positions and indices are reassigned so that list order matches screen
        // order, which GetHighlightCard depends on.
        this.cards.Sort(this.CardCompare);
        for (int i = 0; i < cards.Count; i++) {
            cards[i].transform.localPosition = new Vector3(0, -this.cardHeight * i, 0);
            cards[i].SetIndex(i, cards.Count);
        }

        this.BattingOrder.UpdateCards();
    }

    /// <summary>
    /// Sorts by descending skill: a value of 80 against 60 returns -1, so 80 comes first. Equal
    /// values fall back to ascending Id, so every pair has a fixed order.
    /// </summary>
    private int CardCompare(CricketerCard a, CricketerCard b)
    {
        int v1 = a.GetCricketer().SkillValues[this.skillView];
        int v2 = b.GetCricketer().SkillValues[this.skillView];

        if (v1 < v2) return 1;
        if (v1 > v2) return -1;
        return a.GetCricketer().Id.CompareTo(b.GetCricketer().Id);
    }

    public void OnPointerMove(PointerEventData eventData)
    {
        Vector2 position;
        if (!this.TransformMousePosition(eventData, out position)) {
            return;
        }

        // Moves in the MOUSE_UP state are ignored.
        switch (this.state) {
        case State.NAME_PLATE:
            this.StateNamePlate(position);
            break;
        case State.BATTING_ORDER:
            this.StateBattingOrder(position);
            break;
        case State.SCROLL_CARDS:
            this.StateScrollCards(eventData);
            break;
        }
    }

    public bool IsDirty()
    {
        return this.BattingOrder.IsDirty();
    }

    public void SetDirty(bool on)
    {
        this.BattingOrder.SetDirty(on);
    }

    private void StateScrollCards(PointerEventData eventData)
    {
        Vector2 position;
        if (!this.TransformMousePosition(eventData, out position)) {
            return;
        }
        var dx = Mathf.Abs(position.x - this.downPosition.x);
        var dy = Mathf.Abs(position.y - this.downPosition.y);

        // Drag-out test: the pointer must be more than 100 units sideways and under 100 units
        // vertically from the press point. A move from (0,0) to (120,40) lifts a plate, while
        // (120,150) keeps scrolling. The card is chosen at the press point, not at the current
        // pointer.
        if (dx > 100 && dy < 100) {

            var card = this.GetHighlightCard(this.downPosition);

            if (this.highlightCard != null) {
                this.highlightCard.SetHighlight(false);
            }
            this.highlightCard = card;

            if (card != null) {
                card.SetHighlight(true);
            }

            // With no card under the press point, control falls through to scrolling.
            if (this.highlightCard != null) {
                this.state = State.NAME_PLATE;
                var go = Instantiate(NamePlate);
                this.dragNamePlate = go.GetComponent<CricketerNamePlate>();
                this.dragNamePlate.SetCricketerCard(-1, this.highlightCard);
                go.transform.SetParent(this.transform, false);

                // Keeps the plate offset sideways from the pointer by the card's offset from where
                // it was grabbed, and raises it by half the plate's height.
                this.handlePosition.x = this.highlightCard.transform.localPosition.x + this.CardsObject.transform.localPosition.x - downPosition.x;
                this.handlePosition.y = namePlateHeight/2;
                this.dragNamePlate.transform.localPosition = new Vector3(position.x + this.handlePosition.x, position.y + this.handlePosition.y, 0);
                this.dragNamePlate.SetColor(this.HighlightColor);
                // Returns so this move lifts the plate without also scrolling.
                return;
            }
        }

        // Vertical movement since the last move is scaled by 1.5 and truncated. For example, a
        // delta of 7 gives 10.
        var delta = position.y - this.lastMouse.y;
        this.lastMouse = position;

        var xx = CardsObject.transform.localPosition.x;
        var yy = CardsObject.transform.localPosition.y;
        var h = this.cardHeight * this.cards.Count;

        yy += (int)(delta * 1.5);
        // Clamps the column between 540 and h - 540. The upper limit is applied last, so it wins
        // when h is under 1080. With cardHeight 100 and 20 cards, h is 2000 and the range is 540
        // to 1460.
        if (yy < 540) yy = 540;
        if (yy > h - 540) yy = h - 540;
        CardsObject.transform.localPosition = new Vector3(xx, yy, 0);
    }

    private void StateNamePlate(Vector2 mouse)
    {
        this.dragNamePlate.transform.localPosition = new Vector3(mouse.x + handlePosition.x, mouse.y + handlePosition.y, 0);
        // On entering the batting order, a drop preview starts with the carried card, and later
        // moves are handled by StateBattingOrder.
        if (this.BattingOrder.IsInside(mouse)) {
            this.BattingOrder.StartDrop(this.dragNamePlate.GetCricketerCard());
            this.BattingOrder.UpdateDropPosition(mouse);
            this.state = State.BATTING_ORDER;
        }
    }

    private void StateBattingOrder(Vector2 mouse)
    {
        this.dragNamePlate.transform.localPosition = new Vector3(mouse.x + handlePosition.x, mouse.y + handlePosition.y, 0);
        if (this.BattingOrder.IsInside(mouse)) {
            this.BattingOrder.UpdateDropPosition(mouse);
        } else {
            // Leaving the batting order undoes the preview, and the plate goes back to free
            // dragging.
            this.BattingOrder.RevertDrop();
            this.state = State.NAME_PLATE;
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // Leaving this rect cancels any drag: a pending drop is reverted, not committed.
        if (this.state == State.BATTING_ORDER) {
            this.BattingOrder.RevertDrop();
        }
        this.ClearDrag();
        this.state = State.MOUSE_UP;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // Only a release over the batting order commits. In any other state, release just clears
        // the drag.
        if (this.state == State.BATTING_ORDER) {
            this.handleBattingOrderAdd();
        }

        this.ClearDrag();
        this.state = State.MOUSE_UP;
    }

    /// <summary>
    /// CommitDrop returns the card the drop displaced. If it is the same cricketer, or the dragged
    /// card was already in the team (a reorder), the flags stay as they are. Otherwise the newcomer
    /// is marked in and the displaced card out.
    /// </summary>
    private void handleBattingOrderAdd()
    {
        var addCard = this.dragNamePlate.GetCricketerCard();
        var delCard = this.BattingOrder.CommitDrop();

        if (addCard.GetCricketer().Id == delCard.GetCricketer().Id) {
            return;
        }
        if (addCard.IsInTeam()) {
            return;
        }

        addCard.SetInTeam(true);
        delCard.SetInTeam(false);
    }

    private void ClearDrag()
    {
        if (this.dragNamePlate != null) {
            // Detached first because Destroy only takes effect at the end of the frame.
            this.dragNamePlate.transform.SetParent(null, false);
            Destroy(this.dragNamePlate.gameObject);
            this.dragNamePlate = null;
        }
        if (this.highlightCard != null) {
            this.highlightCard.SetHighlight(false);
            this.highlightCard = null;
        }
    }

    /// <summary>
    /// posY is the press point's distance down from the top of the column. With cardHeight 100,
    /// CardsObject y 600 and a pointer at y 350, posY is 250, which gives index 2. Points outside
    /// the column width or outside the list give null.
    /// </summary>
    private CricketerCard GetHighlightCard(Vector2 position)
    {
        var posY = -position.y + this.CardsObject.transform.localPosition.y;
        if (position.x < this.CardsObject.transform.localPosition.x ||
            position.x > this.CardsObject.transform.localPosition.x + this.cardsRect.rect.width) {
            return null;
        }

        var index = (int)(posY / this.cardHeight);
        if (index < 0 || index >= this.cards.Count) {
            return null;
        }
        return this.cards[index];
    }

    private bool TransformMousePosition(PointerEventData eventData, out Vector2 position)
    {
        // Returns false when the screen point cannot be projected onto this rect's plane.
        if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(this.GetComponent<RectTransform>(),
            eventData.position, eventData.pressEventCamera, out position)) {
            return false;
        }
        return true;
    }

    public UpdateTeamMessage GetUpdateTeamMessage()
    {
        return this.BattingOrder.GetUpdateTeamMessage();
    }
}
