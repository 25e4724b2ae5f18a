/*
 * Sends the session's pair token to the server and closes when a PAIR_RESULT reply arrives.
 * Cancelling clears the token, stops listening and closes. Both ways of closing remove the
 * listener, so a closed dialog no longer handles replies.
 */
using UnityEngine;
using TMPro;

public class TelegramPairWithClubsDialog : Dialog
{
    public TMP_Text StatusText;

    /// <summary>
    /// The dialog closes when a PAIR_RESULT reply comes back, whatever that reply holds.
    /// </summary>
    public void OnPair()
    {
        var session = Main.Instance.GetSession();
        var m = new PairMessage();
        m.token = session.GetPairToken();
        var nm = NetworkManager.Instance;
        // The listener is registered before sending, so a fast reply is still caught.
        nm.AddListener(CricketMessage.PAIR_RESULT, this.HandlePairResult);
        nm.SendMessage(m);
    }

    public void OnCancel()
    {
        Main.Instance.GetSession().SetPairToken(null);
        NetworkManager.Instance.RemoveListener(CricketMessage.PAIR_RESULT, this.HandlePairResult);
        this.OnClose();
    }

    private void HandlePairResult(byte type, object o)
    {
        NetworkManager.Instance.RemoveListener(CricketMessage.PAIR_RESULT, this.HandlePairResult);
        OnClose();
    }
}
