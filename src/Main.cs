/*
 * Singleton that drives scene-based menus, loading progress and session start-up. SwitchMenu only
 * records the request; the next Update starts a transition that covers the screen with a
 * screenshot, resets load counters and network listeners, unloads the old scene and loads the new
 * one additively. The new scene's CricketMenu reports through OnMenuStartComplete, and when
 * loadingCount reaches loadingTotal the cover fades out. Loadables wait in a backlog and start in
 * batches of up to five, each batch only after the last has reported. Focus and pause changes are
 * sent to the server.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Main : MonoBehaviour, ILoader {

    public static Main Instance { get; private set; }

    /// <summary>
    /// Null until the first menu reports in; IsBooted relies on this.
    /// </summary>
    private CricketMenu currentMenu;
    /// <summary>
    /// Stack of scenes switched away from; the first entry is null because currentScene starts
    /// unset.
    /// </summary>
    private List<string> ReturnMenu = new List<string>();

    public RawImage TransitionRawImage;
    public GameObject TransitionScreen;

    /// <summary>
    /// Consumed in the next Update, so only the last request made within one frame takes effect.
    /// </summary>
    private string switchMenu;
    private string newScene;
    private string currentScene;
    /// <summary>
    /// Set from the start of a transition until the new scene has loaded; PerformSwitchMenu ignores
    /// requests while it is set.
    /// </summary>
    private bool switching;

    public bool Paused;
    public bool NetworkHang;

    private string exception_message;
    private Session session;

    /// <summary>
    /// Items whose Load has been called but which have not yet reported through LoadableLoaded.
    /// </summary>
    private List<ILoadable> loadingList;
    private List<ILoadable> loadingBacklogList;
    private int lastCount;
    private int lastTotal;
    private bool fpsEnabled;
    private bool hasFocus;
    private bool fatalException;
    private Texture2D ScreenShotTexture;

    private int loadingTotal;
    private int loadingCount;

    public Main() {
        Instance = this;
        hasFocus = true;
    }

    public void Start()
    {
        // The clock's milliseconds since start-up differ from launch to launch.
        int seed = System.Environment.TickCount;
        Debug.Log("Main - Start. Seed = " + seed);
        UnityEngine.Random.InitState(seed);
    }

    public bool IsFPSEnabled() {
        return fpsEnabled;
    }

    public void SetFPSEnabled(bool on)
    {
        fpsEnabled = on;
        // Saved so Awake restores the setting on the next launch.
        PlayerPrefs.SetInt("fps", on ? 1 : 0);
    }

    public void StartMatch()
    {
        SwitchMenu("MatchStartScreen");
    }

    void Awake() {
        if (Instance != null && Instance != this)
        {
            Destroy(this);
        }
        else
        {
            Instance = this;
        }

        loadingList = new List<ILoadable>();
        loadingBacklogList = new List<ILoadable>();

        session = new Session();
        fpsEnabled = PlayerPrefs.GetInt("fps", 0) == 1;
        ResetNetwork();
    }

    public void OnSessionResumeResult(SessionResumeResultMessage msg)
    {
        Debug.Log("OnSessionResumeResult");
        if (msg.result)
        {
            StartSession();
        }
        else
        {
            // Only an outdated app shows a message, as a fatal exception; every failure then drops
            // the session and asks the server for a new one, whose success arrives at
            // OnSessionCreateSuccess.
            switch (msg.reason)
            {
                case "app_version":
                    {
                        TriggerException("Sorry - your app is out of date. Please upgrade!", true);
                        break;
                    }
                case "sessionId/null":
                    break;
                case "bad_credentials":
                    break;
            }
            session = new Session();
            SessionCreateMessage message = new SessionCreateMessage();
            message.appVersion = GetApplicationVersion();
            SendMessage(message);
        }
    }

    public string GetApplicationVersion()
    {
        // Produces "platform|version|build date" from three fields joined by pipes.
        return Application.platform.ToString() + "|" + Application.version + "|" + BuildDate.BUILD_DATE;
    }

    public void OnSessionCreateSuccess(SessionCreateSuccessMessage msg) {
        StartSession();
    }

    private void StartSession() {
        Session session = GetSession();
        Debug.Log("StartSession [" + session.User + "]");
        // Checked in order: a pending match wins, then no user goes to MainMenu, no game goes to
        // country selection, otherwise the league table.
        if (session.MatchId != null) {
            session.Match = null;
            StartMatch();
        }
        else if (session.UserId == null) {
            SwitchMenu("MainMenu");
        }
        else if (session.Game == null) {
            GameCreate();
        }
        else {
            SwitchMenu("LeagueTableScreen");
        }
    }

    public Session GetSession() {
        return session;
    }

    public void Update() {
        if (switchMenu != null) {
            PerformSwitchMenu(switchMenu);
            switchMenu = null;
        }

        // The Paused flag behaves like losing focus: setting it reports focus lost once and
        // clearing it reports focus regained, since SetFocus ignores repeats.
        if (Paused) {
            if (hasFocus) {
                OnApplicationFocus(false);
            }
        }
        else {
            if (!hasFocus) {
                OnApplicationFocus(true);
            }
        }

        LoadingProcessBacklog();
        LoadingReport();
    }

    private Transform GetOverlayFolder(GameObject menu) {
        for ( int t = 0; t < menu.transform.childCount; t++ ) {
            Transform child = menu.transform.GetChild( t );
            if ( child.name == "Overlays" ) {
                return child;
            }
        }
        return null;
    }

    public void OnMenuStartComplete(CricketMenu menu) {
        currentMenu = menu;
        Debug.Log("OnMenuStartComplete(" + newScene + ") - " + loadingTotal);
        // If OnStart queued nothing, loading completes at once and the cover fades; otherwise
        // AddLoadCount completes it when the count catches up.
        if ( loadingTotal == 0 ) {
            OnLoadingComplete();
        }
    }

    public bool IsBooted()
    {
        return currentMenu != null;
    }

    public void GameCreate()
    {
        SwitchMenu("CountrySelectionMenu");
    }

    public void HandlePairResult(byte type, System.Object m) {
        Debug.Log("HandlePairResult");
        Main.Instance.GetSession().SetPairToken(null);
        SwitchMenu("LeagueTableScreen");
    }

    public void TriggerException( string message, bool fatal = false ) {
        fatalException = fatal;
        SetExceptionMessage(message);
        SwitchMenu("ExceptionMenu");
    }

    public void SetExceptionMessage(string message) {
        Debug.Log("SetExceptionMessage(" + message + ")");
        exception_message = message;
    }

    public string GetExceptionMessage()
    {
        return exception_message;
    }

    public void SendMessage(CricketMessage o) {
        NetworkManager.Instance.SendMessage(o);
    }

    public void AddNetworkListener(byte type, NetworkCallback callback) {
        NetworkManager.Instance.AddListener(type, callback);
    }

    public void ResetNetwork() {
        NetworkManager.Instance.Connect();
    }

    public NetworkManager GetNetworkManager() {
        return NetworkManager.Instance;
    }

    public void SwitchBack() {
        // Requires a non-empty stack; the popped scene goes straight into switchMenu without being
        // pushed again, so going back shrinks the stack.
        String name = ReturnMenu[ReturnMenu.Count - 1];
        ReturnMenu.RemoveAt(ReturnMenu.Count - 1);
        switchMenu = name;
    }

    public void SwitchMenu(string name) {
        Debug.Log("SwitchMenu(" + name + ")");
        // For example, calling SwitchMenu("CountrySelectionMenu") from MainMenu pushes "MainMenu",
        // which a later SwitchBack pops and returns to.
        ReturnMenu.Add(currentScene);
        switchMenu = name;
    }

    private void SceneUnloadComplete( AsyncOperation obj ) {
        Debug.Log("SceneUnloadComplete");
        // Also called with null on the first switch, when there is no scene to unload; additive
        // loading keeps the scene holding Main alive.
        SceneManager.LoadSceneAsync(newScene, LoadSceneMode.Additive ).completed += SceneLoadComplete;
    }

    private void SceneLoadComplete( AsyncOperation obj ) {
        Debug.Log("SceneLoadComplete");
        currentScene = newScene;
        // Clearing the flag only here keeps a second transition from starting before this load has
        // finished.
        switching = false;
    }

    public void OnTransitionFadeOut() {
        Debug.Log("OnTransitionFadeOut");
        TransitionRawImage.texture = null;
        // The screenshot texture is destroyed once the cover is hidden, freeing its memory.
        Destroy(ScreenShotTexture);
    }

    private IEnumerator TransitionCoroutine( ) {
        // Waiting for the end of the frame means the capture holds the fully rendered screen that
        // the cover freezes during the swap.
        yield return new WaitForEndOfFrame();
        ScreenShotTexture = ScreenCapture.CaptureScreenshotAsTexture();
        TransitionRawImage.texture = ScreenShotTexture;
        TransitionScreen.GetComponent<Animator>().SetBool( "FADE_OUT", false);
        // Counters restart so the new scene's loads count from zero, and removing listeners stops
        // network callbacks reaching the old menu.
        loadingCount = 0;
        loadingTotal = 0;
        NetworkManager.Instance.RemoveListeners();
        if ( currentScene == null ) {
            SceneUnloadComplete( null );
        }
        else {
            SceneManager.UnloadSceneAsync( currentScene ).completed += SceneUnloadComplete;
        }
    }

    private void PerformSwitchMenu(string name) {
        Debug.Log("PerformSwitchMenu: " + currentScene + "=>" + name);
        // A request for the scene already shown is ignored.
        if ( currentScene != name && !switching) {
            switching = true;
            newScene = name;
            StartCoroutine(TransitionCoroutine() );
        }
    }

    public void Logout()
    {
        PlayerPrefs.SetString("session_id", "");
        PlayerPrefs.Save();
        session = new Session();
        SendMessage(new SessionDestroyMessage());
        SwitchMenu("MainMenu");
    }

    public int GetLoadCount() {
        return loadingCount;
    }

    public void Load(ILoadable loadable)
    {
        // Items already loaded add nothing; each queued item raises the total at once, before its
        // load starts.
        if ( !loadable.IsLoaded() ) {
            AddLoadTotal(1);
            loadingBacklogList.Add( loadable );
            LoadingReport();
        }
    }

    public void LoadableLoaded( ILoadable loadable ) {
        // Remove returns false for an item not in loadingList, so a repeated or unknown report
        // does not raise the count.
        if ( loadingList.Remove(loadable) ) {
            AddLoadCount(1);
        }
    }

    public void AddLoadTotal( int count ) {
        loadingTotal += count;
    }

    public void AddLoadCount( int count ) {
        loadingCount += count;
        // For example, with a total of 3 the third report makes the count equal and completes
        // loading; earlier reports update the menu's progress instead.
        if ( loadingCount == loadingTotal ) {
            OnLoadingComplete();
        }
        else {
            currentMenu.OnLoading( loadingTotal - loadingCount, loadingTotal );
        }
    }

    private void OnLoadingComplete() {
        Debug.Log("OnLoadingComplete");
        // Frees assets left unreferenced after the old scene was unloaded.
        Resources.UnloadUnusedAssets();
        currentMenu.OnLoadingComplete();
        TransitionScreen.GetComponent<Animator>().SetBool("FADE_OUT", true);
    }

    private void LoadingReport()
    {
        // Logs only while loading is outstanding and the counts changed since the last log, not
        // every frame.
        if (loadingCount != loadingTotal)
        {
            if (lastCount != loadingCount || lastTotal != loadingTotal)
            {
                lastCount = loadingCount;
                lastTotal = loadingTotal;
                Debug.Log("LOADING: " + loadingList.Count + " BACKLOG: " + loadingBacklogList.Count + " counts: " + loadingCount + "/" + loadingTotal + " remaining:" + (loadingTotal - loadingCount));
            }
        }
    }

    private void LoadingProcessBacklog() {
        // A batch starts only when every item of the previous one has reported, so 12 queued items
        // run as 5, 5 and 2.
        if ( loadingList != null && loadingList.Count == 0 ) {
            for ( int i = 0; loadingBacklogList.Count > 0 && i < 5; i++ ) {
                ILoadable loadable = loadingBacklogList[0];
                loadingBacklogList.RemoveAt(0);
                loadingList.Add(loadable);
                loadable.Load(this);
            }
        }
    }

    public void PlayOverlay(string name) {
        // Activates the first child named name inside the current menu's "Overlays" child.
        Transform folder = GetOverlayFolder(currentMenu.gameObject);
        for ( int i = 0; i < folder.childCount; i++ ) {
            Transform c = folder.GetChild(i);
            if ( c.name == name ) {
                c.gameObject.SetActive(true);
                break;
            }
        }
    }

    void OnApplicationFocus(bool hasFocus) {
        Debug.Log("OnApplicationFocus: " + hasFocus);
        SetFocus(hasFocus);
    }

    private void SetFocus(bool hasFocus) {
        // Messages go out only on a real change, and SendBuffer is called right after the focus
        // message is queued.
        if (hasFocus != this.hasFocus) {
            this.hasFocus = hasFocus;
            FocusMessage focusMessage = new FocusMessage();
            focusMessage.focus = hasFocus;
            SendMessage(focusMessage);
            NetworkManager.Instance.SendBuffer();
        }
    }

    void OnApplicationPause(bool pauseStatus) {
        Debug.Log("OnApplicationPause: " + pauseStatus);
        // A pause counts as losing focus and a resume as regaining it.
        SetFocus(!pauseStatus);
    }

    void OnApplicationQuit() {
        Debug.Log("OnApplicationQuit");
        SetFocus(false);
    }

    public string GetPreviousMenu()
    {
        return ReturnMenu[ReturnMenu.Count-1 ];
    }

    public Dialog ShowDialog(Dialog prefab) {
        Dialog instance = Instantiate( prefab );
        // The dialog is parented beside the current menu, keeping its local transform; a current
        // menu must exist.
        instance.transform.SetParent( currentMenu.transform.parent, false);
        instance.Show();
        return instance;
    }


    public string GetCurrentScene() {
        return currentScene;
    }

    public bool IsFatalException() {
        return fatalException;
    }
}
