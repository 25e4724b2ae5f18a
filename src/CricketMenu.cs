/*
 * Base component for every menu scene. On enable it applies the wanted screen orientation, runs
 * the subclass OnStart hook and then reports itself to Main, which makes it the current menu.
 * Keyboard input maps Escape to the OnEscape event, and Tab or Shift+Tab to moving the selection
 * right or left through the Selectable navigation, activating and deactivating input fields along
 * the way. Most other public methods forward to the Main singleton, so subclasses reach session,
 * network, loading counters, menu switching and overlays through it. Main calls OnLoading and
 * OnLoadingComplete back while the scene's loads finish.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.UI;
using TMPro;

public class CricketMenu : MonoBehaviour {

    public ScreenOrientation Orientation = ScreenOrientation.LandscapeRight;
    public Selectable FirstSelectable;
    public UnityEvent OnEscape;

    public Session GetSession() {
        return Main.Instance.GetSession();
    }

    private void OnEnable() {
        Debug.Log("OnMenuStart");
        Debug.Log("ORIENTATION - " + name + " - WANT: " + Orientation.ToString() + " GOT: " + Screen.orientation.ToString());
        if (Screen.orientation != Orientation) {
            Debug.Log("ORIENTATION - NEED TO SWAP TO " + Orientation.ToString());
            Screen.orientation = Orientation;
        }
        // OnStart runs before Main is told, so a subclass that queues loads here has already
        // raised Main's loading total when Main checks it for zero.
        OnStart();
        Main.Instance.OnMenuStartComplete(this);
    }

    /// <summary>
    /// Start runs once per component lifetime, so re-enabling the menu does not reselect
    /// FirstSelectable; TabRight covers the case where nothing is selected.
    /// </summary>
    void Start() {
        if (FirstSelectable) {
            SelectGameObject(FirstSelectable);
        }
    }

    public void Update() {
        // GetKey is true on every frame the key is held, so OnEscape fires repeatedly while Escape
        // is down, whereas Tab uses GetKeyUp and acts once per release.
        if (Input.GetKey(KeyCode.Escape)) {
            OnEscape.Invoke();
        }
        if (Input.GetKeyUp(KeyCode.Tab)) {
            TabRight();
        }
    }

    public void TabRight() {
        Debug.Log("TAB RIGHT ==>");
        // With nothing selected, Tab falls back to FirstSelectable, if that field is set.
        if (EventSystem.current.currentSelectedGameObject == null) {
            if (FirstSelectable) {
                SelectGameObject(FirstSelectable);
            }
        }
        else {
            Selectable component = EventSystem.current.currentSelectedGameObject.GetComponent<Selectable>();
            if (component) {
                Selectable next = GetNextSelectable(component);
                // Next is null when no neighbour exists in that direction; a non-interactable
                // neighbour leaves the selection where it is instead of skipping past it.
                if (next != null && next.IsInteractable()) {
                    SelectGameObject(next);
                }
            }
        }
    }

    /// <summary>
    /// A focused InputField is deactivated and deselected first, so it stops taking keystrokes
    /// before the selection moves to the new target.
    /// </summary>
    private void SelectGameObject(Selectable selectable) {
        InputField inputField;
        if (EventSystem.current.currentSelectedGameObject) {
            Selectable component = EventSystem.current.currentSelectedGameObject.GetComponent<Selectable>();
            if (component) {
                inputField = component as InputField;
                if (inputField != null) {
                    inputField.DeactivateInputField();
                    EventSystem.current.SetSelectedGameObject(null);
                }
            }
        }
        EventSystem.current.SetSelectedGameObject(selectable.gameObject);
        inputField = selectable as InputField;
        if (inputField) {
            // A left-button pointer event is passed to make the field behave as if clicked, so it
            // takes focus just as a tap would.
            inputField.OnPointerClick(new PointerEventData(EventSystem.current));
            inputField.ActivateInputField();
        }
    }

    private Selectable GetNextSelectable(Selectable current) {
        // Holding either Shift key reverses the direction, so Shift+Tab walks left through the
        // navigation.
        if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)) {
            return current.FindSelectableOnLeft();
        }
        return current.FindSelectableOnRight();
    }

    /// <summary>
    /// Subclasses override this to set up the menu and queue loads; it runs from OnEnable before
    /// the menu reports to Main.
    /// </summary>
    public virtual void OnStart() {
    }

    public virtual void OnStop() {
    }

    public virtual void OnLoadingComplete() {
    }

	public virtual void OnAnimationEvent(string value) {
	}

    /// <summary>
    /// Main calls this after each reported load that leaves work outstanding, with remaining equal
    /// to total minus count, for example 7 and 10 after 3 of 10 items.
    /// </summary>
    public virtual void OnLoading(int remaining, int total) {
    }

    public void SendMessage(CricketMessage o) {
        Main.Instance.SendMessage(o);
    }

    public void AddLoadTotal(int count) {
        Main.Instance.AddLoadTotal(count);
    }

    public int GetLoadCount() {
        return Main.Instance.GetLoadCount();
    }

    public void AddLoadCount(int count) {
        Main.Instance.AddLoadCount(count);
    }

    public Main GetMain() {
        return Main.Instance;
    }

    /// <summary>
    /// The message is stored before the switch so ExceptionMenu can read it back; unlike
    /// Main.TriggerException, this leaves the fatal flag as it was.
    /// </summary>
    public void SetExceptionMessage(string message) {
        Main.Instance.SetExceptionMessage(message);
        SwitchMenu("ExceptionMenu");
    }

    public void SwitchMenu(string name) {
        Main.Instance.SwitchMenu(name);
    }

    public string GetPreviousMenu() {
        return Main.Instance.GetPreviousMenu();
    }

    public void SwitchBack() {
        Main.Instance.SwitchBack();
    }

    public NetworkManager GetNetworkManager() {
        return Main.Instance.GetNetworkManager();
    }

    public void AddNetworkListener(byte type, NetworkCallback callback) {
        Main.Instance.AddNetworkListener(type, callback);
    }

    public void PlayOverlay(string name) {
        Main.Instance.PlayOverlay(name);
    }

    public void Load(ILoadable loadable) {
        Main.Instance.Load(loadable);
    }
}
