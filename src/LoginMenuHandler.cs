/*
 * Handles e-mail and password sign-in. The last e-mail entered is remembered in PlayerPrefs and
 * refilled on opening. A login sends a LoginMessage and locks both buttons until the result comes
 * back. A success routes to game creation or to the league table.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LoginMenuHandler : CricketMenu
{
    public TMP_InputField EmailField;
    public TMP_InputField PasswordField;
    public Button SignInButton;
    public Button BackButton;
    public HidingMessage Message;

    public override void OnStart()
    {
        AddNetworkListener(CricketMessage.LOGIN_RESULT, HandleLoginResult);
        EmailField.text = PlayerPrefs.GetString("email");
        if (EmailField.text != "")
        {
            // A remembered e-mail moves the first focus to the password field.
            FirstSelectable = PasswordField;
        }
        BackButton.interactable = true;
        SignInButton.interactable = true;
        Message.Clear();
    }

    public void OnLoginButtonClick()
    {
        string email = EmailField.text;
        string password = PasswordField.text;
        // Blank fields only show a message; no request is sent and the buttons stay enabled.
        if (string.IsNullOrWhiteSpace(email) ||
            string.IsNullOrWhiteSpace(password))
        {
            Message.SetText("Please complete all the fields!");
            return;
        }
        SignInButton.interactable = false;
        BackButton.interactable = false;
        Message.Clear();
        // The e-mail is saved before the server answers, so it is remembered even if the login
        // fails.
        PlayerPrefs.SetString("email", email);
        var m = new LoginMessage();
        m.authType = AuthTypes.EmailPassword;
        m.identity = email;
        m.authorization = password;
        SendMessage(m);
    }

    public void OnBackButton()
    {
        SwitchMenu("MainMenu");
    }

    private void HandleLoginResult(byte type, object m)
    {
        var rm = (LoginResultMessage)m;
        BackButton.interactable = true;
        SignInButton.interactable = true;
        // The password is cleared on every result, success or failure.
        PasswordField.text = "";
        if (rm.result == true)
        {
            // A logged-in account without a game goes through game creation first.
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
            Message.SetText("Couldn't log in - please try again!");
        }
    }

}
