/*
 * Counts total down once every triggerTime seconds of deltaTime fed to Update, and raises tick
 * with the remaining count. Once total drops below zero, it raises tick one more time and stops.
 * For example, Timer(3) ticks 2, 1, 0, -1, and then -1 again.
 */
using System;

using UnityEngine;

public class Timer
{
    public delegate void EventHandler(int t);
    public event EventHandler tick;
    private bool tricking;
    private float curTime;
    private float triggerTime;
    private int total;
    public Timer(int second,float triTime=1)
    {
        curTime=0;
        total=second;
        triggerTime = triTime;
    }
    public void Start(){
        tricking = true;
        curTime = 0;
    }
    public void Update(float deltaTime){
        if(tricking){
            curTime+=deltaTime;
            if(curTime>=triggerTime&&total>=0){
                total--;
                // tick is invoked with no null check, so a handler must be attached before Update
                // runs while the timer is ticking.
                tick(total);
                curTime=0;
            }else if(total<0){
                tricking = false;
                tick(total);
            }
        }
    }
    public void Stop(){
        tricking = false;
    }
    public void Continue(){
        tricking = true;
    }
    /// <summary>
    /// The default of -1 keeps the remaining count. Any other value replaces it.
    /// </summary>
    public void Restart(int _total=-1)
    {
        tricking = true;
        curTime = 0;
        if (_total != -1)
        {
            total = _total;
        }
    }

    public void ResetTriggerTime(float second)
    {
        triggerTime = second;
    }
}
