/*
 * Every frame, if Start found both a UITexture and a UIWidget here, re-snaps the widget
 * pixel-perfect.
 */
using UnityEngine;

public class ImageSnap : MonoBehaviour {
    UITexture tex;
    UIWidget wid;
    void Start () {
        tex = Util.GetComponetSafe<UITexture>(transform);
        wid = Util.GetComponetSafe<UIWidget>(transform);
    }

    void Update () {
        if(tex != null && wid != null) {
            wid.MakePixelPerfect();
        }
    }
}
