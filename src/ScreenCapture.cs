/*
 * Captures the whole screen as a JPG file at a given path through one lazily created,
 * scene-persistent component. It then runs an optional callback once the file has been written.
 */
using System.Collections;
using System.IO;
using UnityEngine;

public class ScreenCapture : MonoBehaviour {
    private static ScreenCapture instance;

    public static ScreenCapture Instance {
        get {
            if (instance == null) {
                GameObject go = new GameObject("screen_capture");
                instance = go.AddComponent<ScreenCapture>();
            }

            return instance;
        }
    }

    public void SaveScreenCapture(string savePath, System.Action action = null) {
        StartCoroutine(SaveScreenCaptureYield(savePath, action));
    }

    public IEnumerator SaveScreenCaptureYield(string savePath, System.Action action = null) {
        // Waiting for the end of the frame lets ReadPixels read the finished frame rather than a
        // partly drawn one.
        yield return new WaitForEndOfFrame();

        int width = Screen.width;
        int height = Screen.height;
        Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);

        tex.ReadPixels(new Rect(0, 0, width, height), 0, 0, true);
        byte[] imagebytes = tex.EncodeToJPG();
        // Compression happens after encoding, so it does not affect the saved bytes; the texture
        // is destroyed afterwards.
        tex.Compress(false);
        File.WriteAllBytes(savePath, imagebytes);
        Destroy(tex);

        if (action != null) {
            action();
        }
    }

    void Start() {
        // Keeps the capture object alive across scene loads; the Instance getter does not do this
        // itself.
        DontDestroyOnLoad(gameObject);
    }

    // Update is called once per frame
    void Update() {

    }
}
