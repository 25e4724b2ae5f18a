/*
 * Passes an animation's completion callback on as the OnTransitionComplete event.
 */
using UnityEngine;
using UnityEngine.Events;

public class TransitionScreen : MonoBehaviour
{
    public UnityEvent OnTransitionComplete;

    public void OnAnimationComplete()
    {
        this.OnTransitionComplete.Invoke();
    }
}
