/*
 * Runs one action at once and then every second; CD replaces any running action, and destroying
 * the component stops it.
 */
using UnityEngine;
using System;

public class Invoker : MonoBehaviour {
    private Action _once = () => {
    };

    void Start() {
    }

    // Update is called once per frame
    void Update() {
    }

    void OnDestroy() {
        this.CancelInvoke("repeatFunc");
    }

    void repeatFunc() {
        _once();
    }

    public void CD(Action once) {
        this.CancelInvoke("repeatFunc");
        _once = once;
        this.InvokeRepeating("repeatFunc", 0, 1);
    }
}
