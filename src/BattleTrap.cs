/*
 * Trap that switches its Spine skeleton to the serialized AnimationName the first time any
 * collider enters its trigger.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(BoxCollider))]
[RequireComponent(typeof(Spine.Unity.SkeletonAnimation))]
public class BattleTrap : MonoBehaviour
{
    [SerializeField]
    private string AnimationName;

    private bool active = false;

    private void Awake()
    {
        this.GetComponent<Rigidbody>().useGravity = false;
        // Turns the box into a thin slab, 0.1 deep and 10 by 10.
        this.GetComponent<BoxCollider>().size = new Vector3(0.1f, 10f, 10f);
    }

    private void OnTriggerEnter(Collider e)
    {
        if (this.active)
        {
            return;
        }
        // This latch makes later entries return early, so the animation is set only once.
        this.active = true;
        this.GetComponent<Spine.Unity.SkeletonAnimation>().AnimationName = this.AnimationName;
    }
}
