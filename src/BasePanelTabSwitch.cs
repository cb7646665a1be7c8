using UnityEngine;

public class BasePanelTabSwitch : MonoBehaviour
{
    UIToggle toggle;
    UIButton button;
    /// <summary>
    /// Level at which the tab becomes a toggle; below it only the button is active.
    /// </summary>
    int lv = 27;
    // Use this for initialization
    void Start()
    {
        toggle = GetComponent<UIToggle>();
        button = GetComponent<UIButton>();
    }

    // Update is called once per frame
    void Update()
    {
        if (toggle == null || button == null)
            return;

        // Rechecked every frame so the switch follows a level-up without reopening.
        toggle.enabled = PlayerData.Instance.level >= lv;
        button.enabled = PlayerData.Instance.level < lv;
    }
}
