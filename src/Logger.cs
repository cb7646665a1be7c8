/*
 * Forwards messages to Unity's Debug.Log.
 */
using UnityEngine;

public class Logger
{
    public static void WriteLine(string msg)
    {
        Debug.Log(msg);
    }
}
