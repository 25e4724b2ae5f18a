/*
 * Lets the player pick a country by flag and stores it in the session for the club creation menu,
 * or leaves this menu when they go back.
 */
using UnityEngine;

public class CountrySelectionMenuHandler : CricketMenu
{
    public override void OnStart()
    {
    }

    public void OnBackButton()
    {
        // A player who came here from the club list returns to it; otherwise backing out of
        // country selection ends the session through a logout.
        if (GetPreviousMenu() == "ClubListMenu")
            SwitchBack();
        else
        {
            GetMain().Logout();
        }
    }

    public void OnFlagClick(string code)
    {
        Debug.Log("SELECTED: " + code);
        // CreateClubMenuHandler.OnStart reads this value to show the country name and flag, so it
        // must be set before switching menus.
        GetSession().SelectedCountryCode = CountryCode.GetByCode(code);
        SwitchMenu("CreateClubMenu");
    }
}
