/*
 * Runs the team selection screen in one of two modes chosen by whether the session holds a match.
 * With no match it loads the squad, counting cricketer images toward loading and filling the
 * player selector when loading completes. With a match it waits for MATCH_END and then GAME_DATA
 * before moving to the result screen. Any team changes are sent only when the selector is dirty,
 * before going back or starting the match.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class MatchOrdersScreenHandler : CricketMenu
{
    public PlayerSelector PlayerSelector;
    public Image[] SkillButtonImages;
    public Sprite ButtonSprite;
    public Sprite SelectedButtonSprite;
    public Button BackButton;
    public Button GoButton;

    private bool matchEnded;

    public override void OnStart()
    {
        var session = GetSession();
        UpdateButtons();
        matchEnded = false;

        SkillButtonImages[PlayerSelector.GetSkillView()].sprite =
            SelectedButtonSprite;

        GetSession().UpdateCricketerStatistics();

        if (session.Match == null)
        {
            var game = session.Game;
            AddNetworkListener(CricketMessage.CRICKETER_IMAGE, HandleCricketerImage);
            // One load step is expected per cricketer in the user club, and each CRICKETER_IMAGE
            // message adds one.
            AddLoadTotal(game.UserClub.Cricketers.Count);
            SendMessage(new LoadSquadMessage());
            GoButton.gameObject.SetActive(false);
            BackButton.gameObject.SetActive(true);
        }
        else
        {
            AddNetworkListener(CricketMessage.MATCH_END, HandleMatchEnd);
            AddNetworkListener(CricketMessage.GAME_DATA, HandleGameData);
            GoButton.gameObject.SetActive(true);
            BackButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Called after loading completes, so the selector is filled only once all counted images have
    /// arrived.
    /// </summary>
    public override void OnLoadingComplete()
    {
        PlayerSelector.Load(GetSession());
    }

    private void HandleCricketerImage(byte type, object o)
    {
        AddLoadCount(1);
    }

    private void HandleGameData(byte type, object o)
    {
        // GAME_DATA only switches screens after MATCH_END has set matchEnded, so MATCH_END must
        // arrive first.
        if (matchEnded == true)
        {
            SwitchMenu("ResultScreen");
        }
    }

    public void OnCricketerClick(Cricketer cricketer)
    {
        GetSession().CurrentCricketer = cricketer;
        SwitchMenu("SquadScreen");
    }

    private void UpdateTeam()
    {
        if (PlayerSelector.IsDirty() == true)
        {
            SendMessage(PlayerSelector.GetUpdateTeamMessage());
            // Resetting the dirty flag stops the same changes from being sent twice.
            PlayerSelector.SetDirty(false);
        }
    }

    public void OnGoButton()
    {
        UpdateTeam();

        // Auto matches send the ready and auto request messages in that order; other matches go on
        // to the coin toss.
        if (GetSession().Match.autoMatch == true)
        {
            SendMessage(new MatchReadyMessage());
            SendMessage(new MatchAutoRequestMessage());
        }
        else
        {
            SwitchMenu("CoinTossCallScreen");
        }
    }

    private void HandleMatchEnd(byte type, object o)
    {
        GetSession().MatchEndScorer = GetSession().Match.Scorer;
        matchEnded = true;
    }

    public void OnBackButton()
    {
        UpdateTeam();
        SwitchBack();
    }

    public void OnSkillButton(int skill)
    {
        PlayerSelector.SetSkillView(skill);
        UpdateButtons();
    }

    private void UpdateButtons()
    {
        int skillSelected = PlayerSelector.GetSkillView();
        // SkillButtonImages must hold at least Skill.NUM_SKILLS images, and only the selected
        // skill's button gets the highlighted sprite.
        for (int i = 0; i < Skill.NUM_SKILLS; i++)
        {
            if (skillSelected == i)
            {
                SkillButtonImages[i].sprite = SelectedButtonSprite;
            }
            else
            {
                SkillButtonImages[i].sprite = ButtonSprite;
            }
        }
    }
}
