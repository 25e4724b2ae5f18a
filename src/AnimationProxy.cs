/*
 * Rebroadcasts each received animation event string to every listener of Event.
 */
using UnityEngine;
using UnityEngine.Events;

public class AnimationProxy : MonoBehaviour
{
    public UnityEvent<string> Event;

    public void OnAnimationEvent(string e) {
        Event.Invoke(e);
    }
}
