/*
 * Shows a wait indicator while tracked web requests are slow. Other code adds WWW requests to
 * wwws, and each frame the finished ones are dropped. Once unfinished requests have kept the timer
 * running for 2 seconds, the indicator appears unless a guide is running, and it is destroyed as
 * soon as none remain.
 */
using UnityEngine;
using Ionic.Zlib;
using LitJson;
using CommandDataObjects;
using Newtonsoft.Json;

//
// ServerListener
//
public class ServerListener : MonoBehaviour
{

    private static ServerListener instance;
    public static ServerListener Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject go = new GameObject("server_listener");
                instance = go.AddComponent<ServerListener>();
                Object.DontDestroyOnLoad(go);
            }
            return instance;
        }
    }

    public float time;
    private readonly float timewait = 2.0f;

    public float timeNetInterrupt;
    private readonly float timeNetWait = 60.0f;

    /// <summary>
    /// Does not remove the indicator directly; the next Update finds the list empty and destroys
    /// it.
    /// </summary>
    public void Clear()
    {
        time = 0.0f;
        wwws.Clear();
    }

    public System.Collections.Generic.List<WWW> wwws = new System.Collections.Generic.List<WWW>();

    private GameObject wait;

    // Update is called once per frame
    void Update()
    {
        System.Action RemoveFinish = delegate
        {
            wwws.RemoveAll((WWW one) =>
            {
                return one.isDone;
            });

            System.Collections.Generic.List<WWW> findList = wwws.FindAll((WWW one) =>
            {
                return !one.isDone;
            });

            if (findList.Count == 0)
            {

                time = 0f;

                if (wait != null)
                {
                    Object.Destroy(wait);
                    wait = null;
                }

            }
            else
            {

                time += Time.deltaTime;

                if (time >= timewait)
                {

                    // The timer restarts after each 2 second step, so the check repeats every 2
                    // seconds but never shows a second indicator while one exists.
                    time = 0f;

                    if (!GuideManager.Instance.guideing && wait == null)
                    {
                        wait = Util.showWait();
                    }

                }
            }

        };

        RemoveFinish();
    }

}
