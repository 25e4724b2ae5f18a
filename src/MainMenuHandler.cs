/*
 * Offers the entry points for signing in: e-mail login, e-mail sign-up, Apple and a test login.
 * Apple and test logins raise Mask while waiting. A LOGIN_RESULT either routes the player on or
 * drops the mask after a failure.
 */
using UnityEngine;

public class MainMenuHandler : CricketMenu
{
    public GameObject AppleLoginButton;
    public GameObject TestLoginButton;
    public GameObject Mask;

    public override void OnStart()
    {
        AddNetworkListener(CricketMessage.LOGIN_RESULT, HandleLoginResult);
        bool appleLoginSupported = IAPManager.Instance.IsLoginToAppleSupported();
        // The test login button is hidden every time this menu opens, and Apple login appears only
        // when IAPManager reports it as supported.
        TestLoginButton.SetActive(false);
        AppleLoginButton.SetActive(appleLoginSupported);
        Mask.SetActive(false);
    }

    public void OnDebug()
    {
        DeepLinkManager.Instance.OpenDebug();
    }

    private void HandleLoginResult(byte type, object m)
    {
        var loginResult = (LoginResultMessage)m;
        if (loginResult.result == true)
        {
            if (GetSession().Game == null)
            {
                Main.Instance.GameCreate();
            }
            else
            {
                SwitchMenu("LeagueTableScreen");
            }
        }
        else
        {
            // Hiding the mask after a failed login lets the player pick another option.
            Mask.SetActive(false);
        }

    }

    public void OnTestLoginButton()
    {
        Mask.SetActive(true);
        var m = new LoginMessage();
        m.identity = "TESTING";
        m.authType = AuthTypes.TESTING;
        m.authorization = "TESTING";
        NetworkManager.Instance.SendMessage(m);
    }

    public void OnAppleLoginButton()
    {
        Mask.SetActive(true);
        IAPManager.Instance.LoginToApple();
    }

    public void OnEmailLoginButton()
    {
        SwitchMenu("LoginMenu");
    }

    public void OnEmailSignupButton()
    {
        SwitchMenu("CreateAccountMenu");
    }

    public void OnFacebookLoginButton()
    {

    }
}
