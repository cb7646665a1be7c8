/*
 * Close or back button whose click action depends on the public type field: pop the scene stack,
 * hide or destroy parent, or forward the click to parent's UIEventListener onClick. Every type
 * except Pop needs parent and only logs when it is missing; UnKnow does nothing.
 */
using UnityEngine;

public class BackController : MonoBehaviour
{
    public enum BackType
    {
        UnKnow,
        Pop,
        Destroy,
        Active,
        Get
    }

    public BackType type;
    public GameObject parent;

    void Start()
    {
        // Registered once in Start, but type is read at click time, so later changes to type take
        // effect.
        Util.OnClick(transform, go =>
        {
            switch (type)
            {
                case BackType.Pop:
                    HelixSingleton<SceneMgr>.Instance.Pop();
                    break;
                case BackType.Active:
                    if (parent == null)
                    {
                        Debug.Log("closeBtn:parent missing");
                        break;
                    }
                    parent.SetActive(false);
                    break;
                case BackType.Destroy:
                    if (parent == null)
                    {
                        Debug.Log("closeBtn:parent missing");
                        break;
                    }
                    Destroy(parent);
                    break;
                case BackType.Get:
                    if (parent == null)
                    {
                        Debug.Log("closeBtn:parent missing");
                        break;
                    }
                    // Forwards the click by invoking parent's onClick with parent as the sender;
                    // nothing happens when no onClick is set.
                    var listener = UIEventListener.Get(parent);
                    if (listener.onClick != null) listener.onClick.Invoke(parent);
                    break;
                default:
                    break;
            }
        });
    }

    void Update()
    {

    }
}
