/*
 * Registers a click handler on this object that navigates back. From the Devil scene it pushes the
 * Main scene on the scene manager; from any other scene it calls Pop.
 */
using UnityEngine;

public class BackBtn : MonoBehaviour
{
    public GScene current;
    #region mono methods
    void Start()
    {
        Util.OnClick(gameObject, (go) =>
        {
            switch(current)
            {
                case GScene.Devil:
                    HelixSingleton<SceneMgr>.Instance.Push (GScene.Main, false, true);
                    break;
                default:
                    HelixSingleton<SceneMgr>.Instance.Pop ();
                    break;
            }
        }, true);
    }

    void Update()
    {
    }
    #endregion
}
