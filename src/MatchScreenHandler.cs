/*
 * Runs the in-match screen as a per-frame state machine. The network handlers registered in
 * OnStart record incoming delivery, super-over, match-end and auto-play messages. Update then
 * dispatches on the current WheelState, and each card step waits until every card has stopped
 * animating. A delivery deals the bowler skill card, then the batter skill card, then two result
 * cards (the first flips through timed frames), then up to two sliding result text lines whose
 * animation events advance the flow through ResultTextAnimEnd. EndOfDelivery then returns to IDLE,
 * pauses for the next innings, or shows the match ending. In IDLE, the scorer's bowler and batter
 * are swapped onto the screen if they changed, and then the Go button is armed.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class MatchScreenHandler : CricketMenu {

    public GearShop GearShopOverlay;
    
    public Material CardPhotoMaterial;
    public Material CardTextMaterial;
    public Material CardSkillMaterial;

    public CricketerGameCard BowlerCard;
    public CricketerGameCard BatterCard;
    
    public GameCard BowlerSkillCard;
    public GameCard BatterSkillCard;

    public GameCard ResultOneCard;
    public GameCard ResultTwoCard;

    public GameObject Overlays;

    public GameObject SubMenu;

    public AreYouSure AreYouSurePrefab;
    public WaitingDialog WaitingDialogPrefab;

    public Button GoButton;
    public Button PowerupButton;
	public Button BackButton;
    public TMP_Text PowerupCount;


    public GameObject PowerupBowling;
    public GameObject PowerupBatting;

    public GameObject TargetBox;
    public TMP_Text[] ResultText;
    public TMP_Text TargetText;
    public TMP_Text ButtonText;

    public TMP_Text BowlingTeamText;
    public TMP_Text BattingTeamText;

    public TMP_Text BowlingScoreText;

    public TMP_Text BatterScore0Text;
    public TMP_Text BatterScore1Text;

    public TMP_Text BatterName0Text;
    public TMP_Text BatterName1Text;

    public TMP_Text BatterMarker0Text;
    public TMP_Text BatterMarker1Text;


    public Animator Animator;

    public AudioClip[] Music;

    public AudioClip VictoryMusic;
    public AudioClip LoseMusic;

    public AudioClip CardDownSound;

    /// <summary>
    /// Read by Update every frame. States missing from Update's switch, such as
    /// BOWL_WAIT_FOR_BUTTON or RESULT_TOP_IN_ANIM, only change through button clicks, network
    /// handlers or animation events.
    /// </summary>
    WheelState state;

    /// <summary>
    /// Chosen per delivery in HandleDelivery; it supplies the result card textures, the first
    /// card's frame animation and the two text lines.
    /// </summary>
    CardFrame resultFrame;

    Match match;
    Scorer Scorer;

    /// <summary>
    /// Either Match.TEAM_HOME or Match.TEAM_AWAY; compared with the bowling team, the auto-match
    /// requester and the winning team.
    /// </summary>
    int myTeam;

    /// <summary>
    /// Set by HandleMatchEnd and consumed by EndOfDelivery, so the ending is shown only after the
    /// current result has finished.
    /// </summary>
    bool matchEnded;

    /// <summary>
    /// Recomputed in StateIdle; it picks the powerup asset, the highlighted card, the button label
    /// and the branch taken in OnGoButton.
    /// </summary>
    bool am_bowling;
    /// <summary>
    /// Set by a SUPER_OVER message; StateIdle consumes it once to show the super-over pause.
    /// </summary>
    bool super_over;

    DeliveryMessage deliveryMessage;
    MatchEndMessage matchEndMessage;

    /// <summary>
    /// False until the first deal; after that, a new delivery or an agreed auto match must animate
    /// the dealt cards out first.
    /// </summary>
    bool cardsPresent;

    public HelpScreen HelpScreen;

    public ScoreCard ScoreCard;

    WaitingDialog autoMatchWaitingDialog;

    /// <summary>
    /// The existing fields hold the cricketers shown on the cards, while the new fields hold the
    /// scorer's current ones; the change checks compare the two by reference.
    /// </summary>
    Cricketer existingBatter;
    Cricketer existingBowler;

    Cricketer newBatter;
    Cricketer newBowler;

    /// <summary>
    /// Set when the bowler presses Go before the batter is ready, so that StateBowlWaitForBatter
    /// bowls automatically once match.batterReady turns true.
    /// </summary>
    bool bowlerReady;

    /// <summary>
    /// Written to the STATE integer of a result line's Animator; each animation's end event returns
    /// through OnAnimationEvent.
    /// </summary>
    const int LINE_ANIM_FROM_LEFT = 1;
    const int LINE_ANIM_FROM_RIGHT = 2;
    const int LINE_ANIM_TO_LEFT = 3;
    const int LINE_ANIM_TO_RIGHT = 4;

    /// <summary>
    /// Indexes into both ResultText and resultLineIn.
    /// </summary>
    const int RESULT_TOP_LINE = 0;
    const int RESULT_BOTTOM_LINE = 1;

    public Texture2D[] BatterPowerupTextures;
    public Texture2D[] BowlerPowerupTextures;
    /// <summary>
    /// Seconds spent in the first result card's frame animation; it is reset to 0 whenever a result
    /// animation state begins.
    /// </summary>
    float animTime;

    public CardLoader CardLoader;

    Session session;

    /// <summary>
    /// Lets StateWaitForGameData leave for the result screen only after a GAME_DATA message.
    /// </summary>
    bool gotGameData = false;

    /// <summary>
    /// Records whether each result text line is currently on screen, so that HandleDelivery slides
    /// out only the lines that are showing.
    /// </summary>
    bool[] resultLineIn;

    public override void OnStart()
	{
        SoundManager.Instance.MusicStop();

        // The match, the scorer and the session are cached here; UpdateScore is the only method
        // that calls GetSession again.
        session = GetSession();

        match = session.Match;
        Scorer = match.Scorer;

        CardLoader.Load();

        TargetBox.SetActive(false);

        ButtonText.text = "";

        gotGameData = false;
		BackButton.interactable = true;

		resultLineIn = new bool[2];
		resultLineIn[RESULT_TOP_LINE] = false;
		resultLineIn[RESULT_BOTTOM_LINE] = false;

        // For example, when the home club's Id equals the user's club Id, this client plays as
        // TEAM_HOME, and otherwise as TEAM_AWAY.
        myTeam = match.clubs[Match.TEAM_HOME].Id == session.Game.UserClub.Id ? Match.TEAM_HOME : Match.TEAM_AWAY;

		// The listeners are registered before MatchReadyMessage is sent, so any reply that follows
		// it already has a handler.
		AddNetworkListener(CricketMessage.INNINGS_END, HandleInningsEnd);
		AddNetworkListener(CricketMessage.OVER_END, HandleOverEnd);
		AddNetworkListener(CricketMessage.MATCH_END, HandleMatchEnd);
		AddNetworkListener(CricketMessage.GAME_DATA, HandleGameData);

		AddNetworkListener(CricketMessage.MATCH_AUTO_REQUEST, HandleAutoMatchRequest);
        AddNetworkListener(CricketMessage.MATCH_AUTO_RESPONSE, HandleAutoMatchResponse);

        AddNetworkListener(CricketMessage.DELIVERY, HandleDelivery);
        AddNetworkListener(CricketMessage.SUPER_OVER, HandleSuperOver);

        AddNetworkListener(CricketMessage.COMMENTARY, HandleCommentary);

        AddNetworkListener(CricketMessage.IN_APP_PURCHASE_RESULT, HandleInAppPurchaseResult);

        SendMessage(new MatchReadyMessage());

        // The screen stays in LOADING, which Update ignores, until OnLoadingComplete sets IDLE.
        SetState(WheelState.LOADING);
	}

	private void HandleGameData(byte type, object o)
	{
		gotGameData = true;
	}

	public void HandleInAppPurchaseResult(byte type, object o)
	{
		InAppPurchaseResultMessage iap = (InAppPurchaseResultMessage)o;

		// A purchase refreshes both the powerup count on the screen and the shop's balances.
		UpdateAssets(iap.assets);
	}

	private void UpdateAssets(Dictionary<string, float> assets)
	{
		UpdateScore();
		
		GearShopOverlay.UpdateAssets(assets);
	}

	public void DisableButtons()
	{
		BackButton.interactable = false;
	}

	/// <summary>
	/// Hides every card and the menus, then switches to IDLE so that the next Update lays out the
	/// players. For a match resumed during an auto-play request, the requester sees the waiting
	/// dialog and the other side sees the accept dialog.
	/// </summary>
	public override void OnLoadingComplete()
	{
        SoundManager.Instance.AmbientEnable(true);
		SoundManager.Instance.MusicPlay(Music);

		// Start game.
		BatterCard.EnableBorder(false);
		BowlerCard.EnableBorder(false);

		BowlerCard.SetActive(false);
		BatterCard.SetActive(false);

		BowlerSkillCard.SetActive(false);
		BatterSkillCard.SetActive(false);

		ResultOneCard.SetActive(false);
		ResultTwoCard.SetActive(false);

		SubMenu.SetActive(false);
        ScoreCard.SetActive(false);

        if (match.state == Match.STATE_AUTO_MATCH_REQUEST)
        {
            if (match.autoMatchRequestTeam == myTeam)
            {
                ShowAutoMatchWaitingDialog();
            }
            else
            {
                ShowAutoMatchRequestDialog();
            }
        }

        SetState(WheelState.IDLE);
	}

    void ShowAutoMatchWaitingDialog()
    {
        // Kept in a field so that HandleAutoMatchResponse can close it.
        autoMatchWaitingDialog = Instantiate(WaitingDialogPrefab);

        autoMatchWaitingDialog.Show(Overlays, true, "Waiting for opponent's response....");
    }

    /// <summary>
    /// Starts the out animations of the four deal cards only, leaving the player cards in place;
    /// StateClearCards waits for them to finish through IsAnimsPlaying.
    /// </summary>
    void ClearCards()
    {
        BowlerSkillCard.RandomOutAnim();
        BatterSkillCard.RandomOutAnim();
        
        ResultOneCard.RandomOutAnim();
        ResultTwoCard.RandomOutAnim();
    }

    void SetState(WheelState newState)
    {
        Debug.Log("SET STATE: " + newState.ToString());
        state = newState;
    }

    /// <summary>
    /// The powerup button always follows the Go button, so any caller that wants Go on its own must
    /// disable powerup afterwards, as EndOfDelivery does.
    /// </summary>
    void SetGoButton(string text, bool interactable)
    {
        ButtonText.text = text;
        GoButton.interactable = interactable;
        PowerupButton.interactable = interactable;
    }

    void ShowShop()
    {
        GearShopOverlay.BackButtonEvent.AddListener(OnGearShowBackButton);
        GearShopOverlay.Begin();
    }

    public void OnGearShowBackButton()
    {
        GearShopOverlay.End();
    }

    public void OnBallClick()
    {
        // The trigger fires only while the bowler is waiting on the button or on the batter.
        if (state == WheelState.BOWL_WAIT_FOR_BUTTON || state == WheelState.BOWL_WAIT_FOR_BATTER)
        {
            Animator.SetTrigger("BALL_BUTTON_CLICK");
        }
    }

    public void OnScoreCardClick()
    {
        ScoreCard.LoadFromMatch(match);
    }

    public void OnForfeitMatchButton()
    {
        // The forfeit is sent only on Yes; the ending then comes back through HandleMatchEnd.
        AreYouSure db = Instantiate(AreYouSurePrefab);
        db.Yes.AddListener(delegate() {
            SendMessage(new ForfeitMatchMessage());
        });

        db.Show(Overlays, true, "Forfeit Match?");
        SubMenu.SetActive(false);
    }

    public void OnFinishOnAutoButton()
    {
        AreYouSure db = Instantiate(AreYouSurePrefab);
        // On Yes the request is sent and a waiting dialog opens, which HandleAutoMatchResponse
        // closes.
        db.Yes.AddListener(delegate() {
            SendMessage(new MatchAutoRequestMessage());
            ShowAutoMatchWaitingDialog();
        });

        db.Show(Overlays, true, "Play rest of match on auto?");
        SubMenu.SetActive(false);
    }

    public void OnBackButton()
    {
        SubMenu.SetActive(true);
    }
    public void OnSubMenuBackButton()
    {
        SubMenu.SetActive(false);
    }

    public void OnWicketClick()
    {
        if (state == WheelState.BAT_WAIT_FOR_BUTTON)
        {
            Animator.SetTrigger("WICKET_BUTTON_CLICK");
        }
    }

    public void OnWicketClickEnd()
    {

    }

    /// <summary>
    /// The powerup balance is truncated to an int, and anything above 99 is shown as "&gt;&gt;".
    /// For example, 7.9 shows "7", 150 shows "&gt;&gt;", and a missing asset shows "0". The two
    /// batter lines read "runs (balls)" and are left blank when fewer batters are present.
    /// </summary>
    void UpdateScore()
    {

        string powerupKey;

        Dictionary<string, float> assets = GetSession().Assets;

        // Display powerup count.
        if (am_bowling)
        {
            PowerupBatting.SetActive(false);
            PowerupBowling.SetActive(true);
            powerupKey = "BOWLER1";
        }
        else
        {
            PowerupBatting.SetActive(true);
            PowerupBowling.SetActive(false);
            powerupKey = "BATTER1";
        }

        if (assets.ContainsKey(powerupKey))
        {

            int powerupBalance = (int)(assets[powerupKey]);

            if (powerupBalance > 99)
            {
                PowerupCount.text = ">>";
            }
            else
            {
                PowerupCount.text = powerupBalance.ToString();
            }
        }
        else
        {
            PowerupCount.text = "0";
        }

        // Display batting scores.
        if (Scorer.CurrentBatters.Count > 0)
        {
            BatterScore0Text.text = String.Format("{0} ({1})", Scorer.CurrentBatters[0].Runs, Scorer.CurrentBatters[0].Balls);
        }
        else
        {
            BatterScore0Text.text = "";
        }

        if (Scorer.CurrentBatters.Count > 1)
        {
            BatterScore1Text.text = String.Format("{0} ({1})", Scorer.CurrentBatters[1].Runs, Scorer.CurrentBatters[1].Balls);
        }
        else
        {
            BatterScore1Text.text = "";
        }

        UpdateScoreBox();
    }

    /// <summary>
    /// The over part adds 1 to both zero-based counters; for example, LastBallOver 3 and
    /// LastBallDelivery 5 display as "(4.6)". With showLastInnings, which EndOfDelivery passes at
    /// the end of an innings, the entry before Scorer.Innings is shown.
    /// </summary>
    void UpdateScoreBox(bool showLastInnings = false)
    {
        InningsScore score;

        if (showLastInnings)
        {
            score = Scorer.InningsScore[Scorer.Innings - 1];
        }
        else
        {
            score = Scorer.InningsScore[Scorer.Innings];
        }

        BowlingScoreText.text = String.Format("{0}/{1} ({2}.{3})", score.Score,
            score.Wickets, Scorer.LastBallOver + 1, Scorer.LastBallDelivery + 1);
    }

    void LoadBowler()
    {
        // Copying newBowler first makes the next HandleBowlerChange call see this bowler as
        // already shown.
        existingBowler = newBowler;
        
        Material photo = session.GetCricketerMaterial(CardPhotoMaterial, existingBowler.Id);


        BowlerCard.Load(existingBowler.Name, photo);
    }

    void LoadBatter()
    {
        // Copying newBatter first makes the next HandleBatterChange call see this batter as
        // already shown.
        existingBatter = newBatter;
        
        Material photo = session.GetCricketerMaterial(CardPhotoMaterial, existingBatter.Id);


        BatterCard.Load(existingBatter.Name, photo);
    }

    void HandleSuperOver(byte type, object o)
    {
        super_over = true;
    }

    /// <summary>
    /// With no result text in (the first delivery, or one that comes while a deal is still going)
    /// the skill cards come straight in; otherwise the result text animates out first and the next
    /// deal starts from ResultTextAnimEnd.
    /// </summary>
    void HandleDelivery(byte type, object o)
    {
        deliveryMessage = (DeliveryMessage)o;

        Result result = (Result)deliveryMessage.result;

        // The frame is looked up now but used only once the deal reaches the result cards, which
        // may be after the old cards have animated out.
        resultFrame = CardLoader.GetResultCardFrame(result);

        // Each line that is showing slides out to the left. The end event of that animation,
        // arriving while the state is RESULT_OUT_ANIM, makes ResultTextAnimEnd clear the cards,
        // and the deal then restarts from StateClearCards with the stored deliveryMessage.
        if (cardsPresent && (resultLineIn[RESULT_TOP_LINE] || resultLineIn[RESULT_BOTTOM_LINE]))
        {
			if (resultLineIn[RESULT_BOTTOM_LINE])
			{
            	ClearResultText(RESULT_BOTTOM_LINE);
			}

			if (resultLineIn[RESULT_TOP_LINE])
			{
            	ClearResultText(RESULT_TOP_LINE);
			}

            SetState(WheelState.RESULT_OUT_ANIM);
        }
        else
        {
            // Nothing is showing that needs removal, so the bowler skill card is dealt at once.
            SetStateBowlerSkill();
            cardsPresent = true;
        }
    }

    public void OnPowerupButton()
    {
        // Increment appropriate powerup if balance allows.
        if (am_bowling)
        {
            TriggerPowerup("BOWLER1");
        }
        else
        {
            TriggerPowerup("BATTER1");
        }
    }

    void TriggerPowerup(string asset)
    {
        SoundManager.Instance.FXPlayRandom(SoundManager.Instance.PowerupButton); 

        // A balance of at least one unit is required. The use message is sent and the turn then
        // proceeds exactly as if Go had been pressed; with too little balance, the shop opens
        // instead.
        if (session.GetAssetBalance(asset) >= 1.0f)
        {
            SendMessage(new UsePowerUpMessage(asset, 1));
            OnGoButton();
        }
        else
        {
            ShowShop();
        }
    }

    void HandlePowerUp(byte type, object o)
    {
    }


    void HandleInningsEnd(byte type, object o)
    {
    }

    void HandleOverEnd(byte type, object o)
    {
    }

    /// <summary>
    /// The end is recorded here; EndOfDelivery shows it after the current result has finished
    /// animating, or at once while the screen waits on the player (as after a forfeit).
    /// </summary>
    void HandleMatchEnd(byte type, object o)
    {
        // Cleared so that only a GAME_DATA message received after the match end lets
        // StateWaitForGameData move on.
        gotGameData = false;

        matchEnded = true;
        matchEndMessage = (MatchEndMessage)o;
        if (state == WheelState.BOWL_WAIT_FOR_BUTTON || state == WheelState.BOWL_WAIT_FOR_BATTER || state == WheelState.BAT_WAIT_FOR_BUTTON || state == WheelState.WAIT_FOR_NEXT_INNINGS_BUTTON) EndOfDelivery();
    }

    void HandleCommentary(byte type, object o)
    {
    }

    void HandleAutoMatchRequest(byte type, object o)
    {
        ShowAutoMatchRequestDialog();
    }

    void HandleAutoMatchResponse(byte type, object o)
    {
        MatchAutoResponseMessage response = (MatchAutoResponseMessage)o;

        // Assumes this client made the request and has a waiting dialog open.
        autoMatchWaitingDialog.Close();

        // On agreement the deal cards are cleared and AUTO_PLAY is entered, which does nothing
        // each frame; a refusal leaves the state unchanged.
        if (response.agreed)
        {
            if (cardsPresent)
            {
                ClearCards();
            }

            SetState(WheelState.AUTO_PLAY);
        }
    }

    void ShowAutoMatchRequestDialog()
    {
        AreYouSure db = Instantiate(AreYouSurePrefab);
        // Accepting sends the agreement and enters AUTO_PLAY locally; declining only sends the
        // refusal.
        db.Yes.AddListener(delegate() {
            MatchAutoResponseMessage response = new MatchAutoResponseMessage();
            response.agreed = true;
            SendMessage(response);

            SetState(WheelState.AUTO_PLAY);
        });

        db.No.AddListener(delegate() {
            MatchAutoResponseMessage response = new MatchAutoResponseMessage();
            response.agreed = false;
            SendMessage(response);
        }
        );

        db.Show(Overlays, true, "Opponent wants to play match on auto?");
        db.SetNoButtonText("No Thanks!");
        db.SetYesButtonText("Yes!");
        SubMenu.SetActive(false);
    }

    void Update()
	{
        // Calls the base Update first, then runs the step for the current state. States not listed
        // here wait on buttons, messages or animation events.
        base.Update();

		switch(state)
		{
		case WheelState.CLEAR_CARDS:
			StateClearCards();
			break;
        case WheelState.OUT_BOWLER:
            StateOutBowler();
            break;            
        case WheelState.IN_BOWLER:
            StateInBowler();
            break;
        case WheelState.OUT_BATTER:
            StateOutBatter();
            break;
        case WheelState.IN_BATTER:
            StateInBatter();
            break;
        case WheelState.IDLE:
            StateIdle();
            break;
        case WheelState.BOWL_WAIT_FOR_BATTER:
            StateBowlWaitForBatter();
            break;
        case WheelState.BOWLER_SKILL:
            StateBowlerSkill();
            break;
        case WheelState.BATTER_SKILL:
            StateBatterSkill();
            break;
        case WheelState.RESULT_ONE:
            StateResultOne();
            break;
        case WheelState.RESULT_ONE_ANIM:
            StateResultOneAnim();
            break;
        case WheelState.RESULT_TWO:
            StateResultTwo();
            break;
        case WheelState.RESULT_TWO_ANIM:
            StateResultTwoAnim();
            break;
        case WheelState.AUTO_PLAY:
            StateAutoPlay();
            break;
		case WheelState.WAIT_FOR_GAME_DATA:
			StateWaitForGameData();
			break;
		}
	}

    public override void OnAnimationEvent(string e)
    {
        Debug.Log("EVENT: " + e);
        // Only the four result-line animation end events move the flow on; every other event is
        // logged and otherwise ignored.
        if (e == "FROM_LEFT_END" || e == "FROM_RIGHT_END" ||
            e == "TO_LEFT_END"   || e == "TO_RIGHT_END")
        {
            ResultTextAnimEnd();
        }
    }

    void ResultTextAnimEnd()
    {
        // After the top line, the bottom line slides in from the right if there is one; after the
        // bottom line, the delivery ends. An out animation ends in clearing the cards.
        if (state == WheelState.RESULT_TOP_IN_ANIM)
        {
            if (resultFrame.Line2 != "")
            {
                SetResultText(RESULT_BOTTOM_LINE, resultFrame.Line2, LINE_ANIM_FROM_RIGHT);
                SetState(WheelState.RESULT_BOTTOM_IN_ANIM);
            }
            else
            {
                EndOfDelivery();
            }
        }
        else if (state == WheelState.RESULT_BOTTOM_IN_ANIM)
        {
            EndOfDelivery();
        }
        else if (state == WheelState.RESULT_OUT_ANIM)
        {
            ClearCards();
            SetState(WheelState.CLEAR_CARDS);
        }
    }

    /// <summary>
    /// A pending match end takes priority over everything else. Otherwise, at the end of an
    /// innings, the finished innings' score is shown and the screen waits on a "Next innings"
    /// button, with the powerup button disabled. In every other case the screen returns to IDLE.
    /// </summary>
    void EndOfDelivery()
    {
        Debug.Log("END OF DELIVERY");
        if (matchEnded)
        {
            matchEnded = false;
            EndMatch();
        }
        else
        {
            if (Scorer.IsEndOfInnings())
            {


                UpdateScoreBox(true);

                PlayOverlay("NextInnings");

                SetState(WheelState.WAIT_FOR_NEXT_INNINGS_BUTTON);
                SetGoButton("Next innings", true);
                PowerupButton.interactable = false;
            }
            else
            {
                SetState(WheelState.IDLE);
            }
        }
    }

    /// <summary>
    /// Polled each frame until game data has arrived; only then does the screen switch to the
    /// result screen.
    /// </summary>
    void StateWaitForGameData()
	{
		if (gotGameData)
		{
			SwitchMenu("ResultScreen");
		}
	}

    void WaitForButtons()
    {
        // The "o" marks whichever of the two current batters is the scorer's batter, compared by
        // Id.
        if (Scorer.CurrentBatters[0].Cricketer.Id == Scorer.Batter.Id)
        {
            BatterMarker0Text.text = "o";
            BatterMarker1Text.text = "";
        }
        else
        {
            BatterMarker0Text.text = "";
            BatterMarker1Text.text = "o";
        }

        // Set border.
        BatterCard.EnableBorder(!am_bowling);
        BowlerCard.EnableBorder(am_bowling);

        // Highlight target box and set targer text.
        if (Scorer.Innings % 2 == 1)
        {
            TargetBox.SetActive(true);
            TargetText.text = "Target: " + Scorer.TargetScore.ToString();
        }
        else
        {
            TargetBox.SetActive(false);
        }

        // Set button.
        if (am_bowling)
        {
            SetState(WheelState.BOWL_WAIT_FOR_BUTTON);
            SetGoButton("Bowl !", true);
        }
        else
        {
            SetState(WheelState.BAT_WAIT_FOR_BUTTON);
            SetGoButton("Ready !", true);
        }
    }

    /// <summary>
    /// Acts as the gate for every card-stepping state; it returns true while any of the six cards
    /// is still animating.
    /// </summary>
    bool IsAnimsPlaying()
    {
        if (BatterCard.IsAnimPlaying() || BowlerCard.IsAnimPlaying() || 
            BowlerSkillCard.IsAnimPlaying() || BatterSkillCard.IsAnimPlaying() ||
            ResultOneCard.IsAnimPlaying() || ResultTwoCard.IsAnimPlaying())
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Once the old batter card has left, the new batter is loaded into it and animated in.
    /// </summary>
    void StateOutBatter()
    {
        if (!IsAnimsPlaying())
        {
            LoadBatter();
            BatterCard.RandomInAnim();
            SetState(WheelState.IN_BATTER);
        }
    }

    void StateInBatter()
    {
        if (!IsAnimsPlaying())
        {
            WaitForButtons();
        }
    }

    void StateOutBowler()
    {
        if (!IsAnimsPlaying())
        {
            LoadBowler();
            BowlerCard.RandomInAnim();
            SetState(WheelState.IN_BOWLER);
        }
    }

    /// <summary>
    /// After a new bowler lands, the batter is checked too, so both cards can change in one pass
    /// before the buttons are armed.
    /// </summary>
    void StateInBowler()
    {
        if (!IsAnimsPlaying())
        {
            if (!HandleBatterChange())
            {
                WaitForButtons();
            }
        }
    }

    /// <summary>
    /// Compares references and returns true when a change animation has started, in which case the
    /// caller must not arm the buttons. A null existing bowler means the bowler's first appearance,
    /// so the card animates straight in without an out animation.
    /// </summary>
    bool HandleBowlerChange()
    {
        if (existingBowler == newBowler)
        {
            return false;
        }

        if (existingBowler == null)
        {
            LoadBowler();
            BowlerCard.RandomInAnim();
            SetState(WheelState.IN_BOWLER);
        }
        else
        {
            BowlerCard.RandomOutAnim();
            SetState(WheelState.OUT_BOWLER);
        }

        return true;
    }

    /// <summary>
    /// Works the same way as HandleBowlerChange, but for the batter card.
    /// </summary>
    bool HandleBatterChange()
    {
        if (existingBatter == newBatter)
        {
            return false;
        }

        if (existingBatter == null)
        {
            LoadBatter();
            BatterCard.RandomInAnim();
            SetState(WheelState.IN_BATTER);
        }
        else
        {
            BatterCard.RandomOutAnim();
            SetState(WheelState.OUT_BATTER);
        }

        return true;
    }

    void StateClearCards()
    {
        if (!IsAnimsPlaying())
        {
            SetStateBowlerSkill();
        }
    }

    /// <summary>
    /// A variant of 127 shows a 384x512 powerup texture chosen by value minus one, with the powerup
    /// landing sound; for example, value 1 selects BowlerPowerupTextures[0]. Any other variant
    /// loads a skill texture from CardLoader.
    /// </summary>
    void SetStateBowlerSkill()
    {
        BowlerSkillCard.RandomInAnim();

        if (deliveryMessage.bowlerSkillVariant == 127)
		{
            BowlerSkillCard.LandingClips = SoundManager.Instance.Powerup;
            BowlerSkillCard.LoadTexture(BowlerPowerupTextures[deliveryMessage.bowlerSkillValue - 1], new Vector2(384, 512));
		}
		else
		{
			LoadSkillCard(BowlerSkillCard, Skill.BOWLER, deliveryMessage.bowlerSkillValue, deliveryMessage.bowlerSkillVariant);
		}
		
        SetState(WheelState.BOWLER_SKILL);
    }

    /// <summary>
    /// Once the bowler skill card has settled, the batter card is dealt using the same 127 rule.
    /// </summary>
    void StateBowlerSkill()
    {
        if (!IsAnimsPlaying())
        {
            BatterSkillCard.RandomInAnim();

			if (deliveryMessage.batterSkillVariant == 127)
			{
                BatterSkillCard.LandingClips = SoundManager.Instance.Powerup;
                BatterSkillCard.LoadTexture(BatterPowerupTextures[deliveryMessage.batterSkillValue - 1], new Vector2(384, 512));
			}
			else
			{
				LoadSkillCard(BatterSkillCard, Skill.BATTER, deliveryMessage.batterSkillValue, deliveryMessage.batterSkillVariant);
			}

            SetState(WheelState.BATTER_SKILL);

            SoundManager.Instance.FXPlay(CardDownSound); 
        }
    }

    void LoadSkillCard(GameCard card, int skillNumber, int skillValue, int skillVariant)
    {
        card.Load(CardLoader.GetSkillTexture(skillNumber, skillValue, skillVariant));
    }

    void StateAutoPlay()
    {
    }

    void StateEndOfInnings()
    {
    }

    /// <summary>
    /// A negative Scorer.Innings leaves the screen idle and checking again on every frame.
    /// Otherwise a pending super over pauses on its button before any layout. After that, a bowler
    /// change is handled first, then a batter change, and only with neither are the buttons armed.
    /// </summary>
    void StateIdle()
    {
        if (Scorer.Innings < 0)
        {
			return;
        }

        am_bowling = Scorer.BowlingTeam == myTeam;

        UpdateScore();


        if (super_over)
        {
            PlayOverlay("SuperOver");
            super_over = false;
            SetState(WheelState.WAIT_FOR_SUPER_OVER_BUTTON);
            SetGoButton("Start Super Over", true);
            return;
        }

        UpdateBattersAndBowlers();
        newBatter = Scorer.Batter;
        newBowler = Scorer.Bowler;

        if (HandleBowlerChange())
        {
        }
        else if (HandleBatterChange())
        {
        }
       
        else
        {
            WaitForButtons();
        }
    }

    /// <summary>
    /// Requires at least one current batter; the second name is left blank when only one batter is
    /// present.
    /// </summary>
    void UpdateBattersAndBowlers()
    {
        BowlingTeamText.text = Scorer.BowlingClub.Name;
        BattingTeamText.text = Scorer.BattingClub.Name;

        BatterName0Text.text = Scorer.CurrentBatters[0].Cricketer.Name;

        if (Scorer.CurrentBatters.Count == 1)
        {
            BatterName1Text.text = "";
        }
        else
        {
            BatterName1Text.text = Scorer.CurrentBatters[1].Cricketer.Name;
        }
    }

    /// <summary>
    /// The final batter and bowler are loaded straight onto the cards without in-animations. The
    /// overlay and music depend on the end type and the winner, and end types other than a win or a
    /// forfeit show no overlay. The screen then waits for OnEndingOverlayFinished.
    /// </summary>
    void EndMatch()
    {
        SoundManager.Instance.AmbientEnable(false);

        newBatter = Scorer.Batter;
        newBowler = Scorer.Bowler;
        UpdateBattersAndBowlers();

        LoadBatter();
        LoadBowler();

        UpdateScore();

        if (matchEndMessage.endType == Match.MATCH_END_WIN)
        {
            if (matchEndMessage.winningTeam == myTeam)
            {
                PlayOverlay("Victory");
                SoundManager.Instance.MusicPlay(VictoryMusic); 
            }
            else
            {
                PlayOverlay("YouLost");
                SoundManager.Instance.MusicPlay(LoseMusic);
            }
        }
        else if (matchEndMessage.endType == Match.MATCH_END_FORFEIT)
        {
            if (matchEndMessage.winningTeam == myTeam)
            {
                PlayOverlay("TheyForfeited");
            }
            else
            {
                PlayOverlay("YouForfeited");
            }
        }

        SetState(WheelState.WAIT_FOR_MATCH_END_BUTTON);

        // Prevent going back until the end of results. 
        // After results screen user must start a new match in order to play again.
        DisableButtons();
    }

    /// <summary>
    /// Polls match.batterReady each frame; if the bowler has already pressed Go, it bowls straight
    /// away, and otherwise it re-arms the button.
    /// </summary>
    void StateBowlWaitForBatter()
    {
        if (match.batterReady)
        {
            if (bowlerReady)
            {
                OnGoButton();
            }
            else
            {
                SetState(WheelState.BOWL_WAIT_FOR_BUTTON);
                SetGoButton("Bowl !", true);
            }
        }
    }

    /// <summary>
    /// Deals the first result card with its starting image from the frame.
    /// </summary>
    void StateBatterSkill()
    {
        if (!IsAnimsPlaying())
        {
            ResultOneCard.RandomInAnim();

            ResultOneCard.Load(resultFrame.GetCard1());

            SetState(WheelState.RESULT_ONE);
            SoundManager.Instance.FXPlay(CardDownSound);
        }
    }

    void StateResultOne()
    {
        if (!IsAnimsPlaying())
        {
            SetState(WheelState.RESULT_ONE_ANIM);

            animTime = 0;

            SoundManager.Instance.FXPlay(CardDownSound);
        }
    }

    /// <summary>
    /// The frames are laid end to end, and the first frame whose running end time exceeds animTime
    /// is shown. For example, with durations 0.2 and 0.3, an animTime of 0.25 shows the second
    /// frame. After 0.5 seconds, or at once when CardAnim1 is empty, no frame matches and the
    /// second result card is dealt.
    /// </summary>
    void StateResultOneAnim()
    {
        Texture2D newTexture = null;

        animTime += Time.deltaTime;
        float totalTime = 0;

        foreach(CardFrame.AnimFrame info in resultFrame.CardAnim1)
        {
            totalTime += info.duration;

            if (animTime < totalTime)
            {
                newTexture = info.Card;
                break;
            }
        }

        if (newTexture == null)
        {
            ResultTwoCard.RandomInAnim();


            ResultTwoCard.Load(resultFrame.GetCard2());

            SetState(WheelState.RESULT_TWO);
			SoundManager.Instance.FXPlay(CardDownSound);
			return;
		}

        ResultOneCard.Load(newTexture);
    }

    void StateResultTwo()
    {
        if (!IsAnimsPlaying())
        {
            animTime = 0;

            SetState(WheelState.RESULT_TWO_ANIM);

			SoundManager.Instance.FXPlay(CardDownSound);
		}
    }

    /// <summary>
    /// Runs once, because every branch leaves this state. A bottom line shown without a top line
    /// slides in from the left, and a result with no text ends the delivery immediately.
    /// </summary>
    void StateResultTwoAnim()
    {
        if (resultFrame.Line1 != "")
        {
            SetState(WheelState.RESULT_TOP_IN_ANIM);
            SetResultText(RESULT_TOP_LINE, resultFrame.Line1, LINE_ANIM_FROM_LEFT);
        }
        else if (resultFrame.Line2 != "")
        {
            SetState(WheelState.RESULT_BOTTOM_IN_ANIM);
            SetResultText(RESULT_BOTTOM_LINE, resultFrame.Line2, LINE_ANIM_FROM_LEFT);
        }
        else
        {
            EndOfDelivery();
        }

        SoundManager.Instance.FXPlayResultWheel(resultFrame.Result);
	}

	private void SetResultText(int line, string text, int anim)
	{
		// The flag is set before the animation starts, so a delivery arriving mid-slide still
		// slides the line out.
		resultLineIn[line] = true;

		ResultText[line].text = text;
        ResultText[line].GetComponent<Animator>().SetInteger("STATE", anim);
    }

    private void ClearResultText(int line)
    {
		// Lines always leave to the left, whichever side they came in from.
		ResultText[line].GetComponent<Animator>().SetInteger("STATE", LINE_ANIM_TO_LEFT);
		resultLineIn[line] = false;
	}

    public void OnGoButton()
    {
        // Both the next-innings pause and the super-over pause return to IDLE, where StateIdle
        // rebuilds the screen.
        if (state == WheelState.WAIT_FOR_NEXT_INNINGS_BUTTON)
        {
            SetState(WheelState.IDLE);
        }
        else if (state == WheelState.WAIT_FOR_SUPER_OVER_BUTTON)
        {
            SetState(WheelState.IDLE);
        }
        else if (am_bowling)
        {
            // If the batter is already ready, the ball is bowled and the screen waits for the
            // DELIVERY message; otherwise the press is remembered in bowlerReady.
            if (match.batterReady)
            {
                SetGoButton("Bowl !", false);
                SendMessage(new BowlMessage());
                SetState(WheelState.BOWL_WAIT_FOR_RESULT);
            }
            else
            {
                SetState(WheelState.BOWL_WAIT_FOR_BATTER);
                SetGoButton("Waiting..", false);
                bowlerReady = true;
            }
        }
        else
        {
            // The batter only reports that it is ready, and then waits for the delivery.
            SetGoButton("Waiting..", false);
            SetState(WheelState.BAT_WAIT_FOR_DELIVERY);
            SendMessage(new BatterReadyMessage());
        }
    }

    public void OnEndingOverlayFinished()
    {
        // Save match scorer for display after delivery.
        GetSession().MatchEndScorer = match.Scorer;

        // The switch to the result screen waits until game data has arrived.
        SetState(WheelState.WAIT_FOR_GAME_DATA);
    }
}
