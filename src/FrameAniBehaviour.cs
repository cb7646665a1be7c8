/*
 * When an animator state exits on an object with a sprite, destroys that object unless its
 * FrameAniController loops, in which case the clip replays.
 */
using UnityEngine;

public class FrameAniBehaviour : StateMachineBehaviour
{
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (animator.gameObject.GetComponent<SpriteRenderer>().sprite == null) return;

        FrameAniController ctrl = animator.gameObject.GetComponent<FrameAniController>();

        if (!ctrl.loop)
        {
            GameObject.Destroy(animator.gameObject);
        }
        else
        {
            ctrl.Play();
        }
    }
}
