/*
 * Swaps between normal, pressed and disabled child objects to show a button's state, driven by
 * hover and press events. Enabling has two layers: SetEnabled sets an own flag plus the collider,
 * while the isEnabled setter only toggles the collider and is ignored while the own flag is off.
 */
using UnityEngine;

public class UIObjectButton : MonoBehaviour {

    bool _myEnabled = true;

    public bool isEnabled {
        get {
            if (!_myEnabled) return false;
            Collider col = GetComponent<Collider>();
            return (col && col.enabled);
        }
        set {
            if(!_myEnabled)
                return;

            Collider col = GetComponent<Collider>();
            if (!col)
                return;

            if (col.enabled != value) {
                col.enabled = value;
                UpdateImage();
            }
        }
    }

    public void SetEnabled(bool enable) {
        // Without a DisableBtu the call changes nothing, not even the own flag.
        if (DisableBtu == null) {
            return;
        }
        _myEnabled = enable;
        GetComponent<Collider>().enabled = enable;
        if (_myEnabled) {
            NormalBtu.SetActive(true);
            if (PressBtu != null)
                PressBtu.SetActive(false);
            if (DisableBtu != null)
                DisableBtu.SetActive(false);
        } else {
            NormalBtu.SetActive(false);
            if (PressBtu != null)
                PressBtu.SetActive(false);
            if (DisableBtu != null)
                DisableBtu.SetActive(true);
        }
    }

    void OnDisable() {
        SetObject(NormalBtu);
    }

    public void SetActive(bool active) {
        gameObject.SetActive(active);
        // Deactivating first runs OnDisable, which resets to NormalBtu, and then SetEnabled shows
        // the disabled object.
        SetEnabled(active);
    }

    void OnHover(bool isOver) {
        if (isEnabled && NormalBtu != null)
            SetObject(isOver ? PressBtu : NormalBtu);
    }

    void OnPress(bool pressed) {
        if (pressed)
            SetObject(PressBtu);
        else
            UpdateImage();
    }

    void UpdateImage() {
        if (isEnabled)
            SetObject(UICamera.IsHighlighted(gameObject) ? PressBtu : NormalBtu);
        else
            SetObject(NormalBtu);
    }

    void SetObject(GameObject button) {
        // Both objects must be assigned or nothing changes; any argument other than NormalBtu,
        // null included, shows PressBtu.
        if (NormalBtu == null || PressBtu == null)
            return;
        if (NormalBtu == button) {
            NormalBtu.SetActive(true);
            PressBtu.SetActive(false);
        } else {
            NormalBtu.SetActive(false);
            PressBtu.SetActive(true);
        }
    }
    public GameObject NormalBtu;
    public GameObject PressBtu;
    public GameObject DisableBtu;
}
