/*
 * Drives the e-mail sign-up form. OnChange runs on every field edit and enables the create button
 * only when the e-mail and password are filled, the password passes validate_password and the
 * confirmation matches. Pressing create sends a CreateUserMessage and locks both buttons until the
 * server answers. A failure unlocks them and maps the reason to a message, and a success hands
 * control to Main.GameCreate.
 */
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CreateAccountMenuHandler : CricketMenu
{
    public HidingMessage Message;
    public Button CreateAccountButton;
    public Button BackButton;
    public TMP_InputField EmailField;
    public TMP_InputField PasswordField;
    public TMP_InputField PasswordConfirmField;

    public override void OnStart()
    {
        // Listeners are registered before the form is reset, so any server reply to a request sent
        // from this menu reaches these handlers.
        AddNetworkListener(CricketMessage.CREATE_USER_SUCCESS, HandleCreateUserSuccess);
        AddNetworkListener(CricketMessage.CREATE_USER_FAIL, HandleCreateUserFail);
        Message.Clear();
        BackButton.interactable = true;
        // The create button stays disabled until OnChange finds valid input.
        CreateAccountButton.interactable = false;
        EmailField.text = "";
        PasswordField.text = "";
        PasswordConfirmField.text = "";
    }

    public void OnCreateAccountButton()
    {
        var m = new CreateUserMessage();
        m.email = EmailField.text;
        m.password = PasswordField.text;
        SendMessage(m);
        // Both buttons stay locked until HandleCreateUserFail or HandleCreateUserSuccess runs.
        BackButton.interactable = false;
        CreateAccountButton.interactable = false;
        Message.Clear();
    }

    public void OnBackButton()
    {
        SwitchMenu("MainMenu");
    }

    /// <summary>
    /// Checks run in order and the first failure is returned, so "abc" reports the length rule and
    /// "Abcdefg1" passes length, case and digit checks but fails the symbol check. Any other result
    /// than "ok" is shown as an error by OnChange.
    /// </summary>
    private string validate_password(string password)
    {
        if (password.Length < 8)
        {
            return "Password must be between at least 8 characters.";
        }
        if (password.Length > 15)
        {
            return "Password must be at most 15 characters.";
        }
        if (!Regex.IsMatch(password, @"(.*[A-Z].*)"))
        {
            return "Password must contain at least one upper case letter.";
        }
        if (!Regex.IsMatch(password, @"(.*[a-z].*)"))
        {
            return "Password must contain at least one lower case letter.";
        }
        if (!Regex.IsMatch(password, @"(.*[0-9].*)"))
        {
            return "Password must contain at least one digit.";
        }
        if (!Regex.IsMatch(password, @"(.*[@,#,$,%,?,!,=].*$)"))
        {
            return "Password must contain at of @#$%?!=";
        }
        return "ok";
    }

    public void OnChange()
    {
        string email = EmailField.text;
        string password = PasswordField.text;
        string confirm = PasswordConfirmField.text;

        // With all three fields blank the form shows no error and simply stays disabled.
        if (string.IsNullOrWhiteSpace(email) &&
            string.IsNullOrWhiteSpace(password) &&
            string.IsNullOrWhiteSpace(confirm))
        {
            Message.Clear();
            CreateAccountButton.interactable = false;
            return;
        }

        // XOR catches exactly one of e-mail and password being blank. When both are blank but the
        // confirmation is not, it falls through and validate_password reports the empty password
        // as too short.
        if (string.IsNullOrWhiteSpace(email) ^
            string.IsNullOrWhiteSpace(password))
        {
            Message.SetText("Please complete all the fields");
            CreateAccountButton.interactable = false;
            return;
        }

        string result = validate_password(password);
        if (!result.Equals("ok"))
        {
            Message.SetText(result);
            CreateAccountButton.interactable = false;
            return;
        }

        if (!password.Equals(confirm))
        {
            Message.SetText("Passwords do not match.");
            CreateAccountButton.interactable = false;
            return;
        }

        Message.Clear();
        CreateAccountButton.interactable = true;
    }

    /// <summary>
    /// Both buttons are unlocked first so the player can retry whichever reason is shown.
    /// </summary>
    private void HandleCreateUserFail(byte type, object m)
    {
        var message = (CreateUserFailMessage)m;
        CreateAccountButton.interactable = true;
        BackButton.interactable = true;
        // Reasons starting with "password" all show one text.
        if (message.reason.StartsWith("password"))
        {
            Message.SetText("Invalid password");
            return;
        }
        switch (message.reason)
        {
            case "already_exists":
                Message.SetText("Already registered.");
                break;
            case "email/invalid":
                Message.SetText("Invalid e-mail. Please try again.");
                break;
            default:
                Message.SetText("Something went wrong. Please try again.");
                break;
        }
    }

    private void HandleCreateUserSuccess(byte type, object m)
    {
        Main.Instance.GameCreate();
    }
}
