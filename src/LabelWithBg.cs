/*
 * Resizes the child "box" every frame to the printed size of the child "Label", plus 45 by 20 of
 * padding.
 */
using UnityEngine;

public class LabelWithBg : MonoBehaviour {
    UILabel lab;
    UIWidget size;

    void Awake() {
        lab = transform.Find("Label").GetComponent<UILabel>();
        size = transform.Find("box").GetComponent<UIWidget>();
    }
    void Start() {

    }

    // Update is called once per frame
    void Update() {
        if (lab == null || size == null) {
            return;
        }
        Vector2 v2 = lab.printedSize;
        size.width = (int)(v2.x + 45);
        size.height = (int)(v2.y + 20);
    }
}
