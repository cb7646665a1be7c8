using System;
using System.Collections.Generic;
using UnityEngine;

public class VisableHelix : MonoBehaviour {
    public enum Area {
        General = 0,
        Jp = 1,
        Tw = 2,
        Kr = 3,
    }

    public List<Area> area = new List<Area> { Area.General };

    // Use this for initialization
    void Start() {

    }

    /// <summary>
    /// Any list without General deactivates the object each time it is enabled, whatever other
    /// areas it lists.
    /// </summary>
    void OnEnable() {
        this.gameObject.SetActive(area.Contains(Area.General));
    }

    // Update is called once per frame
    void Update() {

    }
}
