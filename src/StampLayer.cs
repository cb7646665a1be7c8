/*
 * Spawns a "UI_Stamp" prefab under the NGUI root of a given UI element, scales it to match that
 * element's accumulated scale and moves it to the element's position every frame. Set builds the
 * node and passes target, root and camera to Reload, which Update needs before it does anything;
 * Reload also hooks an optional callback to the end of a child scale tween.
 */
using UnityEngine;

public class StampLayer : MonoBehaviour 
{
    private GameObject _target = null;
    private GameObject _root = null;
    private Camera _camera = null;

    public static void Set(Transform parent, System.Action cbk = null)
    {
        if (parent == null)
        {
            return;
        }

        GameObject rootGo = NGUITools.GetRoot(parent.gameObject);
        Camera camera_ = rootGo.GetComponentInChildren<Camera>();
        if (camera_ == null)
        {
            return;
        }

        // Each call adds a new stamp node, since node is null here.
        GameObject node = null;
        if (node == null)
        {
            node = NGUITools.AddChild(rootGo, ResLoader.Load<GameObject>("UI_Stamp"));
        }
        node.name = "UI_Stamp";

        float s = StampLayer.GetScale(parent, 1.0f);
        node.transform.localScale = new Vector3(s, s, 1f);

        StampLayer layer = node.GetComponent<StampLayer>();
        if (layer == null)
        {
            layer = node.AddComponent<StampLayer>();
        }

        UITexture tex = parent.GetComponent<UITexture>();
        if (tex != null && tex.mainTexture != null)
        {
            // Runs only when the parent has a UITexture with a texture, loading the texture of the
            // same name under "language/".
            Util.DoTexture(node.transform.Find("texture"), "language/" + tex.mainTexture.name, false, false);
        }

        layer.Reload(parent.gameObject, rootGo, camera_, cbk);
    }

    /// <summary>
    /// Multiplies localScale.x up the hierarchy until a node whose parent name contains "UI Root",
    /// e.g. 0.5 under a 2.0 node directly below UI Root gives 1.0.
    /// </summary>
    public static float GetScale(Transform node, float value)
    {
        if (node == null)
        {
            return value;
        }
        else
        {
            if (node.parent.name.Contains("UI Root"))
            {
                return value * node.transform.localScale.x;
            }
            else
            {
                return GetScale(node.parent, value * node.transform.localScale.x);
            }
        }
    }

    void Start()
    {
    }

    void Update() 
    {
        // Stays idle until Reload has set all three fields.
        if (_target == null || _root == null || _camera == null)
        {
            return;
        }

        Vector3 insPnt = _camera.WorldToScreenPoint(_target.transform.position);
        Vector3 posi = _camera.ScreenToWorldPoint(insPnt);
        this.transform.position = posi;
    }

    public void Remove()
    {
        Destroy(this.gameObject);
    }

    public void OnPosition()
    {
    }

    public void Reload(GameObject parent, GameObject root, Camera camera, System.Action cbk)
    {
        _target = parent;
        _root = root;
        _camera = camera;

        TweenScale ts = this.GetComponentInChildren<TweenScale>();
        if(ts != null)
        {
            // Without a child TweenScale, cbk is never called.
            ts.AddOnFinished(new EventDelegate.Callback(delegate()
            {
                if (cbk != null)
                {
                    cbk();
                }
            }));
        }
    }
}
