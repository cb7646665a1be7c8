/*
 * A lazily created, scene-persistent helper that runs one wait at a time. BeginWait shows a wait
 * indicator, disables child BoxColliders, repeatedly calls DoInterval and starts a countdown.
 * EndWait stops the calls and restores the UI; it runs either when called directly or on timeout,
 * after DoTimeOut.
 */
using System;
using UnityEngine;

public class WaitListener : MonoBehaviour {
    public delegate void BoolDelegate(bool success);

    public delegate void VoidDelegate();

    public VoidDelegate DoInterval;

    public VoidDelegate DoTimeOut;
    private static WaitListener instance;
    private GameObject wait;

    private float interval = 5.0f;

    private float waitSecond = 15.0f;

    private bool waiting = false;

    /// <summary>
    /// Creates the wait_listener object on first access; Start then keeps it across scene loads.
    /// </summary>
    public static WaitListener Instance {
        get {
            if (instance == null) {
                var obj = new GameObject("wait_listener");
                instance = obj.AddComponent<WaitListener>();
            }

            return instance;
        }
    }

    public void BeginWait(float interval, float waitSecond, VoidDelegate doInterval = null, VoidDelegate doTimeOut = null) {
        this.interval = interval;
        // Adds 2 seconds, so passing 15 times out after about 17 seconds of Time.deltaTime.
        this.waitSecond = waitSecond + 2f;
        waiting = true;

        DoInterval = doInterval;
        DoTimeOut = doTimeOut;
        // Cancels the previous wait's repeating call so that only this DoInterval runs: first
        // after 1 second, then every interval seconds.
        CancelInvoke();
        InvokeRepeating("Do", 1.0f, interval);

        uiWait(true);
    }

    public void EndWait() {
        waiting = false;
        CancelInvoke();
        uiWait(false);
    }

    void Do() {
        if (DoInterval != null) {
            DoInterval.Invoke();
        }
    }

    // Use this for initialization
    void Start() {
        UnityEngine.Object.DontDestroyOnLoad(this.gameObject);
    }

    // Update is called once per frame
    void Update() {
        if (!waiting) {
            return;
        }
        // Counts down by frame time; at 0 it fires DoTimeOut once, then EndWait clears waiting.
        waitSecond -= Time.deltaTime;
        if (waitSecond <= 0.0f) {
            if (DoTimeOut != null) {
                DoTimeOut.Invoke();
            }
            EndWait();
        }
    }

    void uiWait(bool isWait) {
        if(isWait) {
            wait = Util.showWait();
        // Includes inactive children; ending the wait re-enables every one of them rather than
        // restoring their earlier states.
        var results = this.transform.GetComponentsInChildren<BoxCollider>(true);
        if (results != null) {
            foreach (BoxCollider col in results) {
                col.enabled = !isWait;
            }
        }
        } else {
            var results = this.transform.GetComponentsInChildren<BoxCollider>(true);
            if (results != null) {
                foreach (BoxCollider col in results) {
                    col.enabled = !isWait;
                }
            }
        if (wait != null) {
            GameObject.Destroy(wait);
            wait = null;
        }
        }
    }
}
