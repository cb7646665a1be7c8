using UnityEngine;
using System.Collections.Generic;

public class CameraMaskBind : MonoBehaviour
{
    public Camera camera;
    public List<string> masks;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        if (camera == null) {
            return;
        }
        if (masks == null) {
            return;
        }
        int mask = 0;
        masks.ForEach((s) => {
            // Rebuilt every frame, so list edits take effect at once; the OR keeps every named
            // layer.
            mask |= 1 << LayerMask.NameToLayer(s);
        });
        camera.cullingMask = mask;
	}
}
