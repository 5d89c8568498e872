/*
 * Clears the animator's IsPlaying flag on state exit, so EE_ClickToPlay can play again.
 */
using UnityEngine;

public class EE_PreventRepeat : StateMachineBehaviour
{
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SetBool("IsPlaying", false);
    }
}
