/*
 * Shows loading progress before a match and then opens the screen for the match's current stage.
 * With no match in the session, it asks to resume and expects one load step; with a match, it
 * expects one step per cricketer in both clubs.
 */
using UnityEngine;

public class MatchStartScreenHandler : CricketMenu {
    public override void OnStart()
    {
        Match match = GetSession().Match;

        AddNetworkListener(CricketMessage.CRICKETER_IMAGE, HandleCricketerImage);
        AddNetworkListener(CricketMessage.MATCH_CREATE_SUCCESS, HandleMatchCreateSuccess);
        AddNetworkListener(CricketMessage.MATCH_STATE, HandleMatchState);
        AddNetworkListener(CricketMessage.MATCH_RESUME, HandleMatchResume);

        if (match == null)
        {
            AddLoadTotal(1);
            SendMessage(new MatchResumeMessage());
        }
        else
        {
            AddLoadTotal(match.clubs[Match.TEAM_HOME].Cricketers.Count);
            AddLoadTotal(match.clubs[Match.TEAM_AWAY].Cricketers.Count);

            SendMessage(new MatchReadyMessage());
        }
    }

    void HandleMatchState(byte type, object o)
    {
        MatchStateMessage msg = (MatchStateMessage)o;
        // States from STATE_PLAY to STATE_AUTO_MATCH_REQUEST add one more expected load step before
        // loading completes.
        if (msg.state >= Match.STATE_PLAY && msg.state <= Match.STATE_AUTO_MATCH_REQUEST)
        {
            AddLoadTotal(1);
        }

        // The state message itself completes one expected step.
        AddLoadCount(1);
    }

    void HandleMatchResume(byte type, object o)
    {
        // The resume reply completes the single step expected in OnStart.
        AddLoadCount(1);
    }

    void HandleMatchCreateSuccess(byte type, object o)
    {
        // A newly created match adds one expected image step per cricketer in each club.
        Match match = GetSession().Match;

        AddLoadTotal(match.clubs[Match.TEAM_HOME].Cricketers.Count);
        AddLoadTotal(match.clubs[Match.TEAM_AWAY].Cricketers.Count);
    }

    public void HandleCricketerImage(byte type, object data)
    {
        // Each arriving cricketer image completes one step.
        AddLoadCount(1);
    }

    public override void OnLoadingComplete()
    {
        Match match = GetSession().Match;



        Main m = Main.Instance;
        // Routes to the menu for the match stage; any other state switches nowhere.
        switch(match.state)
        {
        case Match.STATE_START:
        case Match.STATE_ORDERS:
            m.SwitchMenu("MatchOrdersScreen");
            break;
        case Match.STATE_COIN_TOSS_CALL:
            m.SwitchMenu("CoinTossCallScreen");
            break;
        case Match.STATE_COIN_TOSS_CHOOSE:
            m.SwitchMenu("CoinTossChoiceScreen");
            break;
        case Match.STATE_PLAY:
        case Match.STATE_AUTO_MATCH_REQUEST:
            m.SwitchMenu("MatchScreen");
            break;
        }
    }
}
