using UnityEngine;
using CommandDataObjects;
using Data;

/// <summary>
/// Panel that reads the player's extended info whenever it is enabled and otherwise does nothing.
/// </summary>
public class MapPanelSakura : MonoBehaviour {

    // Use this for initialization
    void Start () {
        
    }
	
	// Update is called once per frame
    void Update()
    {
        
    }
    void OnEnable()
    {
        // The value is fetched on every enable but is not used further.
        Extendinfo info= PlayerData.Instance.Info.extendinfo;
    }

}
