/*
 * Drives the app's account, login and settings menus end to end, by passing text commands to a
 * Host and waiting on its frames. Each test gets a server and host from Harness.Start, and Play
 * stops the server in a finally block even when an assertion throws. A command is either a handler
 * name such as OnCreateAccountButton or a "set Field value" line, and Go from SeasonTests pairs a
 * command with the menu the test expects next. Restart builds a fresh Host on the same
 * PlayerPrefs.FilePath, so it sees what the earlier run saved.
 */
using System;
using CricketHost;
using UnityEngine;
using Xunit;
using static SeasonTests;

public class AccountsTests
{
    /// <summary>
    /// Passes every rule the last test lists: 9 characters, within 8 to 15, with an upper case
    /// letter, a lower case letter, a digit and '!'.
    /// </summary>
    const string Password = "Passw0rd!";

    static void Play(string name, Action<Host> test)
    {
        var (server, host) = Harness.Start(name);
        try { test(host); }
        finally { Harness.Stop(server); }
    }

    static void Do(Host host, params string[] lines)
    {
        // Lines run back to back with no frame between them; steps whose outcome comes later are
        // followed by RunUntil or Go.
        foreach (string line in lines) host.Execute(line);
    }

    static void SignUp(Host host, string email)
    {
        Go(host, "OnEmailSignupButton", "CreateAccountMenu");
        // Fills the form but presses nothing, so each caller chooses the button and the outcome it
        // expects.
        Do(host, "set EmailField " + email, "set PasswordField " + Password, "set PasswordConfirmField " + Password);
    }

    // A new account with a club, on the league table.
    static void CreateClub(Host host)
    {
        SignUp(host, "a@b.com");
        Go(host, "OnCreateAccountButton", "CountrySelectionMenu");
        Go(host, "OnFlagClick ENG", "CreateClubMenu");
        Do(host, "set ClubNameField Rovers", "set CityNameField Leeds");
        Go(host, "OnCreateClubButton", "LeagueTableScreen");
    }

    // The app started again on the same prefs file, until it shows the menu.
    static Host Restart(string menu)
    {
        Host host = new Host(PlayerPrefs.FilePath);
        host.Boot();
        // On a timeout the failure message names the menu the restarted app reached.
        Assert.True(host.RunUntil(() => host.CurrentMenu == menu), "restart: " + host.CurrentMenu);
        return host;
    }

    [Fact]
    public void MainMenuHidesTestAndAppleLoginAndLiftsTheMaskWhenALoginFails() => Play("mainmenu", host =>
    {
        MainMenuHandler menu = host.Menu<MainMenuHandler>();
        // Both buttons are hidden, yet Execute still calls their handlers below, so the failure
        // path is tested directly.
        Assert.False(menu.TestLoginButton.activeSelf || menu.AppleLoginButton.activeSelf);
        foreach (string login in new[] { "OnTestLoginButton", "OnAppleLoginButton" })
        {
            host.Execute(login);
            Assert.True(menu.Mask.activeSelf);
            // The mask is up at once after the press and must drop again once the login has
            // failed; the message names the attempt that hung.
            Assert.True(host.RunUntil(() => !menu.Mask.activeSelf), login);
        }
    });

    [Fact]
    public void CreateAccountRefusesABadOrKnownEmailAndOtherwiseLeadsToCountrySelection() => Play("create", host =>
    {
        SignUp(host, "nobody");
        CreateAccountMenuHandler menu = host.Menu<CreateAccountMenuHandler>();
        host.Execute("OnCreateAccountButton");
        // The reply is waited for rather than read at once.
        Assert.True(host.RunUntil(() => menu.Message.Text.text == "Invalid e-mail. Please try again."));
        host.Execute("set EmailField a@b.com");
        Go(host, "OnCreateAccountButton", "CountrySelectionMenu");
        // Reaching CountrySelectionMenu above created the account, so the same address is refused
        // on the second sign-up.
        Go(host, "OnBackButton", "MainMenu");
        SignUp(host, "a@b.com");
        host.Execute("OnCreateAccountButton");
        // The handler is fetched again because the menu was left and opened anew.
        Assert.True(host.RunUntil(() => host.Menu<CreateAccountMenuHandler>().Message.Text.text == "Already registered."));
    });

    [Fact]
    public void LogInChecksFieldsAndPasswordAndRemembersTheEmail() => Play("login", host =>
    {
        SignUp(host, "a@b.com");
        Go(host, "OnCreateAccountButton", "CountrySelectionMenu");
        Go(host, "CountrySelectionMenuHandler.OnBackButton", "MainMenu");
        // A failed Apple sign-in first: its failure is told once, not to the e-mail login after it.
        host.Execute("OnAppleLoginButton");
        Assert.True(host.RunUntil(() => !host.Menu<MainMenuHandler>().Mask.activeSelf));
        Go(host, "OnEmailLoginButton", "LoginMenu");
        LoginMenuHandler menu = host.Menu<LoginMenuHandler>();
        Do(host, "set EmailField a@b.com", "OnLoginButtonClick");
        // Read straight after the click, with no frame run, unlike the wrong-password reply just
        // below.
        Assert.Equal("Please complete all the fields!", menu.Message.Text.text);
        Do(host, "set PasswordField wrong", "OnLoginButtonClick");
        Assert.True(host.RunUntil(() => menu.Message.Text.text == "Couldn't log in - please try again!"));
        // A failed login empties the password field.
        Assert.Equal("", menu.PasswordField.text);
        host.Execute("set PasswordField " + Password);
        host.Frame();
        Go(host, "OnLoginButtonClick", "CountrySelectionMenu");
        host.Execute("quit");
        // After quit, the new host opens on CountrySelectionMenu, so the session outlived the
        // restart, and the login form then shows the remembered address.
        host = Restart("CountrySelectionMenu");
        Go(host, "OnBackButton", "MainMenu");
        Go(host, "OnEmailLoginButton", "LoginMenu");
        Assert.Equal("a@b.com", host.Menu<LoginMenuHandler>().EmailField.text);
    });

    [Fact]
    public void LogOutFromTheLeagueTableForgetsTheSessionAndLogInAndResumeReturnToTheClub() => Play("logout", host =>
    {
        CreateClub(host);
        Go(host, "OnBackButton", "MainMenu");
        // Leaving the league table leaves session_id empty in the prefs.
        Assert.Equal("", PlayerPrefs.GetString("session_id"));
        Go(host, "OnEmailLoginButton", "LoginMenu");
        Do(host, "set EmailField a@b.com", "set PasswordField " + Password);
        Go(host, "OnLoginButtonClick", "LeagueTableScreen");
        // The restarted host is not kept; the checks read Main.Instance.
        Restart("LeagueTableScreen");
        Assert.Equal("Rovers", Main.Instance.GetSession().Game.UserClub.Name);
        Assert.Equal(20, Main.Instance.GetSession().GetSkillUpgradeCost(3));
    });

    [Fact]
    public void OutOfDateAppGetsAFatalExceptionWhoseButtonQuits() => Play("version", host =>
    {
        // Set before Restart so the booted app sees it, and cleared in finally; tests run one at a
        // time (AssemblyInfo disables parallel runs), so no other test sees the value.
        Environment.SetEnvironmentVariable("CRICKET_SERVER_APP_VERSION", "9.9");
        try
        {
            host = Restart("ExceptionMenu");
            ExceptionMenuHandler menu = host.Menu<ExceptionMenuHandler>();
            Assert.Equal(("Sorry - your app is out of date. Please upgrade!", "Quit"), (menu.Message.text, menu.ButtonText.text));
            host.Execute("OnConnectButton");
            Assert.True(host.Quitting);
        }
        finally { Environment.SetEnvironmentVariable("CRICKET_SERVER_APP_VERSION", null); }
    });

    [Fact]
    public void SettingsKeepVolumesAndTheFrameRateDisplayAfterARestart() => Play("settings", host =>
    {
        CreateClub(host);
        Go(host, "OnSettingsButton", "SettingsMenu");
        // Quit follows the changes at once, so the restart shows what was saved: FX 0.2, music 0.8
        // and the frame-rate display on.
        Do(host, "set FxVolume 0.2", "set MusicVolume 0.8", "OnFPSButton", "quit");
        host = Restart("LeagueTableScreen");
        Go(host, "OnSettingsButton", "SettingsMenu");
        SettingsMenuHandler menu = host.Menu<SettingsMenuHandler>();
        Assert.Equal((0.2f, 0.8f, "ON"), (menu.FxVolume.value, menu.MusicVolume.value, menu.FPSText.text));
        // The saved music volume is applied to the sound source too, not only to the slider.
        Assert.Equal(0.8f, SoundManager.Instance.MusicSource.volume);
        GameObject frameRate = UnityEngine.Object.FindObjectOfType<FPS>().FrameRateText.gameObject;
        Assert.True(frameRate.activeSelf);
        host.Execute("OnFPSButton");
        // One frame is run before the frame-rate text is checked again.
        host.Frame();
        Assert.False(frameRate.activeSelf);
    });

    [Fact]
    public void PasswordRulesEnableCreateAccountOnlyWhenAllPassAndTheyMatch() => Play("rules", host =>
    {
        Go(host, "OnEmailSignupButton", "CreateAccountMenu");
        CreateAccountMenuHandler menu = host.Menu<CreateAccountMenuHandler>();
        // Rows run in order on one form, and each row sets all three fields, so no row depends on
        // the row before. The all-empty first row shows no message, and a password rule is
        // reported even while the confirmation field is still empty.
        foreach (var (email, password, confirm, message) in new[] {
            ("", "", "", ""),
            ("", "Passw0rd!", "", "Please complete all the fields"),
            ("a@b.c", "Pa0!", "", "Password must be between at least 8 characters."),
            ("a@b.c", "Passw0rd!Passw0rd", "", "Password must be at most 15 characters."),
            ("a@b.c", "passw0rd!", "", "Password must contain at least one upper case letter."),
            ("a@b.c", "PASSW0RD!", "", "Password must contain at least one lower case letter."),
            ("a@b.c", "Password!", "", "Password must contain at least one digit."),
            ("a@b.c", "Passw0rdd", "", "Password must contain at of @#$%?!="),
            ("a@b.c", "Passw0rd!", "Passw0rd?", "Passwords do not match."),
            ("a@b.c", "Passw0rd!", "Passw0rd!", "") })
        {
            Do(host, "set EmailField " + email, "set PasswordField " + password, "set PasswordConfirmField " + confirm);
            Assert.Equal(message, menu.Message.Text.text);
            // The button is enabled only with a confirmation and no message: the mismatched
            // last-but-one row leaves it off, and the final row turns it on.
            Assert.Equal(confirm != "" && message == "", menu.CreateAccountButton.interactable);
        }
    });
}
