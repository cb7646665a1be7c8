/*
 * Pushes the main city scene through SceneMgr, then destroys this button's parent.
 */
using UnityEngine;

public class Back2MainButton : MonoBehaviour
{
    public void BackToMainCity()
    {
        HelixSingleton<SceneMgr>.Instance.Push(GScene.Main, false,true);
        Destroy(gameObject.transform.parent.gameObject);
    }
}
