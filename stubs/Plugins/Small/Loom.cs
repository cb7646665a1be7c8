// Stands in for the Loom helper: actions queued from any thread run on the main thread in its Update.
using System;
using System.Collections.Generic;
using UnityEngine;

public class Loom : MonoBehaviour
{
    static Loom current;
    static readonly List<Action> queue = new List<Action>();

    public static Loom Current
    {
        get
        {
            Reset();
            return current;
        }
    }

    // Makes a live "Loom" object, kept across scenes, if there is none.
    public static void Reset()
    {
        if (current == null)
        {
            GameObject go = new GameObject("Loom");
            DontDestroyOnLoad(go);
            current = go.AddComponent<Loom>();
        }
    }

    /// <summary>How many queued actions wait for the main thread (the host waits on socket answers by it).</summary>
    public static int Pending { get { lock (queue) return queue.Count; } }

    public static void QueueOnMainThread(Action action)
    {
        lock (queue)
        {
            queue.Add(action);
        }
    }

    void Update()
    {
        Action[] actions;
        lock (queue)
        {
            actions = queue.ToArray();
            queue.Clear();
        }
        foreach (Action a in actions)
        {
            a();
        }
    }

    // Actions still queued go with the object.
    void OnDestroy()
    {
        if (ReferenceEquals(current, this))
        {
            lock (queue)
            {
                queue.Clear();
            }
        }
    }
}
