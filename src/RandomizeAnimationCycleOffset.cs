using UnityEngine;

/**
 * This script randomizes the start time of animations, this means that if animations are looping
 * it won't look like a ripple going through a field of animating entities, for NPCs this is 
 * fine, but singular I.e Player or Paper Airplane needs this to false.
 */
public class RandomizeAnimationCycleOffset : StateMachineBehaviour
{
    bool _hasRandomized = false;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {

        // Only the first entry jumps to a random point in the cycle; later entries start normally.
        if (!_hasRandomized)
        {
            animator.Play(stateInfo.fullPathHash, layerIndex, Random.Range(0f, 1f));
            _hasRandomized = true;
        }

    }
}
