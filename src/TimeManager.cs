/*
 * Keeps one shared clock that maps device time to server time. SetServerTime stores the server's
 * zone offset and the gap between the server's timestamp and the local one, and NowIntServer adds
 * that gap to the local timestamp. Timestamps are seconds from 1970-01-01 shifted by the zone
 * offset. Because every date here carries the same shift, conversions in both directions match the
 * server's wall clock. The static helpers build on these values to compare dates, measure day
 * gaps, test time windows and find the next boundary times.
 */
using System;
using UnityEngine;

/// <summary>
/// 和服务器交互约定所有的时间戳都是带时区的
/// </summary>
public class TimeManager
{
    private static TimeManager instance = null;

    /// <summary>
    /// 本地时间映射到服务器时间的偏移
    /// </summary>
    private int timeDelt = 0;

    /// <summary>
    /// Holds the offset in whole seconds as text. Seven zeros appended give 100-ns ticks, so
    /// "28800" becomes 288000000000 ticks, or 8 hours.
    /// </summary>
    private string timeZoneOffset = "0";

    public TimeZoneInfo CurTimeZoneInfo
    {
        get
        {
            // Non-numeric text throws here. CreateCustomTimeZone also rejects offsets that are not
            // whole minutes or that fall outside ±14 hours.
            long round = System.Int64.Parse(this.timeZoneOffset + "0000000");
            TimeSpan offset = new TimeSpan(round);
            return TimeZoneInfo.CreateCustomTimeZone("ServerTime", offset, "ServerTime", "ServerTime");
        }
    }

    /// <summary>
    /// 当前游戏内的服务器时间
    /// </summary>
    public DateTime NowDateServer
    {
        get { return Timestamp2DateTime(this.NowIntServer); }
    }

    /// <summary>
    /// 当前服务器时间的time stamp
    /// </summary>
    public int NowIntServer
    {
        get { return (this.NowIntLocal + this.timeDelt); }
    }

    /// <summary>
    /// 当前本地时间的time stamp
    /// </summary>
    public int NowIntLocal
    {
        get { return (TimeManager.DateTime2Timestamp(this.NowDateLocal)); }
    }

    /// <summary>
    /// 客户端时间
    /// </summary>
    public DateTime NowDateLocal
    {
        // UTC now plus the server offset: server wall time read from the device clock, before the
        // timeDelt correction.
        get { return (DateTime.UtcNow + TimeManager.Instance.CurTimeZoneInfo.BaseUtcOffset); }
    }

    public DateTime Today
    {
        get { return NowDateServer.Date; }
    }

    public static TimeManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new TimeManager();
            }
            return instance;
        }
    }

    /// <summary>
    /// The offset must be stored first, because NowIntLocal depends on it through CurTimeZoneInfo.
    /// With server time 1000 and local time 990, timeDelt becomes 10.
    /// </summary>
    public void SetServerTime(int serverTime, string timeOffset)
    {
        this.timeZoneOffset = string.IsNullOrEmpty(timeOffset) ? "0" : timeOffset;
        this.timeDelt = serverTime - this.NowIntLocal;
    }

    /// <summary>
    /// time stamp开始的时间
    /// </summary>
    /// <returns></returns>
    public static DateTime GetStartDate()
    {
        DateTime start = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
        // The zone offset appears both here and in NowDateLocal, so it cancels and NowIntLocal
        // counts plain UTC seconds.
        start = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc) + TimeManager.Instance.CurTimeZoneInfo.BaseUtcOffset;
        return start;
    }

    public static DateTime Timestamp2DateTime(int timestamp)
    {
        return Timestamp2DateTime(timestamp.ToString());
    }

    public static DateTime Timestamp2DateTime(string timestamp)
    {
        DateTime start = TimeManager.GetStartDate();

        // Converts seconds to ticks by appending zeros. A leading minus sign still parses.
        long round = System.Int64.Parse(timestamp + "0000000");
        TimeSpan offset = new TimeSpan(round);
        return start.Add(offset);
    }


    public static int DateTime2Timestamp(DateTime time)
    {
        DateTime start = TimeManager.GetStartDate();
        // Fractional seconds are truncated by the int cast.
        return (int)(time- start).TotalSeconds;
    }

    public static string Second2HHMMSS(int second)
    {
        TimeSpan t = new TimeSpan(0, 0, 0, second);

        // Hours are not wrapped at 24: 90061 seconds gives "25:01:01".
        return string.Format("{0}:{1:D2}:{2:D2}", (int)t.TotalHours, t.Minutes, t.Seconds);
    }

    public static int CompareTime(string t1, string t2)
    {
        DateTime dtime1 = Timestamp2DateTime(t1);
        DateTime dtime2 = Timestamp2DateTime(t2);
        return dtime1.CompareTo(dtime2);
    }

    public static int CompareTime(DateTime t1, DateTime t2)
    {
        return t1.CompareTo(t2);
    }

    /// <summary>
    /// 范例：compareToday("23452345635", 3600 ) 时间偏移一小时，判断时间戳为23452345635 的该时间点是否还在今天
    /// </summary>
    /// <param name="timeStamp"></param>
    /// <param name="offset"></param>
    /// <returns></returns>
    public static int CompareToday(string timeStamp, int offset)
    {
        // offset seconds are added to server now before the date is taken. The result is negative
        // for an earlier day, 0 for the same day and positive for a later day.
        string curTimeStamp = (TimeManager.Instance.NowIntServer + offset).ToString();
        DateTime today = Timestamp2DateTime(curTimeStamp).Date;
        DateTime time = Timestamp2DateTime(timeStamp).Date;
        return time.CompareTo(today);
    }

    /// <summary>
    /// 本地时间和时间戳代表的时间相差多少天，不包括秒
    /// </summary>
    /// <param name="timeStamp"></param>
    /// <param name="offset"></param>
    /// <returns></returns>
    public static TimeSpan DeltDate(string timeStamp, int offset)
    {
        // Both sides are reduced to dates, so the result is a whole number of days.
        string curTimeStamp = (TimeManager.Instance.NowIntServer + offset).ToString();
        DateTime today = Timestamp2DateTime(curTimeStamp).Date;
        DateTime time = Timestamp2DateTime(timeStamp).Date;
        return today - time;
    }

    /// <summary>
    /// 当前日期是否在2个日期之内
    /// </summary>
    /// <param name="begin"></param>
    /// <param name="end"></param>
    /// <returns></returns>
    public static bool IsInTime(DateTime begin, DateTime end)
    {
        DateTime curTime = Instance.NowDateServer;
        // Both bounds are exclusive: a time equal to begin or end returns false.
        if (DateTime.Compare(curTime, begin) > 0 &&
            DateTime.Compare(curTime, end) < 0)
            return true;
        return false;
    }

    public static bool durationInDay(int begin, int duration)
    {
        DateTime curTime = Instance.NowDateServer;
        // begin counts seconds from server midnight. With begin 3600 and duration 7200, the result
        // is true only strictly between 01:00 and 03:00.
        DateTime tmpBegin = instance.NowDateServer.Date.AddSeconds(begin);
        DateTime tmpDuration = tmpBegin.AddSeconds(duration);
        if (DateTime.Compare(curTime, tmpBegin) > 0 &&
            DateTime.Compare(curTime, tmpDuration) < 0)
            return true;
        return false;
    }

    /// <summary>
    /// timestamp counts seconds from server midnight. Today's timestamp is returned unless server
    /// now is past it, in which case tomorrow's is returned.
    /// </summary>
    public static int nextAssignedTm(int timestamp) {
        int nextOffset = TimeExtend.ToInt(Instance.Today) + timestamp;
        int nextDayOffset = TimeExtend.ToInt(instance.Today.AddDays(1)) + timestamp;
        if(instance.NowIntServer > nextOffset)
            return nextDayOffset;
        return nextOffset;
    }
    public static int nextMonthTm(int offset) {
        DateTime today = Instance.Today;
        DateTime dt = new DateTime(today.Year, today.Month, today.Day, 0, 0, 0);
        // AddMonths clamps the day, so Jan 31 gives Feb 28 or 29. offset seconds are then added to
        // that midnight.
        dt = dt.AddMonths(1);
        dt = dt.AddSeconds(offset);
        return dt.ToInt();
    }
    public static int nextHour() {
        // Returns the start of the next server hour as a timestamp.
        DateTime now = Instance.NowDateServer;
        DateTime dt = new DateTime(now.Year, now.Month, now.Day, now.Hour, 0, 0);
        dt = dt.AddHours(1);
        return dt.ToInt();
    }
}
