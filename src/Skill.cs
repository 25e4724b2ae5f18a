/*
 * Parses cricketer skill slots from four-digit strings and runs the two coin-toss screens of a
 * match. The call screen sends MatchReadyMessage and shows the away user two coins while the home
 * user sees one spinning coin; the call is sent when a coin's click animation ends. The toss
 * result leads to the choice screen, where only the toss winner can pick bat or ball, and the
 * other user waits for COIN_TOSS_CHOICE. Animation events, not the clicks themselves, send the
 * messages and switch menus.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

public 
class Skill
{
    /// <summary>
    /// Indexes for the per-skill arrays on Cricketer. NUM_SKILLS is the array length.
    /// </summary>
    public const int BOWLER = 0;
    public const int BATTER = 1;
    public const int WICKETKEEPER = 2;
    public const int FIELDER = 3;
    public const int NUM_SKILLS = 4;

    public int Value;
    public int Variant;

    /// <summary>
    /// Reads the first NUM_SKILL_SLOTS entries. The first two characters of each entry are the
    /// value and the next two the variant, so "0703" gives Value 7 and Variant 3. Fewer entries or
    /// shorter strings throw.
    /// </summary>
    public static Skill[] ParseArray(string[] values) {
        Skill[] result = new Skill[Cricketer.NUM_SKILL_SLOTS];
        for (int i = 0; i < Cricketer.NUM_SKILL_SLOTS; i++) {
            string entry = values[i];
            result[i] = new Skill {
                Value = Int32.Parse(entry.Substring(0, 0 + 2)), Variant = Int32.Parse(entry.Substring(2, 2))
            };
        }
        return result;
    }

    /// <summary>
    /// Writes "07_03" for Value 7 and Variant 3. The underscore means ParseArray can't read this
    /// text back.
    /// </summary>
    public override string ToString() {
        return this.Value.ToString("00") + "_" + this.Variant.ToString("00");
    }

    public int GetValue()
    {
        return Value;
    }
}

public class CoinTossCallScreenHandler : CricketMenu
{


    public GameObject Coin1;
    public GameObject Coin2;
    public TMP_Text StatusText;
    public TMP_Text TitleText;

    public AudioClip Music;
    public AudioClip Flip;
    /// <summary>
    /// Set by the first coin click and cleared only in SetState, so one call is sent per screen.
    /// </summary>
    bool disableClick;

    /// <summary>
    /// Tells the server this client is ready, then waits for the toss result before leaving the
    /// screen.
    /// </summary>
    public override void OnStart()
    {
        SoundManager.Instance.MusicPlay(this.Music);
        SendMessage(new MatchReadyMessage());
        
        AddNetworkListener(CricketMessage.COIN_TOSS_RESULT, CoinTossResultCallback);

        SetState();
    }

    private void CoinTossResultCallback(byte type, object o)
    {
        SwitchMenu("CoinTossChoiceScreen");
    }

    void SetState()
    {
        this.disableClick = false;
        Session session = GetSession();
        // The home user only watches a spinning coin. The away user gets heads and tails coins
        // side by side to make the call.
        if (session.Game.UserClub.Id == session.Match.clubs[Match.TEAM_HOME].Id) {
            TitleText.text = "You're at home";
            StatusText.text = "Waiting for away team";
            Coin1.SetActive(true);
            Coin1.transform.localPosition = new Vector3(0, 0, -100);
            Coin1.GetComponent<Animator>().SetBool("HEADS", true);
            Coin1.GetComponent<Animator>().SetBool("SPINNING", true);
            Coin2.SetActive(false);

            SoundManager.Instance.FXPlay(this.Flip);

        } else {
            TitleText.text = "Coin flipped...";
            StatusText.text = "Call it!";
            Coin1.SetActive(true);
            Coin1.transform.localPosition = new Vector3(-300, 0, -100);
            Coin1.GetComponent<Animator>().SetBool("HEADS", true);
            Coin1.GetComponent<Animator>().SetBool("SPINNING", false);
            Coin2.SetActive(true);
            Coin2.transform.localPosition = new Vector3(300, 0, -100);
            Coin2.GetComponent<Animator>().SetBool("HEADS", false);
            Coin2.GetComponent<Animator>().SetBool("SPINNING", false);
        }
    }

    /// <summary>
    /// Sent when a coin's click animation ends. Only the "HEADS_CLICKED_END" event counts as heads;
    /// any other event value sends tails.
    /// </summary>
    public override void OnAnimationEvent(string value)
    {
        CoinTossCallMessage msg = new CoinTossCallMessage
        {
            awayCalledHeads = (value == "HEADS_CLICKED_END")
        };
        SendMessage(msg);
    }

    /// <summary>
    /// Only starts the animation and sound. The call itself is sent from OnAnimationEvent.
    /// </summary>
    public void OnCoin1Click()
    {
        if (!this.disableClick) {
            this.disableClick = true;
            SoundManager.Instance.FXPlay(this.Flip);
            Coin1.GetComponent<Animator>().SetTrigger("CLICK");
        }
    }
    public void OnCoin2Click()
    {
        if (!this.disableClick) {
            this.disableClick = true;
            SoundManager.Instance.FXPlay(this.Flip);
            Coin2.GetComponent<Animator>().SetTrigger("CLICK");
        }
    }
}

public class CoinTossChoiceScreenHandler : CricketMenu
{
    public Animator Bat;
    public Animator Ball;
    public TMP_Text TitleText;
    public TMP_Text StatusText;
    private bool choosing;
    public AudioClip BackgroundAudio;

    /// <summary>
    /// Compares the toss winner's club with the user's club to decide whether this user picks or
    /// waits.
    /// </summary>
    public override void OnStart()
    {   
        Session session = GetSession();
        Game game = session.Game;
        AddNetworkListener(CricketMessage.COIN_TOSS_CHOICE, HandleCoinTossChoice);
        AddNetworkListener(CricketMessage.MATCH_READY, HandleMatchReady);
        Match match = session.Match;
        if (match.clubs[match.Scorer.TeamWonToss].Id == game.UserClub.Id) {
            TitleText.text = "You won the toss!";
            StatusText.text = "Bat or field?"; 
            this.choosing = true;
        } else {
            TitleText.text = "You lost the toss!";
            StatusText.text = "Opposing team deciding..";
            Bat.SetBool("SPIN", true);
            Ball.SetBool("SPIN", true);
            this.choosing = false;
        }

        SoundManager.Instance.MusicPlay(this.BackgroundAudio, loop:true);

    }

    void HandleMatchReady(byte type, object o) {

        
    }

    /// <summary>
    /// The toss winner already knows the choice and ignores this message. For the other user, the
    /// opponent choosing to bat means this user fields, so the ball pulses.
    /// </summary>
    void HandleCoinTossChoice(byte type, object o)
    {
        CoinTossChoiceMessage msg = (CoinTossChoiceMessage)o;

        Session session = GetSession();
        Match match = session.Match;
        Game game = session.Game;
        if (match.clubs[match.Scorer.TeamWonToss].Id == game.UserClub.Id) {
            return;
        }
        Bat.SetBool("SPIN", false);
        Ball.SetBool("SPIN", false);
        if (msg.choseToBat) {
            StatusText.text = "You are fielding";
            Ball.SetTrigger("PULSE");
        } else {
            StatusText.text = "You are batting";
            Bat.SetTrigger("PULSE");
        }
    }

    /// <summary>
    /// Click animations end in a choice, and pulse animations end the waiting user's screen by
    /// moving to MatchScreen.
    /// </summary>
    public override void OnAnimationEvent(string value) {

        if (value == "BAT_CLICKED_END") {
            this.ChooseToBat(true);
        } else if (value == "BALL_CLICKED_END") {
            this.ChooseToBat(false);
        } else if (value == "BAT_PULSE_END" || value == "BALL_PULSE_END") {
            this.SwitchMenu("MatchScreen");
        }
        
    }

    /// <summary>
    /// Sends the choice and moves on straight away. The winner doesn't wait for a reply.
    /// </summary>
    void ChooseToBat(bool willBat)
    {
        CoinTossChoiceMessage msg = new CoinTossChoiceMessage(willBat);
        SendMessage(msg);
        SwitchMenu("MatchScreen");
    }

    /// <summary>
    /// Only the toss winner can trigger the click animation.
    /// </summary>
    public void OnBatClick()
    {
        if (choosing)
            Bat.SetTrigger("CLICK");
    }
    public void OnFieldClick()
    {
        if (choosing)
            Ball.SetTrigger("CLICK");
    }
}
