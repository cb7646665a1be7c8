/*
 * Forwards a toggle click to the active GemPanel, using the package handler for Gem and the class
 * handler for Card.
 */
using UnityEngine;

public class GemToggleSender : MonoBehaviour
{
    public enum ToggleType{Gem=0,Card=1,}
    public ToggleType type;
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
    /// <summary>
    /// Does nothing when no GemPanel exists or the one found is inactive in the hierarchy.
    /// </summary>
    public void SendMsg(GameObject go)
    {
        GemPanel panel = GameObject.FindObjectOfType<GemPanel>();
        if (panel == null)
            return;
        if (!panel.gameObject.activeInHierarchy)
            return;
        if (type==ToggleType.Gem)
        {
            panel.OnPackageChange(go);
        }
        else if (type==ToggleType.Card)
        {
            panel.OnClassChange(go);
        }
    }
}
