/*
 * Exposes the notification permission state, one of the four STATE_ constants, and the device
 * token, which NetworkManager checks when a session starts.
 */
using UnityEngine;

public class NotificationManager : MonoBehaviour {
    public static NotificationManager Instance;

	public const int STATE_IDLE=0;
    public const int STATE_REQUESTING=1;
    public const int STATE_GRANTED=2;
	public const int STATE_REFUSED=3;
    
    private string DeviceToken;
    private int State;

    public void Awake() {
        Instance=this;
    }

    public string GetDeviceToken() {
        return DeviceToken;
    }

    public int GetState() {
        return State;
    }
}
