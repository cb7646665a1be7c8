/*
 * Widens or narrows the camera's field of view by how the screen's height-to-width ratio compares
 * with a 1280x720 layout.
 */
using UnityEngine;

public class CameraScale : MonoBehaviour {
    void Start()
    {
        float baseWidth = 1280;
        float baseHeight = 720;
        
        Camera thiscamera = this.GetComponent<Camera>();
        // At 1024x768 the factor is 0.75 / 0.5625 = 1.33, so the field of view grows by a third.
        float origianlOrthographicSize = (float)Screen.height / Screen.width / (baseHeight / baseWidth);
        thiscamera.fieldOfView = thiscamera.fieldOfView * origianlOrthographicSize;
    }
}
