/*
 * Extension helpers that convert between int timestamps and DateTime through TimeManager, plus
 * helpers that find the next hour, the next month or the next daily time.
 */
using System;
using UnityEngine;

public static class TimeExtend
{

    public static DateTime ToDateTime(this int timestamp)
    {
        return TimeManager.Timestamp2DateTime(timestamp);
    }

    /// <summary>
    /// Treats the int as a number of seconds.
    /// </summary>
    public static TimeSpan ToTimeSpan(this int timestamp)
    {
        return new TimeSpan(0, 0, 0, timestamp);
    }

    public static int ToInt(this DateTime dateTime)
    {
        return TimeManager.DateTime2Timestamp(dateTime);
    }

    /// <summary>
    /// 返回下一个整点
    /// </summary>
    /// <param name="dateTime"></param>
    /// <returns></returns>
    public static DateTime NextHour(this DateTime dateTime)
    {
        DateTime now = dateTime;
        // Drops the minutes and seconds, then adds an hour, so both 10:00:00 and 10:59 give 11:00.
        DateTime dt = new DateTime(now.Year, now.Month, now.Day, now.Hour, 0, 0);
        dt = dt.AddHours(1);
        return dt;
    }

    /// <summary>
    /// 返回下一个月的第一天
    /// </summary>
    /// <param name="dateTime"></param>
    /// <returns></returns>
    public static DateTime NextMonth(this DateTime dateTime)
    {
        DateTime today = dateTime;
        DateTime dt = new DateTime(today.Year, today.Month, 1, 0, 0, 0);
        dt = dt.AddMonths(1);
        return dt;
    }

    /// <summary>
    /// hours counts from midnight of the given date, but the check uses server now. Today's time is
    /// returned unless server now is past it: with hours 5 at server 06:00, tomorrow 05:00 is
    /// returned.
    /// </summary>
    public static DateTime NextAssignedHour(this DateTime dateTime, int hours)
    {
        DateTime now = dateTime.Date;
        DateTime assignTime = now.AddHours(hours);
        DateTime nextAssignTime = dateTime.Date.AddDays(1).AddHours(hours);
        if (TimeManager.Instance.NowIntServer > assignTime.ToInt()) {
            return nextAssignTime;
        }
        return assignTime;
    }
}
