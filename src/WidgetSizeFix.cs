using UnityEngine;

public class WidgetSizeFix : MonoBehaviour {

    public UIWidget sourceWidget;
    public UIWidget destWidget;
    public int widthPad;
    public int heightPad;

    // Use this for initialization
    void Start() {
    }

    // Update is called once per frame
    void Update() {
        // Resizes dest every frame. Fractions are dropped: 120.7 wide plus pad 10 gives 130.
        if (sourceWidget != null && destWidget != null) {
            Vector2 size = sourceWidget.localSize;
            destWidget.width = (int)size.x + widthPad;
            destWidget.height = (int)size.y + heightPad;
        }
    }
}
