using UnityEngine;

#if UNITY_5_3_OR_NEWER
using UnityEngine.SceneManagement;
#endif

using Data;
using UnityEngine.UI;

using System.Linq;



public class LogoSelect : MonoBehaviour
{
    // Use this for initialization
    void Start ()
	{
	}

    // Update is called once per frame
    void Update()
    {

    }

    public void OnSelect(string name)
    {
        if (string.IsNullOrEmpty(name)) name = "logo1";
        GameObject prefab = ResLoader.Load<GameObject>("UI/LoginName/" + name);
        if (prefab == null) prefab = ResLoader.Load<GameObject>("UI/LoginName/logo1");
        if (prefab == null) return;
        var obj = NGUITools.AddChild(GameObject.Find("MainPanel"), prefab);
        obj.name = "Logo";
    }



}
