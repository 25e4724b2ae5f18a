/*
 * Finds the user club's next unplayed fixture, shows it, and starts it either played in full or on
 * auto. The match creation success message then leads to the match start screen.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
public class NextFixtureMenuHandler : CricketMenu {

    public TMP_Text MatchText;

  
    public Button AutoMatchButton;
    public Button FullMatchButton;

    public override void OnStart()
    {
        Game game = GetSession().Game;

        AutoMatchButton.interactable = true;
        FullMatchButton.interactable = true;

        League userLeague = game.UserLeague;
        Club userClub = game.UserClub;

        Fixture nextFixture = null;
        // Fixtures are scanned in league order, and the first one without a MatchId in which the
        // user club plays at home or away is chosen.
        foreach (Fixture f in userLeague.Fixtures)
        {
            if (f.MatchId == null)
            {
                if (f.HomeClubId == userClub.Id)
                {
                    nextFixture = f;
                    break;
                }

                if (f.AwayClubId == userClub.Id)
                {
                    nextFixture = f;
                    break;
                }
            }
        }

        if (nextFixture == null)
        {
            MatchText.text = "No matches remaining!";
            return;
        }

        Club home = game.Clubs[nextFixture.HomeClubId];
        Club away = game.Clubs[nextFixture.AwayClubId];

        MatchText.text = home.Name + "\nversus\n" + away.Name;

        AddNetworkListener(CricketMessage.MATCH_CREATE_SUCCESS, HandleMatchCreateSuccess);
    }

    void HandleMatchCreateSuccess(byte type, object o)
    {
        SwitchMenu("MatchStartScreen");
    }

    public void OnBackButton()
    {
        SwitchBack();
    }
    public void OnFullMatchButton()
    {
        DoMatch(false);
    }

    public void OnAutoMatchButton()
    {
        DoMatch(true);
    }

    void DoMatch(bool auto)
    {
        // Both buttons are disabled so that only one request is sent. The autoMatch flag tells the
        // request whether the match should be played on auto.
        AutoMatchButton.interactable = false;
        FullMatchButton.interactable = false;

        NextFixtureMessage msg = new NextFixtureMessage();
        msg.autoMatch = auto;
        SendMessage(msg);

    }
}
