/*
 * Relays each animation event string to Menu's OnAnimationEvent, unchanged.
 */
using UnityEngine;

public class AnimationHandler : MonoBehaviour
{
    public CricketMenu Menu;

    public void AnimationEvent(string value) {
        Menu.OnAnimationEvent(value);
    }
}
