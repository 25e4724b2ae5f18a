/*
 * Shows the user's squad one cricketer at a time, in name order. A vertical column of skill cards
 * for the chosen skill type can be dragged and then snaps to the nearest card. OnStart requests
 * the squad and tracks loading through AddLoadTotal and AddLoadCount. When loading completes, the
 * list, the power bar size and the first view are set up a single time, and LoadCricketer redraws
 * from session.CricketerIndex. The card the column rests on becomes skillSlot, which sets the
 * upgrade cost. Upgrades and purchases come back as network messages that refresh the statistics
 * and the view, and modal boxes turn scrolling off while they are open.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SquadScreenHandler : CricketMenu, IPointerDownHandler, IPointerMoveHandler, IPointerUpHandler, IPointerExitHandler
{
        /// <summary>
        /// Base gap between cards, multiplied by each card's y scale: at scale 2.5 the cards sit
        /// 525 units apart.
        /// </summary>
        private readonly float CARD_SPACING = 210;
        private readonly float SMOOTH_TIME = 0.25f;
        private readonly float SCROLL_SPEED = 1.5f;

        public TMP_Text CricketerName;
        public TMP_Text CricketerNumber;
        public TMP_Text SkillRank;
        public TMP_Text SkillLevel;
        public RawImage CricketerCard;
        public Button LeftButton;
        public Button RightButton;
        public GearShop GearShop;
        public Image[] SkillButtonImages;
        public Sprite ButtonSprite;
        public Sprite SelectedButtonSprite;
        public Image SkillImage;
        public Image PowerBar;
        public GameObject UpgradeBox;
        public GameObject SkillCards;
        public Button UpgradeButton;
        public GameObject EditNameBox;
        public Button EditNameOKButton;
        public TMP_InputField NameInputField;
        public Material[] SkillIcons;
        public TMP_Text UpgradeCost;
        public TMP_Text CurrentTotal;
        public GameCard GameCardPrefab;

        public CardLoader CardLoader;

        List<Cricketer> cricketers;
        Cricketer cricketer;
        int skillView;
        Vector2 lastMouse;
        int scrollState; // 0 - nothing, 1 - pointer down, 2 - animating
        RectTransform barRect;
        float barWidth;
        float barHeight;

        /// <summary>
        /// One card per skill slot, created in OnStart and reused for every cricketer and skill
        /// type.
        /// </summary>
        GameCard[] gameCards;

        /// <summary>
        /// Index of the card the column rests on. UpdateSkillView sets it and OnUpgradeButton reads
        /// it.
        /// </summary>
        int skillSlot;

        float smoothTime;
        float destinationY;

        /// <summary>
        /// Becomes true after the first OnLoadingComplete. After that, CRICKETER_IMAGE messages no
        /// longer count toward loading.
        /// </summary>
        bool loaded;
        bool scrollEnabled;

        public override void OnStart()
    {
        loaded = false;
        scrollEnabled = true;

        Session session = GetSession();

        AddNetworkListener(CricketMessage.CRICKETER_IMAGE, HandleCricketerInfo);
        AddNetworkListener(CricketMessage.UPGRADE_SKILL, HandleUpgradeSkill);
        AddNetworkListener(CricketMessage.IN_APP_PURCHASE_RESULT, HandleInAppPurchaseResult);

        // Loading completes after one CRICKETER_IMAGE reply per cricketer in the user's club.
        AddLoadTotal(session.Game.UserClub.Cricketers.Count);

                CardLoader.Load();

        SendMessage(new LoadSquadMessage());

        // Create Game Cards

        gameCards = new GameCard[Cricketer.NUM_SKILL_SLOTS];

        for (int i = 0; i < Cricketer.NUM_SKILL_SLOTS; i++)
        {
            GameCard card = Instantiate<GameCard>(GameCardPrefab);
            card.transform.parent = SkillCards.transform;
            card.transform.localPosition = new Vector3(0, 0, 0);
            // Cards are scaled 2.5 in x and y. UpdateCricketer and the scroll code read this y
            // scale to space the cards and find them.
            card.transform.localScale = new Vector3(2.5f, 2.5f, 0.125f);

            gameCards[i] = card;
        }
    }

    public void OnGearShopClose()
    {
        GearShop.End();

        EnableScroll();
    }

    private void HandleInAppPurchaseResult(byte type, object o)
    {
        InAppPurchaseResultMessage message = (InAppPurchaseResultMessage) o;

        GearShop.UpdateAssets(message.assets);

        GetSession().UpdateCricketerStatistics();

        UpdateSkillView();
        UpdateCricketer(cricketer);
    }

    private void HandleUpgradeSkill(byte type, object o)
    {
        // Re-enables the button that OnUpgradeButton disabled while the request was pending.
        UpgradeButton.interactable = true;

        GetSession().UpdateCricketerStatistics();

        // The list is rebuilt before redrawing so that cricketer points to the instance now in the
        // club's list.
        UpdateCricketers();
        UpdateSkillView();
        UpdateCricketer(cricketer);
    }

    public override void OnLoading(int remaining, int total)
    {
    }

        public void HandleCricketerInfo(byte type, object data)
        {
                if (!loaded)
                {
                        AddLoadCount(1);
                }
        }

    public override void OnLoadingComplete()
    {
        if (!loaded)
        {
            GetSession().UpdateCricketerStatistics();

            skillView = Skill.BATTER;

            // Captures the bar's full layout size once, before LoadCricketer shrinks it. The power
            // ratio is always applied to this full width.
            barRect = PowerBar.GetComponent<RectTransform>();

            barWidth = barRect.rect.width;
            barHeight = barRect.rect.height;

            UpdateCricketers();

            loaded = true;
        }

        LoadCricketer();
    }

    private void UpdateCricketers()
    {
        cricketers = new List<Cricketer>();

        foreach (Cricketer cricketer in GetSession().Game.UserClub.Cricketers)
        {
            cricketers.Add(cricketer);

            // The loop variable hides the field, hence this.cricketer. Matching by Id rebinds the
            // selection to the fresh object.
            if ((this.cricketer != null) && (this.cricketer.Id == cricketer.Id))
            {
                this.cricketer = cricketer;
            }
        }

        cricketers.Sort(CricketerCompare);
    }

    private int CricketerCompare(Cricketer a, Cricketer b)
    {
        // Orders by name using the current culture's string comparison.
        return a.Name.CompareTo(b.Name);
    }

    public void OnBackButton()
    {
                SwitchBack();
    }

        private void LoadCricketer()
        {
                Session session = GetSession();

                Debug.Log("LOAD CRICKETER");

                // A cricketer handed over through the session, for example by OnPortraitClick,
                // selects its position in the sorted list once and is then cleared. If its Id is
                // not in the list, the index stays as it was.
                if (session.CurrentCricketer != null)
                {
                        for (int i = 0; i < cricketers.Count; i++)
                        {
                                if (cricketers[i].Id == session.CurrentCricketer.Id)
                                {
                                        session.CricketerIndex = i;
                                        break;
                                }
                        }

                        session.CurrentCricketer = null;
                }

                cricketer = cricketers[session.CricketerIndex];

                CricketerCard.texture = session.GetCricketerTexture(cricketer.Id, 0);
        CricketerName.text = cricketer.Name;

        // The arrows are disabled at the ends of the list: with 15 cricketers, index 0 disables
        // Left and index 14 disables Right.
        LeftButton.interactable = (session.CricketerIndex > 0);
        RightButton.interactable = (session.CricketerIndex < (cricketers.Count - 1));

        for (int i = 0; i < Skill.NUM_SKILLS; i++)
        {
            if (i == skillView)
            {
                SkillButtonImages[i].sprite = SelectedButtonSprite;
            }
            else
            {
                SkillButtonImages[i].sprite = ButtonSprite;
            }
        }

        CricketerNumber.text = (session.CricketerIndex + 1) + "";

                SkillImage.material = SkillIcons[skillView];

                // Skill points are a percentage of the full bar, so 45 points gives 0.45 of
                // barWidth.
                float ratio = cricketer.SkillLevelPoints[skillView] / 100.0f;

                barRect.sizeDelta = new Vector2(ratio * barWidth, barHeight);

                UpdateCricketer(cricketer);
                UpdateSkillView();

                // Starts the snap animation so the column settles on a card even if it was left
                // between two cards.
                scrollState = 2;
                smoothTime = SMOOTH_TIME;
                destinationY = GetDetent();
        }

        private void UpdateCricketer(Cricketer cricketer)
    {
        float cardY = 0;

        for (int i = 0; i < Cricketer.NUM_SKILL_SLOTS; i++)
        {
            // Skills is indexed by skill type, then by slot. The card texture depends on the
            // skill's value and variant.
            Skill skill = cricketer.Skills[skillView][i];

            GameCard card = gameCards[i];

            card.Load(CardLoader.GetSkillTexture(skillView, skill.Value, skill.Variant));

            // Cards step down by one spacing each, with card 0 at y 0: at a spacing of 525, card 1
            // sits at -525 and card 2 at -1050.
            float spacing = card.transform.localScale.y * CARD_SPACING;

            if (i > 0)
            {
                cardY -= spacing / 2;
            }

            card.transform.localPosition = new Vector3(0, cardY, 0);
            cardY -= spacing / 2;
        }

        SkillRank.text = "#" + (cricketer.SkillRank[skillView] + 1);
        SkillLevel.text = "Level: " + (cricketer.SkillLevel[skillView]);
    }

        public void OnNameClick()
        {
                EditNameBox.SetActive(true);
                NameInputField.text = cricketer.Name;
                DisableScroll();
        }

        public void OnNameBoxOK()
        {
                EditNameBox.SetActive(false);
                EnableScroll();

                CricketerUpdateNameMessage message = new CricketerUpdateNameMessage();

                message.cricketerId = cricketer.Id;
                message.name = NameInputField.text;

                SendMessage(message);

                // The local name changes right away, without waiting for a reply.
                CricketerName.text = message.name;

                cricketer.Name = message.name;

                // Renaming can move the cricketer in name order, so its index is found again
                // before redrawing.
                cricketers.Sort(CricketerCompare);

                Session session = GetSession();

                for (int i = 0; i < cricketers.Count; i++)
                {
                        if (cricketers[i].Id == cricketer.Id)
                        {
                                session.CricketerIndex = i;
                                break;
                        }
                }

                LoadCricketer();
        }

        public void OnNameBoxCancel()
        {

                EditNameBox.SetActive(false);
                EnableScroll();
        }

        public void OnUpgradeButton()
        {
                Session session = GetSession();

                Debug.Log("OnUpgradeButton " + cricketer.Name + " " + skillView + " " + skillSlot);

                Skill skill = cricketer.Skills[skillView][skillSlot];

                // The cost is for the next value, and the ZINGER balance is truncated to an int
                // before the comparison.
                int cost = session.GetSkillUpgradeCost(skill.Value + 1);

                int balance = (int)session.GetAssetBalance("ZINGER");

                if (cost <= balance)
                {
                        // Stays disabled until the UPGRADE_SKILL reply arrives, so repeated taps
                        // cannot send a second request.
                        UpgradeButton.interactable = false;

                        SendMessage(new UpgradeSkillMessage()
                        {
                                skillSlot = skillSlot,
                                skillType = skillView,
                                cricketerId = cricketer.Id
                        });
                }
                else
                {
                        // With too few ZINGER the gear shop opens, and scrolling stays off until
                        // OnGearShopClose.
                        GearShop.Begin();
                        DisableScroll();
                }
        }

        // Scroll

        private void EnableScroll()
        {
                scrollEnabled = true;
        }

        private void DisableScroll()
        {
                scrollEnabled = false;
        }

        public void OnLeftButton()
        {
                Session session = GetSession();

                if (session.CricketerIndex > 0)
                {
                        session.CricketerIndex--;

                        // Resetting the column to the top before redrawing makes the new view
                        // start at slot 0.
                        ResetScroll();
                        LoadCricketer();
                }
        }

        public void OnRightButton()
        {
                Session session = GetSession();

                if (session.CricketerIndex < (cricketers.Count - 1))
                {
                        session.CricketerIndex++;

                        ResetScroll();
                        LoadCricketer();
                }
        }

        public void OnSkillSelect(int skill)
        {
                Debug.Log("OnSkillSelect: " + skill);

                skillView = skill;
                ResetScroll();
                LoadCricketer();
        }

        public void OnPointerDown(PointerEventData eventData)
        {
                Vector2 position;

                // A press that cannot be projected onto this screen, or a press while scrolling is
                // off, starts no drag. A press during the snap animation takes over from it.
                if (!TransformMousePosition(eventData, out position) || !scrollEnabled)
                {
                        return;
                }

                lastMouse = position;
                scrollState = 1;
        }

        public void OnPointerMove(PointerEventData eventData)
        {
                Vector2 position;

                if (!TransformMousePosition(eventData, out position) || !scrollEnabled)
                        return;

                // Pointer movement scrolls only during a drag, not while hovering or animating.
                if (scrollState == 1)
                        ScrollCards(eventData);
        }

        private void ScrollCards(PointerEventData eventData)
    {
        Vector2 position;

        if (!TransformMousePosition(eventData, out position))
            return;

        float delta = position.y - lastMouse.y;
        lastMouse = position;

        float x = SkillCards.transform.localPosition.x;
        float y = SkillCards.transform.localPosition.y;

        // Moving the pointer up 7 units adds 10.5, which is truncated to 10.
        y += (int)(delta * SCROLL_SPEED);

        GameCard card = gameCards[19];
        float cardHeight = card.transform.localScale.y * CARD_SPACING;
        // The column can move up until the card at index 19 sits where card 0 started. At a
        // spacing of 525 that card is at -9975, so y is clamped to the range 0 to 9975.
        float maxY = -card.transform.localPosition.y;

        if (y < 0)
        {
            y = 0;
        }
        else if (y > maxY)
        {
            y = maxY;
        }

        // z is held at 100 here and everywhere else the column is moved.
        SkillCards.transform.localPosition = new Vector3(x, y, 100);
    }

    private void ResetScroll()
    {
        SkillCards.transform.localPosition = new Vector3(SkillCards.transform.localPosition.x, 0, 100);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        EndScroll();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        EndScroll();
    }

    private void EndScroll()
    {
        // Only a drag in progress ends in a snap; otherwise a pointer leaving or lifting has no
        // effect.
        if (scrollState == 1)
        {
            scrollState = 2;
            smoothTime = SMOOTH_TIME;
            destinationY = GetDetent();
        }
    }

    private float GetDetent()
    {
        float currentY = SkillCards.transform.localPosition.y;

        GameCard card = gameCards[0];

        for (int i = 0; i < Cricketer.NUM_SKILL_SLOTS; i++)
        {
            card = gameCards[i];

            float upperY = -card.transform.localPosition.y;

            // Each card's boundary is its offset plus half a spacing, and the first card whose
            // boundary lies above the column position is chosen. At y 800, card 0 ends at 262.5
            // and card 1 at 787.5, so card 2 at 1050 is chosen. Past every boundary, the last card
            // is used.
            upperY += (card.transform.localScale.y * CARD_SPACING) * 0.5f;

            if (currentY < upperY)
            {
                break;
            }
        }

        return -card.transform.localPosition.y;
    }

    private void UpdateSkillView()
        {
                Session session = GetSession();

                float currentY = SkillCards.transform.localPosition.y;

        GameCard card = gameCards[0];

        // Picks the slot with the same boundary test as GetDetent, using the column's current
        // position.
        skillSlot = 0;

        for (; skillSlot < Cricketer.NUM_SKILL_SLOTS; skillSlot++)
        {
            card = gameCards[skillSlot];

            float upperY = -card.transform.localPosition.y;

            upperY += (card.transform.localScale.y * CARD_SPACING) * 0.5f;

            if (currentY < upperY)
            {
                break;
            }
        }

        Skill skill = cricketer.Skills[skillView][skillSlot];

        // Skills at value 10 or above hide the upgrade box. Below that, the box shows the cost of
        // the next value and the ZINGER balance.
        if (skill.Value >= 10)
        {
            UpgradeBox.SetActive(false);
        }
        else
        {
            UpgradeBox.SetActive(true);
                        UpgradeCost.text = session.GetSkillUpgradeCost(skill.Value + 1) + "";

                        CurrentTotal.text = "" + session.GetAssetBalance("ZINGER");
                }

                GearShop.UpdateAssets(session.Assets);
    }

    public void Update()
    {
        base.Update();

        if (scrollState == 2)
        {
            // Counts down from SMOOTH_TIME. Each frame moves the column from its current position
            // toward destinationY by one minus the remaining fraction: with destination 1050,
            // position 800 and 0.8 remaining, it moves to 850.
            smoothTime -= Time.deltaTime;

            if (smoothTime <= 0)
            {
                // When time runs out, the slot view is refreshed, and the fraction of 0 then
                // places the column exactly on destinationY.
                UpdateSkillView();

                scrollState = 0;
                smoothTime = 0;
            }

            float remainingFraction = smoothTime / SMOOTH_TIME;
            float newY = Mathf.Lerp(destinationY, SkillCards.transform.localPosition.y, remainingFraction);

            SkillCards.transform.localPosition = new Vector3(SkillCards.transform.localPosition.x, newY, 100);
        }
    }

    private bool TransformMousePosition(PointerEventData eventData, out Vector2 position)
    {
        // Converts the screen point to this screen's local space. False means the point could not
        // be projected onto its rectangle.
        if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(GetComponent<RectTransform>(), eventData.position, eventData.pressEventCamera, out position))
        {
            return false;
        }

        return true;
    }

    public void OnPortraitClick()
    {
        // The portrait menu loads this cricketer, and LoadCricketer uses it on return to select
        // the same cricketer again.
        GetSession().CurrentCricketer = cricketer;

        SwitchMenu("PortraitMenu");
    }

        public void OnEditNameChange(string value)
        {
                // The argument is replaced by the field's text. Names shorter than 3 characters,
                // such as "Al", disable OK.
                value = NameInputField.text;

                if (value.Length < 3)
                {
                        EditNameOKButton.interactable = false;
                }
                else
                {
                        EditNameOKButton.interactable = true;
                }
        }
}
