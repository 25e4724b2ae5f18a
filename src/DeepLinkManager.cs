/*
 * Holds one pending deep-link URL. Links arriving at launch or while running are only stored, and
 * Update acts on them once Main has a current menu, so dialogs have a parent to attach to. A URL
 * with the pair prefix stores the rest of the URL as the session's pair token and shows one of two
 * dialogs, chosen by whether the session has a game; any other URL is dropped.
 */
using UnityEngine;
using System;

public class DeepLinkManager : MonoBehaviour
{
    public static DeepLinkManager Instance { get; private set; }
    private const string TELEGRAM_PAIR_URL = "https://app-host.example/app/telegram-pair/";
    public Dialog TelegramPairLoggedOutDialog;
    public Dialog TelegramPairWithClubsDialog;
    public Dialog DebugDialog;
    public ResultDialog ResultDialog;
    private string deepLinkUrl;
    public string debugText = "Deep Link Debug:\n";

    private void Awake()
    {
        if ( Instance == null ) {
            Instance = this;
            Application.deepLinkActivated += OnDeepLinkActivated;
            if (!string.IsNullOrEmpty(Application.absoluteURL)) {
                OnDeepLinkActivated(Application.absoluteURL);
            }
        }
        else {
            // Only the first instance registers for deep links, so each link is handled once.
            Destroy(gameObject);
        }
        debugText += "Application.absoluteURL: [" + Application.absoluteURL + "]\n";
    }

    private void Update() {
        Main main = Main.Instance;
        if ( main != null && main.IsBooted() ) {
            if ( deepLinkUrl != null ) {
                if ( deepLinkUrl.StartsWith(TELEGRAM_PAIR_URL) ) {
                    HandleTelegramPair(deepLinkUrl);
                }
                deepLinkUrl = null;
            }
        }
    }

    public void OnDeepLinkActivated(string url)
    {
        Debug.Log($"OnDeepLinkActivated: [{url}]");
        // A newer link overwrites one not yet handled, so only the latest is acted on.
        deepLinkUrl = url;
    }

    private void HandleTelegramPair(string url) {
        Main.Instance.GetSession().SetPairToken(url.Substring(TELEGRAM_PAIR_URL.Length));
        Main.Instance.ShowDialog(Main.Instance.GetSession().Game != null ? TelegramPairWithClubsDialog : TelegramPairLoggedOutDialog);
    }

    internal void OpenDebug()
    {
        ((DebugDialog)Main.Instance.ShowDialog(DebugDialog)).SetText(debugText);
    }

    internal void HandlePairResult(PairResultMessage msg)
    {
        ResultDialog dialog = (ResultDialog)Main.Instance.ShowDialog(ResultDialog);
        dialog.SetText(msg.result);
        // Only with a game does clicking the result dialog clear the pair token and open the
        // league table through Main.HandlePairResult.
        if (Main.Instance.GetSession().Game != null) dialog.OnClick.AddListener(() => Main.Instance.HandlePairResult(msg.type, msg));
    }
}
