/*
 * Each time the object is enabled, disables its UIButton for delay seconds (1.5 by default) and
 * then re-enables it, unless a hard or soft guide is running.
 */
using UnityEngine;

public class BoxColliderDelay : MonoBehaviour
{
    private UIButton btn;
    public float delay = 1.5f;

    private void Awake()
    {
        this.btn = base.GetComponent<UIButton>();
    }

    private void Start()
    {
    }

    private void OnEnable()
    {
        if (GuideManager.Instance.guideing || GuideManager.Instance.softGuideing)
        {
            return;
        }
        if (this.btn != null)
        {
            this.btn.enabled = false;
            // Invoke finds reset by its name string, so renaming the method silently stops the
            // re-enable.
            base.Invoke("reset", delay);
        }
    }

    private void reset()
    {
        // Returns early when the object has no UIButton.
        if (this.btn == null)
        {
            return;
        }
        this.btn.enabled = true;
    }

    private void Update()
    {
    }
}
