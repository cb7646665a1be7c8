/*
 * Creates the login UI prefab named in the game config under the "c/" folder as a child, and gives
 * it the configured name.
 */
using UnityEngine;

public class LoginSelecter : MonoBehaviour {

	// Use this for initialization
	void Start () {
		string loginUI = GameConfig.Config.loginUI;
		GameObject ui = NGUITools.AddChild(gameObject, ResLoader.Load("c/" + loginUI) as GameObject);
		ui.name = loginUI;
	}
}
