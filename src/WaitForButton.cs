using UnityEngine;

/// <summary>
/// Mirrors the BoxCollider's enabled state each frame. WaitListener disables child colliders, so
/// Active reads false during a wait.
/// </summary>
public class WaitForButton : MonoBehaviour {
    public bool Active;

    // Use this for initialization
    void Start() {
    }

    // Update is called once per frame
    void Update() {
        var button = this.GetComponent<BoxCollider>();
        if (button == null) {
            return;
        }
        Active = button.enabled;
    }
}
