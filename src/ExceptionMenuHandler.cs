/*
 * Shows the stored exception text and offers one button that either quits the application, when
 * Main marks the exception fatal, or asks Main to reset the network and reconnect.
 */
using TMPro;
using UnityEngine;

public class ExceptionMenuHandler : CricketMenu
{
    public TMP_Text Message;
    public TMP_Text ButtonText;

    public override void OnStart()
    {
        Main main = GetMain();
        Message.text = main.GetExceptionMessage();
        if (main.IsFatalException() == true)
        {
            ButtonText.text = "Quit";
        }
        else
        {
            ButtonText.text = "Connect";
        }
    }

    public void OnConnectButton()
    {
        Main main = GetMain();
        // Fatality is checked again at click time rather than relying on the label set in OnStart.
        if (main.IsFatalException() == true)
        {
            Application.Quit();
            return;
        }
        main.ResetNetwork();
    }
}
