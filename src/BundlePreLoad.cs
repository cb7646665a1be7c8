/*
 * Instantiates each listed UI prefab under this object at start and trims the clone suffix and
 * locale suffixes from the instance names.
 */
using UnityEngine;
using System.Collections.Generic;

public class BundlePreLoad : MonoBehaviour
{
    public List<string> prefabs;

    void Awake()
    {
        // Awake replaces any list set in the inspector before Start reads it.
        prefabs = new List<string> () {
            "UI/MainCity/MainUIPanel"
        };
    }

    void Start()
    {
        if (prefabs != null) {
            prefabs.ForEach((o) => {
                GameObject p = NGUITools.AddChild(gameObject, ResLoader.Load(o) as GameObject);
                p.name = p.name.Replace("(Clone)", string.Empty);
                p.name = p.name.Replace("_kr", string.Empty).Replace("_tw", string.Empty).Replace("_jp", string.Empty).Replace("_en", string.Empty);
            });
        }
    }

	// Update is called once per frame
	void Update() {
	}
}
