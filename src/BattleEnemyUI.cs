using UnityEngine;

public class BattleEnemyUI : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        Util.Text(transform, PVPPanel.PVP_ENEMY_NAME);
        Util.Text(transform.Find("Level"), PVPPanel.PVP_ENEMY_LV);
    }

    // Update is called once per frame
    void Update()
    {

    }

	/// <summary>
	/// Clears the shared enemy name and level so the next battle does not show stale values.
	/// </summary>
	void OnDestroy()
	{
		PVPPanel.PVP_ENEMY_NAME = string.Empty;
		PVPPanel.PVP_ENEMY_LV = string.Empty;
	}
}
