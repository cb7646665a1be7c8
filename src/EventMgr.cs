/*
 * Routes events by EvtType to lists of callbacks that take an object array. EventMgr lazily
 * creates one shared manager holding an EventBase per registered type. Registering creates the
 * entry, DoEvent forwards its arguments to that entry, and removing a type clears its callbacks
 * before dropping the entry. Dispatch is synchronous, in registration order, on the caller's
 * thread.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 事件基础类
/// </summary>
public class EventBase
{
    /// <summary>请使用RegistEventCallback注册事件</summary>
    private event Action<object[]> _eventCallback;
    /// <summary>
    /// 注册事件
    /// </summary>
    public void RegistEventCallback(Action<object[]> cbk)
    {
        // Registering the same callback twice makes it run twice per dispatch.
        this._eventCallback += cbk;
    }

    public void UnRegistEventCallback(Action<object[]> cbk)
    {
        if (this._eventCallback == null)
        {
            return;
        }
        // Removing a callback that was never added leaves the list unchanged; with duplicates,
        // only the last occurrence is removed.
        this._eventCallback -= cbk;
    }

    /// <summary>
    /// 直接将_eventCallback置空 
    /// </summary>
    public void ClearEventCallback()
    {
        if (this._eventCallback == null)
        {
            return;
        }
        // Finds the event by name through reflection on the runtime type, then nulls the backing
        // field of the same name on its declaring type. This empties the whole callback list at
        // once.
        var tmpMethods = GetType().GetEvents(System.Reflection.BindingFlags.Instance |
                                             System.Reflection.BindingFlags.NonPublic |
                                             System.Reflection.BindingFlags.Public);
        if (tmpMethods == null || tmpMethods.Length < 1)
        {
            return;
        }

        for (var i = 0; i < tmpMethods.Length; i++)
        {
            var tmpMethod = tmpMethods[i];
            if (tmpMethod.Name == "_eventCallback")
            {
                var tmpField = tmpMethod.DeclaringType.GetField("_eventCallback", System.Reflection.BindingFlags.Instance |
                                                                                    System.Reflection.BindingFlags.NonPublic |
                                                                                    System.Reflection.BindingFlags.Public);
                if (tmpField != null)
                {
                    tmpField.SetValue(this, null);
                }
                break;
            }

        }
    }

    /// <summary>
    /// （回调_eventCallback）
    /// </summary>
    /// <param name="param">object可以是任何类型 </param>
    public void DoEventCallback(params object[] param)
    {
        if (this._eventCallback == null)
        {
            return;
        }

        // Snapshotting the invocation list means callbacks added or removed during dispatch do not
        // change the current round. An exception from one callback stops the rest.
        Delegate[] tmpDelegateArrs = this._eventCallback.GetInvocationList();
        for (int i = 0, count = tmpDelegateArrs.Length; i < count; ++i)
        {
            Action<object[]> tmpCallback = (Action<object[]>)tmpDelegateArrs[i];
            tmpCallback(param);
        }
    }
}

/// <summary>
/// 事件管理
/// 
/// 功能：
/// 1. 维护事件类型
/// 2. 注册事件
/// 3. 响应事件
/// </summary>
public class EventMgr
{
    private static EventMgr instance;
    /// <summary>
    /// 所有事件
    /// </summary>
    private Dictionary<EvtType, EventBase> _eventDict;

    public EventMgr()
    {
        this._eventDict = new Dictionary<EvtType, EventBase>();
    }
    public static EventMgr Ins
    {
        get
        {
            if (instance == null)
            {
                instance = new EventMgr();
            }
            return instance;
        }
    }
    /// <summary>
    /// 事件注册
    /// </summary>
    public void RegistEvent(EvtType type, Action<object[]> cbk)
    {
        // 如果未注册当前事件先注册当前事件
        if (!this._eventDict.ContainsKey(type))
        {
            // Entries are created lazily; UnRegistEvent with a callback never removes the entry,
            // even when its list ends up empty.
            this._eventDict.Add(type, new EventBase());
        }
        this._eventDict[type].RegistEventCallback(cbk);
    }
    /// <summary>
    /// 取消事件注册
    /// </summary>
    public void UnRegistEvent(EvtType type, Action<object[]> cbk)
    {
        if (!this._eventDict.ContainsKey(type))
        {
            return;
        }
        this._eventDict[type].UnRegistEventCallback(cbk);
    }
    /// <summary>
    /// 移除事件，直接将cbk置null
    /// </summary>
    public void UnRegistEvent(EvtType type)
    {
        if (!this._eventDict.ContainsKey(type))
        {
            return;
        }
        // After removal, a later RegistEvent for this type starts with a fresh EventBase.
        this._eventDict[type].ClearEventCallback();
        this._eventDict.Remove(type);
    }
    public void UnRegistUselessEvent()
    {
    }

    /// <summary>
    /// 派发事件
    /// </summary>
    public void DoEvent(EvtType type, params object[] param)
    {
        // Dispatching a type with no entry, or whose entry has no callbacks, does nothing.
        if (!this._eventDict.ContainsKey(type))
        {
            return;
        }
        this._eventDict[type].DoEventCallback(param);
    }
}
