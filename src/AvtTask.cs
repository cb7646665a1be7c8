/*
 * Base for activity tasks. It holds the owning activity id and the mainKey/paramKey pair, and each
 * property looks that activity up through GameActivityFactory on every read and delegates to it. A
 * fixed fallback is returned when no activity has that id.
 */
using UnityEngine;

using Newtonsoft.Json;

public class AvtTask
{
    public int gameActivityId = 0;
    public int mainKey = 0;
    public int paramKey = 0;
    
    public AvtTask() { }

    /// <summary>
    /// The result comes from the activity's TaskGetStatus, so its priority rules apply; an unknown
    /// activity gives CANTGET.
    /// </summary>
    public virtual ACTIVITY_TASK_STATUS status
    {
        get
        {
            GameActivity avt = GameActivityFactory.Instance.GetGameActivity(this.gameActivityId);
            if (avt == null)
            {
                return ACTIVITY_TASK_STATUS.CANTGET;
            }

            return avt.TaskGetStatus(mainKey, paramKey);
        }
    }

    public virtual string description
    {
        get
        {
            GameActivity avt = GameActivityFactory.Instance.GetGameActivity(this.gameActivityId);
            if (avt == null)
            {
                return "---------------";
            }

            return avt.GetTaskContent(mainKey, paramKey);
        }
    }
    public virtual int mouduleId
    {
        get
        {
            GameActivity avt = GameActivityFactory.Instance.GetGameActivity(this.gameActivityId);
            if (avt == null)
            {
                return 0;
            }

            return avt.GetTaskModuleId(mainKey, paramKey);
        }
    }

    /// <summary>
    /// Progress from GetTaskProgress; an unknown activity gives 999 rather than 0.
    /// </summary>
    public virtual int doneSum
    {
        get
        {
            GameActivity avt = GameActivityFactory.Instance.GetGameActivity(this.gameActivityId);
            if (avt == null)
            {
                return 999;
            }

            return avt.GetTaskProgress(mainKey, paramKey);
        }
    }

    public virtual GameActivity gameActivity
    {
        get
        {
            GameActivity avt = GameActivityFactory.Instance.GetGameActivity(this.gameActivityId);
            return avt;
        }
    }
}
